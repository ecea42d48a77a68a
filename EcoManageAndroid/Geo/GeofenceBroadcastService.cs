/*
 * A started service that cannot be bound. It keeps a GeofenceBroadcastReceiver registered in code,
 * using the same six actions the receiver's manifest filter lists, and unregisters it on destroy.
 * Because the receiver is registered with this service as its context, broadcasts reach the
 * receiver's service-only branch.
 */
using Android.App;

using Android.Content;
using Android.OS;
using Android.Util;
using Android.Locations;
using Android.Net;

using Geofence.Plugin;
using Geofence.Plugin.Abstractions;

using ZalvaDor;
using CrossSQL.SQLTables;
using ZalvaDor.MobileRoomViewModels;
using CrossSQL;
using ZalvaDor.JSONObjects;


namespace EcoManageAndroid.Geo
{
    [Service]
    public class GeofenceBroadcastService : Service
    {
        GeofenceBroadcastReceiver receiver;

        public override void OnCreate()
        {
            base.OnCreate();

            // Register receiver programmatically since it's more likely to pick up changes
            receiver = new GeofenceBroadcastReceiver();

            // One filter per action. Each call registers the same receiver instance, and the
            // single UnregisterReceiver in OnDestroy removes all of them.
            RegisterReceiver(receiver, new IntentFilter(Intent.ActionBootCompleted));
            RegisterReceiver(receiver, new IntentFilter(LocationManager.ProvidersChangedAction));
            RegisterReceiver(receiver, new IntentFilter(Intent.ActionAirplaneModeChanged));
            RegisterReceiver(receiver, new IntentFilter(Intent.ActionReboot));
            RegisterReceiver(receiver, new IntentFilter(ConnectivityManager.ConnectivityAction));
            RegisterReceiver(receiver, new IntentFilter(Intent.ActionShutdown));
        }

        public override void OnDestroy()
        {
            base.OnDestroy();

            // Unregister BroadcastReceiver when app is destroyed.
            UnregisterReceiver(receiver);
        }
        

        public override StartCommandResult OnStartCommand(Intent intent, StartCommandFlags flags, int startId)
        {
            // Sticky asks the system to recreate the service after it is killed, which registers
            // the receiver again.
            return StartCommandResult.Sticky;
        }

        public override IBinder OnBind(Intent intent)
        {
            // Returning null means clients cannot bind to this service.
            return null;
        }
    }
}
