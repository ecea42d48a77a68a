/*
 * A ListView where a long press lifts a row into a floating bitmap that follows the finger
 * vertically, and releasing it reports the drop position. The long-click handler sets
 * IsDraggingInitiated and replays the last touch event. OnTouchEvent then enters drag mode and
 * calls startDrag to add the overlay window and hide the row. Move calls drag to reposition the
 * overlay, and Up or Cancel calls stopDrag to report the drop, remove the overlay and show the
 * row. The adapter, wrapped or not, must be a DragNDropAdapter.
 */
using System;
using Android.Widget;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Graphics;

namespace AndroidLibs
{
	public class DragNDropListView : ListView {

		public interface OnItemDragNDropListener {
			void onItemDrag(DragNDropListView parent, View view, int position, long id);
			void onItemDrop(DragNDropListView parent, View view, int startPosition, int endPosition, long id);
		}


		private bool mDragMode;
		private IWindowManager mWm;
		private int mDragPointOffset;
		/// <summary>
		/// View id of each row's drag handle, taken from the adapter; 0 means no handle.
		/// </summary>
		private int mDragHandler;
		private ImageView mDragView;
		/// <summary>
		/// List position where the drag began, or InvalidPosition after a press outside any row.
		/// </summary>
		private int mStartPosition = -1;
		private OnItemDragNDropListener mDragNDropListener;
		private bool isDraggingEnabled = true;
		private MotionEvent lastTouchEvent;

		public bool IsDraggingInitiated { get; set; }
		public int LastX { get; set; }
		public int LastY { get; set; }

		public DragNDropListView(Context context):base(context) {
			init();
		}

		public DragNDropListView(Context context, IAttributeSet attrs):base(context, attrs) {
			init();
		}

		public DragNDropListView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle) {
			init();
		}

		public void setOnItemDragNDropListener(OnItemDragNDropListener listener) {
			mDragNDropListener = listener;
		}

		public void setDragNDropAdapter(DragNDropAdapter adapter) {
			mDragHandler = adapter.getDragHandler();
			Adapter = adapter;
		}

		/// <summary>
		/// True while a drag is active, or when the touch lies inside the handle view of the row
		/// under it. It is false with no handle id, no row, or no handle in that row.
		/// </summary>
		public bool isDrag(MotionEvent ev) {
			if(mDragMode) return true;
			if(mDragHandler == 0) return false;

			var x = (int)ev.GetX();
			var y = (int)ev.GetY();
			var mItemPosition = PointToPosition(x, y);
			
			if (mItemPosition == AdapterView.InvalidPosition) {
				return false;
			}
				
			int mCurrChildPos = mItemPosition - FirstVisiblePosition;
		
			// Get the bounding rect of the drag handler for the currently selected list item

			var mItemView = GetChildAt(mCurrChildPos);

			var mDragHandlerView = mItemView.FindViewById(mDragHandler);
			if (mDragHandlerView == null)
				return false;

			// Check child top, because some other view or layout (like AbsoluteLayout)
			// containing list item could have left/top padding

			var mDragHandTop = mItemView.Top + mDragHandlerView.Top;
			var mDragHandlerBottom = mDragHandTop + mDragHandlerView.Height;

			var mDragHandLeft = mItemView.Left + mDragHandlerView.Left;
			var mDragHandlerRight = mDragHandLeft + mDragHandlerView.Width;

			//ContentImage rect is absolute within a list item
			return (mDragHandLeft <= x && x <= mDragHandlerRight && mDragHandTop <= y && y <= mDragHandlerBottom);
		}


		

		public bool isDragging() {
			return mDragMode;
		}

		public View getDragView() {
			return mDragView;
		}

		public override bool OnTouchEvent(MotionEvent e) {
			int action = (int)e.Action;
			int x = (int)e.GetX();
			int y = (int)e.GetY();
			LastX = x;
			LastY = y;
			lastTouchEvent = e;
			// Only a Down arriving while IsDraggingInitiated is set, as in the long-click replay,
			// starts drag mode. Until then every touch gets normal ListView handling.
			if(action == (int)MotionEventActions.Down && IsDraggingInitiated)
			   mDragMode = true;

			if(!mDragMode || !isDraggingEnabled)
				return base.OnTouchEvent(e);

			switch(action){
				
			case (int)MotionEventActions.Down:
				
				mStartPosition = PointToPosition(x, y);
				
				if(mStartPosition != InvalidPosition){
					int mItemPosition = mStartPosition - FirstVisiblePosition;
					// The offset is the touch depth into the row minus the list's screen offset
					// (RawY - y), so the overlay's Y lands on the row top in screen coordinates.
					// Example: list at screen 200, row top 100, touch y 130, so RawY is 330, the
					// offset is 30 - 200 = -170, and the overlay Y is 130 + 170 = 300.
					mDragPointOffset = y - GetChildAt(mItemPosition).Top;
					mDragPointOffset -= ((int)e.RawY) - y;
					startDrag(mItemPosition,y);
					drag(0,y);
				}

				break;
			case (int)MotionEventActions.Move:
				drag(0,y);
				break;
			case (int)MotionEventActions.Cancel:
			case (int)MotionEventActions.Up:
			default:
				mDragMode = false;
				IsDraggingInitiated = false;
				if(mStartPosition != InvalidPosition){
					var mEndPosition = PointToPosition (x, y);
					
					// Drops on footer rows become invalid: with Count 10 and one footer, positions
					// above 8 are rejected.
					if (mEndPosition > Count - FooterViewsCount - 1) {
						mEndPosition = InvalidPosition;
					} 
						
					stopDrag(mStartPosition - FirstVisiblePosition, mEndPosition);
				}
				break;
			}
			return true;
		}

		private void init() {

			mWm = Context.GetSystemService(Context.WindowService).JavaCast<IWindowManager>();
			// Replaying the held press with the flag set turns it into a drag start.
			ItemLongClick += (sender, e) =>  {
				if (lastTouchEvent == null) return;
				IsDraggingInitiated = true;
				OnTouchEvent(lastTouchEvent);
			};
		}

		/// <summary>
		/// Notifies the listener and then the adapter, snapshots the row's drawing cache, and shows
		/// it as a separate window at the row's screen top. The row is hidden so only the copy
		/// shows.
		/// </summary>
		private void startDrag(int childIndex, int y) {
			var v = GetChildAt(childIndex);
			if (v == null) return;
			
			long mItemId = GetItemIdAtPosition(mStartPosition);
			
			if (mDragNDropListener != null) {
				mDragNDropListener.onItemDrag (this, v, mStartPosition, mItemId);
			}
			
			DragNDropAdapter adapter;
			
			// Unwraps the adapter when ListView wraps it, for example for headers or footers.
			if(typeof(IWrapperListAdapter).IsAssignableFrom(Adapter.GetType())){
				adapter = (DragNDropAdapter)((IWrapperListAdapter)Adapter).WrappedAdapter;
			}else{
				adapter = (DragNDropAdapter)Adapter;
			}

			adapter.onItemDrag (this, v, mStartPosition, mItemId);
			
			v.DrawingCacheEnabled = true;
			var bitmap = Bitmap.CreateBitmap(v.DrawingCache);
			
			WindowManagerLayoutParams mWindowParams = new WindowManagerLayoutParams();
			mWindowParams.Gravity = GravityFlags.Top;
			mWindowParams.X = 0;
			mWindowParams.Y = y - mDragPointOffset;

			mWindowParams.Height = WindowManagerLayoutParams.WrapContent;
			mWindowParams.Width = WindowManagerLayoutParams.WrapContent;
			// The overlay takes no focus or touches, so events keep reaching the list.
			mWindowParams.Flags = WindowManagerFlags.NotFocusable |
											 WindowManagerFlags.NotTouchable |
											 WindowManagerFlags.KeepScreenOn |
											 WindowManagerFlags.LayoutInScreen |
											 WindowManagerFlags.LayoutNoLimits;
			
			mWindowParams.Format = Android.Graphics.Format.Translucent;
			mWindowParams.WindowAnimations = 0;
			
			var mImageView = new ImageView(Context);
			mImageView.SetImageBitmap(bitmap);

			mWm.AddView(mImageView, mWindowParams);
			
			mDragView = mImageView;
			v.Visibility = ViewStates.Invisible;
			v.Invalidate();
		}

		private void stopDrag(int childIndex, int endPosition){
			if(mDragView == null)return;
			var v = GetChildAt(childIndex);
			// The drop is reported only for a valid end. The overlay is always removed and the row
			// is always restored.
			if(endPosition != InvalidPosition){
				long itemId = GetItemIdAtPosition(mStartPosition);
				if(mDragNDropListener != null){
					mDragNDropListener.onItemDrop(this,v,mStartPosition, endPosition, itemId);
				}
				
				DragNDropAdapter adapter;
				
				if(typeof(IWrapperListAdapter).IsAssignableFrom(Adapter.GetType())){
					adapter = (DragNDropAdapter)(((IWrapperListAdapter)Adapter)).WrappedAdapter;
				}else{
					adapter = (DragNDropAdapter) Adapter;
				}
				adapter.onItemDrop(this,v,mStartPosition, endPosition, itemId);
			}

			mDragView.Visibility = ViewStates.Gone;
			mWm.RemoveView(mDragView);
			mDragView.SetImageDrawable(null);
			
			mDragView = null;

			v.DrawingCacheEnabled = false;
			v.DestroyDrawingCache();
			v.Visibility = ViewStates.Visible;

			InvalidateViews();
		}
		
		/// <summary>
		/// Callers pass x 0, so the overlay moves only vertically.
		/// </summary>
		private void drag(int x, int y){
			if(mDragView != null){
				WindowManagerLayoutParams mWindowParams = (WindowManagerLayoutParams) mDragView.LayoutParameters;
				mWindowParams.X = x;
				mWindowParams.Y = y - mDragPointOffset;
				mWm.UpdateViewLayout(mDragView, mWindowParams);
			}
		}

		public void setDraggingEnabled(bool draggingEnabled) {
			isDraggingEnabled = draggingEnabled;
		}
	}
}
