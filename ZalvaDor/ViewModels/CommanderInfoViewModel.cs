/*
 * Fetches the server status records for a property and turns one record into labelled display
 * lines.
 */
using System;
namespace ZalvaDor.ViewModels {
    public class CommanderInfoViewModel
    {
        /// <summary>
        /// Clears the cached TSEGS response, then posts to TSEGS/getTSEGS. The flag defaults to
        /// REFRESH.
        /// </summary>
        public static void refresh(int propertyID, ConnectionHandler handler, Connection.Flags flag = Connection.Flags.REFRESH)
        {
            Session.jsonTSEGS = null;
            Connection connection = new Connection();
            connection.Flag = flag;
            string where = "PropertyID=" + propertyID;
            connection.sendRequest("Central", "TSEGS/getTSEGS", where, Connection.RequestMethods.POST, new JSONObjects.TSEGS(), handler);
        }

        public static string[] getRowNames(JSONObjects.EGS data)
        {
            // Any positive Status counts as online, and zero or negative as offline. The timestamp
            // goes through Methods.adjustTime, so an unparsable value is shown as it was received.
            string stat = data.Status > 0 ? "Status: Online" : "Status: Offline";
            return new string[]
            {
                stat,
                "Uptime: " + data.Uptime,
                "Last Status: " + Methods.adjustTime(data.DateTime),
                "ServerID: " + data.ID,
                "Short Name: " + data.ShortName,
                "DNS: " + data.ServerDNS,
                "VPN: " + data.ServerVPN,
                "Type: " + data.ServerType,
                "Fimrware: " + data.Firmware
            };
        }
    }
}
