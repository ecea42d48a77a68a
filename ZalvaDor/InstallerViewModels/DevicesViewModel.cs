/*
 * Builds and sends the installer's device and room requests to the "SmartEnergy" service, and
 * checks device details before they are saved. Each request method clears the Session slot for its
 * reply type, makes a new Connection, sets a Flag on it, builds a URL-encoded parameter string and
 * passes it to sendRequest with a reply object and the caller's handler. Attached devices go to
 * the "AttachedDevice" resource and other devices go to "SmartEnergyDevice". validateDevice checks
 * the name, address and serial. For a six-digit address it prepends a type prefix taken from
 * deviceTypeToPrefix.
 */
using System;
using ZalvaDor;
using ZalvaDor.JSONObjects;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Text.RegularExpressions;

namespace ZalvaDor.InstallerViewModels
{
    public class DevicesViewModel
    {
		/// <summary>
		/// The order matches the numbered cases in deviceTypeToPrefix, from 0 = "EcoSource" through
		/// 14 = "EcoVRF". Adding or reordering a name needs the same change there.
		/// </summary>
		public static string[] getDevices()
        {
			return new string[] { "EcoSource", "EcoSource Plus", "EcoInsight", "EcoInsight Plus", "EcoAir", "EcoSense", "EcoSense Plus", "EcoContact", "EcoContact Plus", "EcoSwitch", "EcoGuard", "EcoConnect", "EcoTouch", "EcoTouch Plus", "EcoVRF"};
        }

        /// <summary>
        /// isAttachedDevice picks both the resource and the ID field: AttachedDeviceID for an
        /// attached device, DeviceID for any other. Both are scoped by PropertyID.
        /// Session.jsonSuccess is cleared before sending, as the update methods also do for their
        /// SuccessOnly replies.
        /// </summary>
        public static void deleteFromDB(int deviceID, int propertyID, bool isAttachedDevice, ConnectionHandler handler)
        {
            Session.jsonSuccess = null;
            Connection connection = new Connection();
            connection.Flag = Connection.Flags.DELETE;

            if (isAttachedDevice)
            {
                string parameters = "PropertyID=" + propertyID + "&AttachedDeviceID=" + deviceID;

                connection.sendRequest("SmartEnergy", "AttachedDevice", parameters, Connection.RequestMethods.DELETE, new SuccessOnly(), handler);
            }
            else
            {
                string parameters = "PropertyID=" + propertyID + "&DeviceID=" + deviceID;

                connection.sendRequest("SmartEnergy", "SmartEnergyDevice", parameters, Connection.RequestMethods.DELETE, new SuccessOnly(), handler);
            }
        }

        public static void insertSEDevice(int propertyID, int roomID, string mac, string deviceType, string deviceName, string notes, ConnectionHandler handler)
        {
            Session.jsonSEDeviceInserts = null;
            Connection connection = new Connection();
            connection.Flag = Connection.Flags.CREATE;

            // The MAC is uppercased before URL encoding, so "a1b2c3" is sent as "A1B2C3".
            // deviceName is sent in the Room field. DateInstalled is the local date as yyyy-MM-dd,
            // wrapped in URL-encoded double quotes (%22).
            string parameters = "PropertyID=" + propertyID + "&RoomID=" + roomID + "&ZigAddress=" + Methods.urlEncode(mac.ToUpper()) + "&DeviceType=" + Methods.urlEncode(deviceType) + "&Room=" + Methods.urlEncode(deviceName) + "&Notes=" + Methods.urlEncode(notes) + "&DateInstalled=%22" + DateTime.Now.ToString("yyyy-MM-dd") + "%22";

            connection.sendRequest("SmartEnergy", "SmartEnergyDevice", parameters, Connection.RequestMethods.POST, new SEDeviceInserts(), handler);
        }

        public static void insertAttachedDevice(int propertyID, int parentDeviceID, string mac, string deviceType, ConnectionHandler handler)
        {
            Session.jsonAttachedDeviceInserts = null;
            Connection connection = new Connection();
            connection.Flag = Connection.Flags.CREATE;

            // Attached devices use MACAddress and ParentDeviceID in place of ZigAddress and
            // RoomID, and carry no name, notes or install date.
            string parameters = "PropertyID=" + propertyID + "&ParentDeviceID=" + parentDeviceID + "&MACAddress=" + Methods.urlEncode(mac.ToUpper()) + "&DeviceType=" + Methods.urlEncode(deviceType);

            connection.sendRequest("SmartEnergy", "AttachedDevice", parameters, Connection.RequestMethods.POST, new AttachedDeviceInserts(), handler);
        }

        public static void updateSEDevice(int propertyID, int deviceID, string mac, string deviceName, string notes, string deviceType, ConnectionHandler handler)
        {
            Session.jsonSuccess = null;
            Connection connection = new Connection();
            connection.Flag = Connection.Flags.UPDATE;

            // Sends the same fields as insertSEDevice minus RoomID and DateInstalled, plus
            // DeviceID to choose the row.
            string parameters = "PropertyID=" + propertyID + "&DeviceID=" + deviceID + "&ZigAddress=" + Methods.urlEncode(mac.ToUpper()) + "&Room=" + Methods.urlEncode(deviceName) + "&Notes=" + Methods.urlEncode(notes) + "&DeviceType=" + Methods.urlEncode(deviceType);

            connection.sendRequest("SmartEnergy", "SmartEnergyDevice", parameters, Connection.RequestMethods.PUT, new SuccessOnly(), handler);
        }

        public static void updateAttachedDevice(int propertyID, int deviceID, int parentDeviceID, string mac, string deviceType, ConnectionHandler handler)
        {
            Session.jsonSuccess = null;
            Connection connection = new Connection();
            connection.Flag = Connection.Flags.UPDATE;

            string parameters = "PropertyID=" + propertyID + "&AttachedDeviceID=" + deviceID + "&ParentDeviceID=" + parentDeviceID + "&MACAddress=" + Methods.urlEncode(mac.ToUpper()) + "&DeviceType=" + Methods.urlEncode(deviceType);

            connection.sendRequest("SmartEnergy", "AttachedDevice", parameters, Connection.RequestMethods.PUT, new SuccessOnly(), handler);
        }

        public static void createRoom(int propertyID, string roomName, ConnectionHandler handler)
        {
            Session.jsonRoomInserts = null;
            Connection connection = new Connection();
            // Room creation uses the SEND_COMMAND flag, and its reply is read as RoomInserts.
            connection.Flag = Connection.Flags.SEND_COMMAND;
            string parameters = "PropertyID=" + propertyID + "&RoomName=" + Methods.urlEncode(roomName);
            connection.sendRequest("SmartEnergy", "Room", parameters, Connection.RequestMethods.POST, new RoomInserts(), handler);
        }

        /// <summary>
        /// Maps a deviceType index to a two-character prefix. Some types share a prefix, such as
        /// Source and Insight. Any value outside 0 to 14 returns an empty string, so nothing is
        /// prepended.
        /// </summary>
        private string deviceTypeToPrefix(int deviceType)
        {
			if (deviceType == 0) //Source
                return "FE";
			else if (deviceType == 1) //Source Plus
				return "FC";
			else if (deviceType == 2) // Insight
					return "FE";
			else if (deviceType == 3) // Insight Plus
				return "FC";
			else if (deviceType == 4) //EcoAir
				return "02";
			else if (deviceType == 5) // EcoSense
				return "01";
			else if (deviceType == 6) // EcoSense Plus
				return "11";
			else if (deviceType == 7) // EcoContact
				return "03";
			else if (deviceType == 8) // EcoContact Plus
				return "10";
			else if (deviceType == 9) //  EcoSwitch
				return "E3";
			else if (deviceType == 10) // EcoGuard
				return "E1";
			else if (deviceType == 11) // EcoConnect
				return "FD";
			else if (deviceType == 12) //  EcoTouch
				return "05";
			else if (deviceType == 13) // EcoTouch Plus
				return "12";
			else if (deviceType == 14) // EcoVRF
                return "FB";
            
            return "";
        }

        /// <summary>
        /// Returns {bool ok, string message}, with an empty message on success. address is passed
        /// by ref because it may be rewritten with a prefix. name must not be null, since its
        /// Length is read first.
        /// </summary>
        public object[] validateDevice(int deviceType, int serial, ref string address, string name)
        {
            if (name.Length < 1)
            {
                return new object[] { false, "You must enter a device name." };
            }
            Regex rgxSinthMac = new Regex("^[A-Fa-f0-9]{6}$"); //SinthMac always be in 6 digit format
            Regex rgxSerial = new Regex("^[0-9]{8}$"); // MAC and SmartEnergyDeviceSerial always be in 8 digit format

      
            // Fails only when the address is empty and the serial is also not exactly eight
            // digits. A non-empty address passes with any serial, and a valid serial passes with
            // an empty address. A negative serial fails the pattern because of its minus sign.
            if (address == String.Empty && !rgxSerial.IsMatch(serial.ToString()))
            {
                return new object[] { false, "Address and Serial are invalid. Please enter valid values." };
            }
          
            // Example: deviceType 4 with address "a1b2c3" becomes "02a1b2c3", keeping its case;
            // the insert and update methods uppercase the MAC they are given. An address of any
            // other length, or with non-hex characters, is left unchanged and still accepted.
            if (rgxSinthMac.IsMatch(address)) // For SinthMac is in 6 digit format we need to pass proper prefix to the Service calls
            {
                address = address.Insert(0, deviceTypeToPrefix(deviceType));
            }

            return new object[] { true, "" };
        }
    }
}
