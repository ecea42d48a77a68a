/*
 * Base for the device command view models. A command is posted as a query string naming the
 * property, target device, MAC, command name and a bracketed argument. It goes either to
 * CommandQueue/commandWithArg using the Session IDs, or to MobileRoomKey/commandWithArg using
 * explicit IDs and a key hash. After a send, commandCallback pulls the CommandQueueID out of the
 * response and requests that queue entry, and parseCommandResultMessage turns the entry's
 * Disposition into a title and a message.
 */
using System;
using ZalvaDor.JSONObjects;
using ZalvaDor;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using static ZalvaDor.Connection;

namespace ZalvaDor.ViewModels
{
    public abstract class Commands
    {
        /// <summary>
        /// Command names sent as the Command value of the query string.
        /// </summary>
        protected const string USER_SETPOINT = "USP";
        protected const string SWITCH_PROFILE = "SwitchProfile";
        protected const string MODE = "Mode";
        protected const string FAN = "Fan";
        protected const string LCM_STATE = "LCMState";

        /// <summary>
        /// %22, %5B and %5D are an encoded double quote and encoded square brackets, so the
        /// argument reaches the server as an array. A string "Heat" becomes %5B%22Heat%22%5D, that
        /// is ["Heat"]; with convertString false, "1,0" becomes %5B1,0%5D, that is [1,0]. Boxed
        /// ints are never quoted. The argument text itself is not URL-encoded, and a null argument
        /// throws on GetType.
        /// </summary>
        private static string getWhere(string commandType, object argument, bool convertString = true)
        {
            if (argument.GetType() == typeof(string) && convertString)
            {
                argument = "%22" + argument + "%22";
            }
            return "PropertyID=" + Session.propertyID + "&TargetID=" + Session.deviceID + "&Mac=" + Session.macAddress
                + "&Command=" + commandType + "&ArgumentIndex=%5B" + argument + "%5D";
        }

        /// <summary>
        /// Wraps the argument the same way as the Session overload, but takes every ID from the
        /// caller and appends SESInfoID and RoomID.
        /// </summary>
        private static string getWhere(string commandType, object argument, int propertyID, int deviceID, string macAddress, int sesInfoID, int roomID, bool convertString = true)
        {
            if (argument.GetType() == typeof(string) && convertString)
            {
                argument = "%22" + argument + "%22";
            }
            return "PropertyID=" + propertyID + "&TargetID=" + deviceID + "&Mac=" + macAddress
                + "&Command=" + commandType + "&ArgumentIndex=%5B" + argument + "%5D&SESInfoID=" + sesInfoID + "&RoomID=" + roomID;
        }

        /// <summary>
        /// Posts an integer argument for the device selected in Session, wrapped as [n] with no
        /// quotes.
        /// </summary>
        protected static void createCommand(ConnectionHandler handler, string commandType, int argument)
        {
            Connection connection = new Connection();
            connection.Flag = Flags.SEND_COMMAND;
            string where = getWhere(commandType, argument);
            connection.sendRequest("SmartEnergy", "CommandQueue/commandWithArg", where, Connection.RequestMethods.POST, new JSONObjects.SuccessOnly(), handler);
        }

        /// <summary>
        /// String arguments are quoted unless convertString is false, which the eco view models
        /// pass for comma-separated pairs such as "1,0".
        /// </summary>
        protected static void createCommand(ConnectionHandler handler, string commandType, string argument, bool convertString = true)
        {
            Connection connection = new Connection();
            connection.Flag = Flags.SEND_COMMAND;
            string where = getWhere(commandType, argument, convertString);
            connection.sendRequest("SmartEnergy", "CommandQueue/commandWithArg", where, Connection.RequestMethods.POST, new JSONObjects.SuccessOnly(), handler);
        }

        /// <summary>
        /// Room key variant: it reads no Session IDs, assigns no Flag, and sends through
        /// sendRequestWithHashKey with the given key hash.
        /// </summary>
        protected static void createKeyCommand(ConnectionHandler handler, string commandType, int argument, int propertyID, int deviceID, string macAddress, string keyHash, int sesInfoID, int roomID)
        {
            Connection connection = new Connection();
            string where = getWhere(commandType, argument, propertyID, deviceID, macAddress, sesInfoID, roomID);
            connection.sendRequestWithHashKey("MobileRoomKey/commandWithArg", where, keyHash, Connection.RequestMethods.POST, new JSONObjects.SuccessOnly(), handler);
        }

        protected static void createKeyCommand(ConnectionHandler handler, string commandType, string argument, int propertyID, int deviceID, string macAddress, string keyHash, int sesInfoID, int roomID, bool convertString = true)
        {
            Connection connection = new Connection();
            string where = getWhere(commandType, argument, propertyID, deviceID, macAddress, sesInfoID, roomID, convertString);
            connection.sendRequestWithHashKey("MobileRoomKey/commandWithArg", where, keyHash, Connection.RequestMethods.POST, new JSONObjects.SuccessOnly(), handler);
        }

        /// <summary>
        /// Returns true only when a device-and-EMS response is cached and its data array is
        /// non-empty. getActiveProfile indexes data[0] without checking, so call this first.
        /// </summary>
        protected static bool isValidForParse()
        {
            if (Session.jsonGetDeviceAndEMS != null && Session.jsonGetDeviceAndEMS.data.Length > 0)
                return true;
            return false;
        }

        protected static bool isValidForParse(GetDeviceAndEMS data)
        {
            if (data != null && data.data.Length > 0)
                return true;
            return false;
        }

        /// <summary>
        /// Maps Session.activeProfile to Profile1 through Profile7 of the first cached device;
        /// values outside 1 to 7 return default(Profile). This throws when no response is cached.
        /// </summary>
        protected static Profile getActiveProfile()
        {
            DeviceAndEMS device = Session.jsonGetDeviceAndEMS.data[0];
            switch (Session.activeProfile)
            {
                case 7:
                    return device.Profile7;
                case 6:
                    return device.Profile6;
                case 5:
                    return device.Profile5;
                case 4:
                    return device.Profile4;
                case 3:
                    return device.Profile3;
                case 2:
                    return device.Profile2;
                case 1:
                    return device.Profile1;
            }
            return default(Profile);
        }

        /// <summary>
        /// Same mapping for a device and profile number supplied by the caller, with no Session
        /// access.
        /// </summary>
        protected static Profile getActiveProfile(DeviceAndEMS data, int activeProfile)
        {
            switch (activeProfile)
            {
                case 7:
                    return data.Profile7;
                case 6:
                    return data.Profile6;
                case 5:
                    return data.Profile5;
                case 4:
                    return data.Profile4;
                case 3:
                    return data.Profile3;
                case 2:
                    return data.Profile2;
                case 1:
                    return data.Profile1;
            }
            return default(Profile);
        }

        public static void commandCallback(ConnectionHandler handler)
        {
            // Reset first so that a missing or unparsable ID leaves 0 rather than the previous
            // command's ID. The queue request below is sent even when the ID is 0.
            Session.commandQueueID = 0;
            if (Session.jsonUnserialized != null)
            {
                // Invalid JSON, a root that is not an object, or a value that is not a 32-bit
                // integer throws inside this block and is swallowed, leaving the ID at 0.
                try
                {
                    // JObject.ToString re-indents the JSON with one property per line in the form
                    // "Name": value, so the first line holding the key at any depth carries the
                    // ID. For example, the line "CommandQueueID": 42, leaves " 42" once the key
                    // and the comma are removed. Splitting on \n can leave a trailing \r, which
                    // Convert.ToInt32 accepts as whitespace.
                    string[] lines = JObject.Parse(Session.jsonUnserialized).ToString().Split(new [] {"\n"}, StringSplitOptions.RemoveEmptyEntries);
                    for (int i = 0, len = lines.Length; i < len; i++)
                    {
                        string line = lines[i];
                        if (line.Contains("\"CommandQueueID\": "))
                        {
                            line = line.Replace("\"CommandQueueID\": ", "").Replace(",", "");
                            Session.commandQueueID = Convert.ToInt32(line);
                            break;
                        }
                    }
                }                
                catch (Exception ignored) { }
            }

            // Clearing the cached queue stops parseCommandResultMessage from reporting on an
            // earlier command's entry.
            Session.jsonCommandQueues = null;
            Connection connection = new Connection();
            connection.Flag = Flags.CALLBACK;
            connection.sendRequest("SmartEnergy", "CommandQueue", "CommandQueueID=" + Session.commandQueueID, Connection.RequestMethods.GET, new JSONObjects.CommandQueues(), handler);
        }

        /// <summary>
        /// Room key variant: it reads the ID from the given connection's ResponseString, keeps the
        /// ID local, and returns without any request when the ID is 0. The queue request goes out
        /// on the passed-in connection, with the SESInfoID and key hash.
        /// </summary>
        public static void commandCallback(ConnectionHandler handler, string keyHash, int sesInfoID, Connection connection)
        {
            int commandQueueID = 0;
            if (connection.ResponseString != null)
            {
                try
                {
                    string[] lines = JObject.Parse(connection.ResponseString).ToString().Split(new[] { "\n" }, StringSplitOptions.RemoveEmptyEntries);
                    for (int i = 0, len = lines.Length; i < len; i++)
                    {
                        string line = lines[i];
                        if (line.Contains("\"CommandQueueID\": "))
                        {
                            line = line.Replace("\"CommandQueueID\": ", "").Replace(",", "");
                            commandQueueID = Convert.ToInt32(line);
                            break;
                        }
                    }
                }
                catch (Exception ignored) { }
            }

            if (commandQueueID == 0)
            {
                return;
            }

            Connection newConn = new Connection();
            connection.sendRequestWithHashKey("MobileRoomKey/commandQueue", "CommandQueueID=" + commandQueueID + "&SESInfoID=" + sesInfoID, keyHash, Connection.RequestMethods.POST, new JSONObjects.CommandQueues(), handler);
        }

        /// <summary>
        /// Returns a title and a message based on the first queue entry's Disposition: Processed
        /// gives Success, Active gives Warning and Error gives Error. No cached queue, an empty
        /// list, or any other disposition, including null, gives the generic error.
        /// </summary>
        public static string[] parseCommandResultMessage()
        {
            if (Session.jsonCommandQueues != null)
            {
                CommandQueue[] queues = Session.jsonCommandQueues.data;
                if (queues.Length > 0)
                {
                    string disposition = queues[0].Disposition;
                    switch (disposition)
                    {
                        case "Processed":
                            return new[] { "Success", "Command was successfully sent to the device." };
                        case "Active":
                            return new[] { "Warning", "Command was sent to the device but has not been processed. It may take some time for the command to be processed." };
                        case "Error":
                            return new[] { "Error", "Command failed. Please try again." };
                    }
                }
            }
            return new[] { "Error", "Command Failed." };
        }

        /// <summary>
        /// Same mapping for a supplied response, which must not be null and must have a non-null
        /// data array. The fallback text matches the Error case.
        /// </summary>
        public static string[] parseCommandResultMessage(CommandQueues commandQueues)
        {
            CommandQueue[] queues = commandQueues.data;
            if (queues.Length > 0)
            {
                string disposition = queues[0].Disposition;
                switch (disposition)
                {
                    case "Processed":
                        return new[] { "Success", "Command was successfully sent to the device." };
                    case "Active":
                        return new[] { "Warning", "Command was sent to the device but has not been processed. It may take some time for the command to be processed." };
                    case "Error":
                        return new[] { "Error", "Command failed. Please try again." };
                }
            }
            return new[] { "Error", "Command failed. Please try again." };
        }

        public static string[] getNavigationList()
        {
            return new string[]
            { 
                "Property Selection",
                "Device Management",
                "Monthly Performance",
                "Weather",
                "IP Devices",
                "Devices Offline",
                "Commander Info",
                "Log Out"
            };
        }

        public static void refresh(ConnectionHandler handler)
        {
            Connection connection = new Connection();
            connection.Flag = Flags.REFRESH;
            // The relations value decodes to ["DeviceCalibration"].
            // DeviceSelectionViewModel.selectDevice builds the same query for devices that are not
            // eco devices.
            string where = "DeviceID=" + Session.deviceID + "&PropertyID=" + Session.propertyID + "&relations=%5B%22DeviceCalibration%22%5D";
            connection.sendRequest("SmartEnergy", "SmartEnergyDevice/getDeviceAndEMS", where, Connection.RequestMethods.POST, new JSONObjects.GetDeviceAndEMS(), handler);
        }
    }
}
