/*
 * Process-wide state for the app: credentials, API keys, the current property, device and room,
 * and the last deserialized response of each request type. Every field is static, so all Session
 * instances and all view models read and write one shared copy. The view models in this code set
 * the matching response field to null before sending a request.
 */
using ZalvaDor.JSONObjects;

namespace ZalvaDor {
    public class Session
    {
        public static int deviceType;

        public static string username;
        public static string alratiaUsername;

        /// <summary>
        /// Set by LoginViewModel.logInClicked exactly as typed. The Alratia login stores a username
        /// but no password.
        /// </summary>
        public static string password;
        public static string alratiaPassword;

        /// <summary>
        /// Copied from a successful createUserKey response in receiveApiKey. attemptLogin sends
        /// nothing while this is null.
        /// </summary>
        public static string apiKey;
        public static string alratiaApiKey;

        public static int propertyID;
        public static string propertyName;

        public static int deviceID;
        public static string deviceName;

        public static bool offlineMode;
        public static bool ignoreAxxessDevices;
        public static bool detailedErrors;

        public static int roomID;
        public static string roomName;

        /// <summary>
        /// Goes into every session-based command query string. The two characters that start eight
        /// from the end decide which response type selectDevice requests.
        /// </summary>
        public static string macAddress;
        /// <summary>
        /// Set by commandCallback from the send response, and 0 when no ID was found.
        /// </summary>
        public static long commandQueueID;

        /// <summary>
        /// Values 1 to 7 select Profile1 to Profile7 in Commands.getActiveProfile; any other value
        /// yields default(Profile).
        /// </summary>
        public static int activeProfile;

        public static int localRoomID;
        public static int localInventoryID;
        public static int localDeviceID;

        public static MessageObject jsonMessage;
        public static CreateUserKey jsonCreateUserKey;
        public static GetAllNTSEChildren jsonGetAllNTSEChildren;
        public static GetAllNTSEChildrenSV jsonGetAllNTSEChildrenSV;
        public static SmartEnergyDevice jsonSmartEnergyDevice;
        public static GetDeviceAndEMS jsonGetDeviceAndEMS;
        public static CommandResponses jsonCommandResponses;
        public static CommandQueues jsonCommandQueues;
        public static Tickets jsonTickets;
        public static GetPerformance jsonGetPerformance;
        public static GetWeatherData jsonGetWeatherData;
        public static GetCoordinator jsonGetCoordinator;
        public static GetDevicesOffline jsonGetDevicesOffline;
        public static TSEGS jsonTSEGS;
        public static SuccessOnly jsonSuccess;
        public static Rooms jsonRooms;
        public static InventoryItems jsonInventoryItems;
        public static RoomDevices jsonRoomDevices;
        public static SiteVisits jsonSiteVisits;
        public static SEDeviceInserts jsonSEDeviceInserts;
        public static AttachedDeviceInserts jsonAttachedDeviceInserts;
        public static RoomInserts jsonRoomInserts;
        public static ConsolePropertiesInGroup jsonConsolePropertiesInGroup;
        public static InstallerTaskLists jsonInstallerTaskLists;
        public static InstallerTaskTypes jsonInstallerTaskTypes;
        public static InstallerTaskJoins jsonInstallerTaskJoins;
        public static CommandResponseTotalCount jsonCommandResponseTotalCount;
        public static CommandResponse jsonCommandResponseAffectedRows;
        public static EcoDevices jsonEcoDevices;

        /// <summary>
        /// Raw response text that commandCallback scans for CommandQueueID.
        /// </summary>
        public static string jsonUnserialized;

        public Session()
        {
        }
    }
}
