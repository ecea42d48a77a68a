// Stand-in for Mono.Android's Android.Views: View and ViewGroup keep their state and raise their events,
// LayoutInflater builds views from the app's layout XML, touch/key events, Window and WindowManager.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Views.Animations;
using Android.Widget;

namespace Android.Views
{
	public enum ViewStates { Visible = 0, Invisible = 4, Gone = 8 }

	[Flags]
	public enum GravityFlags { CenterHorizontal = 1, Left = 3, Right = 5, CenterVertical = 16, Top = 48 }

	public interface IViewParent { }

	public class View : Java.Lang.Object
	{
		public View(Context context) { Context = context; }

		public Context Context { get; }
		public int Id { get; set; }
		public ViewStates Visibility { get; set; }
		public ViewGroup.LayoutParams LayoutParameters { get; set; }
		public IViewParent Parent { get; internal set; }
		public IBinder WindowToken => null;
		public bool HasFocus { get; private set; }
		public int Top => Parent is ListView list ? list.IndexOfChild(this) * ListView.RowHeight : 0;
		/// <summary>
		/// Left and Width are always 0 here; on Android both come from the last layout pass.
		/// </summary>
		public int Left => 0;
		public int Width => 0;
		public int Height => Parent is ListView ? ListView.RowHeight : 0;
		public bool DrawingCacheEnabled { get; set; }
		/// <summary>
		/// A blank 1x1 bitmap here when the cache is on; Android draws the view into a bitmap of
		/// its own size.
		/// </summary>
		public Bitmap DrawingCache => DrawingCacheEnabled ? Bitmap.CreateBitmap(new int[1], 1, 1, Bitmap.Config.Argb8888) : null;
		public Drawable Background { get; set; }
		public bool Focusable { get; set; }
		public bool FocusableInTouchMode { get; set; }
		public float Alpha { get; set; } = 1;

		public void DestroyDrawingCache() { }
		public void Invalidate() { }
		public void RequestLayout() { }
		public void SetPadding(int left, int top, int right, int bottom) { }
		public void SetBackgroundColor(Color color) => Background = new ColorDrawable(color);
		public void StartAnimation(Android.Views.Animations.Animation animation) => animation.Start(this);

		/// <summary>
		/// Always succeeds here and raises FocusChange every time; Android returns false for a view
		/// that is not focusable or not visible, and raises the event only when focus actually
		/// changes.
		/// </summary>
		public bool RequestFocus()
		{
			HasFocus = true;
			FocusChange?.Invoke(this, new FocusChangeEventArgs());
			return true;
		}

		public virtual bool OnTouchEvent(MotionEvent e) => false;

		public event EventHandler Click;
		public event EventHandler<TouchEventArgs> Touch;
		public event EventHandler<FocusChangeEventArgs> FocusChange;

		internal bool Clickable => Click != null;
		internal void PerformClick() => Click?.Invoke(this, EventArgs.Empty);
		internal bool Touchable => Touch != null;
		internal bool PerformTouch(MotionEvent e)
		{
			var args = new TouchEventArgs(e);
			Touch?.Invoke(this, args);
			return args.Handled;
		}

		public T FindViewById<T>(int id) where T : View => (T)FindViewById(id);
		public View FindViewById(int id) => id == 0 ? null : Find(id);
		internal virtual View Find(int id) => Id == id ? this : null;

		public class TouchEventArgs : EventArgs
		{
			internal TouchEventArgs(MotionEvent e) { Event = e; }
			public bool Handled { get; set; } = true;
			public MotionEvent Event { get; }
		}

		public class FocusChangeEventArgs : EventArgs { }
	}

	public class ViewGroup : View, IViewParent
	{
		readonly List<View> children = new List<View>();

		public ViewGroup(Context context) : base(context) { }

		public int ChildCount => children.Count;
		public View GetChildAt(int index) => index >= 0 && index < children.Count ? children[index] : null;
		public int IndexOfChild(View child) => children.IndexOf(child);
		public Android.Animation.LayoutTransition LayoutTransition { get; set; }

		/// <summary>
		/// A child that already has a parent is added again without complaint; Android throws an
		/// IllegalStateException instead.
		/// </summary>
		public virtual void AddView(View child)
		{
			child.LayoutParameters ??= new LayoutParams(LayoutParams.WrapContent, LayoutParams.WrapContent);
			child.Parent = this;
			children.Add(child);
		}

		internal void RemoveView(View child)
		{
			child.Parent = null;
			children.Remove(child);
		}

		public void RemoveAllViews()
		{
			foreach (var child in children)
				child.Parent = null;
			children.Clear();
		}

		internal override View Find(int id) => base.Find(id) ?? children.Select(c => c.Find(id)).FirstOrDefault(v => v != null);

		public class LayoutParams : Java.Lang.Object
		{
			public const int MatchParent = -1;
			public const int WrapContent = -2;

			public LayoutParams(int width, int height) { Width = width; Height = height; }

			public int Width { get; set; }
			public int Height { get; set; }
		}
	}

	public class LayoutInflater : Java.Lang.Object
	{
		readonly Context context;
		LayoutInflater(Context context) { this.context = context; }

		public static LayoutInflater From(Context context) => new LayoutInflater(context);

		public View Inflate(int resource, ViewGroup root) => Inflate(resource, root, root != null);

		public View Inflate(int resource, ViewGroup root, bool attachToRoot)
		{
			var name = Device.Current.ResourceName("Layout", resource);
			var file = Path.Combine(Path.GetDirectoryName(Device.Current.App.Location), "Resources", "layout", name + ".xml");
			var view = Build(XElement.Load(file));
			if (!attachToRoot)
				return view;
			// With attachToRoot true and a null root this throws; Android instead returns the
			// inflated view.
			root.AddView(view);
			return root;
		}

		static readonly XNamespace android = "http://schemas.android.com/apk/res/android";

		View Build(XElement e)
		{
			var name = e.Name.LocalName;
			var type = name.Contains('.')
				? typeof(View).Assembly.GetType(string.Join(".", name.Split('.').Select(s => char.ToUpper(s[0]) + s.Substring(1))))
				: typeof(View).Assembly.GetType("Android.Widget." + name) ?? typeof(View).Assembly.GetType("Android.Views." + name);
			if (type == null)
				throw new InvalidOperationException("Binary XML: error inflating class " + name);
			var view = (View)Activator.CreateInstance(type, context);
			string A(string attribute) => (string)e.Attribute(android + attribute);
			int Resource(string value, string kind) => Device.Current.ResourceId(kind, value.Substring(value.IndexOf('/') + 1));
			Drawable Image(string value) => value == null ? null
				: value.StartsWith("@drawable/") ? new Drawable(Resource(value, "Drawable"))
				: value.StartsWith("#") ? new ColorDrawable(Color.ParseColor(value)) : null;

			if (A("id") is string id)
				view.Id = Resource(id, "Id");
			if (A("visibility") is string visibility)
				view.Visibility = Enum.Parse<ViewStates>(visibility, true);
			view.Background = Image(A("background"));
			if (view is TextView text)
			{
				text.Text = A("text") ?? "";
				text.Hint = A("hint");
			}
			if (view is CompoundButton compound)
				compound.Checked = A("checked") == "true";
			if (view is SeekBar seek)
			{
				seek.Max = int.Parse(A("max") ?? "100");
				seek.Progress = int.Parse(A("progress") ?? "0");
			}
			if (view is LinearLayout linear)
				linear.Orientation = A("orientation") == "vertical" ? Orientation.Vertical : Orientation.Horizontal;
			if (view is ImageView image && Image(A("src")) is Drawable src)
				image.SetImageDrawable(src);
			if (view is ViewGroup group)
				foreach (var child in e.Elements())
					group.AddView(Build(child));
			return view;
		}
	}

	public enum MotionEventActions { Down = 0, Up = 1, Move = 2, Cancel = 3 }

	public sealed class MotionEvent : Java.Lang.Object
	{
		readonly float x, y;
		internal MotionEvent(MotionEventActions action, float x, float y) { Action = action; this.x = x; this.y = y; }

		public MotionEventActions Action { get; }
		public float GetX() => x;
		public float GetY() => y;
		/// <summary>
		/// Same as GetY here; on Android RawY is in screen coordinates while GetY is relative to
		/// the view.
		/// </summary>
		public float RawY => y;
	}

	public enum KeyEventActions { Down = 0 }

	public enum Keycode { Enter = 66 }

	public class KeyEvent : Java.Lang.Object
	{
		public KeyEventActions Action { get; }
		public Keycode KeyCode { get; }
	}

	public class GestureDetector : Java.Lang.Object { }

	public sealed class Window : Java.Lang.Object
	{
		public void SetStatusBarColor(Color color) { }
	}

	public interface IWindowManager
	{
		void AddView(View view, ViewGroup.LayoutParams @params);
		void UpdateViewLayout(View view, ViewGroup.LayoutParams @params);
		void RemoveView(View view);
	}

	class WindowManager : Java.Lang.Object, IWindowManager
	{
		public void AddView(View view, ViewGroup.LayoutParams @params) => view.LayoutParameters = @params;
		public void UpdateViewLayout(View view, ViewGroup.LayoutParams @params) => view.LayoutParameters = @params;
		/// <summary>
		/// Does nothing here; Android's WindowManager takes the view off the screen and throws if
		/// it was never added.
		/// </summary>
		public void RemoveView(View view) { }
	}

	[Flags]
	public enum WindowManagerFlags { NotFocusable = 8, NotTouchable = 16, KeepScreenOn = 128, LayoutInScreen = 256, LayoutNoLimits = 512 }

	public class WindowManagerLayoutParams : ViewGroup.LayoutParams
	{
		public WindowManagerLayoutParams() : base(MatchParent, MatchParent) { }

		public GravityFlags Gravity { get; set; }
		public int X { get; set; }
		public int Y { get; set; }
		public WindowManagerFlags Flags { get; set; }
		public Format Format { get; set; }
		public int WindowAnimations { get; set; }
	}
}
