/*
 * Sends the room-level server requests: reading a room's devices and tasks, creating, renaming and
 * deleting rooms, and reading a property's group and the inventory of several properties. Each
 * call resets the Session field for its result type, then sends through a new Connection with its
 * own flag.
 */
using System;
using System.Net.Http;
using Newtonsoft.Json;
using ZalvaDor.JSONObjects;

namespace ZalvaDor.ViewModels
{
    public class RoomSelectionViewModel
    {
        /// <summary>
        /// The field list and relation are pre-encoded JSON arrays. Unlike the property-wide device
        /// query, this one filters by RoomID and also asks for AttachedDevice.ParentDeviceID.
        /// </summary>
        public static void getDevicesForRoom(int propertyID, int roomID, ConnectionHandler handler)
        {
            Session.jsonRoomDevices = null;
            new Connection() { Flag = Connection.Flags.SWITCH_ACTIVITY }.sendRequest(
                "SmartEnergy", "SmartEnergyDevice",
                "PropertyID=" + propertyID + "&RoomID=" + roomID + "&fields=%5B%22DeviceID%22%2C%22ZigAddress%22%2" +
                        "C%22DeviceType%22%2C%22Room%22%2C%22AttachedDevice.AttachedDeviceID%22%2C%22AttachedDevice." +
                        "ParentDeviceID%22%2C%22AttachedDevice.MACAddress%22%2C%22AttachedDevice.DeviceType%22%5D&relations=%5" +
                        "B%22AttachedDevice%22%5D&limit=9999",
                Connection.RequestMethods.GET, new RoomDevices(), handler, null);
        }
        
        /// <summary>
        /// The room name is URL-encoded because it is free text placed into form data.
        /// </summary>
        public static void createRoom(int propertyID, String roomName, ConnectionHandler handler)
        {
            Session.jsonRoomInserts = null;
            Connection conn = new Connection() { Flag = Connection.Flags.CREATE };
            String postData = "PropertyID=" + propertyID + "&RoomName=" + Methods.urlEncode(roomName);
            conn.sendRequest("SmartEnergy", "Room", postData, Connection.RequestMethods.POST, new RoomInserts(), handler, null);
        }
        
        /// <summary>
        /// Delete and update both expect a SuccessOnly response, so they share Session.jsonSuccess.
        /// </summary>
        public static void deleteRoom(int propertyID, int roomID, ConnectionHandler handler)
        {
            Session.jsonSuccess = null;
            Connection conn = new Connection() { Flag = Connection.Flags.DELETE };
            String postData = "PropertyID=" + propertyID + "&RoomID=" + roomID;
            conn.sendRequest("SmartEnergy", "Room", postData, Connection.RequestMethods.DELETE, new SuccessOnly(), handler, null);
        }
        
        public static void updateRoom(int propertyID, int roomID, String roomName, ConnectionHandler handler)
        {
            Session.jsonSuccess = null;
            Connection conn = new Connection() { Flag = Connection.Flags.UPDATE };
            String postData = "PropertyID=" + propertyID + "&RoomID=" + roomID + "&RoomName=" + Methods.urlEncode(roomName);
            conn.sendRequest("SmartEnergy", "Room", postData, Connection.RequestMethods.PUT, new SuccessOnly(), handler, null);
        }
        
        /// <summary>
        /// Posts the property ID under the HSIA_PROPERTY_GROUP flag and parses the reply as
        /// ConsolePropertiesInGroup.
        /// </summary>
        public static void getPropertyGroup(int propertyID, ConnectionHandler handler)
        {
            Session.jsonConsolePropertiesInGroup = null;
            new Connection() { Flag = Connection.Flags.HSIA_PROPERTY_GROUP }.sendRequest(
                "EthoApi", "SelroniaApi/getPropertyGroup",
                "PropertyID=" + propertyID, Connection.RequestMethods.POST, new ConsolePropertiesInGroup(), handler, null);
        }
        
        /// <summary>
        /// Builds a JSON array of quoted IDs, then encodes it as one PropertyID value: [3, 7] gives
        /// ["3","7"]. The last ID is appended outside the loop to avoid a trailing comma. A single
        /// ID gives ["5"], and an empty array throws IndexOutOfRangeException since propertyIDs_Max
        /// is -1.
        /// </summary>
        public static void getInventoryForProperties(int[] propertyIDs, ConnectionHandler handler)
        {
            Session.jsonInventoryItems = null;
            Connection conn = new Connection() { Flag = Connection.Flags.INVENTORY };
            String postData = "[";
            int propertyIDs_Max = propertyIDs.Length - 1;
            for (int i = 0; i < propertyIDs_Max; i++)
            {
                postData += "\"" + propertyIDs[i] + "\",";
            }
            postData += "\"" + propertyIDs[propertyIDs_Max] + "\"]";
            postData = "PropertyID=" + Methods.urlEncode(postData);
            conn.sendRequest("EthoApi", "SelroniaApi/getInventoryForProperty", postData,
            Connection.RequestMethods.POST, new InventoryItems(), handler, null);
        }

        /// <summary>
        /// Fetches the room's task list with each entry's InstallerTask relation.
        /// </summary>
        public static void getTasksForRoom(int roomID, ConnectionHandler handler)
        {
            Session.jsonInstallerTaskLists = null;
            Connection conn = new Connection() { Flag = Connection.Flags.INSTALLER_TASK };
            String postData = "RoomID=" + roomID + "&relations=" + Methods.urlEncode("[\"InstallerTask\"]");
            conn.sendRequest("SmartEnergy", "InstallerTaskList", postData,
                Connection.RequestMethods.GET, new InstallerTaskLists(), handler, null);
        }
    }
}
