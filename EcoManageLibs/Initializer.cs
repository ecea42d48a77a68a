/*
 * Keeps library-wide static references to the platform's UI implementations, the backend handler
 * instances and the local SQL setup, so any class can reach them through Initializer. Startup is a
 * sequence of separate calls: initializeSQL runs a caller-supplied action and then creates the
 * tables, initializeInterfaces and the single-purpose initialize methods store UI implementations,
 * and initializeBackend builds the handlers. Nothing here checks that a field was set before it is
 * used, so code such as BaseConnectionHandler.stopLoading, which reads uiverificationLooper and
 * roomHandler, depends on those calls having run first. resetDatabases deletes and then recreates
 * the same table set that startup creates.
 */
using System;
using CrossSQL;
using EcoManageLibs.Backend;
using EcoManageLibs.UIInterfaces;

namespace EcoManageLibs
{
    public class Initializer
    {
        // CrossSQL interface
        public static SQLActions sqlActions;
        public static SQLActions2 sqlActions2;

        //UI interfaces
        public static IUIDialogHandler uidialogHandler;
        public static IUIPreferenceHandler uipreferenceHandler;
        public static IUIRoomHandler uiroomHandler;
        public static IUIDeviceHandler uideviceHandler;
        public static IUIUsersHandler uiusersHandler;
        /// <summary>
        /// No initialize method in this class assigns this field, so it stays null until something
        /// assigns the public field directly.
        /// </summary>
        public static GeolocationInterfaces.IGeolocationHandler igeolocationHandler;
        public static Frontend.IPlatformMethods iplatformMethods;
        public static IUINotificationsHandler uinotificationHandler;
        public static IUISettingsHandler uisettingsHandler;
        public static IUIQRScanner uiqrScanner;
        public static IUIQRCodeViewHandler uiqrCodeViewHandler;
        public static IUIVerificationLooper uiverificationLooper;
        public static IUIThermostatBindHandler uithermostatBindHandler;
        public static IUILocationHandler uilocationHandler;
        public static IUIDevicesViewHandler uidevicesViewHandler;
        public static IUIEsenseHandler uiEsenseHandler;

        // Backend handlers
        public static DeviceHandler deviceHandler;
        public static RoomHandler roomHandler;
        public static UserHandler userHandler;
        public static NotificationHandler notificationHandler;
        public static SettingsHandler settingsHandler;
        public static ShadowProfileHandler shadowProfileHandler;
        public static WelcomeHandler welcomeHandler;
        public static QRCodeViewHandler qrCodeViewHandler;
        public static DevicesViewHandler devicesViewHandler;
        public static EsenseHandler eSenseHandler;

        /// <summary>
        /// Creates twenty tables, nine through SQLActions and eleven through SQLActions2;
        /// deleteDatabases lists the same tables in the same order, so a new table must be added to
        /// both lists or resetDatabases will miss it in one of its two steps.
        /// </summary>
        static void createDatabases(){
            SQLActions.createTable<CrossSQL.SQLTables.GeofenceData>();
            SQLActions.createTable<CrossSQL.SQLTables.KeyRoomDeviceData>();
            SQLActions.createTable<CrossSQL.SQLTables.KeyRoomPropertyData>();
            SQLActions.createTable<CrossSQL.SQLTables.KeyHVACConfig>();
            SQLActions.createTable<CrossSQL.SQLTables.KeyProfile>();
            SQLActions.createTable<CrossSQL.SQLTables.UsersForKey>();
            SQLActions.createTable<CrossSQL.SQLTables.ShadowProfiles>();
            SQLActions.createTable<CrossSQL.SQLTables.KeyRoomEcoDeviceData>();
            SQLActions.createTable<CrossSQL.SQLTables.MobilePropertyData>();
            SQLActions2.createTable<CrossSQL.SQLTables.RoomLocationData>();
            SQLActions2.createTable<CrossSQL.SQLTables.RoomLocationAddress>();
            SQLActions2.createTable<CrossSQL.SQLTables.WifiLocationData>();
            SQLActions2.createTable<CrossSQL.SQLTables.KeyHashStore>();
            SQLActions2.createTable<CrossSQL.SQLTables.KeyChainBackup>();
            SQLActions2.createTable<CrossSQL.SQLTables.LastGeoStatus>();
            SQLActions2.createTable<CrossSQL.SQLTables.DeviceGroup>();
            SQLActions2.createTable<CrossSQL.SQLTables.DeviceGroupDevice>();
            SQLActions2.createTable<CrossSQL.SQLTables.ThermostatNameOverride>();
            SQLActions2.createTable<CrossSQL.SQLTables.SwitchNameOverride>();
            SQLActions2.createTable<CrossSQL.SQLTables.OutletNameOverride>();
        }

        /// <summary>
        /// The action runs before any table is created, so whatever it sets up for the SQL layer is
        /// in place when the createTable calls run; a null action throws on invocation before
        /// createDatabases is reached.
        /// </summary>
        public static void initializeSQL(Action action){
            action();
            createDatabases();
        }

        /// <summary>
        /// Private and called only from resetDatabases; it walks the same two lists as
        /// createDatabases, SQLActions tables first, then SQLActions2.
        /// </summary>
        static void deleteDatabases(){
            SQLActions.deleteTable<CrossSQL.SQLTables.GeofenceData>();
            SQLActions.deleteTable<CrossSQL.SQLTables.KeyRoomDeviceData>();
            SQLActions.deleteTable<CrossSQL.SQLTables.KeyRoomPropertyData>();
            SQLActions.deleteTable<CrossSQL.SQLTables.KeyHVACConfig>();
            SQLActions.deleteTable<CrossSQL.SQLTables.KeyProfile>();
            SQLActions.deleteTable<CrossSQL.SQLTables.UsersForKey>();
            SQLActions.deleteTable<CrossSQL.SQLTables.ShadowProfiles>();
            SQLActions.deleteTable<CrossSQL.SQLTables.KeyRoomEcoDeviceData>();
            SQLActions.deleteTable<CrossSQL.SQLTables.MobilePropertyData>();
            SQLActions2.deleteTable<CrossSQL.SQLTables.RoomLocationData>();
            SQLActions2.deleteTable<CrossSQL.SQLTables.RoomLocationAddress>();
            SQLActions2.deleteTable<CrossSQL.SQLTables.WifiLocationData>();
            SQLActions2.deleteTable<CrossSQL.SQLTables.KeyHashStore>();
            SQLActions2.deleteTable<CrossSQL.SQLTables.KeyChainBackup>();
            SQLActions2.deleteTable<CrossSQL.SQLTables.LastGeoStatus>();
            SQLActions2.deleteTable<CrossSQL.SQLTables.DeviceGroup>();
            SQLActions2.deleteTable<CrossSQL.SQLTables.DeviceGroupDevice>();
            SQLActions2.deleteTable<CrossSQL.SQLTables.ThermostatNameOverride>();
            SQLActions2.deleteTable<CrossSQL.SQLTables.SwitchNameOverride>();
            SQLActions2.deleteTable<CrossSQL.SQLTables.OutletNameOverride>();

        }

        /// <summary>
        /// Deletion has to come first: running createDatabases alone would not remove the existing
        /// tables, and deleting last would leave the app with none.
        /// </summary>
        public static void resetDatabases(){
            deleteDatabases();
            createDatabases();
        }

        /// <summary>
        /// Sets three fields in one call; the dialog handler can later be swapped alone through
        /// initializeDialogHandler without touching the preference handler or platform methods.
        /// </summary>
        public static void initializeInterfaces(IUIDialogHandler dHandler, IUIPreferenceHandler pHandler, Frontend.IPlatformMethods pMethods)
        {
            uidialogHandler = dHandler;
            uipreferenceHandler = pHandler;
            iplatformMethods = pMethods;
        }

        public static void initializeDialogHandler(IUIDialogHandler dHandler)
        {
            uidialogHandler = dHandler;
        }

        /// <summary>
        /// Like each single-field initializer below, this overwrites the static reference, so the
        /// last call wins and every caller in the library sees the replacement.
        /// </summary>
        public static void initializeRoomHandler(IUIRoomHandler rHandler){
            uiroomHandler = rHandler;
        }

        public static void initializeDeviceHandler(IUIDeviceHandler dHandler)
        {
            uideviceHandler = dHandler;
        }

        public static void initializeUserHandler(IUIUsersHandler uHandler){
            uiusersHandler = uHandler;
        }

        public static void initializeNotificationHandler(IUINotificationsHandler nHandler){
            uinotificationHandler = nHandler;
        }

        public static void initializeSettingsHandler(IUISettingsHandler sHandler){
            uisettingsHandler = sHandler;
        }

        public static void initializeQRScanner(IUIQRScanner qScanner){
            uiqrScanner = qScanner;
        }

        public static void initializeVerificationLooper(IUIVerificationLooper vLooper){
            uiverificationLooper = vLooper;
        }

        public static void initializeThermostatBinder(IUIThermostatBindHandler tHandler){
            uithermostatBindHandler = tHandler;
        }

        public static void initializeLocationHandler(IUILocationHandler lHandler){
            uilocationHandler = lHandler;
        }

        public static void initializeQRCodeViewHandler(IUIQRCodeViewHandler qHandler){
            uiqrCodeViewHandler = qHandler;
        }

        public static void initializeDevicesViewHandler(IUIDevicesViewHandler dHandler){
            uidevicesViewHandler = dHandler;
        }

        /// <summary>
        /// Despite the View in its name, this sets uiEsenseHandler, which is separate from the
        /// backend eSenseHandler built by initializeBackend.
        /// </summary>
        public static void initializeEsenseViewHandler(IUIEsenseHandler eHandler){
            uiEsenseHandler = eHandler;
        }

        /// <summary>
        /// Each call constructs new instances and overwrites the fields, so a second call drops
        /// whatever state the earlier handlers held. Constructors run in the listed order; if one
        /// reads another Initializer handler, it sees only those assigned above it, so roomHandler
        /// exists when WelcomeHandler is constructed but qrCodeViewHandler does not yet.
        /// </summary>
        public static void initializeBackend()
        {
            deviceHandler = new DeviceHandler();
            roomHandler = new RoomHandler();
            userHandler = new UserHandler();
            notificationHandler = new NotificationHandler();
            settingsHandler = new SettingsHandler();
            welcomeHandler = new WelcomeHandler();
            shadowProfileHandler = new ShadowProfileHandler();
            qrCodeViewHandler = new QRCodeViewHandler();
            devicesViewHandler = new DevicesViewHandler();
            eSenseHandler = new EsenseHandler();
        }
    }
}
