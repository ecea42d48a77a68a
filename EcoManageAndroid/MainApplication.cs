/*
 * Ties the Android app to the shared EcoManage library: on process start it sets up shared
 * preferences, the SQL databases and geofencing, and registers itself as the library's preference
 * handler. Static fields hold the application context and instance, so the static service, network
 * and preference helpers work only after OnCreate has run. Activity lifecycle callbacks keep
 * CrossCurrentActivity pointed at the activity in front, and every dialog and toast method opens
 * on that activity. Preference calls are forwarded to AbstractPreferences, whose store the nested
 * Preferences class assigns. The geofence services are started and stopped through explicit
 * intents, and any alarm built on the same service intent is cancelled.
 */
using System;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Net;
using Android.Runtime;
using System.Runtime;
using static Android.Gms.Maps.GoogleMap;
using EcoManageLibs;
using EcoManageAndroid.Geo;
using ZalvaDor;
using CrossSQL;
using CrossSQL.Android;
using Preferences = EcoManageAndroid.Preferences;
using System.Linq;
using System.IO;
using CrossSQL.SQLTables;

namespace EcoManageAndroid
{
	[Application]
	public class MainApplication : Application, Application.IActivityLifecycleCallbacks, EcoManageLibs.UIInterfaces.IUIPreferenceHandler, ConnectionHandler,
		EcoManageLibs.UIInterfaces.IUIDialogHandler, EcoManageLibs.Frontend.IPlatformMethods, EcoManageLibs.GeolocationInterfaces.IGeolocationHandler
	{
		/// <summary>
		/// Assigned in OnCreate; the static helpers below read it, so calling them earlier throws a
		/// NullReferenceException.
		/// </summary>
		public static Context AppContext;
        public static MainApplication app;
		public static string keyHash = "YOUR_KEY_HASH";
		public static bool hasPendingConnection = false;
        public static bool isInRegion = true;
        public static bool serviceIsRunning = false;
        public static Android.App.Activity currentlyActiveActivity;

        public MainApplication(IntPtr handle, Android.Runtime.JniHandleOwnership transer)
          : base(handle, transer)
        {
        }

        /// <summary>
        /// Callbacks are registered before any activity exists, and AppContext and app are set
        /// before reInitialize, which passes app to the preference and library setup.
        /// </summary>
        public override void OnCreate()
        {
            base.OnCreate();
            RegisterActivityLifecycleCallbacks(this);
            AppContext = this.ApplicationContext;
            app = this;
            reInitialize();
            Geofence.Plugin.CrossGeofence.Initialize<GeofenceListener>();
        }

        /// <summary>
        /// The preference store is assigned first. The lambda creates both SQL initializers and
        /// opens both database layers on the same file in the Personal folder. The handler is
        /// assigned after initializeSQL returns.
        /// </summary>
        public static void reInitialize()
        {
            Preferences.setPreferences(app);
            EcoManageLibs.Initializer.initializeSQL(() =>
            {
                EcoManageLibs.Initializer.sqlActions = new SQLInitializer();
                EcoManageLibs.Initializer.sqlActions2 = new SQLInitializer2();

                SQLActions.createDatabase(Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal), "EcoManageDatabase.db3"));
                SQLActions2.createDatabase(Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal), "EcoManageDatabase.db3"));
            });
            EcoManageLibs.Initializer.uipreferenceHandler = app;
        }

		public override void OnTerminate()
		{
			base.OnTerminate();
			UnregisterActivityLifecycleCallbacks(this);
		}

		/// <summary>
		/// Created, started and resumed each record the activity, so currentActivity follows the
		/// activity in front. The other callbacks have nothing to do.
		/// </summary>
		public void OnActivityCreated(Android.App.Activity activity, Bundle savedInstanceState)
		{
			Plugin.CurrentActivity.CrossCurrentActivity.Current.Activity = activity;
		}

		public void OnActivityDestroyed(Android.App.Activity activity)
		{
		}

		public void OnActivityPaused(Android.App.Activity activity)
		{
		}

		public void OnActivityResumed(Android.App.Activity activity)
		{
			Plugin.CurrentActivity.CrossCurrentActivity.Current.Activity = activity;
		}

		public void OnActivitySaveInstanceState(Android.App.Activity activity, Bundle outState)
		{
		}

		public void OnActivityStarted(Android.App.Activity activity)
		{
			Plugin.CurrentActivity.CrossCurrentActivity.Current.Activity = activity;
		}

		public void OnActivityStopped(Android.App.Activity activity)
		{
		}

        /// <summary>
        /// The serviceIsRunning flag makes repeated calls start the service only once. From KitKat
        /// onward, a PendingIntent with request code 0 on the same service intent matches any alarm
        /// scheduled for that service, and Cancel removes it.
        /// </summary>
        public static void startService()
        {
            if (!serviceIsRunning)
            {
                serviceIsRunning = true;
                AppContext.StartService(new Intent(AppContext, typeof(GeofenceService)));

                if (Android.OS.Build.VERSION.SdkInt >= BuildVersionCodes.Kitkat)
                {
                    var alarmIntent = PendingIntent.GetService(AppContext, 0, new Intent(AppContext, typeof(GeofenceService)), 0);
                    AlarmManager manager = (AlarmManager)AppContext.GetSystemService(Context.AlarmService);
                    manager.Cancel(alarmIntent);
                }
            }
        }
        /// <summary>
        /// Unlike startService, this has no running flag, so every call sends another start intent.
        /// </summary>
        public static void startBroadcastService()
        {
                AppContext.StartService(new Intent(AppContext, typeof(GeofenceBroadcastService)));

                if (Android.OS.Build.VERSION.SdkInt >= BuildVersionCodes.Kitkat)
                {
                    var alarmIntent = PendingIntent.GetService(AppContext, 0, new Intent(AppContext, typeof(GeofenceBroadcastService)), 0);
                    AlarmManager manager = (AlarmManager)AppContext.GetSystemService(Context.AlarmService);
                    manager.Cancel(alarmIntent);
                }
        }

        /// <summary>
        /// Unless isRestarting is true, and only when KeyHashStore has at least one row, every
        /// stored room is set to "Unknown", because geofence events stop once the service is down.
        /// For example, with 3 KeyRoomPropertyData rows and 1 key row, setStatus runs 3 times. With
        /// no key rows, no status changes.
        /// </summary>
        public static void stopService(bool isRestarting = false)
        {
                AppContext.StopService(new Intent(AppContext, typeof(GeofenceService)));


                if (Android.OS.Build.VERSION.SdkInt >= BuildVersionCodes.Kitkat)
                {
                    var alarmIntent = PendingIntent.GetService(AppContext, 0, new Intent(AppContext, typeof(GeofenceService)), 0);
                    AlarmManager manager = (AlarmManager)AppContext.GetSystemService(Context.AlarmService);
                    manager.Cancel(alarmIntent);
                }

                if (!isRestarting && SQLActions2.query<KeyHashStore>("SELECT * FROM KeyHashStore").ToArray().Length != 0)
                {
                    var rooms = SQLActions.query<KeyRoomPropertyData>("SELECT * FROM KeyRoomPropertyData").ToArray();
                    foreach (var room in rooms)
                    {
                        GeofenceListener.setStatus("Unknown",room.SESInfoID,room.RoomID, null);
                    }
                }
        }

        public static void stopBroadcastService()
        {

            AppContext.StopService(new Intent(AppContext, typeof(GeofenceBroadcastService)));


            if (Android.OS.Build.VERSION.SdkInt >= BuildVersionCodes.Kitkat)
            {
                var alarmIntent = PendingIntent.GetService(AppContext, 0, new Intent(AppContext, typeof(GeofenceBroadcastService)), 0);
                AlarmManager manager = (AlarmManager)AppContext.GetSystemService(Context.AlarmService);
                manager.Cancel(alarmIntent);
            }

        }

        /// <summary>
        /// ActiveNetworkInfo is null when there is no default network, so this returns false both
        /// then and when a network exists but is not connected.
        /// </summary>
        public static bool isNetworkAvailable()
        {
            ConnectivityManager connectivityManager
                  = (ConnectivityManager)AppContext.GetSystemService(ConnectivityService);
            NetworkInfo activeNetworkInfo = connectivityManager.ActiveNetworkInfo;
            return activeNetworkInfo != null && activeNetworkInfo.IsConnected;
        }

        /// <summary>
        /// Always reads as an empty string. Assigned values are discarded.
        /// </summary>
        public string ErrorMessage { get { return ""; }set { } }

        public void handleConnectionFinished(Connection connection)
        {
            
        }

        public void showLoading()
        {
           
        }

        public void stopLoading()
        {
           
        }

        /// <summary>
        /// Get and set calls pass straight to AbstractPreferences, so they depend on
        /// Preferences.setPreferences having run in reInitialize.
        /// </summary>
        public bool getBool(string key)
        {
            return AndroidLibs.AbstractPreferences.getBool(key);
        }

        public string getString(string key)
        {
            return AndroidLibs.AbstractPreferences.getString(key);
        }

        public void setBool(string key, bool value)
        {
            AndroidLibs.AbstractPreferences.setBool(key, value);
        }

        public void setString(string key, string value)
        {
            AndroidLibs.AbstractPreferences.setString(key, value);
        }

        public int getInt(string key)
        {
            return AndroidLibs.AbstractPreferences.getInt(key);
        }

        public void setInt(string key, int value)
        {
            AndroidLibs.AbstractPreferences.setInt(key, value);
        }

        // Dialogs open over the activity in front.
        static Android.App.Activity currentActivity => Plugin.CurrentActivity.CrossCurrentActivity.Current.Activity;

        /// <summary>
        /// Uses "OK" as the button text. afterClick is optional because the click handler invokes
        /// it null-safely.
        /// </summary>
        public void message(string title, string message, bool cancelable = false, Action afterClick = null)
        {
            this.message(title, message, "OK", cancelable, afterClick);
        }

        public void message(string title, string message, string button, bool cancelable = false, Action afterClick = null)
        {
            AndroidLibs.AndroidMethods.message(title, message, button, currentActivity, (s, e) => afterClick?.Invoke(), cancelable);
        }

        /// <summary>
        /// ToastTime.Long maps to ToastLength.Long and any other value to Short. RunOnUiThread lets
        /// callers on background threads show a toast.
        /// </summary>
        public void makeToast(string toast, EcoManageLibs.UIInterfaces.ToastTime length = EcoManageLibs.UIInterfaces.ToastTime.Short)
        {
            currentActivity.RunOnUiThread(() => Android.Widget.Toast.MakeText(currentActivity, toast, length == EcoManageLibs.UIInterfaces.ToastTime.Long ? Android.Widget.ToastLength.Long : Android.Widget.ToastLength.Short).Show());
        }

        /// <summary>
        /// button2 is passed before button1, while the handlers follow in button1, button2 order.
        /// onButton1Click is called without a null check, so it must be given.
        /// </summary>
        public void createConfirmDialog(string title, string message, string button1, string button2, Action onButton1Click, Action onButton2Click = null, bool cancelable = false)
        {
            AndroidLibs.DialogBuilder.createConfirmDialog(currentActivity, title, message, button2, button1, (s, e) => onButton1Click(), (s, e) => onButton2Click?.Invoke(), cancelable);
        }

        // DialogBuilder puts its neutralButton text on the negative button and the reverse, each with its own handler.
        public void createConfirmDialog(string title, string message, string button1, string button2, string button3, Action onButton1Click, Action onButton2Click, Action onButton3Click = null, bool cancelable = false)
        {
            currentActivity.RunOnUiThread(() => AndroidLibs.DialogBuilder.createConfirmDialog(currentActivity, title, message, button3, button1, button2,
                (s, e) => onButton3Click?.Invoke(), (s, e) => onButton1Click(), (s, e) => onButton2Click(), cancelable));
        }

        public void createCheckboxDialog(string[] titles, string title, string button1, string button2, string button3, Action<int> onButton2Click = null, Action<int> onButton3Click = null)
        {
            AndroidLibs.DialogBuilder.createCheckBoxDialog(currentActivity, titles, title, button1, button2, button3, onButton2Click, onButton3Click);
        }

        /// <summary>
        /// input must be an Android View. textInputs must be an EditText array at runtime, not just
        /// an object array holding EditText items, or the cast throws InvalidCastException. button2
        /// is passed before button1.
        /// </summary>
        public void createDialog(string title, string button1, string button2, object input, object[] textInputs, Action onButton1Click)
        {
            currentActivity.RunOnUiThread(() => AndroidLibs.DialogBuilder.createDialog(currentActivity, title, button2, button1, (Android.Views.View)input, (Android.Widget.EditText[])textInputs, (s, e) => onButton1Click()));
        }

        public string getDeviceType()
        {
            return "Android";
        }

        /// <summary>
        /// Shows the non-cancelable message dialog only when isNetworkAvailable returns false.
        /// </summary>
        public void checkNetworkConnection()
        {
            if (!isNetworkAvailable())
                message("No Connection", "Please check your network connection.");
        }

        public void createHash()
        {
            EcoManageLibs.Initializer.roomHandler.createHash();
        }

        /// <summary>
        /// Encodes the text as UTF-8 and returns its 32-byte SHA-256 digest. For example, "abc"
        /// becomes 3 bytes, then a 32-byte hash. Equal strings always give equal hashes.
        /// </summary>
        public byte[] computeHash(string text)
        {
            return System.Security.Cryptography.SHA256.HashData(System.Text.Encoding.UTF8.GetBytes(text));
        }

        /// <summary>
        /// Asks the Geocoder for at most one match and uses the first. It returns null when nothing
        /// matches.
        /// </summary>
        public RoomLocationData getLatLonFromAddress(string address)
        {
            var found = new Android.Locations.Geocoder(this, Java.Util.Locale.Default).GetFromLocationName(address, 1);
            return found.Count == 0 ? null : new RoomLocationData { Latitude = found[0].Latitude, Longitude = found[0].Longitude };
        }
    }

    public class Preferences : AndroidLibs.AbstractPreferences
    {
        /// <summary>
        /// Opens a private SharedPreferences file and stores it on AbstractPreferences, where the
        /// getters and setters above read and write it.
        /// </summary>
        public static void setPreferences(Context context)
        {
            AndroidLibs.AbstractPreferences.preferences = context.GetSharedPreferences("com.zendavio.EcoControl.service", FileCreationMode.Private);
        }

        /// <summary>
        /// Does nothing if setPreferences has not run. Otherwise it removes every key, and Commit
        /// writes the change synchronously.
        /// </summary>
        public static void resetPreferences()
        {
            if (AndroidLibs.AbstractPreferences.preferences != null)
            { AndroidLibs.AbstractPreferences.preferences.Edit().Clear().Commit(); }
        }
    }
}
