/*
 * Clears the cached offline-device response, then posts getDevicesOffline for one property. The
 * flag defaults to REFRESH.
 */
using System;
namespace ZalvaDor.ViewModels
{
    public class DevicesOfflineViewModel
    {
        public static void refresh(int propertyID, ConnectionHandler handler, Connection.Flags flag = Connection.Flags.REFRESH)
        {
            Session.jsonGetDevicesOffline = null;
            Connection connection = new Connection();
            connection.Flag = flag;
            string where = "PropertyID=" + propertyID;
            connection.sendRequest("SmartEnergy", "SmartEnergyDevice/getDevicesOffline", where, Connection.RequestMethods.POST, new JSONObjects.GetDevicesOffline(), handler);
        }
    }
}
