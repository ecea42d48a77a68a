/*
 * Clears the cached coordinator response and posts Coordinator/getCoordinator for one property.
 * The flag defaults to REFRESH.
 */
using System;
using ZalvaDor;

namespace ZalvaDor.ViewModels
{
    public class IPDevicesViewModel
    {
        public static void refresh(int propertyID, ConnectionHandler handler, Connection.Flags flag = Connection.Flags.REFRESH)
        {
            Session.jsonGetCoordinator = null;
            Connection connection = new Connection();
            connection.Flag = flag;
            string where = "PropertyID=" + propertyID;
            connection.sendRequest("SmartEnergy", "Coordinator/getCoordinator", where, Connection.RequestMethods.POST, new JSONObjects.GetCoordinator(), handler);
        }
    }
}
