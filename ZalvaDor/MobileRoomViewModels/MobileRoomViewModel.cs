/*
 * Wraps the "MobileRoomKey" endpoints used by an app holding a room key, and decodes the
 * thermostat bit fields those endpoints return. Each request method builds a new Connection and
 * may store IDs or a Flag on it. It then calls sendRequestWithHashKey with the key hash, a reply
 * object, and either a handler or an onConnectionFinished callback. getDevicesForRoom is throttled
 * through the shared lastEMSRequests list, so one key, SESInfoID and room is fetched at most once
 * per seven seconds. The bit helpers read or set single bits in flags2, optionBits2, roomID3,
 * optionBits5 and heatCoolFanSetting, leaving every other bit unchanged. parsePushNotificationJSON
 * turns a push payload into its concrete notification type.
 */
using System;
using System.Collections.Generic;
using ZalvaDor.ViewModels;
using Newtonsoft.Json;
using ZalvaDor.JSONObjects;
using System.Linq;
using System.Threading;

namespace ZalvaDor.MobileRoomViewModels
{
    public class MobileRoomViewModel : ThermostatViewModel
    {
        /// <summary>
        /// These mode names are matched exactly, case included, against the entries of
        /// availableModes in getDefaultModeValue and setDefaultMode.
        /// </summary>
        const string AUTO = "Auto";
        const string COOL = "Cool";
        const string HEAT = "Heat";
        const string OFF = "Off";

        /// <summary>
        /// Email and name are URL-encoded. The token is passed to sendRequestWithHashKey together
        /// with true. The overload below sends the same call with an empty parameter string.
        /// </summary>
        public static void createKeyWithToken(string token, string keyHash, string email, string name, string deviceAgent, ConnectionHandler handler)
        {
            Connection connection = new Connection();
            string parameters = "Email=" + Methods.urlEncode(email) + "&Name=" + Methods.urlEncode(name) + "&DeviceAgent=" + deviceAgent;
            connection.sendRequestWithHashKey ("MobileRoomKey/createWithToken", parameters, keyHash, Connection.RequestMethods.POST, new JSONObjects.CreateWithToken(), handler, token, true);
        }

        public static void createKeyWithToken(string token, string keyHash, ConnectionHandler handler)
        {
            Connection connection = new Connection();
            connection.sendRequestWithHashKey ("MobileRoomKey/createWithToken", "", keyHash, Connection.RequestMethods.POST, new JSONObjects.CreateWithToken(), handler, token, true);
        }

        /// <summary>
        /// Has the same shape as createKeyWithToken, but it passes masterKey with false and is
        /// scoped to one SESInfoID and RoomID. The short overload below leaves out Email, Name and
        /// DeviceAgent.
        /// </summary>
        public static void createKeyWithKey(string masterKey, string keyHash, string email, string name, int sesInfoID, int roomID, string deviceAgent, ConnectionHandler handler)
        {
            Connection connection = new Connection();
            string parameters = "Email=" + Methods.urlEncode(email) + "&Name=" + Methods.urlEncode(name) + "&SESInfoID=" + sesInfoID + "&RoomID=" + roomID + "&DeviceAgent=" + deviceAgent;
            connection.sendRequestWithHashKey("MobileRoomKey/createWithKey", parameters, keyHash, Connection.RequestMethods.POST, new JSONObjects.CreateWithToken(), handler, masterKey, false);
        }

        public static void createKeyWithKey(string masterKey, string keyHash, int sesInfoID, int roomID, ConnectionHandler handler)
        {
            Connection connection = new Connection();
            string parameters = "SESInfoID=" + sesInfoID + "&RoomID=" + roomID;
            connection.sendRequestWithHashKey("MobileRoomKey/createWithKey", parameters, keyHash, Connection.RequestMethods.POST, new JSONObjects.CreateWithToken(), handler, masterKey, false);
        }

        public static void getRoomsForKey(string keyHash, ConnectionHandler handler)
        {
            Connection connection = new Connection();

            connection.sendRequestWithHashKey("MobileRoomKey/getRoomsForKey", "", keyHash, Connection.RequestMethods.POST, new JSONObjects.RoomForKeys(), handler);
        }

        /// <summary>
        /// The request is wrapped in an action so it runs only when lastEMSRequests has no matching
        /// entry. SESInfoID and RoomID are stored on the connection as well as in the parameters.
        /// </summary>
        public static void getDevicesForRoom(string keyHash, int sesInfoID, int roomID, ConnectionHandler handler)
        {
            Action action = delegate() {
                Connection connection = new Connection();
                string parameters = "SESInfoID=" + sesInfoID + "&RoomID=" + roomID;
                connection.SESInfoID = sesInfoID;
                connection.RoomID = roomID;

                connection.sendRequestWithHashKey("MobileRoomKey/getDeviceAndEMS", parameters, keyHash, Connection.RequestMethods.POST, new JSONObjects.AllDevices(), handler);
            };

            LastEMSRequest request = new LastEMSRequest(keyHash, sesInfoID, roomID);

            // The lock covers the check, the add, the send and the timer start, so two threads
            // asking for the same triple cannot both pass the check. A duplicate call inside the
            // window sends nothing, and this method never calls its handler. Example: calls at 0 s
            // and 3 s for one key, SESInfoID 5 and room 2 send one request; a call at 8 s sends
            // again.
            lock (lastEMSRequests)
            if (lastEMSRequests.Where(r => r.KeyHash == keyHash && r.SESInfoID == sesInfoID && r.RoomID == roomID).ToArray().Length < 1) {
                lastEMSRequests.Add(request);
                action.Invoke();
                Timer timer = null; // referenced by its callback, so it is not collected before it fires
                // This one-shot timer fires after 7000 ms, disposes itself and removes this exact
                // request object, which reopens the triple. Timeout.InfiniteTimeSpan keeps it from
                // repeating.
                timer = new Timer((o) => { timer.Dispose(); lock (lastEMSRequests) lastEMSRequests.Remove(request); }, null, TimeSpan.FromMilliseconds(7000), Timeout.InfiniteTimeSpan);
            }
        }

        /// <summary>
        /// Shared by all callers. Entries live about seven seconds and are only read or changed
        /// under a lock on the list itself.
        /// </summary>
        static List<LastEMSRequest> lastEMSRequests = new List<LastEMSRequest>();

        /// <summary>
        /// This is the key for the throttle. Matches are found by comparing the three properties,
        /// while removal uses the instance itself.
        /// </summary>
        internal class LastEMSRequest
        {
            public string KeyHash { get; set; }
            public int SESInfoID { get; set; }
            public int RoomID { get; set; }

            public LastEMSRequest(string keyHash, int sesinfoid, int roomid)
            {
                this.KeyHash = keyHash;
                this.SESInfoID = sesinfoid;
                this.RoomID = roomid;
            }
        }

        /// <summary>
        /// Fetches one device instead of the whole room, with no throttling. Setting instant adds
        /// RequestNew=true to the parameters.
        /// </summary>
        public static void getSingleDeviceAndEMS(string keyHash, int sesInfoID, int roomID, int deviceID, ConnectionHandler handler, bool instant = false)
        {
            Connection connection = new Connection();
            string parameters = "SESInfoID=" + sesInfoID + "&RoomID=" + roomID + "&DeviceID=" + deviceID;
            connection.SESInfoID = sesInfoID;
            connection.RoomID = roomID;
            connection.DeviceID = deviceID;

            if (instant)
            {
                parameters += "&RequestNew=true";
            }

            connection.sendRequestWithHashKey("MobileRoomKey/getDeviceAndEMS", parameters, keyHash, Connection.RequestMethods.POST, new JSONObjects.AllDevices(), handler);
        }

        /// <summary>
        /// Sends the same endpoint and parameters as getSingleDeviceAndEMS. The only difference is
        /// that it tags the connection REFRESH_SINGLE_THERMOSTAT.
        /// </summary>
        public static void refreshSingleThermostat(string keyHash, int sesInfoID, int roomID, int deviceID, ConnectionHandler handler, bool instant = false)
        {
            Connection connection = new Connection();
            connection.Flag = Connection.Flags.REFRESH_SINGLE_THERMOSTAT;
            connection.SESInfoID = sesInfoID;
            connection.RoomID = roomID;
            connection.DeviceID = deviceID;
            string parameters = "SESInfoID=" + sesInfoID + "&RoomID=" + roomID + "&DeviceID=" + deviceID;

            if (instant)
            {
                parameters += "&RequestNew=true";
            }

            connection.sendRequestWithHashKey("MobileRoomKey/getDeviceAndEMS", parameters, keyHash, Connection.RequestMethods.POST, new JSONObjects.AllDevices(), handler);
        }

        /// <summary>
        /// identifier is stored on the connection as UpdateRow through a cast to int, and status is
        /// appended as given.
        /// </summary>
        public static void updateGeofenceStatus(string keyHash, int sesInfoID, int roomID, string status, ConnectionHandler handler, ulong identifier = 0)
        {
            Connection connection = new Connection();
            connection.UpdateRow = (int)identifier;

            string parameters = "SESInfoID=" + sesInfoID + "&RoomID=" + roomID + "&Status=" + status;
            connection.sendRequestWithHashKey("MobileRoomKey/updateGeofenceStatus", parameters, keyHash, Connection.RequestMethods.POST, new JSONObjects.UpdateGeofenceSuccess(), handler);
        }

        public static void getUsersForKey(string keyHash, ConnectionHandler handler)
        {
            Connection connection = new Connection();

            connection.sendRequestWithHashKey("MobileRoomKey/getUsersForKey", "", keyHash, Connection.RequestMethods.POST, new JSONObjects.UsersForKey(), handler);
        }

        /// <summary>
        /// Removing access is an updateUser call with Deleted=true for the given key ID, SESInfoID
        /// and room.
        /// </summary>
        public static void removeUserAccessFromRoom(string keyHash, int mobileRoomKeyID, int sesInfoID, int roomID, ConnectionHandler handler)
        {
            Connection connection = new Connection();
            string parameters = "Deleted=true&MobileRoomKeyID=" + mobileRoomKeyID + "&SESInfoID=" + sesInfoID + "&RoomID=" + roomID;
            connection.sendRequestWithHashKey("MobileRoomKey/updateUser", parameters, keyHash, Connection.RequestMethods.POST, new JSONObjects.UpdateUser(), handler);
        }

        /// <summary>
        /// Names the target key by MobileRoomKeyID and sends Promote=true.
        /// </summary>
        public static void promoteUser(string keyHash, int mobileRoomKeyID, int sesInfoID, int roomID, ConnectionHandler handler)
        {
            Connection connection = new Connection();
            string parameters = "Promote=true&MobileRoomKeyID=" + mobileRoomKeyID + "&SESInfoID=" + sesInfoID + "&RoomID=" + roomID;
            connection.sendRequestWithHashKey("MobileRoomKey/promoteOrDemote", parameters, keyHash, Connection.RequestMethods.POST, new JSONObjects.SuccessOnly(), handler);
        }

        /// <summary>
        /// Uses the same endpoint as promoteUser, but sends Demote=true and no MobileRoomKeyID.
        /// </summary>
        public static void demoteSelf(string keyHash, int sesInfoID, int roomID, ConnectionHandler handler)
        {
            Connection connection = new Connection();
            string parameters = "Demote=true&SESInfoID=" + sesInfoID + "&RoomID=" + roomID;
            connection.sendRequestWithHashKey("MobileRoomKey/promoteOrDemote", parameters, keyHash, Connection.RequestMethods.POST, new JSONObjects.SuccessOnly(), handler);
        }

        public static void deleteUser(string keyHash, ConnectionHandler handler)
        {
            Connection connection = new Connection();
            connection.sendRequestWithHashKey("MobileRoomKey/deleteUser", "", keyHash, Connection.RequestMethods.POST, new JSONObjects.SuccessOnly(), handler);
        }

        /// <summary>
        /// Booleans are sent as lowercase "true" or "false". Name and Email are appended only when
        /// they are non-null and non-empty, so an empty name with a non-empty email sends Email but
        /// no Name. handler defaults to null.
        /// </summary>
        public static void updateUserInfo(string keyHash, int mobileRoomKeyID, string name, string email, bool emailNotifications, bool pushNotifications, ConnectionHandler handler = null)
        {
            Connection connection = new Connection();
            string parameters = "MobileRoomKeyID=" + mobileRoomKeyID + "&EmailNotifications=" + emailNotifications.ToString().ToLower() + "&PushNotifications=" + pushNotifications.ToString().ToLower() + ((name != null && name != "") ? ("&Name=" + Methods.urlEncode(name)) : "") + ((email != null && email != "") ? ("&Email=" + Methods.urlEncode(email)) : "");

            connection.sendRequestWithHashKey("MobileRoomKey/updateUser", parameters, keyHash, Connection.RequestMethods.POST, new JSONObjects.UpdateUser(), handler);
        }

        public static void checkVerification(string keyHash, ConnectionHandler handler)
        {
            Connection connection = new Connection();
            connection.sendRequestWithHashKey("MobileRoomKey/checkVerification", "", keyHash, Connection.RequestMethods.POST, new JSONObjects.CheckVerification(), handler);
        }

        /// <summary>
        /// The reply is read as ShadowProfileReadData, the same type setShadowProfiles takes back.
        /// </summary>
        public static void getShadowProfiles(string keyHash, int propertyID, int sesInfoID, int roomID, ConnectionHandler handler)
        {
            Connection connection = new Connection();
            string parameters = "PropertyID=" + propertyID + "&SESInfoID=" + sesInfoID + "&RoomID=" + roomID;
            connection.sendRequestWithHashKey("MobileRoomKey/readProfilesForRoom", parameters, keyHash, Connection.RequestMethods.POST, new JSONObjects.ShadowProfileReadData(), handler);
        }

        /// <summary>
        /// The two IDs are stored in IntVal1 and IntVal2 as well as in the parameters.
        /// </summary>
        public static void getAddressForProperty(string keyHash, int sesInfoID, int roomID, ConnectionHandler handler)
        {
            Connection connection = new Connection();
            connection.IntVal1 = sesInfoID;
            connection.IntVal2 = roomID;
            string parameters = "SESInfoID=" + sesInfoID + "&RoomID=" + roomID;
            connection.sendRequestWithHashKey("MobileRoomKey/getAddressForProperty", parameters, keyHash, Connection.RequestMethods.POST, new JSONObjects.PropertyAddress(), handler);
        }

        public static void refreshDataStream(string keyHash, int sesInfoID, int roomID, int propertyID, string macAddress, ConnectionHandler handler)
        {
            Connection connection = new Connection();
            connection.Flag = Connection.Flags.IGNORE;
            // The connection is flagged IGNORE. Timeout is sent as the text 30 wrapped in
            // URL-encoded quotes, and macAddress goes into TargetID as given.
            string parameters = "SESInfoID=" + sesInfoID + "&RoomID=" + roomID + "&PropertyID=" + propertyID + "&TargetID=" + macAddress + "&Timeout=%2230%22";
            connection.sendRequestWithHashKey("MobileRoomKey/commandStreamData", parameters, keyHash, Connection.RequestMethods.POST, new JSONObjects.SuccessOnly(), handler);
        }

        /// <summary>
        /// Sends one createProfilesForRoom request per entry in data.data, each on its own
        /// Connection but all with the same handler; an empty list sends nothing. Property,
        /// SESInfoID and room come from data, not from each entry.
        /// </summary>
        public static void setShadowProfiles(string keyHash, JSONObjects.ShadowProfileReadData data, ConnectionHandler handler)
        {
            int propertyID = data.PropertyID;
            int sesInfoID = data.SESInfoID;
            int roomID = data.RoomID;
            foreach (JSONObjects.ShadowProfileData profileData in data.data)
            {
                Connection connection = new Connection();
                // Only UserSetPoint, HeatCoolFanSetting and their two override flags come from the
                // profile; every other *_override field is sent as false.
                string parameters = "PropertyID=" + propertyID + "&SESInfoID=" + sesInfoID + "&RoomID=" + roomID + "&Slot=" + profileData.Slot + "&UserSetPoint=" + profileData.UserSetPoint + "&HeatCoolFanSetting=" + profileData.HeatCoolFanSetting + "&UserSetPoint_override=" + profileData.UserSetPoint_override.ToString().ToLower() + "&HeatCoolFanSetting_override=" + profileData.HeatCoolFanSetting_override.ToString().ToLower() + "&RecoveryTimeLimit_override=false&SetbackLimit_override=false&DeepSetbackRecoveryTimeLimit_override=false&DeepSetbackLimit_override=false&SetbackLimitMin_override=false&SetbackLimitMax_override=false&OptionBits2_override=false&FSBVacationTempMin_override=false&FSBVacationTempMax_override=false&DeepSetbackRecoveryTimeStep_override=false&OptionBits5_override=false&RoomID3_override=false&UnOccDelayDaytime_override=false&UnOccDelay1stNight_override=false&UnOccDelay2ndNight_override=false&UserSetPointSleep_override=false&UIDisplayTemp_override=false&UserSetPointHeat_override=false&UserSetPointCool_override=false";
                connection.sendRequestWithHashKey("MobileRoomKey/createProfilesForRoom", parameters, keyHash, Connection.RequestMethods.POST, new JSONObjects.SuccessOnly(), handler);
            }
        }

        public static void setAWSEndpointAttributes(string keyHash, string token, PlatformType platformType, ConnectionHandler handler)
        {
            Connection connection = new Connection();
            // Any platform other than APNS is sent as GCM. The value is wrapped in literal double
            // quotes, as in Platform="APNS".
            string parameters = "Platform=\"" + ((platformType == PlatformType.APNS) ? "APNS" : "GCM") + "\"";
            connection.sendRequestWithHashKey("MobileRoomKey/setAWSEndpointAttributes", parameters, keyHash, Connection.RequestMethods.POST, new JSONObjects.SuccessOnly(), handler, token, true);
        }

        /// <summary>
        /// Deserializes the message twice: first into the base type only to read Type, then the
        /// whole message again into the matching concrete type. An unknown or missing Type returns
        /// null.
        /// </summary>
        public static JSONObjects.PushNotificationJSONBase parsePushNotificationJSON(string message)
        {
            string type = Newtonsoft.Json.JsonConvert.DeserializeObject<JSONObjects.PushNotificationJSONBase>(message).Type;      

            if (type == "DeviceCommand")
                return Newtonsoft.Json.JsonConvert.DeserializeObject<JSONObjects.PushNotificationDeviceCommandJSON>(message);
            else if (type == "HoldState")
                return Newtonsoft.Json.JsonConvert.DeserializeObject<JSONObjects.PushNotificationHoldStateJSON>(message);
            else if (type == "ShadowProfile")
                return Newtonsoft.Json.JsonConvert.DeserializeObject<JSONObjects.PushNotificationShadowProfileJSON>(message);
            else if (type == "NewUser")
                return Newtonsoft.Json.JsonConvert.DeserializeObject<JSONObjects.PushNotificationNewUserJSON>(message);
            else if (type == "AccessRevoked")
                return Newtonsoft.Json.JsonConvert.DeserializeObject<JSONObjects.PushNotificationAccessRevokedJSON>(message);
            else if (type == "MasterPromotion")
                return Newtonsoft.Json.JsonConvert.DeserializeObject<JSONObjects.PushNotificationMasterPromotionJSON>(message);
            else if (type == "GeolocationChange")
                return Newtonsoft.Json.JsonConvert.DeserializeObject<JSONObjects.PushNotificationGeolocationChangeJSON>(message);

            return null;
        }

        /// <summary>
        /// Example: flags2 = 72 (64 + 8) is both occupied and in vacation mode, while flags2 = 64
        /// is occupied only.
        /// </summary>
        public static bool isOccupied(int flags2)
        {
            return ((flags2 & 64) > 0);
        }

        public static bool isInVacationMode(int flags2)
        {
            return ((flags2 & 8) > 0);
        }

        /// <summary>
        /// Bit 2 wins over bit 1, so optionBits2 of 3 or 2 gives Delta, 1 gives Fixed and 0 gives
        /// Timed. Higher bits are ignored.
        /// </summary>
        public static SetbackType parseSetbackType(int optionBits2)
        {
            bool bit1 = ((optionBits2 & 1) > 0);
            bool bit2 = ((optionBits2 & 2) > 0);

            if (!bit1 && !bit2)
                return SetbackType.Timed;
            else if (bit2)
                return SetbackType.Delta;
            else
                return SetbackType.Fixed;
        }

        /// <summary>
        /// Reverses parseSetbackType and touches only bits 1 and 2. Delta sets bit 2 and leaves bit
        /// 1 as it was, which still parses as Delta. Example: 5 gives 4 with Timed, 7 with Delta
        /// and 5 with Fixed.
        /// </summary>
        public static int parseSetSetbackType(SetbackType setbackType, int optionBits2)
        {
            if (setbackType == SetbackType.Timed)
            {
                optionBits2 &= ~1;
                optionBits2 &= ~2;
            }
            else if (setbackType == SetbackType.Delta)
            {
                optionBits2 |= 2;
            }
            else
            {
                optionBits2 |= 1;
                optionBits2 &= ~2;
            }
            return optionBits2;
        }

        /// <summary>
        /// Forced occupied is bit 64 of roomID3, and forced unoccupied is bit 128 of optionBits5.
        /// The two live in separate fields, and each setter below changes only its one bit.
        /// </summary>
        public static bool parseIsForcedOccupied(int roomID3)
        {
            return (roomID3 & 64) > 0;
        }

        public static bool parseIsForcedUnoccupied(int optionBits5)
        {
            return (optionBits5 & 128) > 0;
        }

        /// <summary>
        /// Example: roomID3 = 3 with true gives 67, and 67 with false gives 3.
        /// </summary>
        public static int setForcedOccupied(int roomID3, bool isForcedOccupied)
        {
            if (isForcedOccupied)
            {
                roomID3 |= 64;
            }
            else
            {
                roomID3 &= ~64;
            }
            return roomID3;
        }

        public static int setForcedUnoccupied(int optionBits5, bool isForcedUnoccupied)
        {
            if (isForcedUnoccupied)
            {
                optionBits5 |= 128;
            }
            else
            {
                optionBits5 &= ~128;
            }
            return optionBits5;
        }

        /// <summary>
        /// Returns an index into availableModes, where cool is bit 32 and heat is bit 16. When both
        /// bits are set and Auto is listed, Auto is chosen. Otherwise cool beats heat, then Off,
        /// then 0. Example: setting 48 with modes ["Off","Heat","Cool"] has no Auto, so Cool at
        /// index 2 is returned.
        /// </summary>
        public static int getDefaultModeValue(int heatCoolFanSetting, List<string> availableModes)
        {
            bool coolBit = (heatCoolFanSetting & 32) > 0;
            bool heatBit = (heatCoolFanSetting & 16) > 0;

            if (heatBit && coolBit && availableModes.Contains(AUTO))
                return availableModes.IndexOf(AUTO);
            else if (coolBit && availableModes.Contains(COOL))
                return availableModes.IndexOf(COOL);
            else if (heatBit && availableModes.Contains(HEAT))
                return availableModes.IndexOf(HEAT);
            else if (availableModes.Contains(OFF))
                return availableModes.IndexOf(OFF);

            // This line is also reached when the list is empty, and then 0 is not a valid index.
            return 0;
        }

        /// <summary>
        /// Reverses getDefaultModeValue: it writes the mode at index defaultMode into bits 16 and
        /// 32 and keeps every other bit. An out-of-range index, or a mode that is not one of the
        /// four constants, returns the setting unchanged. Example: 48 with "Heat" gives 16, and 5
        /// with "Auto" gives 53.
        /// </summary>
        public static int setDefaultMode(int defaultMode, int heatCoolFanSetting, List<string> availableModes)
        {
            if (defaultMode < availableModes.Count && defaultMode >= 0)
            {
                string mode = availableModes[defaultMode];

                if (mode == AUTO)
                { //set both cool and heat bit to 1
                    heatCoolFanSetting |= 48;
                }
                else if (mode == COOL)
                { //set cool bit to 1 and turn heat bit off
                    heatCoolFanSetting |= 32;
                    heatCoolFanSetting &= ~16;
                }
                else if (mode == HEAT)
                { //set heat bit to 1 and turn cool bit off
                    heatCoolFanSetting &= ~32;
                    heatCoolFanSetting |= 16;
                }
                else if (mode == OFF)
                { //turn cool and heat bits off
                    heatCoolFanSetting &= ~48;
                }
            }

            return heatCoolFanSetting;
        }

        /// <summary>
        /// HoldState is sent as lowercase true or false, and the reply is read as HoldStateSuccess.
        /// </summary>
        public static void switchHoldState(string keyHash, int sesInfoID, int roomID, bool holdState, ConnectionHandler handler)
        {
            Connection connection = new Connection();
            string parameters = "SESInfoID=" + sesInfoID + "&RoomID=" + roomID + "&HoldState=" + holdState.ToString().ToLower();
            connection.sendRequestWithHashKey("MobileRoomKey/updateHoldState", parameters, keyHash, Connection.RequestMethods.POST, new JSONObjects.HoldStateSuccess(), handler);
        }

        /// <summary>
        /// Uses the callback form: no handler is passed, and onConnectionFinished is assigned to
        /// the connection after the request is started.
        /// </summary>
        public static void getMobilePropertyData(string keyHash, int propertyID, Action<Connection> onConnectionFinished)
        {
            Connection connection = new Connection();
            string parameters = "PropertyID=" + propertyID;
            connection.sendRequestWithHashKey("MobileRoomKey/getMobilePropertyData", parameters, keyHash, Connection.RequestMethods.POST, new JSONObjects.MobilePropertyData());
            connection.onConnectionFinished = onConnectionFinished;
        }

        public static void setMobileUserPreferences(string keyHash, bool hasLargePets, bool willControlSmartWater, int comfortLevel, Action<Connection> onConnectionFinished)
        {
            Connection connection = new Connection();
            // These booleans use bool.ToString(), so they are sent capitalized as "True" or
            // "False", unlike the lowercased booleans elsewhere in this class.
            string parameters = "HasLargePets=" + hasLargePets.ToString() + "&WillControlSmartWater=" + willControlSmartWater.ToString() + "&ComfortLevel=" + comfortLevel;
            connection.sendRequestWithHashKey("MobileRoomKey/updateUserAnalyticData", parameters, keyHash, Connection.RequestMethods.POST, new JSONObjects.SuccessOnly());
            connection.onConnectionFinished = onConnectionFinished;
        }

        /// <summary>
        /// This is the callback form of getSingleDeviceAndEMS. Here the callback is attached before
        /// sendRequestWithHashKey is called.
        /// </summary>
        public static void getSingleDeviceAndEMS(string keyHash, int sesInfoID, int roomID, int deviceID, Action<Connection> onConnectionFinished, bool instant = false)
        {
            Connection connection = new Connection();
            string parameters = "SESInfoID=" + sesInfoID + "&RoomID=" + roomID + "&DeviceID=" + deviceID;
            connection.SESInfoID = sesInfoID;
            connection.RoomID = roomID;
            connection.DeviceID = deviceID;

            if (instant)
            {
                parameters += "&RequestNew=true";
            }

            connection.onConnectionFinished = onConnectionFinished;

            connection.sendRequestWithHashKey("MobileRoomKey/getDeviceAndEMS", parameters, keyHash, Connection.RequestMethods.POST, new JSONObjects.AllDevices());
        }

        /// <summary>
        /// Selects the Platform value that setAWSEndpointAttributes sends.
        /// </summary>
        public enum PlatformType
        {
            APNS,
            GCM
        }

        /// <summary>
        /// parseSetbackType reads this from bits 1 and 2 of optionBits2, and parseSetSetbackType
        /// writes it back.
        /// </summary>
        public enum SetbackType
        {
            Timed,
            Fixed,
            Delta
        }
    }
}
