/*
 * Selects a device for the session, loads the property's device list and a device's details, names
 * unnamed rooms and filters names. Devices are classed by the two characters that start eight from
 * the end of the MAC or ZigAddress. In selectDevice, E1, E2 and E3 choose the eco response type;
 * room naming calls E1 and E2 EcoGuards, E3 an EcoSwitch and anything else a thermostat.
 */
using System;
using System.Linq;
namespace ZalvaDor.ViewModels
{
    public class DeviceSelectionViewModel
    {
        /// <summary>
        /// Records the choice in Session and clears both cached device responses, because which one
        /// the request fills depends on the MAC. A null macAddress throws.
        /// </summary>
        public static void selectDevice(int deviceId, string deviceName,  string macAddress, ConnectionHandler handler)
        {
            Session.macAddress = macAddress;
            Session.deviceName = deviceName;
            Session.deviceID = deviceId;
            Session.jsonGetDeviceAndEMS = null;
            Session.jsonEcoDevices = null;
            // For "00124B00E1A2B3C4", the last eight characters are "E1A2B3C4", so macString is
            // "E1". MACs shorter than eight characters give "" and take the other branch.
            string macString = macAddress.Length >= 8 ? macAddress.Substring(macAddress.Length - 8, 2) : "";
            if (new string[]{ "E1", "E2", "E3" }.Contains(macString))
            {
                Connection connection = new Connection();
                string where = "PropertyID=" + Session.propertyID + "&DeviceID=" + deviceId;
                // Same endpoint as the other branch, but without the calibration relation and
                // deserialized as EcoDevices. Neither branch sets a Flag.
                connection.sendRequest("SmartEnergy", "SmartEnergyDevice/getDeviceAndEMS", where, Connection.RequestMethods.POST, new JSONObjects.EcoDevices(), handler);
            }
            else
            {
                string where = "DeviceID=" + Session.deviceID + "&PropertyID=" + Session.propertyID + "&relations=%5B%22DeviceCalibration%22%5D";
                Connection connection = new Connection();
                connection.sendRequest("SmartEnergy", "SmartEnergyDevice/getDeviceAndEMS", where, Connection.RequestMethods.POST, new JSONObjects.GetDeviceAndEMS(), handler);
            }
        }

        /// <summary>
        /// Gives each device whose Room text is shorter than two characters a placeholder name
        /// built from its type and the last six ZigAddress characters. For example,
        /// "00124B00E3A2B3C4" becomes "Unknown EcoSwitch A2B3C4".
        /// </summary>
        public static void translateRoomNames() {
            JSONObjects.SmartEnergyDevice device = Session.jsonSmartEnergyDevice;
            if (device != null) {
                for (int i = 0, len = device.data.Length; i < len; i++) {
                    JSONObjects.Device dev = device.data[i];
                    if (dev.Room.ToString().Length < 2)
                    {
                        string mac = dev.ZigAddress;
                        string macString = "";
                        int size = mac.Length;
                        // Addresses of six or seven characters keep an empty type code and are
                        // named as thermostats.
                        if (size >= 8)
                        {
                            macString = mac.Substring(size - 8);
                            macString = macString.Substring(0, 2);
                        }
                        if (size >= 6)
                        {
                            mac = mac.Substring(size - 6);
                        }
                        if (macString.Contains("E1") || macString.Contains("E2"))
                        {
                            dev.Room = "Unknown EcoGuard " + mac;
                        }
                        else if (macString.Contains("E3"))
                        {
                            dev.Room = "Unknown EcoSwitch " + mac;
                        }
                        else
                        {
                            dev.Room = "Unknown Thermostat " + mac;
                        }
                        // Writing dev back keeps the rename even when Device is a value type.
                        device.data[i] = dev;
                    }
                }
                Session.jsonSmartEnergyDevice.data = device.data;
            }
        }

        /// <summary>
        /// Matches substrings without regard to case and keeps the input order. When nothing
        /// matches, the full list is returned instead of an empty one, and empty search text
        /// matches every entry.
        /// </summary>
        public static string[] search(string searchText, string[] devices)
        {
            searchText = searchText.ToLower();
            System.Collections.Generic.List<string> newDevices = new System.Collections.Generic.List<string>();
            for (int i = 0, len = devices.Length; i < len; i++) {
                string device = devices[i];
                if (device.ToLower().Contains(searchText))
                {
                    newDevices.Add(device);
                }
            }
            return newDevices.Count > 0 ? newDevices.ToArray() : devices;
        }

        public static void refresh(ConnectionHandler handler)
        {
            Session.jsonSmartEnergyDevice = null;
            Connection connection = new Connection();
            connection.Flag = Connection.Flags.REFRESH;
            // The sort value decodes to [{"property":"Room"}]. Disabled devices are excluded, and
            // the limit is 9999.
            string where = "PropertyID=" + Session.propertyID + "&Disabled=false&sort=%5B%7B%22property%22:%22Room%22%7D%5D&limit=9999";
            connection.sendRequest("SmartEnergy", "SmartEnergyDevice", where, Connection.RequestMethods.GET, new JSONObjects.SmartEnergyDevice(), handler);
        }

        /// <summary>
        /// The property name takes the first slot, where the Commands list has Device Management.
        /// </summary>
        public static string[] getNavigationList()
        {
            return new string[]
            { 
                Session.propertyName,
                "Property Selection",
                "Monthly Performance",
                "Weather",
                "IP Devices",
                "Devices Offline",
                "Commander Info",
                "Log Out"
            };
        }
    }
}
