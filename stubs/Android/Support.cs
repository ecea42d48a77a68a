// Stand-in for Xamarin.Android.Support: V4 fragments (transactions run after Commit in Android's order,
// with a back stack), FragmentActivity, and the V7 AppCompatActivity, ActionBar and Toolbar.
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Views;

namespace Android.Support.V4.App
{
	using View = Android.Views.View;

	public class Fragment : Java.Lang.Object
	{
		internal View view;
		internal int container;

		public Bundle Arguments { get; set; }
		public FragmentActivity Activity { get; internal set; }
		public Context Context => Activity;

		public virtual void OnCreate(Bundle savedInstanceState) { }
		public virtual View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState) => null;
		public virtual void OnActivityCreated(Bundle savedInstanceState) { }
		public virtual void OnResume() { }
		public virtual void OnDestroyView() { }
		public virtual void OnDestroy() { }
	}

	public class DialogFragment : Fragment { }

	public class FragmentActivity : Android.App.Activity
	{
		FragmentManager manager;
		public FragmentManager SupportFragmentManager => manager ??= new FragmentManager(this);

		public override void OnBackPressed()
		{
			if (SupportFragmentManager.BackStack.Count > 0)
				SupportFragmentManager.PopBackStack();
			else
				base.OnBackPressed();
		}
	}

	public class FragmentManager : Java.Lang.Object
	{
		readonly FragmentActivity activity;
		internal readonly List<Fragment> Active = new List<Fragment>();
		internal readonly Stack<FragmentTransaction> BackStack = new Stack<FragmentTransaction>();

		internal FragmentManager(FragmentActivity activity) { this.activity = activity; }

		public FragmentTransaction BeginTransaction() => new FragmentTransaction(this);

		public void PopBackStack() => activity.Device.Post(() =>
		{
			if (BackStack.Count == 0)
				return;
			var t = BackStack.Pop();
			Remove(new[] { t.Added }, true);
			foreach (var f in t.Replaced)
				Show(f);
		});

		internal void Run(FragmentTransaction t)
		{
			var replaced = Active.Where(f => f.container == t.Container).ToList();
			Remove(replaced, !t.ToBackStack);
			if (t.ToBackStack)
			{
				t.Replaced = replaced;
				BackStack.Push(t);
			}
			t.Added.container = t.Container;
			t.Added.Activity = activity;
			t.Added.OnCreate(null);
			Show(t.Added);
		}

		void Show(Fragment f)
		{
			f.view = f.OnCreateView(activity.LayoutInflater, activity.FindViewById<ViewGroup>(f.container), null);
			if (f.view != null)
				activity.FindViewById<ViewGroup>(f.container).AddView(f.view);
			Active.Add(f);
			f.OnActivityCreated(null);
			if (activity.Resumed)
				f.OnResume();
		}

		internal void Remove(IEnumerable<Fragment> fragments, bool destroy)
		{
			foreach (var f in fragments.ToList())
			{
				if (f.view?.Parent is ViewGroup parent)
					parent.RemoveView(f.view);
				f.view = null;
				Active.Remove(f);
				f.OnDestroyView();
				if (destroy)
					f.OnDestroy();
			}
		}

		internal void Resume()
		{
			foreach (var f in Active.ToList())
				f.OnResume();
		}

		internal void Destroy()
		{
			Remove(Active, true);
			foreach (var t in BackStack)
				foreach (var f in t.Replaced)
					f.OnDestroy();
			BackStack.Clear();
		}
	}

	public class FragmentTransaction : Java.Lang.Object
	{
		readonly FragmentManager manager;
		internal int Container;
		internal Fragment Added;
		internal bool ToBackStack;
		internal List<Fragment> Replaced = new List<Fragment>();

		internal FragmentTransaction(FragmentManager manager) { this.manager = manager; }

		public FragmentTransaction Replace(int containerViewId, Fragment fragment)
		{
			(Container, Added) = (containerViewId, fragment);
			return this;
		}

		/// <summary>
		/// The name is ignored here; the real class keeps it so that PopBackStack(name) can find
		/// the entry.
		/// </summary>
		public FragmentTransaction AddToBackStack(string name)
		{
			ToBackStack = true;
			return this;
		}

		public int Commit()
		{
			Device.Current.Post(() => manager.Run(this));
			// Always 0 here; the real Commit returns the back stack entry's id when the
			// transaction was added to the back stack, and a negative number otherwise.
			return 0;
		}
	}
}

namespace Android.Support.V7.App
{
	public class ActionBar : Java.Lang.Object
	{
		public void SetHomeButtonEnabled(bool enabled) { }
		public void SetDisplayHomeAsUpEnabled(bool showHomeAsUp) { }
		public void SetBackgroundDrawable(Drawable d) { }
		public void SetHomeAsUpIndicator(int resId) { }
	}

	public class AppCompatActivity : Android.Support.V4.App.FragmentActivity
	{
		public ActionBar SupportActionBar { get; } = new ActionBar();
		/// <summary>
		/// The toolbar is ignored here; on Android it becomes the activity's action bar.
		/// </summary>
		public void SetSupportActionBar(Android.Support.V7.Widget.Toolbar toolbar) { }
	}
}

namespace Android.Support.V7.Widget
{
	public class Toolbar : ViewGroup
	{
		public Toolbar(Context context) : base(context) { }
		public void SetNavigationIcon(int resId) { }
	}
}
