/*
 * Turns geofence events into room presence updates. OnRegionStateChanged parses region ids of the
 * form sesInfoID:roomID, maps the transition to Inside, Outside or Unknown and passes it to
 * setStatus, which GeofenceService also calls after one position fix. setStatus compares the
 * status with the last one kept in preferences, notifies on a change, and calls
 * updateGeofenceStatus. That method drops repeats within 1.5 seconds, records a pending
 * GeofenceConnection in a static list and sends the update with this listener as handler.
 * handleConnectionFinished removes the pending entry, notifying on failure or deleting the room's
 * location on an unauthorized error.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Android.Util;
using Android.Content;
using Android.Runtime;

using Java.Interop;

using Geofence.Plugin.Abstractions;

using ZalvaDor.MobileRoomViewModels;
using CrossSQL;
using CrossSQL.SQLTables;
using AndroidLibs;
using ZalvaDor.JSONObjects;
using ZalvaDor;

namespace EcoManageAndroid.Geo
{
    public class GeofenceListener : Java.Lang.Object, IGeofenceListener, ConnectionHandler
    {

        /// <summary>
        /// Identifier for the next update; it is incremented after each send, and finished
        /// connections are matched back to pending entries through their UpdateRow.
        /// </summary>
        public static ulong geofenceConnectionIdentifier = 1;



        public GeofenceListener()
        {
            // Both constructors store the newest instance in self, which the static update path
            // uses for the key hash and as connection handler.
            self = this;
        }

        public GeofenceListener(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer)
        {
            self = this;
        }



        /// <summary>
        /// Updates that were sent but have not finished yet; shared by the static send path and
        /// handleConnectionFinished.
        /// </summary>
        public static List<GeofenceConnection> geofenceConnections = new List<GeofenceConnection>();



        static GeofenceListener self;


        /// <summary>
        /// Status strings. They form the first part of the stored status key, and
        /// notifyFailedGeofence compares them in lowercase.
        /// </summary>
        public const string INSIDE = "Inside";
        public const string OUTSIDE = "Outside";
        public const string UNKNOWN = "Unknown";



        public void OnError(string error)
        {

        }

        public void OnMonitoringStarted(string identifier)
        {

        }

        public void OnMonitoringStopped(string identifier)
        {

        }

        public void OnMonitoringStopped()
        {
            // Called when all monitoring has been stopped
        }

        public void OnRegionStateChanged(GeofenceResult result)
        {
            string identifierKey = result.RegionId;


            char[] separator = { ':' };
            // A region id "12:3" splits into "12" and "3"; ids with any other number of parts are
            // ignored.
            string[] id = identifierKey.Split(separator, StringSplitOptions.RemoveEmptyEntries);



            // Finds the monitored region with this exact id in GeofenceService.regions; if none
            // matches, no status is set.
            var regions = GeofenceService.regions.Where(r => r.Id == identifierKey).ToArray();


            if (id.Length == 2)
            {
                try
                {
                    // Non-numeric parts make Convert throw, and the catch below drops the event.
                    int sesInfoID = Convert.ToInt32(id[0]);
                    int roomID = Convert.ToInt32(id[1]);

                    GeofenceTransition transitionResult = result.Transition;
                    string status = "";

                    // Stayed counts as Inside; any transition other than entered, stayed or exited
                    // becomes Unknown.
                    if (transitionResult == GeofenceTransition.Entered || transitionResult == GeofenceTransition.Stayed)
                    {
                        status = INSIDE;
                    }
                    else if (transitionResult == GeofenceTransition.Exited)
                    {
                        status = OUTSIDE;
                    }
                    else
                    {
                        status = UNKNOWN;
                    }



                    if (regions.Length > 0)
                    {
                        setStatus(status, sesInfoID, roomID, regions[0]);
                    }
                }
                catch (Exception ex)
                {

                }
            }
        }



        public static void setStatus(string status, int sesInfoID, int roomID, GeofenceCircularRegion region)
        {


            // Last status key saved by this method, kept in preferences so that repeats are
            // detected between calls.
            string statusKey = EcoManageLibs.Initializer.uipreferenceHandler.getString("last_geo_status");
            bool shouldNotify = true;



            // For example, Inside for SES info 12 and room 3 gives "Inside:12:3"; the same key as
            // last time means no notification and no update.
            string currentStatusKey = status + ":" + sesInfoID + ":" + roomID;
            bool didChange = currentStatusKey != statusKey;

            if (didChange)
            {
                if (shouldNotify)
                {
                    // Unknown changes are still sent below but never produce a notification.
                    if (status == INSIDE || status == OUTSIDE)
                    {
                        if (region != null)
                        {
                            // The message needs the room's stored names; if the room has no row,
                            // nothing is shown.
                            var roomArray = SQLActions.query<KeyRoomPropertyData>("SELECT * FROM KeyRoomPropertyData WHERE " +
                            "SESInfoID = ? AND RoomID = ?", sesInfoID, roomID).ToArray();


                            if (roomArray.Length > 0)
                            {
                                createNotification("Geolocation Event", getNotificationMessage(roomArray[0], status));
                            }
                        }
                    }
                }



                // Sent on every change, including Unknown, whether or not a notification was
                // raised.
                GeofenceListener.updateGeofenceStatus(sesInfoID, roomID, status);
            }


            // Saved even when nothing changed, so the next call compares against this status.
            EcoManageLibs.Initializer.uipreferenceHandler.setString("last_geo_status", currentStatusKey);
        }


        public static void updateGeofenceStatus(int sesInfoID, int roomID, string status)
        {
            // Stamped with the current time and the next identifier.
            GeofenceConnection geofConnection = new GeofenceConnection(sesInfoID, roomID, status, DateTime.Now, geofenceConnectionIdentifier);


            // A pending update for the same room less than 1.5 seconds old suppresses this one;
            // for example, calls 1.2 s apart keep only the first. Only pending entries count,
            // because finished ones are removed.
            GeofenceConnection[] recentConnections = geofenceConnections.Where(g =>
                g.SESInfoID == sesInfoID && g.RoomID == roomID && ((geofConnection.DateTime - g.DateTime).TotalSeconds < 1.5)).ToArray();

            if (recentConnections.Length > 0)
            {
                return;
            }




            // Read from the newest listener instance, so one must have been constructed before
            // this static method runs.
            string keyHash = self.getKeyHash();


                
            geofenceConnections.Add(geofConnection);
            // The entry is added before sending, so handleConnectionFinished can find it by
            // identifier.
            MobileRoomViewModel.updateGeofenceStatus(keyHash, sesInfoID, roomID, status, self, geofenceConnectionIdentifier);

            // Incremented only after the send, so the identifier sent equals the stored entry's.
            geofenceConnectionIdentifier++;
        }


        private string getKeyHash()
        {
            // The first stored key hash is used; MainApplication.keyHash is the fallback when the
            // table is empty.
            var hashArray = SQLActions2.query<KeyHashStore>("SELECT * FROM KeyHashStore").ToArray();


            if (hashArray.Length > 0)
            {
                return hashArray[0].KeyHash;
            }
            else
            {
                return MainApplication.keyHash;
            }
        }



        void notifyFailedGeofence(GeofenceConnection geo)
        {
            var roomArray = SQLActions.query<KeyRoomPropertyData>("SELECT * FROM KeyRoomPropertyData WHERE SESInfoID = ? AND RoomID = ?", geo.SESInfoID, geo.RoomID).ToArray();


            if (roomArray.Length > 0)
            {
                KeyRoomPropertyData room = roomArray[0];

                // Lowercased, so "Inside" maps to "arrival" and "Outside" to "departure";
                // "unknown" raises no notification.
                string status = geo.Status.ToLower();

                if (status != "unknown")
                {
                    var rooms = SQLActions.query<KeyRoomPropertyData>("SELECT * FROM KeyRoomPropertyData").ToArray();
                    string statusString = status == INSIDE.ToLower() ? "arrival" : (status == OUTSIDE.ToLower() ? "departure" : "status");



                    // With more than one stored room, the message names the property and room of
                    // the failed update.
                    createNotification("Geolocation Failure",
                        rooms.Length > 1 ?
                        "Failed to notify the thermostat of your " + statusString + " for \"" + room.PropertyName + ": " + room.RoomName + "\". " +
                        "You may want to check your status." :
                        "Failed to notify the thermostat of your " + statusString + ". You may want to check your status.");
                }
            }
        }


        public void handleConnectionFinished(Connection connection)
        {
            // A missing connection, missing JSON or DidFail counts as a failure.
            if (connection == null || connection.JSON == null || connection.DidFail)
            {
                lock (geofenceConnections)
                {
                    // Walks backward so that removing the current index leaves the indices still
                    // to be visited unchanged.
                    for (int i = geofenceConnections.Count - 1; i >= 0; i--)
                    {
                        if (connection != null && geofenceConnections[i].Identifier == (ulong)connection.UpdateRow)
                        {
                            // An error message containing "unauthorized", in any letter case,
                            // deletes the room's stored location instead of notifying the user.
                            if (connection != null && connection.ErrorMsg != null && connection.ErrorMsg.ToLower().Contains("unauthorized"))
                            {
                                SQLActions2.query<RoomLocationData>("DELETE FROM RoomLocationData WHERE SESInfoID = ? AND RoomID = ?",
                                    geofenceConnections[i].SESInfoID,
                                    geofenceConnections[i].RoomID).ToArray();



                                geofenceConnections.Remove(geofenceConnections[i]);
                            }
                            else
                            {
                                notifyFailedGeofence(geofenceConnections[i]);

                                geofenceConnections.Remove(geofenceConnections[i]);
                            }
                        }
                    }
                }
            }

            else if (connection.JSON.GetType() == typeof(UpdateGeofenceSuccess))
            {
                // A success reply removes every pending entry with the matching identifier.
                var connections = geofenceConnections.Where(g => g.Identifier == (ulong)connection.UpdateRow).ToList();



                foreach (var geo in connections)
                {
                    geofenceConnections.Remove(geo);
                }
            }
        }


        public static void createNotification(string title, string message)
        {
            // Uses the running GeofenceService as the Android context. The callback it passes
            // replaces all KeyChainBackup rows with one that holds "title@message" as both key and
            // value.
            AndroidMethods.createLocalNotification<Activities.MainActivity>(GeofenceService.self, title, message,
                Resource.Drawable.Icon,
                () =>
                {
                    SQLActions2.deleteTable<KeyChainBackup>();

                    SQLActions2.insert<KeyChainBackup>(new KeyChainBackup() { ValueKey = (title + "@" + message), Value = (title + "@" + message) });
                });
        }

        public static string getNotificationMessage(KeyRoomPropertyData room, string status)
        {
            // Count of all stored rooms; more than one makes the message name the room.
            var roomArray = SQLActions.query<KeyRoomPropertyData>("SELECT * FROM KeyRoomPropertyData").ToArray();


            bool holdState = false;
            var deviceArray = SQLActions.query<KeyRoomDeviceData>("SELECT * FROM KeyRoomDeviceData WHERE SESInfoID = ? AND RoomID = ?",
                room.SESInfoID, room.RoomID).ToArray();
            if (deviceArray.Length > 0)
            {
                // HOLD state of the room's first device row; false when the room has no device
                // row.
                holdState = deviceArray[0].HoldState;
            }



            // Any status other than Inside reads as leaving; setStatus passes only Inside or
            // Outside.
            string msg = status == INSIDE ? "Arriving home" : "Left home";

            if (holdState)
            {
                msg += ", but HOLD is on so status will not change.";
            }
            else
            {
                msg += ".";
            }



            if (roomArray.Length > 1)
            {
                // For example, "Arriving home." becomes "Arriving home (Main: Kitchen)." when
                // several rooms are stored.
                msg = msg.Replace("home", "home (" + room.PropertyName + ": " + room.RoomName + ")");
            }



            return msg;
        }




        /// <summary>
        /// Part of ConnectionHandler; it always reads as empty and ignores writes.
        /// </summary>
        public string ErrorMessage
        {
            get
            {
                return "";
            }

            set
            {

            }
        }


        public void showLoading()
        {

        }

        public void stopLoading()
        {

        }


        public void OnAppStarted()
        {
        }

        public void OnLocationChanged(GeofenceLocation location)
        {

        }


        /// <summary>
        /// Record of one sent update: its room, status, send time and identifier. All of these are
        /// fixed at construction; only Retries can change.
        /// </summary>
        public class GeofenceConnection
        {
            int sesInfoID, roomID;
            string status;
            DateTime dateTime;
            ulong identifier;


            public int SESInfoID
            {
                get { return sesInfoID; }
            }

            public int RoomID
            {
                get { return roomID; }
            }

            public string Status
            {
                get
                {
                    // A null status reads as an empty string.
                    if (status != null)
                    {
                        return status;
                    }

                    return "";
                }
            }

            public DateTime DateTime
            {
                get { return dateTime; }
            }

            public ulong Identifier
            {
                get { return identifier; }
            }

            public int Retries
            {
                get;
                set;
            }



            public GeofenceConnection(int sesInfoID, int roomID, string status, DateTime dateTime, ulong identifier)
            {
                this.sesInfoID = sesInfoID;
                this.roomID = roomID;
                this.status = status;
                this.dateTime = dateTime;
                this.identifier = identifier;

                this.Retries = 0;
            }
        }
    }
}
