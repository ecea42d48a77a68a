/*
 * Reacts to system broadcasts about boot, airplane mode, reboot, shutdown, connectivity and
 * location providers by starting or stopping the geolocation services through MainApplication. On
 * boot it checks the "geolocation_checkbox" preference and whether the GPS provider is on. All
 * other handling runs only when the receiving context's class is GeofenceBroadcastService, which
 * registers this receiver in code.
 */
using System;

using Android.App;
using Android.Content;

using Android.Locations;
using Android.Net;

namespace EcoManageAndroid.Geo
{
    [BroadcastReceiver]
    [IntentFilter(new string[] {Intent.ActionBootCompleted, Intent.ActionAirplaneModeChanged, Intent.ActionReboot,
        ConnectivityManager.ConnectivityAction, LocationManager.ProvidersChangedAction, Intent.ActionShutdown})]
    public class GeofenceBroadcastReceiver : BroadcastReceiver
    {
        public override void OnReceive(Context context, Intent intent)
        {

            // Simple Java class name of the context that delivered the broadcast; it gates the
            // second block below.
            string receiverName = context.Class.SimpleName;

            if (intent.Action == Intent.ActionBootCompleted)
            {
                LocationManager service = (LocationManager)context.GetSystemService(Context.LocationService);
                bool isEnabled = service.IsProviderEnabled(LocationManager.GpsProvider);

                // With the preference on, the broadcast service starts even when GPS is off;
                // startService below also needs GPS enabled.
                if (EcoManageLibs.Initializer.uipreferenceHandler.getBool("geolocation_checkbox"))
                {
                    MainApplication.startBroadcastService();
                }

                if (isEnabled && EcoManageLibs.Initializer.uipreferenceHandler.getBool("geolocation_checkbox"))
                {
                    MainApplication.startService();
                }
            }

            // Within this branch any handled broadcast re-checks GPS: the service starts when GPS
            // is on and the preference allows it, and stops when GPS is off.
            if (receiverName == "GeofenceBroadcastService")
            {
                LocationManager service = (LocationManager)context.GetSystemService(Context.LocationService);
                bool isEnabled = service.IsProviderEnabled(LocationManager.GpsProvider);

                if (isEnabled)
                {
                    if (EcoManageLibs.Initializer.uipreferenceHandler.getBool("geolocation_checkbox"))
                    {
                        MainApplication.startService();
                    }
                }
                else
                {
                    MainApplication.stopService(false);
                }



                // The pending-connection flag is cleared only by a connectivity change that finds
                // the flag set and the network available.
                if (intent.Action == ConnectivityManager.ConnectivityAction && MainApplication.hasPendingConnection
                    && MainApplication.isNetworkAvailable())
                {
                    MainApplication.hasPendingConnection = false;
                }

                if (intent.Action == Intent.ActionReboot || intent.Action == Intent.ActionShutdown)
                {
                    MainApplication.stopService(false);
                }
            }
        }
    }
}
