// Stand-in for Mono.Android's Android.App: Activity, Application, Service, AlertDialog, notifications,
// the platform FragmentManager (used by MapFragment) and the manifest attributes. The work is done by Device.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;

namespace Android.App
{
	public class Activity : Context
	{
		internal View Content;
		internal bool Resumed;
		FragmentManager fragmentManager;

		protected virtual void OnCreate(Bundle savedInstanceState) =>
			Device.Lifecycle(this, (c, a) => c.OnActivityCreated(a, savedInstanceState));
		protected virtual void OnResume() => Device.Lifecycle(this, (c, a) => c.OnActivityResumed(a));
		protected virtual void OnDestroy() => Device.Lifecycle(this, (c, a) => c.OnActivityDestroyed(a));
		internal void Create() => OnCreate(null);
		internal void Resume() => OnResume();
		internal void Destroy() => OnDestroy();

		public virtual void OnBackPressed() => Finish();
		public virtual bool OnTouchEvent(MotionEvent e) => false;

		public void SetContentView(int layoutResID) => Content = LayoutInflater.Inflate(layoutResID, null);
		public void SetContentView(View view) => Content = view;
		public T FindViewById<T>(int id) where T : View => (T)Content?.FindViewById(id);
		public void RunOnUiThread(Action action) => Device.RunOnUiThread(action);
		public void Finish() => Device.Finish(this);
		public bool MoveTaskToBack(bool nonRoot) => Device.MoveTaskToBack();

		public LayoutInflater LayoutInflater => LayoutInflater.From(this);
		public Window Window { get; } = new Window();
		public FragmentManager FragmentManager => fragmentManager ??= new FragmentManager(this);
	}

	public class Application : Context
	{
		internal readonly List<IActivityLifecycleCallbacks> Callbacks = new List<IActivityLifecycleCallbacks>();

		public Application(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) { }

		public virtual void OnCreate() { }
		public virtual void OnTerminate() { }

		public void RegisterActivityLifecycleCallbacks(IActivityLifecycleCallbacks callback) => Callbacks.Add(callback);
		public void UnregisterActivityLifecycleCallbacks(IActivityLifecycleCallbacks callback) => Callbacks.Remove(callback);

		public interface IActivityLifecycleCallbacks
		{
			void OnActivityCreated(Activity activity, Bundle savedInstanceState);
			void OnActivityDestroyed(Activity activity);
			void OnActivityPaused(Activity activity);
			void OnActivityResumed(Activity activity);
			void OnActivitySaveInstanceState(Activity activity, Bundle outState);
			void OnActivityStarted(Activity activity);
			void OnActivityStopped(Activity activity);
		}
	}

	public abstract class Service : Context
	{
		public virtual void OnCreate() { }
		public virtual void OnDestroy() { }
		public virtual StartCommandResult OnStartCommand(Intent intent, StartCommandFlags flags, int startId) => StartCommandResult.Sticky;
		public abstract IBinder OnBind(Intent intent);
	}

	public enum StartCommandResult { Sticky = 1 }

	[Flags]
	public enum StartCommandFlags { }

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class ActivityAttribute : Attribute
	{
		public string Label { get; set; }
		public bool MainLauncher { get; set; }
		public Android.Content.PM.ScreenOrientation ScreenOrientation { get; set; }
	}

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class ApplicationAttribute : Attribute { }

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class ServiceAttribute : Attribute { }

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class IntentFilterAttribute : Attribute
	{
		public IntentFilterAttribute(string[] actions) { Actions = actions; }
		public string[] Actions { get; }
	}

	public class AlertDialog : Java.Lang.Object
	{
		internal readonly Context Owner;
		internal string Title, Message;
		internal string[] Items;
		internal EventHandler<DialogClickEventArgs> ItemsHandler;
		internal View View;
		internal readonly LinearLayout Buttons;
		internal bool Cancelable = true;

		AlertDialog(Builder b)
		{
			Owner = b.Context;
			(Title, Message, Items, ItemsHandler, View) = (b.Title, b.Message, b.Items, b.ItemsHandler, b.View);
			Buttons = new LinearLayout(Owner);
			foreach (var (which, text, handler) in b.Buttons.OrderBy(x => x.Item1))
			{
				var button = new Button(Owner) { Text = text, Id = which };
				button.Click += (s, e) =>
				{
					handler?.Invoke(this, new DialogClickEventArgs(which));
					Dismiss();
				};
				Buttons.AddView(button);
			}
		}

		internal void ClickItem(int which)
		{
			ItemsHandler?.Invoke(this, new DialogClickEventArgs(which));
			Dismiss();
		}

		public void SetCancelable(bool flag) => Cancelable = flag;
		// Cancel (back on a cancelable dialog): CancelEvent, then dismissed.
		public event EventHandler CancelEvent;
		public void Cancel()
		{
			CancelEvent?.Invoke(this, EventArgs.Empty);
			Dismiss();
		}
		/// <summary>
		/// Empty in this stub, so nothing here ever cancels a dialog on an outside touch; in
		/// Android the flag decides whether a touch outside the dialog's window cancels it.
		/// </summary>
		public void SetCanceledOnTouchOutside(bool cancel) { }
		public void Show() => Owner.Device.ShowDialog(this);
		public void Dismiss() => Owner.Device.DismissDialog(this);
		public Button GetButton(int whichButton) => Buttons.FindViewById<Button>(whichButton);

		public class Builder : Java.Lang.Object
		{
			internal readonly Context Context;
			internal string Title, Message;
			internal string[] Items;
			internal EventHandler<DialogClickEventArgs> ItemsHandler;
			internal View View;
			internal readonly List<(int, string, EventHandler<DialogClickEventArgs>)> Buttons = new List<(int, string, EventHandler<DialogClickEventArgs>)>();

			public Builder(Context context) { Context = context; }

			public Builder SetTitle(string title) { Title = title; return this; }
			public Builder SetMessage(string message) { Message = message; return this; }
			public Builder SetView(View view) { View = view; return this; }
			public Builder SetItems(string[] items, EventHandler<DialogClickEventArgs> handler)
			{
				(Items, ItemsHandler) = (items, handler);
				return this;
			}
			public Builder SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler) => SetButton(-1, text, handler);
			public Builder SetNegativeButton(string text, EventHandler<DialogClickEventArgs> handler) => SetButton(-2, text, handler);
			public Builder SetNeutralButton(string text, EventHandler<DialogClickEventArgs> handler) => SetButton(-3, text, handler);

			Builder SetButton(int which, string text, EventHandler<DialogClickEventArgs> handler)
			{
				Buttons.RemoveAll(b => b.Item1 == which);
				Buttons.Add((which, text, handler));
				return this;
			}

			public AlertDialog Create() => new AlertDialog(this);

			public AlertDialog Show()
			{
				var dialog = Create();
				dialog.Show();
				return dialog;
			}
		}
	}

	public class Notification : Java.Lang.Object
	{
		internal string Title, Text;
		internal PendingIntent ContentIntent;

		public class Builder : Java.Lang.Object
		{
			readonly Notification notification = new Notification();

			public Builder(Context context) { }

			/// <summary>
			/// SetAutoCancel and SetSmallIcon below are ignored in this stub; in Android the first
			/// removes the notification when the user taps it and the second sets its status-bar
			/// icon.
			/// </summary>
			public Builder SetAutoCancel(bool autoCancel) => this;
			public Builder SetContentIntent(PendingIntent intent) { notification.ContentIntent = intent; return this; }
			public Builder SetContentTitle(string title) { notification.Title = title; return this; }
			public Builder SetContentText(string text) { notification.Text = text; return this; }
			public Builder SetSmallIcon(int icon) => this;
			public Notification Build() => notification;
		}

		public override string ToString() => Title + ": " + Text + (ContentIntent == null ? "" : " -> " + ContentIntent.Intent);
	}

	public class NotificationManager : Java.Lang.Object
	{
		public void Notify(int id, Notification notification) => Device.Current.Notify(id, notification);
	}

	[Flags]
	public enum PendingIntentFlags { UpdateCurrent = 134217728 }

	public sealed class PendingIntent : Java.Lang.Object
	{
		internal readonly Intent Intent;
		PendingIntent(Intent intent) { Intent = intent; }

		/// <summary>
		/// The request code and flags are ignored here, so every call gives a new PendingIntent; in
		/// Android, UpdateCurrent makes an existing matching pending intent keep its identity and
		/// take the new intent's extras.
		/// </summary>
		public static PendingIntent GetActivity(Context context, int requestCode, Intent intent, PendingIntentFlags flags) => new PendingIntent(intent);
		public static PendingIntent GetService(Context context, int requestCode, Intent intent, PendingIntentFlags flags) => new PendingIntent(intent);
	}

	public class AlarmManager : Java.Lang.Object
	{
		/// <summary>
		/// Does nothing in this stub; in Android it cancels any alarm whose intent matches the
		/// given operation.
		/// </summary>
		public void Cancel(PendingIntent operation) { }
	}

	public class Fragment : Java.Lang.Object
	{
		public View View { get; internal set; }
		internal virtual View CreateView(Context context) => new FrameLayout(context);
	}

	public class FragmentManager : Java.Lang.Object
	{
		readonly Activity activity;
		internal FragmentManager(Activity activity) { this.activity = activity; }
		public FragmentTransaction BeginTransaction() => new FragmentTransaction(activity);
	}

	public class FragmentTransaction : Java.Lang.Object
	{
		readonly Activity activity;
		readonly List<(int, Fragment)> added = new List<(int, Fragment)>();
		internal FragmentTransaction(Activity activity) { this.activity = activity; }

		public FragmentTransaction Add(int containerViewId, Fragment fragment)
		{
			added.Add((containerViewId, fragment));
			return this;
		}

		/// <summary>
		/// Always returns 0 here; in Android, Commit returns the back-stack entry's identifier, or
		/// a negative number when the transaction was not added to the back stack.
		/// </summary>
		public int Commit()
		{
			activity.Device.Post(() =>
			{
				foreach (var (container, fragment) in added)
					activity.FindViewById<ViewGroup>(container).AddView(fragment.View = fragment.CreateView(activity));
			});
			return 0;
		}
	}
}
