// Stand-in for Mono.Android's Android.Widget: widgets keep text/checked/progress/image and raise their
// events on change; ListView and Spinner build their rows from the adapter (Count, GetView).
using System;
using System.Collections;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Util;
using Android.Views;
using Android.Views.InputMethods;

namespace Android.Widget
{
	public class TextView : View
	{
		string text = "";

		public TextView(Context context) : base(context) { }

		public string Text
		{
			get => text;
			set
			{
				text = value ?? "";
				TextChanged?.Invoke(this, new Android.Text.TextChangedEventArgs());
			}
		}
		public string Hint { get; set; }
		public GravityFlags Gravity { get; set; }

		public void SetTextColor(Color color) { }
		public void SetTextSize(ComplexUnitType unit, float size) { }
		public void SetRawInputType(Android.Text.InputTypes type) { }

		public event EventHandler<Android.Text.TextChangedEventArgs> TextChanged;
		public event EventHandler<EditorActionEventArgs> EditorAction;

		public class EditorActionEventArgs : EventArgs
		{
			public ImeAction ActionId { get; }
			public KeyEvent Event { get; }
		}
	}

	public class EditText : TextView
	{
		public EditText(Context context) : base(context) { }
		/// <summary>
		/// Does nothing here; Android moves the cursor and throws an IndexOutOfBoundsException for
		/// an index past the end of the text.
		/// </summary>
		public void SetSelection(int index) { }
	}

	public class Button : TextView
	{
		public Button(Context context) : base(context) { }
	}

	public abstract class CompoundButton : Button
	{
		bool isChecked;

		protected CompoundButton(Context context) : base(context) { }

		public bool Checked
		{
			get => isChecked;
			set
			{
				if (isChecked == value)
					return;
				isChecked = value;
				CheckedChange?.Invoke(this, new CheckedChangeEventArgs(value));
				if (value && this is RadioButton && Parent is RadioGroup group)
					group.OnChecked(this);
			}
		}

		public event EventHandler<CheckedChangeEventArgs> CheckedChange;

		public class CheckedChangeEventArgs : EventArgs
		{
			public CheckedChangeEventArgs(bool isChecked) { IsChecked = isChecked; }
			public bool IsChecked { get; }
		}
	}

	public class CheckBox : CompoundButton
	{
		public CheckBox(Context context) : base(context) { }
	}

	public class RadioButton : CompoundButton
	{
		public RadioButton(Context context) : base(context) { }
	}

	public class Switch : CompoundButton
	{
		public Switch(Context context) : base(context) { }
	}

	public class ImageView : View
	{
		public ImageView(Context context) : base(context) { }

		public Drawable Drawable { get; private set; }

		public void SetImageResource(int resId) => Drawable = new Drawable(resId);
		public void SetImageDrawable(Drawable drawable) => Drawable = drawable;
		public void SetImageBitmap(Bitmap bm) => Drawable = new BitmapDrawable(bm);
	}

	public class ImageButton : ImageView
	{
		public ImageButton(Context context) : base(context) { }
	}

	public enum Orientation { Horizontal = 0, Vertical = 1 }

	public class LinearLayout : ViewGroup
	{
		public LinearLayout(Context context) : base(context) { }

		public Orientation Orientation { get; set; }
		public void SetGravity(GravityFlags gravity) { }

		public new class LayoutParams : ViewGroup.LayoutParams
		{
			/// <summary>
			/// The weight is dropped here; Android's LinearLayout.LayoutParams keeps it in Weight.
			/// </summary>
			public LayoutParams(int width, int height, float weight) : base(width, height) { }
		}
	}

	public class TableLayout : LinearLayout
	{
		public TableLayout(Context context) : base(context) { }

		public new class LayoutParams : LinearLayout.LayoutParams
		{
			public LayoutParams(int width, int height) : base(width, height, 0) { }
			public LayoutParams(int width, int height, float initWeight) : base(width, height, initWeight) { }
		}
	}

	public class RadioGroup : LinearLayout
	{
		static int nextId = 1;

		public RadioGroup(Context context) : base(context) { }

		public int CheckedRadioButtonId { get; private set; } = -1;

		/// <summary>
		/// The given listener is never kept or called here, unlike Android, which calls it whenever
		/// the checked button changes; this call also drops every CheckedChange handler.
		/// </summary>
		public void SetOnCheckedChangeListener(IOnCheckedChangeListener listener) => CheckedChange = null;

		public override void AddView(View child)
		{
			if (child is RadioButton && child.Id == 0)
				child.Id = nextId++;
			base.AddView(child);
			if (child is RadioButton { Checked: true })
				OnChecked((RadioButton)child);
		}

		internal void OnChecked(CompoundButton button)
		{
			for (int i = 0; i < ChildCount; i++)
				if (GetChildAt(i) is RadioButton other && other != button)
					other.Checked = false;
			CheckedRadioButtonId = button.Id;
			CheckedChange?.Invoke(this, new CheckedChangeEventArgs());
		}

		public event EventHandler<CheckedChangeEventArgs> CheckedChange;

		public class CheckedChangeEventArgs : EventArgs { }

		public interface IOnCheckedChangeListener { }
	}

	public class FrameLayout : ViewGroup
	{
		public FrameLayout(Context context) : base(context) { }
	}

	public class RelativeLayout : ViewGroup
	{
		public RelativeLayout(Context context) : base(context) { }
	}

	public class ScrollView : FrameLayout
	{
		public ScrollView(Context context) : base(context) { }
	}

	public class SeekBar : View
	{
		int progress;

		public SeekBar(Context context) : base(context) { }

		/// <summary>
		/// Lowering Max leaves a larger Progress as it was here; Android's SetMax pulls the
		/// progress down to the new maximum.
		/// </summary>
		public int Max { get; set; } = 100;

		public int Progress
		{
			get => progress;
			set
			{
				value = Math.Clamp(value, 0, Max);
				if (value == progress)
					return;
				progress = value;
				ProgressChanged?.Invoke(this, new ProgressChangedEventArgs());
			}
		}

		public event EventHandler<ProgressChangedEventArgs> ProgressChanged;

		public class ProgressChangedEventArgs : EventArgs { }
	}

	public interface IAdapter
	{
		int Count { get; }
		Java.Lang.Object GetItem(int position);
		long GetItemId(int position);
		View GetView(int position, View convertView, ViewGroup parent);
	}

	public interface IListAdapter : IAdapter { }

	public interface ISpinnerAdapter : IAdapter { }

	public interface IWrapperListAdapter : IListAdapter
	{
		IListAdapter WrappedAdapter { get; }
	}

	public abstract class BaseAdapter : Java.Lang.Object, IListAdapter, ISpinnerAdapter
	{
		public abstract int Count { get; }
		public abstract Java.Lang.Object GetItem(int position);
		public abstract long GetItemId(int position);
		public abstract View GetView(int position, View convertView, ViewGroup parent);
	}

	public abstract class BaseAdapter<T> : BaseAdapter
	{
		public abstract T this[int position] { get; }
		public override Java.Lang.Object GetItem(int position) => Java.Lang.Object.Box(this[position]);
	}

	public class ArrayAdapter : BaseAdapter
	{
		readonly Context context;
		readonly IList items;

		internal ArrayAdapter(Context context, IList items) { this.context = context; this.items = items; }

		public override int Count => items.Count;
		public override Java.Lang.Object GetItem(int position) => Java.Lang.Object.Box(items[position]);
		public override long GetItemId(int position) => position;
		public override View GetView(int position, View convertView, ViewGroup parent) => new TextView(context) { Text = items[position]?.ToString() };
	}

	public class ArrayAdapter<T> : ArrayAdapter
	{
		/// <summary>
		/// The row layout id is ignored and each row is a plain TextView; Android inflates that
		/// layout for every row.
		/// </summary>
		public ArrayAdapter(Context context, int textViewResourceId, T[] objects) : base(context, objects) { }
	}

	// The rows of a ListView or Spinner are its children, built by the adapter.
	public class AdapterView : ViewGroup
	{
		public const int InvalidPosition = -1;

		internal IAdapter adapter;

		public AdapterView(Context context) : base(context) { }

		public int Count => adapter?.Count ?? 0;
		/// <summary>
		/// Always 0 here; on Android it follows scrolling.
		/// </summary>
		public int FirstVisiblePosition => 0;
		/// <summary>
		/// With no adapter this throws here, and a negative position is passed straight to the
		/// adapter; Android returns InvalidRowId in both cases.
		/// </summary>
		public long GetItemIdAtPosition(int position) => adapter.GetItemId(position);

		internal void Rebuild()
		{
			RemoveAllViews();
			for (int i = 0; i < Count; i++)
				AddView(adapter.GetView(i, null, this));
		}

		public event EventHandler<ItemClickEventArgs> ItemClick;
		public event EventHandler<ItemLongClickEventArgs> ItemLongClick;
		public event EventHandler<ItemSelectedEventArgs> ItemSelected;

		internal void PerformItemClick(int position) => ItemClick?.Invoke(this, new ItemClickEventArgs(position));
		internal void PerformItemSelected() => ItemSelected?.Invoke(this, new ItemSelectedEventArgs());
		internal void PerformItemLongClick() => ItemLongClick?.Invoke(this, new ItemLongClickEventArgs());

		public class ItemClickEventArgs : EventArgs
		{
			public ItemClickEventArgs(int position) { Position = position; }
			public int Position { get; }
		}

		public class ItemLongClickEventArgs : EventArgs { }

		public class ItemSelectedEventArgs : EventArgs { }
	}

	// A ListView lays its rows out one under the other, RowHeight pixels each.
	public class ListView : AdapterView
	{
		internal const int RowHeight = 100;

		public ListView(Context context) : base(context) { }
		public ListView(Context context, IAttributeSet attrs) : base(context) { }
		public ListView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context) { }

		public IListAdapter Adapter
		{
			get => (IListAdapter)adapter;
			set { adapter = value; Rebuild(); }
		}

		public int FooterViewsCount => 0;
		// As on Android, the rows are rebuilt on the next layout pass (after the caller's adapter change), not at once.
		public void InvalidateViews() => Context.Device.Post(Rebuild);
		public int PointToPosition(int x, int y) => y < 0 || y / RowHeight >= ChildCount ? InvalidPosition : y / RowHeight;
	}

	public class Spinner : AdapterView
	{
		public Spinner(Context context) : base(context) { }

		public ISpinnerAdapter Adapter
		{
			get => (ISpinnerAdapter)adapter;
			set
			{
				adapter = value;
				Rebuild();
				SelectedItemPosition = Count > 0 ? 0 : -1;
				if (Count > 0)
					Context.Device.Post(PerformItemSelected);
			}
		}

		public int SelectedItemPosition { get; private set; } = -1;

		internal void Select(int position)
		{
			if (position == SelectedItemPosition || position < 0 || position >= Count)
				return;
			SelectedItemPosition = position;
			PerformItemSelected();
		}
	}
}

namespace Android.Widget
{
	public enum ToastLength { Short = 0, Long = 1 }

	public class Toast : Java.Lang.Object
	{
		readonly string text;
		readonly ToastLength duration;
		Toast(string text, ToastLength duration) { this.text = text; this.duration = duration; }

		public static Toast MakeText(Context context, string text, ToastLength duration) => new Toast(text, duration);
		public void Show() => Device.Current.Toast(text, duration == ToastLength.Long ? 3500 : 2000);
	}
}
