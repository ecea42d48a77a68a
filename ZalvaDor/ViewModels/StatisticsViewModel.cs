/*
 * Requests the enabled devices of the property held in Session, sorted by room.
 */
using System;
using System.Net.Http;
using Newtonsoft.Json;
using ZalvaDor.JSONObjects;

namespace ZalvaDor.ViewModels
{
    public class StatisticsViewModel
    {
        /// <summary>
        /// Reads Session.propertyID rather than taking a parameter, so
        /// PropertySelectionViewModel.selectProperty must be called first.
        /// </summary>
        public static void viewDevices(ConnectionHandler handler)
        {
            Session.jsonSmartEnergyDevice = null;
            Connection conn = new Connection() { Flag = Connection.Flags.SWITCH_ACTIVITY };
            String fields = "&fields=[\"DeviceID\",\"MostRecentEMSInfoID\",\"ZigAddress\",\"PropertyID\",\"Room\",\"DeviceType\"]";
            String postData = "PropertyID=" + Session.propertyID + "&Disabled=false&sort=%5B%7B%22property%22:%22Room%22%7D%5D&limit=9999" + fields;
            conn.sendRequest("SmartEnergy", "SmartEnergyDevice", postData, Connection.RequestMethods.GET, new SmartEnergyDevice(), handler, null);
        }
    }
}
