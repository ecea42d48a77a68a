// Stand-in for Mono.Android's Android.Content: Context (system services, activities, services, receivers,
// preferences of the stand-in phone), Intent, IntentFilter, BroadcastReceiver, ISharedPreferences.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Android.App;
using Android.Graphics.Drawables;

namespace Android.Content
{
	public class Context : Java.Lang.Object
	{
		public const string AlarmService = "alarm";
		public const string ConnectivityService = "connectivity";
		public const string InputMethodService = "input_method";
		public const string LocationService = "location";
		public const string NotificationService = "notification";
		public const string WindowService = "window";

		internal Device Device { get; } = Device.Current; // the phone it runs on (a later phone is another process)

		public Context ApplicationContext => (Context)Device.Application ?? this;
		public Android.Content.Res.Resources Resources { get; } = new Android.Content.Res.Resources();

		public Java.Lang.Object GetSystemService(string name) => name switch
		{
			AlarmService => new AlarmManager(),
			ConnectivityService => new Android.Net.ConnectivityManager(),
			InputMethodService => new Android.Views.InputMethods.InputMethodManager(),
			LocationService => new Android.Locations.LocationManager(),
			NotificationService => new NotificationManager(),
			WindowService => new Android.Views.WindowManager(),
			_ => null
		};

		public Drawable GetDrawable(int id) => new Drawable(id);

		public void StartActivity(Type type) => StartActivity(new Intent(this, type));
		public void StartActivity(Intent intent) => Device.StartActivity(intent);
		public ComponentName StartService(Intent intent) => Device.StartService(intent);
		public bool StopService(Intent intent) => Device.StopService(intent);
		public Intent RegisterReceiver(BroadcastReceiver receiver, IntentFilter filter)
		{
			Device.RegisterReceiver(this, receiver, filter.Action);
			return null;
		}
		public void UnregisterReceiver(BroadcastReceiver receiver) => Device.UnregisterReceiver(receiver);

		public ISharedPreferences GetSharedPreferences(string name, FileCreationMode mode) => Device.Preferences(name);
	}

	public enum FileCreationMode { Private = 0 }

	public enum DialogButtonType { Negative = -2, Neutral = -3, Positive = -1 }

	[Flags]
	public enum ActivityFlags { PreviousIsTop = 16777216 }

	public sealed class ComponentName : Java.Lang.Object { }

	public class DialogClickEventArgs : EventArgs
	{
		public DialogClickEventArgs(int which) { Which = which; }
		public int Which { get; }
	}

	public class Intent : Java.Lang.Object
	{
		public const string ActionSend = "android.intent.action.SEND";
		public const string ExtraEmail = "android.intent.extra.EMAIL";
		public const string ExtraSubject = "android.intent.extra.SUBJECT";
		public const string ActionBootCompleted = "android.intent.action.BOOT_COMPLETED";
		public const string ActionAirplaneModeChanged = "android.intent.action.AIRPLANE_MODE";
		public const string ActionReboot = "android.intent.action.REBOOT";
		public const string ActionShutdown = "android.intent.action.ACTION_SHUTDOWN";

		internal Type Component;
		internal string Type;
		internal readonly List<string> Extras = new List<string>();

		public Intent(Context context, Type type) { Component = type; }
		public Intent(Context context, Java.Lang.Class type) { Component = type.Type; }
		public Intent(string action) { Action = action; }

		public string Action { get; }
		/// <summary>
		/// The flags are ignored in this stub; in Android SetFlags replaces the intent's flags.
		/// </summary>
		public Intent SetFlags(ActivityFlags flags) => this;
		public Intent SetType(string type) { Type = type; return this; }
		public Intent PutExtra(string name, string value) { Extras.Add(name + "=" + value); return this; }
		/// <summary>
		/// Array extras are flattened into one comma-joined string here, so they show up as
		/// name=a,b in ToString; Android keeps the string array itself in the intent's extras
		/// bundle.
		/// </summary>
		public Intent PutExtra(string name, string[] value) => PutExtra(name, string.Join(",", value));

		public override string ToString() =>
			string.Join(" ", new[] { Action ?? Component?.Name, Type == null ? null : "type=" + Type }.Concat(Extras).Where(s => s != null));
	}

	public class IntentFilter : Java.Lang.Object
	{
		internal readonly string Action;
		public IntentFilter(string action) { Action = action; }
	}

	public abstract class BroadcastReceiver : Java.Lang.Object
	{
		public abstract void OnReceive(Context context, Intent intent);
	}

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class BroadcastReceiverAttribute : Attribute { }

	public interface ISharedPreferences
	{
		string GetString(string key, string defValue);
		int GetInt(string key, int defValue);
		long GetLong(string key, long defValue);
		float GetFloat(string key, float defValue);
		bool GetBoolean(string key, bool defValue);
		ISharedPreferencesEditor Edit();
	}

	public interface ISharedPreferencesEditor
	{
		ISharedPreferencesEditor PutString(string key, string value);
		ISharedPreferencesEditor PutInt(string key, int value);
		ISharedPreferencesEditor PutLong(string key, long value);
		ISharedPreferencesEditor PutFloat(string key, float value);
		ISharedPreferencesEditor PutBoolean(string key, bool value);
		ISharedPreferencesEditor Clear();
		void Apply();
		bool Commit();
	}

	// One preferences file of the phone, kept as Android keeps it: shared_prefs/NAME.xml in the data folder.
	class SharedPreferences : Java.Lang.Object, ISharedPreferences
	{
		readonly string file;
		readonly Dictionary<string, object> values = new Dictionary<string, object>();
		// a restarted app may read the file while the old process's timers still write it
		static readonly object disk = new object();

		internal SharedPreferences(string file)
		{
			this.file = file;
			lock (disk)
			if (File.Exists(file))
				foreach (var e in XElement.Load(file).Elements())
					values[(string)e.Attribute("name")] = e.Name.LocalName switch
					{
						"string" => e.Value,
						"int" => (int)e.Attribute("value"),
						"long" => (long)e.Attribute("value"),
						"float" => (float)e.Attribute("value"),
						_ => (object)(bool)e.Attribute("value")
					};
		}

		T Get<T>(string key, T defValue)
		{
			lock (values)
				return values.TryGetValue(key, out var v) ? (T)v : defValue;
		}

		public string GetString(string key, string defValue) => Get(key, defValue);
		public int GetInt(string key, int defValue) => Get(key, defValue);
		public long GetLong(string key, long defValue) => Get(key, defValue);
		public float GetFloat(string key, float defValue) => Get(key, defValue);
		public bool GetBoolean(string key, bool defValue) => Get(key, defValue);
		public ISharedPreferencesEditor Edit() => new Editor(this);

		void Write(bool clear, Dictionary<string, object> changes)
		{
			lock (values)
			{
				if (clear)
					values.Clear();
				foreach (var c in changes)
					if (c.Value == null)
						values.Remove(c.Key);
					else
						values[c.Key] = c.Value;
				Directory.CreateDirectory(Path.GetDirectoryName(file));
				lock (disk)
				new XElement("map", values.Select(v => v.Value is string s
					? new XElement("string", new XAttribute("name", v.Key), s)
					: new XElement(v.Value switch { int => "int", long => "long", float => "float", _ => "boolean" },
						new XAttribute("name", v.Key), new XAttribute("value", v.Value)))).Save(file);
			}
		}

		class Editor : Java.Lang.Object, ISharedPreferencesEditor
		{
			readonly SharedPreferences owner;
			readonly Dictionary<string, object> changes = new Dictionary<string, object>();
			bool clear;

			internal Editor(SharedPreferences owner) { this.owner = owner; }

			ISharedPreferencesEditor Put(string key, object value)
			{
				lock (changes)
					changes[key] = value;
				return this;
			}

			public ISharedPreferencesEditor PutString(string key, string value) => Put(key, value);
			public ISharedPreferencesEditor PutInt(string key, int value) => Put(key, value);
			public ISharedPreferencesEditor PutLong(string key, long value) => Put(key, value);
			public ISharedPreferencesEditor PutFloat(string key, float value) => Put(key, value);
			public ISharedPreferencesEditor PutBoolean(string key, bool value) => Put(key, value);
			public ISharedPreferencesEditor Clear() { clear = true; return this; }
			/// <summary>
			/// Apply writes the file synchronously here, exactly as Commit does; in Android, Apply
			/// updates the in-memory values at once and writes to disk in the background without
			/// reporting failure.
			/// </summary>
			public void Apply() => Commit();

			public bool Commit()
			{
				lock (changes)
				{
					owner.Write(clear, changes);
					changes.Clear();
					clear = false;
				}
				// Returns true or lets the write's exception propagate; Android's Commit instead
				// returns false when the write to disk fails.
				return true;
			}
		}
	}
}
