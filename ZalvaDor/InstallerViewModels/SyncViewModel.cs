/*
 * Builds form-encoded bodies for rooms, smart-energy devices and attached devices, and sends them
 * through Connection to the SmartEnergy service: POST creates a record and PUT updates one. Each
 * method first nulls the Session field for its result type. It then tags a new Connection with a
 * Flag naming the operation and with the caller's row index as UpdateRow. Last, it passes the
 * handler and an empty response object of the expected type to sendRequest. The three insert
 * methods each use their own Session field, while all three update methods share
 * Session.jsonSuccess and the SuccessOnly response type.
 */
using System;
using Newtonsoft.Json;
using ZalvaDor.JSONObjects;

namespace ZalvaDor.InstallerViewModels
{
    public class SyncViewModel
    {

        #region POST

        /// <summary>
        /// Body fields are joined with &amp; in a fixed order, text passes through
        /// Methods.urlEncode, and null text is sent as an empty string. The bool is lowercased, so
        /// true becomes "true" rather than "True", giving for example
        /// PropertyID=5&amp;RoomName=...&amp;RoomComplete=true&amp;AxxessDoors=2&amp;AxxessSwitches=0.
        /// </summary>
        public static void insertRoom(ulong index, int propertyID, String roomName, bool roomComplete, int axxessDoors, int axxessSwitches, ConnectionHandler handler)
        {
            Session.jsonRoomInserts = null;
            Connection c = new Connection();
            c.Flag = Connection.Flags.INSERT_ROOM;
            c.UpdateRow = (int)index;
            String postData = "PropertyID=" + propertyID + "&RoomName=" + Methods.urlEncode(roomName ?? "") + "&RoomComplete=" + roomComplete.ToString().ToLower() + "&AxxessDoors=" + axxessDoors + "&AxxessSwitches=" + axxessSwitches;
            c.sendRequest("SmartEnergy", "Room", postData, Connection.RequestMethods.POST, new RoomInserts(), handler);
        }


        public static void insertSEDevice(ulong index, int propertyID, int roomID, string mac, string deviceType, string deviceName, string notes, ConnectionHandler handler)
        {
            Session.jsonSEDeviceInserts = null;
            Connection c = new Connection();
            c.Flag = Connection.Flags.INSERT_DEVICE;
            c.UpdateRow = (int)index;
            // deviceName is sent under the Room field and mac under ZigAddress. DateInstalled is
            // today's local date as yyyy-MM-dd wrapped in %22, the percent-encoded double quote,
            // so the server receives the date in quotes.
            String postData = "PropertyID=" + propertyID + "&RoomID=" + roomID + "&ZigAddress=" + Methods.urlEncode(mac ?? "") + 
                "&DeviceType=" + Methods.urlEncode(deviceType ?? "") + "&Room=" + Methods.urlEncode(deviceName ?? "") + "&Notes=" + Methods.urlEncode(notes ?? "") +
                "&DateInstalled=%22" + DateTime.Now.ToString("yyyy-MM-dd") + "%22";
            c.sendRequest("SmartEnergy", "SmartEnergyDevice", postData, Connection.RequestMethods.POST, new SEDeviceInserts(), handler);
        }

        public static void insertAttachedDevice(ulong index, int propertyID, int parentDeviceID, string mac, string deviceType, ConnectionHandler handler)
        {
            Session.jsonAttachedDeviceInserts = null;
            Connection c = new Connection();
            c.Flag = Connection.Flags.INSERT_ATTACHED;
            c.UpdateRow = (int)index;
            String postData = "PropertyID=" + propertyID + "&ParentDeviceID=" + parentDeviceID + "&MACAddress=" + Methods.urlEncode(mac ?? "") + "&DeviceType=" + Methods.urlEncode(deviceType ?? "");
            c.sendRequest("SmartEnergy", "AttachedDevice", postData, Connection.RequestMethods.POST, new AttachedDeviceInserts(), handler);
        }

        #endregion

        #region PUT

        /// <summary>
        /// isIOS only changes the Flag on the Connection, and the body and target are the same in
        /// both cases. Unlike insertRoom, the body also carries RoomID to identify the existing
        /// room.
        /// </summary>
        public static void updateRoom(ulong index, int roomID, int propertyID, String roomName, bool roomComplete, int axxessDoors, int axxessSwitches, ConnectionHandler handler, bool isIOS = false)
        {
            Session.jsonSuccess = null;
            Connection c = new Connection();
            if (isIOS)
                c.Flag = Connection.Flags.UPDATE_ROOM_IOS;
            else
                c.Flag = Connection.Flags.UPDATE_ROOM;
            c.UpdateRow = (int)index;
            String postData = "PropertyID=" + propertyID + "&RoomID=" + roomID + "&RoomName=" + Methods.urlEncode(roomName ?? "") + "&RoomComplete=" + roomComplete.ToString().ToLower() + "&AxxessDoors=" + axxessDoors + "&AxxessSwitches=" + axxessSwitches;
            c.sendRequest("SmartEnergy", "Room", postData, Connection.RequestMethods.PUT, new SuccessOnly(), handler);
        }

        /// <summary>
        /// Field names match insertSEDevice, with DeviceID added and DateInstalled left out.
        /// </summary>
        public static void updateSEDevice(ulong index, int propertyID, int deviceID, string mac, string deviceName, string notes, string deviceType, ConnectionHandler handler)
        {
            Session.jsonSuccess = null;
            Connection c = new Connection();
            c.Flag = Connection.Flags.UPDATE_DEVICE;
            c.UpdateRow = (int)index;
            String postData = "PropertyID=" + propertyID + "&DeviceID=" + deviceID + "&ZigAddress=" + Methods.urlEncode(mac ?? "") +
                "&Room=" + Methods.urlEncode(deviceName ?? "") + "&Notes=" + Methods.urlEncode(notes ?? "") + "&DeviceType=" + Methods.urlEncode(deviceType ?? "");
            c.sendRequest("SmartEnergy", "SmartEnergyDevice", postData, Connection.RequestMethods.PUT, new SuccessOnly(), handler);
        }

        /// <summary>
        /// deviceID is sent as AttachedDeviceID to identify the row to update, alongside
        /// ParentDeviceID.
        /// </summary>
        public static void updateAttachedDevice(ulong index, int propertyID, int deviceID, int parentDeviceID, string mac, string deviceType, ConnectionHandler handler)
        {
            Session.jsonSuccess = null;
            Connection c = new Connection();
            c.Flag = Connection.Flags.UPDATE_ATTACHED;
            c.UpdateRow = (int)index;
            String postData = "PropertyID=" + propertyID + "&AttachedDeviceID=" + deviceID + "&ParentDeviceID=" + parentDeviceID + "&MACAddress=" + Methods.urlEncode(mac ?? "") + "&DeviceType=" + Methods.urlEncode(deviceType ?? "");
            c.sendRequest("SmartEnergy", "AttachedDevice", postData, Connection.RequestMethods.PUT, new SuccessOnly(), handler);
        }

        #endregion
    }
}
