// The stand-in phone: one UI thread, the activity stack, services, broadcasts, dialogs, notifications,
// preferences in its data folder (the app's HOME), camera, GPS and network, and the host commands that
// drive it (input, screen dump, device state). stubs/AndroidHost and the tests use it.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Gms.Maps;
using Android.Gms.Maps.Model;
using Android.Graphics.Drawables;
using Android.Support.V4.App;
using Android.Views;
using Android.Widget;

namespace Android
{
	public class Device
	{
		internal static Device Current;

		readonly string dataFolder;
		readonly BlockingCollection<Action> queue = new BlockingCollection<Action>();
		readonly Thread ui;
		int pending;
		readonly List<string> crashes = new List<string>();

		internal Assembly App;
		internal Application Application;
		Dictionary<string, Dictionary<string, int>> resources = new Dictionary<string, Dictionary<string, int>>();
		readonly List<Activity> stack = new List<Activity>();
		bool background;
		Intent otherApp;
		readonly List<AlertDialog> dialogs = new List<AlertDialog>();
		readonly Dictionary<string, SharedPreferences> preferences = new Dictionary<string, SharedPreferences>();
		readonly Dictionary<Type, Service> services = new Dictionary<Type, Service>();
		int startId;
		readonly List<(Context, BroadcastReceiver, string)> receivers = new List<(Context, BroadcastReceiver, string)>();
		readonly List<(int, Notification)> notifications = new List<(int, Notification)>();
		readonly List<(string, DateTime)> toasts = new List<(string, DateTime)>();

		internal bool Gps = true, Network = true;
		internal double Latitude = 37.6872, Longitude = -97.3301;
		internal event Action LocationChanged;
		string camera;
		TaskCompletionSource<string> scan;

		public Device(string dataFolder)
		{
			this.dataFolder = Directory.CreateDirectory(dataFolder).FullName;
			ui = new Thread(() =>
			{
				SynchronizationContext.SetSynchronizationContext(new UiContext(this));
				foreach (var action in queue.GetConsumingEnumerable())
				{
					try { action(); }
					catch (Exception e) { lock (crashes) crashes.Add(e.ToString()); }
					finally { Interlocked.Decrement(ref pending); }
				}
			}) { IsBackground = true, Name = "main" };
			ui.Start();
		}

		// Boots the app as Android does: its data folder is HOME, the [Application] class is created and
		// its OnCreate called, then the activity marked MainLauncher = true is started.
		public void Boot(Assembly app)
		{
			Current = this;
			App = app;
			Environment.SetEnvironmentVariable("HOME", dataFolder);
			Directory.CreateDirectory(Path.Combine(dataFolder, "Documents"));
			var resource = app.GetTypes().FirstOrDefault(t => t.Name == "Resource" && !t.IsNested);
			resources = new[] { "Layout", "Id", "Drawable" }.ToDictionary(kind => kind, kind =>
				resource?.GetNestedType(kind)?.GetFields(BindingFlags.Public | BindingFlags.Static)
					.ToDictionary(f => f.Name, f => (int)f.GetValue(null)) ?? new Dictionary<string, int>());
			Invoke(() =>
			{
				var type = app.GetTypes().FirstOrDefault(t => t.IsDefined(typeof(ApplicationAttribute)));
				Application = (Application)Activator.CreateInstance(type ?? typeof(Application), IntPtr.Zero, Android.Runtime.JniHandleOwnership.DoNotTransfer);
				Application.OnCreate();
				Launch(null);
			});
			Idle();
		}

		// The activity in front (null on the home screen).
		public Activity Activity => background ? null : stack.LastOrDefault();

		// Runs one host command (see Usage) and returns its answer, after the UI thread has done the work.
		public string Command(string line)
		{
			var words = line.Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
			var name = words.FirstOrDefault() ?? "";
			var rest = words.Length > 1 ? words[1].TrimStart() : "";
			var args = rest.Split(' ', StringSplitOptions.RemoveEmptyEntries);
			string Text() => rest.Length > args[0].Length ? rest.Substring(args[0].Length + 1) : "";
			int Int(int i) => int.Parse(args[i]);
			double Number(int i) => double.Parse(args[i], CultureInfo.InvariantCulture);
			bool On() => args[0] == "on" || (args[0] == "off" ? false : throw new FormatException());
			Func<string> run;
			try
			{
				run = name switch
				{
					"screen" => Dump,
					"tap" => Tap(args[0], args.Length > 1 ? Int(1) : -1),
					"type" => On<TextView>(args[0], v => v.Text = Text()),
					"dialogtype" => On<TextView>(args[0], v => v.Text = Text(), true),
					"pick" => Pick(args[0], Int(1)),
					"slide" => Slide(args[0], Int(1)),
					"dialog" => Dialog(rest),
					"back" => Back,
					"swipe" => Swipe(args[0]),
					"drag" => Drag(args[0], Int(1), Int(2)),
					"maplongclick" => MapLongClick(new LatLng(Number(0), Number(1))),
					"scan" => Scan(rest),
					"location" => Locate(Number(0), Number(1)),
					"gps" => Switch(On(), on => Gps = on, Android.Locations.LocationManager.ProvidersChangedAction),
					"network" => Switch(On(), on => Network = on, Android.Net.ConnectivityManager.ConnectivityAction),
					"broadcast" => () => { Broadcast(rest == "boot" ? Intent.ActionBootCompleted : rest); return "ok"; },
					"notifications" => Notifications,
					"start" => () => Launch(rest == "" ? null : rest),
					"wait" => Wait(Number(0)),
					_ => throw new FormatException()
				};
			}
			catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException || e is ArgumentOutOfRangeException)
			{
				return Usage;
			}
			var output = "";
			Invoke(() => output = run());
			Idle();
			lock (crashes)
			{
				output = string.Join("\n", crashes.Select(c => "crash: " + c).Append(output));
				crashes.Clear();
			}
			return output;
		}

		const string Usage = "commands: screen | tap ID [ROW] | type ID TEXT | pick ID INDEX | slide ID VALUE | dialog BUTTON-TEXT|ITEM-INDEX"
			+ " | dialogtype ID TEXT | back | swipe left|right|up|down | drag ID FROM TO | maplongclick LAT LON | scan TEXT | location LAT LON"
			+ " | gps on|off | network on|off | broadcast boot|ACTION | notifications | start [ACTIVITY] | wait SECONDS | quit";

		public string Screen() => Command("screen");

		// Waits until the UI thread has nothing left to do.
		public void Idle()
		{
			while (Volatile.Read(ref pending) > 0)
				Thread.Sleep(5);
		}

		// Waits (UI idle, then polling) until the condition holds; false after the timeout.
		public bool WaitFor(Func<bool> condition, int milliseconds = 10000)
		{
			var end = DateTime.UtcNow.AddMilliseconds(milliseconds);
			while (true)
			{
				Idle();
				if (condition())
					return true;
				if (DateTime.UtcNow > end)
					return false;
				Thread.Sleep(50);
			}
		}

		// ---- the UI thread

		internal void Post(Action action)
		{
			Interlocked.Increment(ref pending);
			queue.Add(action);
		}

		internal void RunOnUiThread(Action action)
		{
			if (Thread.CurrentThread == ui)
				action();
			else
				Post(action);
		}

		void Invoke(Action action)
		{
			if (Thread.CurrentThread == ui)
			{
				action();
				return;
			}
			using var done = new ManualResetEventSlim();
			Post(() =>
			{
				try { action(); }
				finally { done.Set(); }
			});
			done.Wait();
		}

		class UiContext : SynchronizationContext
		{
			readonly Device device;
			internal UiContext(Device device) { this.device = device; }
			public override void Post(SendOrPostCallback d, object state) => device.Post(() => d(state));
			public override void Send(SendOrPostCallback d, object state) => device.Invoke(() => d(state));
			public override SynchronizationContext CreateCopy() => this;
		}

		// ---- resources of the app

		internal int ResourceId(string kind, string name) => resources[kind].TryGetValue(name, out var id) ? id
			: throw new InvalidOperationException("Resource." + kind + "." + name + " is missing");

		internal string ResourceName(string kind, int id) => resources[kind].FirstOrDefault(r => r.Value == id).Key;

		// ---- activities

		Activity Top => stack.LastOrDefault();

		internal void Lifecycle(Activity activity, Action<Application.IActivityLifecycleCallbacks, Activity> callback)
		{
			foreach (var c in Application.Callbacks.ToList())
				callback(c, activity);
		}

		string Launch(string activity)
		{
			if (activity == null && stack.Count > 0)
			{
				if (background)
				{
					background = false;
					Resume(Top);
				}
				return "ok";
			}
			var type = App.GetTypes().FirstOrDefault(t => typeof(Activity).IsAssignableFrom(t) &&
				(activity == null ? t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true : t.Name == activity));
			if (type == null)
				return "no activity " + activity;
			Start(type);
			return "ok";
		}

		/// <summary>
		/// An intent with no component class is not matched against any app here; it is kept in
		/// otherApp, shown in the screen dump and cleared by back, whereas Android starts a
		/// matching activity or throws ActivityNotFoundException.
		/// </summary>
		internal void StartActivity(Intent intent)
		{
			if (intent.Component == null)
				otherApp = intent;
			else
				Post(() => Start(intent.Component));
		}

		void Start(Type type)
		{
			var activity = (Activity)Activator.CreateInstance(type);
			var previous = Top;
			if (previous != null)
				Pause(previous);
			stack.Add(activity);
			background = false;
			activity.Create();
			Lifecycle(activity, (c, a) => c.OnActivityStarted(a));
			Resume(activity);
			if (previous != null)
				Lifecycle(previous, (c, a) => c.OnActivityStopped(a));
		}

		void Pause(Activity activity)
		{
			if (!activity.Resumed)
				return;
			activity.Resumed = false;
			Lifecycle(activity, (c, a) => c.OnActivityPaused(a));
		}

		void Resume(Activity activity)
		{
			activity.Resumed = true;
			activity.Resume();
			(activity as FragmentActivity)?.SupportFragmentManager.Resume();
		}

		internal void Finish(Activity activity) => Post(() =>
		{
			if (!stack.Contains(activity))
				return;
			var wasTop = activity == Top;
			Pause(activity);
			stack.Remove(activity);
			if (wasTop && Top != null && !background)
			{
				Lifecycle(Top, (c, a) => c.OnActivityStarted(a));
				Resume(Top);
			}
			Lifecycle(activity, (c, a) => c.OnActivityStopped(a));
			(activity as FragmentActivity)?.SupportFragmentManager.Destroy();
			activity.Destroy();
			lock (dialogs)
				dialogs.RemoveAll(d => d.Owner == activity);
		});

		internal bool MoveTaskToBack()
		{
			Post(() =>
			{
				if (Top != null)
				{
					Pause(Top);
					Lifecycle(Top, (c, a) => c.OnActivityStopped(a));
				}
				background = true;
			});
			return true;
		}

		// ---- services, broadcasts, notifications, preferences

		internal ComponentName StartService(Intent intent)
		{
			RunOnUiThread(() =>
			{
				if (!services.TryGetValue(intent.Component, out var service))
				{
					services[intent.Component] = service = (Service)Activator.CreateInstance(intent.Component);
					service.OnCreate();
				}
				service.OnStartCommand(intent, 0, ++startId);
			});
			return new ComponentName();
		}

		internal bool StopService(Intent intent)
		{
			var running = services.ContainsKey(intent.Component);
			RunOnUiThread(() =>
			{
				if (services.Remove(intent.Component, out var service))
					service.OnDestroy();
			});
			return running;
		}

		internal void RegisterReceiver(Context context, BroadcastReceiver receiver, string action)
		{
			lock (receivers)
				receivers.Add((context, receiver, action));
		}

		internal void UnregisterReceiver(BroadcastReceiver receiver)
		{
			lock (receivers)
				receivers.RemoveAll(r => r.Item2 == receiver);
		}

		// Delivers an intent to the registered receivers and to those the manifest declares for it.
		void Broadcast(string action)
		{
			var intent = new Intent(action);
			List<(Context, BroadcastReceiver, string)> registered;
			lock (receivers)
				registered = receivers.Where(r => r.Item3 == action).ToList();
			foreach (var (context, receiver, _) in registered)
				receiver.OnReceive(context, intent);
			foreach (var type in App.GetTypes().Where(t => t.IsDefined(typeof(BroadcastReceiverAttribute))
				&& t.GetCustomAttributes<IntentFilterAttribute>().Any(f => f.Actions.Contains(action))))
				((BroadcastReceiver)Activator.CreateInstance(type)).OnReceive(Application, intent);
		}

		internal void Notify(int id, Notification notification)
		{
			lock (notifications)
			{
				notifications.RemoveAll(n => n.Item1 == id);
				notifications.Add((id, notification));
			}
		}

		internal ISharedPreferences Preferences(string name)
		{
			lock (preferences)
			{
				if (!preferences.TryGetValue(name, out var p))
					preferences[name] = p = new SharedPreferences(Path.Combine(dataFolder, "shared_prefs", name + ".xml"));
				return p;
			}
		}

		internal void Toast(string text, int milliseconds)
		{
			lock (toasts)
				toasts.Add((text, DateTime.UtcNow.AddMilliseconds(milliseconds)));
		}

		// ---- dialogs

		internal void ShowDialog(AlertDialog dialog)
		{
			lock (dialogs)
				if (!dialogs.Contains(dialog))
					dialogs.Add(dialog);
		}

		internal void DismissDialog(AlertDialog dialog)
		{
			lock (dialogs)
				dialogs.Remove(dialog);
		}

		AlertDialog TopDialog
		{
			get
			{
				lock (dialogs)
					return dialogs.LastOrDefault(d => d.Owner == Activity || !(d.Owner is Activity));
			}
		}

		// ---- camera, GPS (read by the plugin stand-ins)

		internal Task<string> Scan()
		{
			var result = new TaskCompletionSource<string>(TaskCreationOptions.RunContinuationsAsynchronously);
			RunOnUiThread(() =>
			{
				if (camera == null)
					scan = result;
				else
					result.SetResult(camera);
				camera = null;
			});
			return result.Task;
		}

		// ---- host commands (run on the UI thread)

		Func<string> Scan(string code) => () =>
		{
			if (scan == null)
				camera = code;
			else
				scan.SetResult(code);
			scan = null;
			return "ok";
		};

		Func<string> Locate(double latitude, double longitude) => () =>
		{
			(Latitude, Longitude) = (latitude, longitude);
			LocationChanged?.Invoke();
			return "ok";
		};

		Func<string> Switch(bool on, Action<bool> set, string action) => () =>
		{
			set(on);
			Broadcast(action);
			return "ok";
		};

		static Func<string> Wait(double seconds)
		{
			Thread.Sleep(TimeSpan.FromSeconds(seconds));
			return () => "ok";
		}

		string Notifications()
		{
			lock (notifications)
				return string.Join("\n", notifications.Select(n => "#" + n.Item1 + " " + n.Item2).DefaultIfEmpty("no notifications"));
		}

		string Back()
		{
			var dialog = TopDialog;
			if (dialog != null)
			{
				if (dialog.Cancelable)
					dialog.Cancel();
			}
			else if (scan != null)
			{
				scan.SetResult(null);
				scan = null;
			}
			else if (otherApp != null)
				otherApp = null;
			else
				Activity?.OnBackPressed();
			return "ok";
		}

		Func<string> Dialog(string choice) => () =>
		{
			var dialog = TopDialog;
			if (dialog == null)
				return "no dialog";
			if (dialog.Items != null && int.TryParse(choice, out var item) && item >= 0 && item < dialog.Items.Length)
			{
				dialog.ClickItem(item);
				return "ok";
			}
			var button = Children(dialog.Buttons).OfType<Button>().FirstOrDefault(b => string.Equals(b.Text, choice, StringComparison.OrdinalIgnoreCase));
			if (button == null)
				return "no button " + choice;
			button.PerformClick();
			return "ok";
		};

		Func<string> Tap(string id, int row) => () =>
		{
			var view = Find(id, false);
			if (view == null)
				return "no view " + id;
			if (row < 0)
				Press(view);
			else if (view is AdapterView list)
			{
				var rowView = list.GetChildAt(row);
				if (rowView == null)
					return "no row " + row;
				var inner = Visible(rowView).FirstOrDefault(Tappable);
				if (inner != null)
					Press(inner);
				else
					list.PerformItemClick(row);
			}
			else
			{
				var tappables = Tappables(view).ToList();
				if (row >= tappables.Count)
					return "no row " + row;
				Press(tappables[row]);
			}
			return "ok";
		};

		static void Press(View view)
		{
			if (view is CompoundButton button)
				button.Checked = button is RadioButton || !button.Checked;
			view.PerformClick();
		}

		Func<string> Pick(string id, int index) => On<Spinner>(id, s => s.Select(index));

		Func<string> Slide(string id, int value) => On<SeekBar>(id, s => s.Progress = value);

		Func<string> On<T>(string id, Action<T> act, bool inDialog = false) where T : View => () =>
		{
			if (!(Find(id, inDialog) is T view))
				return "no " + typeof(T).Name + " " + id;
			act(view);
			return "ok";
		};

		Func<string> Swipe(string direction)
		{
			var (x1, y1, x2, y2) = direction switch
			{
				"left" => (900, 960, 100, 960),
				"right" => (100, 960, 900, 960),
				"up" => (540, 1500, 540, 300),
				"down" => (540, 300, 540, 1500),
				_ => throw new FormatException()
			};
			return () =>
			{
				var activity = Activity;
				if (activity == null)
					return "no activity";
				var target = Roots(false).SelectMany(Visible).FirstOrDefault(v => v.Touchable);
				foreach (var e in new[] { new MotionEvent(MotionEventActions.Down, x1, y1), new MotionEvent(MotionEventActions.Up, x2, y2) })
					if (target == null || !target.PerformTouch(e))
						activity.OnTouchEvent(e);
				return "ok";
			};
		}

		// A row long-pressed and dragged: Down on row FROM's centre, the long click, then Move and Up on row TO's centre.
		Func<string> Drag(string id, int from, int to) => () =>
		{
			if (!(Find(id, false) is ListView list))
				return "no ListView " + id;
			if (list.GetChildAt(from) == null)
				return "no row " + from;
			MotionEvent At(MotionEventActions action, int row) => new MotionEvent(action, 0, row * ListView.RowHeight + ListView.RowHeight / 2);
			list.OnTouchEvent(At(MotionEventActions.Down, from));
			list.PerformItemLongClick();
			list.OnTouchEvent(At(MotionEventActions.Move, to));
			list.OnTouchEvent(At(MotionEventActions.Up, to));
			return "ok";
		};

		Func<string> MapLongClick(LatLng point) => () =>
		{
			var map = Roots(false).SelectMany(Visible).OfType<MapFrame>().FirstOrDefault();
			if (map == null)
				return "no map";
			map.Map.LongClickListener?.OnMapLongClick(point);
			return "ok";
		};

		// ---- finding views on the screen

		IEnumerable<View> Roots(bool inDialog)
		{
			if (TopDialog?.View != null)
				yield return TopDialog.View;
			if (!inDialog && Activity?.Content != null)
				yield return Activity.Content;
		}

		View Find(string name, bool inDialog)
		{
			if (name == "dialog" || name == "screen")
				return name == "dialog" ? TopDialog?.View : Activity?.Content;
			return Roots(inDialog).SelectMany(Visible).FirstOrDefault(v => v.Id != 0 && ResourceName("Id", v.Id) == name);
		}

		static IEnumerable<View> Children(View view) =>
			view is ViewGroup group ? Enumerable.Range(0, group.ChildCount).Select(group.GetChildAt) : Enumerable.Empty<View>();

		static IEnumerable<View> Visible(View view) => view.Visibility != ViewStates.Visible
			? Enumerable.Empty<View>() : Children(view).SelectMany(Visible).Prepend(view);

		static bool Tappable(View view) => view.Clickable || view is CompoundButton;

		string Name(View view) => view.Id == 0 ? null : ResourceName("Id", view.Id);

		// The unnamed tappable views under a named one, as the screen numbers them.
		IEnumerable<View> Tappables(View view) => view is AdapterView ? Enumerable.Empty<View>()
			: Children(view).Where(c => c.Visibility == ViewStates.Visible && Name(c) == null)
				.SelectMany(c => Tappables(c).Prepend(c).Where(t => t != c || Tappable(c)));

		// ---- the screen

		string Dump()
		{
			var s = new StringBuilder();
			var activity = Activity;
			if (activity == null)
				return "home screen";
			s.Append("activity: " + activity.GetType().Name);
			if (activity is FragmentActivity fa && fa.SupportFragmentManager.Active.Count > 0)
				s.Append(" (" + string.Join(", ", fa.SupportFragmentManager.Active.Select(f => f.GetType().Name)) + ")");
			s.AppendLine();
			if (activity.Content != null)
				Walk(s, activity.Content, "  ", new List<View>());
			var dialog = TopDialog;
			if (dialog != null)
			{
				s.AppendLine("dialog" + (dialog.Title == null ? "" : " " + Quote(dialog.Title)));
				if (dialog.Message != null)
					s.AppendLine("  message " + Quote(dialog.Message));
				for (int i = 0; i < (dialog.Items?.Length ?? 0); i++)
					s.AppendLine("  item " + i + " " + Quote(dialog.Items[i]));
				if (dialog.View != null)
					Walk(s, dialog.View, "  ", new List<View>());
				if (dialog.Buttons.ChildCount > 0)
					s.AppendLine("  buttons " + string.Join(" ", Children(dialog.Buttons).OfType<Button>().Select(b => Quote(b.Text))));
			}
			lock (toasts)
				foreach (var (text, until) in toasts.Where(t => t.Item2 > DateTime.UtcNow))
					s.AppendLine("toast " + Quote(text));
			if (scan != null)
				s.AppendLine("camera: scanning (scan TEXT)");
			if (otherApp != null)
				s.AppendLine("other app: " + otherApp + " (back returns)");
			return s.ToString().TrimEnd();
		}

		void Walk(StringBuilder s, View view, string indent, List<View> scope)
		{
			if (view.Visibility != ViewStates.Visible)
				return;
			var name = Name(view);
			string line = null;
			if (name != null)
			{
				line = name + " " + Describe(view, true);
				scope = new List<View>();
			}
			else if (Tappable(view))
			{
				line = "[" + scope.Count + "] " + Describe(view, false);
				scope.Add(view);
			}
			else if (view is TextView { Text: not "" } || view is ImageView { Drawable: not null } || view is SeekBar || view is MapFrame)
				line = Describe(view, false);
			if (line != null)
			{
				s.AppendLine(indent + line.TrimEnd());
				indent += "  ";
			}
			if (view is AdapterView list)
			{
				for (int i = 0; i < list.ChildCount; i++)
				{
					var row = new StringBuilder();
					Walk(row, list.GetChildAt(i), "", new List<View>());
					s.AppendLine(indent + "[" + i + "] " + string.Join(" | ", row.ToString().Split('\n', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries)));
				}
			}
			else
				foreach (var child in Children(view))
					Walk(s, child, indent, scope);
		}

		string Describe(View view, bool named)
		{
			if (view is MapFrame frame)
			{
				var map = frame.Map;
				return "map" + (map.Camera == null ? "" : " camera " + map.Camera.Target + " zoom " + map.Camera.Zoom)
					+ string.Concat(map.Markers.Select(m => " marker " + Quote(m.Title + "/" + m.Snippet) + "@" + m.Position))
					+ string.Concat(map.Circles.Select(c => " circle " + c.Center + " r=" + c.Radius.ToString(CultureInfo.InvariantCulture)));
			}
			var s = new StringBuilder(named || !(view is TextView) || view is CompoundButton ? view.GetType().Name : "");
			if (view is CompoundButton button)
				s.Append(button.Checked ? " [x]" : " [ ]");
			if (view is TextView text)
				s.Append(text.Text == "" && text.Hint != null ? " hint " + Quote(text.Hint) : " " + Quote(text.Text));
			if (view is SeekBar seek)
				s.Append(" " + seek.Progress + "/" + seek.Max);
			if (view is Spinner spinner)
				s.Append(" selected " + spinner.SelectedItemPosition);
			if (view is ImageView image)
				s.Append(image.Drawable is BitmapDrawable b ? " bitmap " + b.Bitmap.Width + "x" + b.Bitmap.Height : Drawable(" src=", image.Drawable));
			s.Append(Drawable(" bg=", view.Background));
			return s.ToString().Trim();
		}

		string Drawable(string label, Drawable drawable) => drawable?.Resource > 0 ? label + (ResourceName("Drawable", drawable.Resource) ?? drawable.Resource.ToString()) : "";

		static string Quote(string text) => "\"" + text.Replace("\n", "\\n") + "\"";
	}
}
