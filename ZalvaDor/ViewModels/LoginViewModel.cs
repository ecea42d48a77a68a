/*
 * Runs login as a chain of requests. logInClicked sends the credentials to ApiKey/createUserKey,
 * and receiveApiKey then stores the returned key or sets an error message. attemptLogin requests
 * the user's properties, and finishLogin adopts the property when there is exactly one. The
 * Alratia login and getSiteVisits are separate requests, though the Alratia login clears the same
 * jsonCreateUserKey field.
 */
using System;
using System.Net;
namespace ZalvaDor.ViewModels
{
    public class LoginViewModel
    {
        public static void logInClicked(string username, string password, ConnectionHandler handler)
        {
            Session.username = username;
            Session.password = password;
            Session.jsonCreateUserKey = null;
            Session.apiKey = null;
            Connection connection = new Connection();
            connection.Flag = Connection.Flags.REFRESH_API_KEY;
            // Both values are URL-encoded, so characters such as & or = in a password cannot split
            // the query.
            string where = "Username=" + WebUtility.UrlEncode(username) + "&Password=" + WebUtility.UrlEncode(password);
            connection.sendRequest("Central", "ApiKey/createUserKey", where, Connection.RequestMethods.POST, new JSONObjects.CreateUserKey(), handler);
        }

        public static void alratiaLogInClicked(string username, string password, ConnectionHandler handler)
        {
            // Only the username is kept in Session; the password is used for this request alone.
            Session.alratiaUsername = username;
            Session.jsonCreateUserKey = null;
            Session.alratiaApiKey = null;
            Connection connection = new Connection();
            connection.Flag = Connection.Flags.REFRESH_ALRATIA_API_KEY;
            string where = "Username=" + WebUtility.UrlEncode(username) + "&Password=" + WebUtility.UrlEncode(password);
            connection.sendHSIARequest("Console", "ApiKey/createUserKey", where, Connection.RequestMethods.POST, new JSONObjects.CreateUserKey(), handler);
        }

        public static void attemptLogin(ConnectionHandler handler)
        {
            // Does nothing while Session.apiKey is null.
            if (Session.apiKey != null) {
                Session.jsonGetAllNTSEChildren = null;
                Connection connection = new Connection();
                connection.Flag = Connection.Flags.LOG_IN;
                string where = "";
                connection.sendRequest("Central", "Groups/getAllNTSEChildren", where, Connection.RequestMethods.POST, new JSONObjects.GetAllNTSEChildren(), handler);
            }
        }

        public static void receiveApiKey(ConnectionHandler handler)
        {
            if (Session.jsonCreateUserKey != null && Session.jsonCreateUserKey.success)
            {
                Session.apiKey = Session.jsonCreateUserKey.APIKey;
                attemptLogin(handler);
            }
            else
            {
                if (Session.jsonMessage != null)
                {
                    string message = Session.jsonMessage.message;
                    // Any of the three markers is reported as bad credentials. Every other
                    // failure, including a missing message object, is reported as a connection
                    // failure.
                    if (message.Contains("Unauthorized") || message.Contains("Forbidden") || message.Contains("Invalid username"))
                    {
                        handler.ErrorMessage = "Invalid Username or Password.";
                    }
                    else {
                        handler.ErrorMessage = "Connection failed.";
                    }
                }
                else {
				    handler.ErrorMessage = "Connection failed.";
				}
            }
        }

        public static void finishLogin()
        {
            // Adopts the property only when the response succeeded with exactly one entry. With no
            // entries or several, propertyID and propertyName keep their earlier values.
            if (Session.jsonGetAllNTSEChildren != null && Session.jsonGetAllNTSEChildren.success && Session.jsonGetAllNTSEChildren.data.Length == 1)
            {
                Session.propertyID = Session.jsonGetAllNTSEChildren.data[0].ID;
                Session.propertyName = Session.jsonGetAllNTSEChildren.data[0].PropertyName;
            }
        }

        public static void getSiteVisits(ConnectionHandler handler)
        {
            Session.jsonGetAllNTSEChildrenSV = null;
            Connection connection = new Connection();
            connection.Flag = Connection.Flags.SITE_VISITS;
            string where = "";
            connection.sendRequest("AlratiaApi", "SelroniaApi/getSiteVisits", where, Connection.RequestMethods.POST, new JSONObjects.GetAllNTSEChildrenSV(), handler);
        }
    }
}
