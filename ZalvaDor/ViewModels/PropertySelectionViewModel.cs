/*
 * Holds static helpers for the property-selection screen. They record the chosen property in
 * Session, filter property lists by a case-insensitive substring match, and start server requests
 * for a property's rooms, devices, inventory and tasks. Each request helper first sets its Session
 * result to null, then sends through a new Connection whose Flag is chosen per call, passing the
 * caller's handler along. The search overloads share one rule: when nothing matches, the input
 * comes back unchanged rather than as an empty result.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using Newtonsoft.Json;
using ZalvaDor.JSONObjects;

namespace ZalvaDor.ViewModels
{
    public class PropertySelectionViewModel
    {
        /// <summary>
        /// Stores both values in shared Session state, so later calls that read Session.propertyID,
        /// such as StatisticsViewModel.viewDevices, work on this property.
        /// </summary>
        public static void selectProperty(int id, String propertyName)
        {
            Session.propertyID = id;
            Session.propertyName = propertyName;
        }

        /// <summary>
        /// Lower-cases both sides and keeps entries that contain the text: "ab" over ["Abbey Road",
        /// "Court"] gives ["Abbey Road"], while "zz" gives back both because nothing matched. An
        /// empty search text matches every entry, and a null search text or null entry throws.
        /// </summary>
        public static String[] search(String searchText, String[] properties)
        {
            searchText = searchText.ToLower();

            List<String> propertiesMatching = new List<String>();

            for (int i = 0, i_Max = properties.Length; i < i_Max; i++)
            {
                String property = properties[i];
                if (property.ToLower().Contains(searchText))
                {
                    propertiesMatching.Add(property);
                }
            }

            if (propertiesMatching.Count > 0)
            {
                return propertiesMatching.ToArray();
            }
            else
            {
                return properties;
            }
        }

        /// <summary>
        /// Same filter over parallel arrays: names are matched and IDs kept in step, so
        /// propertyNames must be at least as long as IDs. The result is an Object[] of { int[],
        /// String[] } that callers must cast back; with no match it holds the original arrays.
        /// </summary>
        public static Object[] search(String searchText, int[] IDs, String[] propertyNames)
        {
            searchText = searchText.ToLower();

            List<int> idsMatching = new List<int>();
            List<String> propertyNamesMatching = new List<String>();

            for (int i = 0, i_Max = IDs.Length; i < i_Max; i++)
            {
                if (propertyNames[i].ToLower().Contains(searchText))
                {
                    idsMatching.Add(IDs[i]);
                    propertyNamesMatching.Add(propertyNames[i]);
                }
            }

            if (idsMatching.Count > 0)
            {
                return new Object[] { idsMatching.ToArray(), propertyNamesMatching.ToArray() };
            }
            else
            {
                return new Object[] { IDs, propertyNames };  
            }
        }

        /// <summary>
        /// Extends the parallel-array filter to three per-room flag arrays, each read at the same
        /// index as IDs and so needing at least its length. The five arrays come back inside the
        /// Object[] in argument order.
        /// </summary>
        public static Object[] search(String searchText, int[] IDs, String[] propertyNames,
                               bool[] roomCompletes, bool[] roomIsLocal, bool[] roomDidError)
        {
            searchText = searchText.ToLower();

            List<int> idsMatching = new List<int>();
            List<String> propertyNamesMatching = new List<String>();
            List<bool> roomCompletesMatching = new List<bool>();
            List<bool> roomIsLocalMatching = new List<bool>();
            List<bool> roomDidErrorMatching = new List<bool>();

            for (int i = 0, i_Max = IDs.Length; i < i_Max; i++)
            {
                if (propertyNames[i].ToLower().Contains(searchText))
                {
                    idsMatching.Add(IDs[i]);
                    propertyNamesMatching.Add(propertyNames[i]);
                    roomCompletesMatching.Add(roomCompletes[i]);
                    roomIsLocalMatching.Add(roomIsLocal[i]);
                    roomDidErrorMatching.Add(roomDidError[i]);
                }
            }

            // Checking idsMatching alone is enough because all five lists are appended together.
            if (idsMatching.Count > 0)
            {
                return new Object[] { idsMatching.ToArray(), propertyNamesMatching.ToArray(),
                roomCompletesMatching.ToArray(), roomIsLocalMatching.ToArray(), roomDidErrorMatching.ToArray() };
            }
            else
            {
                return new Object[] { IDs, propertyNames, roomCompletes, roomIsLocal, roomDidError };  
            }
        }
        
        /// <summary>
        /// Asks the Central service for the groups' NTSE children under the REFRESH flag, after
        /// dropping the previous result from Session.
        /// </summary>
        public static void refresh(ConnectionHandler handler)
        {
            Session.jsonGetAllNTSEChildren = null;
            new Connection() { Flag = Connection.Flags.REFRESH }.sendRequest(
                "Central", "Groups/getAllNTSEChildren", "", Connection.RequestMethods.POST, new GetAllNTSEChildren(), handler, null);
        }
        
        /// <summary>
        /// Fixed labels for the navigation menu, in display order.
        /// </summary>
        public static String[] getNavigationList()
        {
            return new String[] { "Property Selection", "Log Out" };
        }
        
        /// <summary>
        /// Requests the property's enabled rooms (Disabled=0), with limit=9999 so they arrive in
        /// one response. isIOS only changes the Flag, from SWITCH_ACTIVITY to
        /// REFRESH_PROPERTY_ROOMS.
        /// </summary>
        public static void getRoomsForProperty(int id, ConnectionHandler handler, bool isIOS = false)
        {
            Session.jsonRooms = null;
            Connection.Flags flag = Connection.Flags.SWITCH_ACTIVITY;
            if (isIOS)
            {
                flag = Connection.Flags.REFRESH_PROPERTY_ROOMS;
            }

            new Connection() { Flag = flag }.sendRequest(
                "SmartEnergy", "Room", "PropertyID=" + id + "&Disabled=0" + "&limit=9999",
                Connection.RequestMethods.GET, new Rooms(), handler, null);
        }
        
        /// <summary>
        /// Limits the returned device fields to the listed columns and includes the AttachedDevice
        /// relation; both JSON arrays are URL-encoded into the query. isIOS swaps the flag to
        /// REFRESH_PROPERTY_DEVICES.
        /// </summary>
        public static void getDevicesForProperty(int id, ConnectionHandler handler, bool isIOS = false)
        {
            Session.jsonRoomDevices = null;
            Connection.Flags flag = Connection.Flags.SMART_ENERGY_DEVICE;
            if (isIOS)
            {
                flag = Connection.Flags.REFRESH_PROPERTY_DEVICES;
            }

            new Connection() { Flag = flag }.sendRequest(
                "SmartEnergy", "SmartEnergyDevice", "PropertyID=" + id + 
                "&fields=" + Methods.urlEncode("[\"DeviceID\",\"ZigAddress\",\"PropertyID\",\"Room\",\"RoomID\",\"Notes\",\"DeviceType\",\"AttachedDevice.AttachedDeviceID\"" +
                                               ",\"AttachedDevice.MACAddress\",\"AttachedDevice.DeviceType\"]")+ 
                "&relations=" + Methods.urlEncode("[\"AttachedDevice\"]"),
                Connection.RequestMethods.GET, new RoomDevices(), handler, null);
        }

        /// <summary>
        /// Posts a single PropertyID under the IGNORE flag;
        /// RoomSelectionViewModel.getInventoryForProperties calls the same endpoint with an encoded
        /// list of IDs instead.
        /// </summary>
        public static void getInventoryListForProperty(int id, ConnectionHandler handler)
        {
            Session.jsonInventoryItems = null;
            String postData = "PropertyID=" + id;
            new Connection() { Flag = Connection.Flags.IGNORE }.sendRequest(
                "EthoApi", "SelroniaApi/getInventoryForProperty", postData, Connection.RequestMethods.POST,
                new InventoryItems(), handler, null);
        }
        
        /// <summary>
        /// Posts the property ID to the installer task endpoint; isIOS swaps INSTALLER_TASK for
        /// REFRESH_PROPERTY_TASKS.
        /// </summary>
        public static void getTasksForProperty(int propertyID, ConnectionHandler handler, bool isIOS = false)
        {
            Session.jsonInstallerTaskJoins = null;
            Connection.Flags flag = Connection.Flags.INSTALLER_TASK;
            if (isIOS)
            {
                flag = Connection.Flags.REFRESH_PROPERTY_TASKS;
            }

            new Connection() { Flag = flag }.sendRequest(
                "SmartEnergy", "InstallerTaskList/getTasksForProperty",
                "PropertyID=" + propertyID, Connection.RequestMethods.POST, new InstallerTaskJoins(), handler, null);
        }
    }
}
