/*
 * Requests weather data for a property: it clears Session.jsonGetWeatherData, marks the connection
 * as a refresh and posts the property ID, passing the caller's handler along.
 */
using ZalvaDor.JSONObjects;
using System;

namespace ZalvaDor.ViewModels
{
    public class WeatherViewModel
    {
        public static void refresh(int propertyID, ConnectionHandler handler)
        {
            Session.jsonGetWeatherData = null;
            Connection conn = new Connection();
            conn.Flag = Connection.Flags.REFRESH;
            String parameters = "PropertyID=" + propertyID;
            conn.sendRequest("SmartEnergy", "SiteSetting/getWeatherData", parameters, 
                Connection.RequestMethods.POST, new GetWeatherData(), handler);
        }
    }
}
