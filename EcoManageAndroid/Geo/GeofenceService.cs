/*
 * An Android service that builds circular geofences from stored room locations, starts monitoring
 * them, and then sets each room's presence once from a single position fix. OnCreate publishes the
 * instance in self, which GeofenceListener uses as its notification context. It also fills the
 * static regions list that OnRegionStateChanged searches by id. Region ids take the form
 * sesInfoID:roomID, which GeofenceListener and getImmediate split back apart. OnDestroy clears
 * MainApplication.serviceIsRunning and stops all monitoring.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Util;

using AndroidMethods = AndroidLibs.AndroidMethods;

using Geofence.Plugin;
using Geofence.Plugin.Abstractions;
using CrossSQL;
using CrossSQL.SQLTables;
using AndroidLibs;
using ZalvaDor.JSONObjects;
using ZalvaDor;
using static EcoManageLibs.Initializer;
using EcoManageLibs;

namespace EcoManageAndroid.Geo
{
    [Service]
    public class GeofenceService : Service
    {
        public static GeofenceService self;

        /// <summary>
        /// Assigned only when stored locations exist; with none, OnCreate leaves it as it was and
        /// starts no monitoring.
        /// </summary>
        public static List<GeofenceCircularRegion> regions;










        public override void OnCreate()
        {
            base.OnCreate();

            self = this;


            MainApplication.reInitialize();


            var locations = SQLActions2.query<RoomLocationData>("SELECT * FROM RoomLocationData").ToArray();

            if (locations.Length > 0)
            {
                regions = new List<GeofenceCircularRegion>();

                foreach (var location in locations)
                {
                    // The id "12:3" stands for SES info 12 and room 3; the position and radius
                    // come straight from the stored location.
                    GeofenceCircularRegion region = new GeofenceCircularRegion(location.SESInfoID + ":" + location.RoomID,
                        location.Latitude, location.Longitude, location.Radius,
                        true, true, false, true, true, true, true, true);




                    // A region whose room has a stored row gets entry and exit texts and is made
                    // persistent, with the plugin's own notification off; GeofenceListener posts
                    // its own notifications.
                    var rooms = SQLActions.query<KeyRoomPropertyData>("SELECT * FROM KeyRoomPropertyData WHERE SESInfoID = ? AND RoomID = ?",
                        location.SESInfoID, location.RoomID).ToArray();

                    if (rooms.Length > 0)
                    {
                        var room = rooms[0];

                        string roomName = room.PropertyName + ": " + room.RoomName;

                        region.NotificationEntryMessage = "Entered " + roomName;
                        region.NotificationExitMessage = "Exited " + roomName;


                        region.NotifyOnEntry = true;
                        region.NotifyOnExit = true;
                        region.NotifyOnStay = false;

                        region.ShowNotification = false;

                        region.Persistent = true;
                    }

                    regions.Add(region);
                }


                try
                {
                    // A failure to start monitoring is swallowed, and getImmediate still runs.
                    CrossGeofence.Current.StartMonitoring(regions);
                }
                catch (Exception ex)
                {

                }


                // Sets a status for every region from one position fix, without waiting for a
                // transition.
                getImmediate();
            }
        }


        void getImmediate()
        {
            Plugin.Geolocator.Abstractions.Position position = null;



            // The async lambda is wrapped in a plain Action, so the call returns at once and the
            // fix is handled later. Exceptions from the fix or from the callback both end in the
            // catch.
            Action<Action> getPosAction = async (action) =>
            {
                try
                {
                    // Waits up to 15000 ms for a fix; the callback runs only with a non-null
                    // position.
                    position = await Plugin.Geolocator.CrossGeolocator.Current.GetPositionAsync(15000);

                    if (position != null)
                    {
                        action();
                    }
                }
                catch (Exception)
                {

                }
            };



            getPosAction(() =>
            {
                foreach (GeofenceCircularRegion region in regions)
                {
                    // Distance in meters from the fence centre to the device.
                    double dist = ZalvaDor.Methods.distanceDiffInMeters(region.Latitude, region.Longitude,
                        position.Latitude, position.Longitude);




                    char[] splitters = { ':' };
                    string[] split = region.Id.Split(splitters, StringSplitOptions.RemoveEmptyEntries);

                    if (split.Length == 2)
                    {
                        try
                        {
                            int sesInfoID = Convert.ToInt32(split[0]);
                            int roomID = Convert.ToInt32(split[1]);



                            // A distance exactly equal to the radius counts as Inside; for
                            // example, radius 100 with distance 150 gives Outside, and distance 80
                            // gives Inside.
                            if (dist > region.Radius)
                            {
                                GeofenceListener.setStatus(GeofenceListener.OUTSIDE, sesInfoID, roomID, region);
                            }
                            else
                            {
                                GeofenceListener.setStatus(GeofenceListener.INSIDE, sesInfoID, roomID, region);
                            }
                        }
                        catch (Exception)
                        {

                        }
                    }
                }
            });
        }



        public override void OnDestroy()
        {
            // The running flag is cleared before monitoring stops, and any error from stopping is
            // swallowed.
            MainApplication.serviceIsRunning = false;

            try
            {
                CrossGeofence.Current.StopMonitoringAllRegions();
            }
            catch (Exception ex)
            {

            }

            base.OnDestroy();
        }
        

        public override StartCommandResult OnStartCommand(Intent intent, StartCommandFlags flags, int startId)
        {
            // Sticky makes the system recreate the service after it is killed, which runs OnCreate
            // again and rebuilds the regions.
            return StartCommandResult.Sticky;
        }

        public override IBinder OnBind(Intent intent)
        {
            // Returning null means clients cannot bind to this service.
            return null;
        }
    }
}
