/*
 * Clears the cached response and requests a property's performance between two dates, which are
 * inserted into the query without encoding.
 */
using System;
namespace ZalvaDor.ViewModels
{
    public class MonthlyPerformanceViewModel
    {
        public static void getMonthlyPerformance(int propertyID, ulong month, string startDate, string endDate, ConnectionHandler handler, Connection.Flags flag = Connection.Flags.REFRESH)
        {
            Session.jsonGetPerformance = null;
            Connection connection = new Connection();
            connection.Flag = flag;
            // The ulong month is cast to int, so in an unchecked context values above int.MaxValue
            // wrap.
            connection.UpdateRow = (int)month;
            string where = "PropertyID=" + propertyID + "&StartDate=" + startDate + "&EndDate=" + endDate;
            connection.sendRequest("SmartEnergy", "SmartEnergyDevice/getPerformance", where, Connection.RequestMethods.POST, new JSONObjects.GetPerformance(), handler);
        }
    }
}
