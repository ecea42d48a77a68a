/*
 * Builds a request URL from the base in an environment variable, a path and form-style parameters
 * with an API key or key hash added. It then sends the request on a worker task. The reply is
 * deserialized into the type of the template object the caller passes. Every public static Session
 * field of that exact type is set to the reply, and a failure fills DidFail and ErrorMsg. When the
 * request ends, the handler gets handleConnectionFinished and then stopLoading; the callback runs
 * only when there is no handler.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using ZalvaDor.JSONObjects;

namespace ZalvaDor
{
    // One request to the EcoSmart cloud API: sent asynchronously over HTTP to the base URL in
    // ECOMANAGE_API_URL (default http://localhost:5080/), its reply handed to the handler or callback.
    public class Connection
    {
        /// <summary>
        /// The caller sets this before sending. Of these values, send itself acts only on
        /// REFRESH_ALRATIA_API_KEY.
        /// </summary>
        public enum Flags
        {
            REFRESH, SWITCH_ACTIVITY, CREATE, DELETE, UPDATE, SEND_COMMAND, CALLBACK, IGNORE, REFRESH_SINGLE_THERMOSTAT, LOG_IN,
            REFRESH_API_KEY, REFRESH_ALRATIA_API_KEY, SITE_VISITS, HSIA_PROPERTY_GROUP, INVENTORY, INSTALLER_TASK,
            SMART_ENERGY_DEVICE, REFRESH_PROPERTY_ROOMS, REFRESH_PROPERTY_DEVICES, REFRESH_PROPERTY_TASKS,
            INSERT_ROOM, INSERT_DEVICE, INSERT_ATTACHED, UPDATE_ROOM, UPDATE_ROOM_IOS, UPDATE_DEVICE, UPDATE_ATTACHED
        }

        public enum RequestMethods
        {
            GET,
            POST,
            PUT,
            DELETE
        }

        /// <summary>
        /// One static client is shared by every Connection.
        /// </summary>
        private static readonly HttpClient client = new HttpClient();

        public Flags Flag { get; set; }
        public int DeviceID { get; set; }
        public int UpdateRow { get; set; }
        public int SESInfoID { get; set; }
        public int RoomID { get; set; }
        public int IntVal1 { get; set; }
        public int IntVal2 { get; set; }

        /// <summary>
        /// Holds the deserialized reply, typed like the template passed to the send methods.
        /// Callers cast it, for example to RoomForKeys or CreateWithToken in RoomHandler.
        /// </summary>
        public object JSON { get; set; }
        public bool DidFail { get; set; }
        public string ErrorMsg { get; set; }
        public string ResponseString { get; set; }
        public string requestUrl { get; set; }

        /// <summary>
        /// Used only when send is given no handler.
        /// </summary>
        public Action<Connection> onConnectionFinished { get; set; }

        public void sendRequest(string service, string path, string parameters, RequestMethods method, object json, ConnectionHandler handler, Action<Connection> onConnectionFinished = null)
        {
            if (onConnectionFinished != null)
                this.onConnectionFinished = onConnectionFinished;
            // Requests to the "AlratiaApi" service carry Session.alratiaApiKey; every other
            // service carries Session.apiKey.
            send(service + "/" + path, join(parameters, "APIKey", service == "AlratiaApi" ? Session.alratiaApiKey : Session.apiKey), method, json, handler);
        }

        public void sendHSIARequest(string service, string path, string parameters, RequestMethods method, object json, ConnectionHandler handler)
        {
            // Always uses the Alratia key, whatever the service.
            send(service + "/" + path, join(parameters, "APIKey", Session.alratiaApiKey), method, json, handler);
        }

        public void sendRequestWithHashKey(string path, string parameters, string keyHash, RequestMethods method, object json, ConnectionHandler handler = null, string tokenOrKey = null, bool isToken = false)
        {
            // Both joins skip a null value, so a call without a key hash or token adds nothing for
            // it.
            string withKey = join(parameters, "KeyHash", keyHash);
            // isToken chooses whether tokenOrKey is sent as Token or as MasterKey.
            send(path, join(withKey, isToken ? "Token" : "MasterKey", tokenOrKey), method, json, handler);
        }

        private static string join(string parameters, string name, string value)
        {
            List<string> parts = new List<string>();
            // Leading '&' characters are dropped, so "&a=1" and "a=1" give the same result. Null
            // or "&"-only parameters add nothing.
            if ((parameters ?? "").TrimStart('&') != "")
                parts.Add(parameters.TrimStart('&'));
            // The value is URL-encoded. For example, join("&a=1", "APIKey", "x y") returns
            // "a=1&APIKey=x+y".
            if (value != null)
                parts.Add(name + "=" + WebUtility.UrlEncode(value));
            return string.Join("&", parts);
        }

        private void send(string path, string parameters, RequestMethods method, object json, ConnectionHandler handler)
        {
            string baseUrl = Environment.GetEnvironmentVariable("ECOMANAGE_API_URL");
            if (string.IsNullOrEmpty(baseUrl))
                baseUrl = "http://localhost:5080/";
            // A base without a trailing slash gets one, so it can be joined directly to the path.
            if (!baseUrl.EndsWith("/"))
                baseUrl += "/";
            // Set before the task starts, and always with the query, even for POST. RoomHandler
            // tells replies apart by this string.
            requestUrl = baseUrl + path + "?" + parameters;

            // showLoading is called on the calling thread; the matching stopLoading runs on the
            // worker task after the handler has seen the result.
            if (handler != null)
                handler.showLoading();

            Task.Run(async () =>
            {
                try
                {
                    // For GET, the parameters travel in the URL. For every other method, the URL
                    // has no query and the parameters become a form-encoded body.
                    HttpRequestMessage request = new HttpRequestMessage(new HttpMethod(method.ToString()), method == RequestMethods.GET ? requestUrl : baseUrl + path);
                    if (method != RequestMethods.GET)
                        request.Content = new StringContent(parameters, Encoding.UTF8, "application/x-www-form-urlencoded");
                    HttpResponseMessage response = await client.SendAsync(request);
                    // The body is read and stored in Session.jsonUnserialized before the status is
                    // checked, so fail can read a server message from it.
                    ResponseString = Session.jsonUnserialized = await response.Content.ReadAsStringAsync();
                    if (response.IsSuccessStatusCode)
                    {
                        // The template's runtime type is the target type. A body that deserializes
                        // to null, such as an empty one, leaves the template itself as the reply.
                        JSON = JsonConvert.DeserializeObject(ResponseString, json.GetType()) ?? json; // an empty reply: the empty object asked for
                        // Every public static Session field whose type is exactly the reply's type
                        // is overwritten with this reply.
                        foreach (FieldInfo field in typeof(Session).GetFields(BindingFlags.Public | BindingFlags.Static))
                        {
                            if (field.FieldType == JSON.GetType())
                                field.SetValue(null, JSON);
                        }
                        // After a successful key refresh, later requests to AlratiaApi use the new
                        // key.
                        if (Flag == Flags.REFRESH_ALRATIA_API_KEY && ((CreateUserKey)JSON).success)
                            Session.alratiaApiKey = ((CreateUserKey)JSON).APIKey;
                    }
                    else
                    {
                        fail((int)response.StatusCode + " " + response.ReasonPhrase);
                    }
                }
                catch (Exception e)
                {
                    // An exception thrown by the request or by deserializing also ends in fail, so
                    // the handler or callback below is still reached.
                    fail(e.Message);
                }

                if (handler != null)
                {
                    // The result is handled before loading stops, and on the worker task rather
                    // than the thread that sent the request.
                    handler.handleConnectionFinished(this);
                    handler.stopLoading();
                }
                else if (onConnectionFinished != null)
                {
                    onConnectionFinished(this);
                }
            });
        }

        private void fail(string error)
        {
            DidFail = true;
            MessageObject message = null;
            try
            {
                // The body may not be JSON; a parse error is swallowed and leaves message null.
                message = JsonConvert.DeserializeObject<MessageObject>(ResponseString ?? "");
            }
            catch (Exception ignored) { }
            // Overwritten on every failure, including with null, so the value left by an earlier
            // failure does not remain.
            Session.jsonMessage = message;
            // A parsed message whose text is not "" replaces the given error. Otherwise ErrorMsg
            // keeps the status code and reason phrase, or the exception's message.
            ErrorMsg = (message != null && message.message != "") ? message.message : error;
        }
    }
}
