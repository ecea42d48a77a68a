/*
 * Checks geofencing for the Living Room from the phone to the server. SetHome pairs a phone, turns
 * on geolocation from the Location screen and waits until the server reports Inside. Crossings are
 * made by sending location commands to the phone. AssertServerStatus polls the server's geofence
 * status for the room's key hash until the phone has no send pending. Notifications reads the
 * geolocation notices from the phone. The tests also cover moving the home and changing its
 * radius, working offline and with GPS off, starting on boot, an unauthorized reply, a failed send
 * and geocoding a property address.
 */
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using CrossSQL;
using CrossSQL.SQLTables;
using EcoManageAndroid;
using EcoManageAndroid.Geo;
using EcoManageLibs;
using EcoManageLibs.Backend;
using ZalvaDor;
using ZalvaDor.MobileRoomViewModels;
using Xunit;

namespace EcoManage.Tests
{
    // Job 12: the Location screen sets the home of the Living Room; the geofence service reports each crossing to the
    // server with a notification; the receivers start it on boot and send Unknown when GPS is turned off.
    [Collection("App")]
    public class LocationTests
    {
        const int SesInfoID = 15395, RoomID = 101;
        const string Away = "location 37.7072 -97.3301", Home = "location 37.6875 -97.3305"; // 2.2 km north; 40 m from home

        // A paired phone at 100 Maple Court: the switch asks for a home, the set-home dialog saves the position, 1500 ft.
        static PhoneHarness SetHome()
        {
            MainApplication.serviceIsRunning = false; // a new phone is a new process: no geofence service runs yet
            var harness = new PhoneHarness();
            harness.Pair();
            // Tapping the switch with no home set shows a warning first. Its OK brings up the list
            // with the room, and the slider and OK then save the home.
            harness.Do("tap navigationButton", "dialog 6");
            Assert.True(harness.WaitForScreen("geolocate_checkbox Switch [ ]"), harness.Phone.Screen());
            Assert.Contains("you must set at least one Home.", harness.Do("tap geolocate_checkbox"));
            Assert.Contains("[0] \"Maple Court: Living Room\"", harness.Do("dialog OK"));
            harness.Do("slide radius_seek 500", "dialog OK");
            AssertServerStatus(harness, "Inside");
            return harness;
        }

        // Waits until the server holds the status and the phone has its reply (a send within 1.5 s of a pending one is dropped).
        static void AssertServerStatus(PhoneHarness harness, string status)
        {
            // On timeout the assertion message is the server's status at that moment.
            Assert.True(harness.Phone.WaitFor(() => harness.Server.GeofenceStatus(RoomHandler.keyHash, SesInfoID, RoomID) == status
                && GeofenceListener.geofenceConnections.Count == 0), harness.Server.GeofenceStatus(RoomHandler.keyHash, SesInfoID, RoomID));
        }

        /// <summary>
        /// Keeps only the notification text before the " -&gt;" in the phone's notification dump,
        /// in the order the dump lists them.
        /// </summary>
        static IEnumerable<string> Notifications(PhoneHarness harness) =>
            Regex.Matches(harness.Phone.Command("notifications"), @"Geolocation \w+: [^\n]*(?= ->)").Select(m => m.Value);

        [Fact]
        public void LeavingAndReturningHomeTellsTheServerAndNotifies()
        {
            using var harness = SetHome();
            harness.Do(Away);
            AssertServerStatus(harness, "Outside");
            harness.Do(Home);
            AssertServerStatus(harness, "Inside");
            // Three events are expected: the arrival from SetHome, then this test's leaving and
            // its return.
            Assert.Equal(new[] { "Geolocation Event: Arriving home.", "Geolocation Event: Left home.", "Geolocation Event: Arriving home." }, Notifications(harness));
        }

        [Fact]
        public void LongPressAddressAndRadiusMoveTheHomeAndRestartMonitoring()
        {
            using var harness = SetHome();
            harness.Do("tap navigationButton", "dialog 6");
            // The 1500 ft radius set in SetHome reads back on this label as 1499.
            Assert.True(harness.WaitForScreen("radius_label TextView \"1499 foot radius\""), harness.Phone.Screen());

            // A long press fills the search field with that point's street address, and the two
            // save taps store it as the new home.
            Assert.Contains("search_address EditText \"1845 North Fairmount Street, Wichita, KS, 67260\"", harness.Do("maplongclick 37.7190 -97.2930"));
            string screen = harness.Do("tap search_save_address", "tap search_address_save");
            Assert.Contains("address_label TextView \"1845 North Fairmount Street, Wichita, KS, 67260\"", screen);
            // The new marker sits at 37.7189,-97.2934, not at the pressed point. r=457 is the 1500
            // ft radius in meters (1500 × 0.3048 ≈ 457). The moved home leaves the phone outside
            // it, so the server turns to Outside.
            Assert.Contains("marker \"Maple Court/Living Room\"@37.7189,-97.2934 circle 37.7189,-97.2934 r=457", screen);
            AssertServerStatus(harness, "Outside");

            // The radius bar reads 1000 ft below the radius: sliding to 2000 gives 3000 ft, and
            // later 1000 gives 2000 ft. 3000 ft is about 914 m.
            screen = harness.Do("tap radius_label", "slide radius_bar 2000", "tap update_radius_save");
            Assert.Contains("radius_label TextView \"3000 foot radius\"", screen);
            Assert.Contains("circle 37.7189,-97.2934 r=914", screen);
            // Of the home move and the radius change, only the home move adds an event, the Left
            // home notice.
            Assert.Equal(new[] { "Geolocation Event: Arriving home.", "Geolocation Event: Left home." }, Notifications(harness));
            // the Bedroom, with no home yet, takes a radius; its home, then set by a long-press, gets that radius
            harness.Do("tap navigationButton", "dialog 3", "tap topButton", "dialog 4-Digit Code");
            Assert.True(harness.WaitForScreen("EditTextKey EditText"), harness.Phone.Screen());
            harness.Do("dialogtype EditTextKey b7e20d94c13f5a08", "dialog OK");
            Assert.True(harness.Phone.WaitFor(() => Initializer.roomHandler.AllRooms.Length == 2), harness.Phone.Screen());
            // Entry 1 of the room dialog selects the Bedroom, and its radius is saved before it
            // has any home.
            screen = harness.Do("tap navigationButton", "dialog 6", "tap propTitle", "dialog 1", "tap radius_label", "slide radius_bar 1000", "tap update_radius_save");
            Assert.Contains("radius_label TextView \"2000 foot radius\"", screen);
            screen = harness.Do("maplongclick 37.6875 -97.3305", "tap search_save_address", "tap search_address_save");
            // The Bedroom's marker and its 610 m circle (2000 ft) are drawn next to the Living
            // Room's 914 m circle.
            Assert.Contains("marker \"Maple Court/Bedroom\"@37.6872,-97.3301 circle 37.7189,-97.2934 r=914 circle 37.6872,-97.3301 r=610", screen);
        }

        [Fact]
        public void OfflineTheLocationScreenOpensWithoutAddressesAndASearchCannotFindTheAddress()
        {
            using var harness = SetHome();
            // With the network off, the address label opens empty and a long press fills in no
            // address.
            harness.Do("network off", "tap navigationButton", "dialog 6");
            Assert.True(harness.WaitForScreen("address_label TextView \"\""), harness.Phone.Screen());
            Assert.Contains("search_address EditText \"\"", harness.Do("maplongclick 37.7190 -97.2930"));
            Assert.Contains("dialog \"Cannot find that address\"", harness.Do("type search_address 1845 North Fairmount", "tap search_save_address"));
        }

        [Fact]
        public void BootStartsMonitoringAndGpsOffSendsUnknown()
        {
            using var harness = SetHome();
            // After this restart no geofence service runs, so moving away leaves the server at
            // Inside until the boot broadcast starts monitoring.
            MainApplication.serviceIsRunning = false; // the phone reboots: the process starts again
            harness.Restart();
            harness.Do(Away);
            Assert.Equal("Inside", harness.Server.GeofenceStatus(RoomHandler.keyHash, SesInfoID, RoomID));

            harness.Do("broadcast boot");
            AssertServerStatus(harness, "Outside");
            harness.Do("gps off");
            AssertServerStatus(harness, "Unknown");
        }

        [Fact]
        public async Task UnauthorizedReplyForgetsTheHomeAndAFailedSendNotifies()
        {
            using var harness = SetHome();
            // Posting Deleted=true to updateUser takes this key's access to the Living Room away
            // on the server. The next crossing report is then refused, and the phone deletes its
            // stored home.
            var removal = new FormUrlEncodedContent(new Dictionary<string, string>
                { ["KeyHash"] = RoomHandler.keyHash, ["SESInfoID"] = "15395", ["RoomID"] = "101", ["Deleted"] = "true" });
            (await new HttpClient().PostAsync(harness.Server.Url + "MobileRoomKey/updateUser", removal)).EnsureSuccessStatusCode();
            harness.Do(Away);
            Assert.True(harness.Phone.WaitFor(() => SQLActions2.query<RoomLocationData>("SELECT * FROM RoomLocationData").Count() == 0));

            // With the server stopped, the arrival cannot be sent. The test waits until the
            // failure notice is the newest one and prints all notices on timeout.
            harness.Server.Stop();
            harness.Do(Home);
            Assert.True(harness.Phone.WaitFor(() => Notifications(harness).Last()
                == "Geolocation Failure: Failed to notify the thermostat of your arrival. You may want to check your status."), string.Join("\n", Notifications(harness)));
        }

        [Fact]
        public void APropertyAddressWithoutCoordinatesIsGeocodedIntoTheRoomsDefaultHome()
        {
            using var harness = new PhoneHarness();
            harness.Pair();
            // Zeroed Lat and Lon leave getAddressForProperty no stored position, so the home must
            // come from the property's address.
            harness.Server.State(state => (state["Properties"][0]["Lat"], state["Properties"][0]["Lon"], state["Properties"][0]["State"], state["Properties"][0]["Country"]) = (0, 0, "KS", "")); // an address the geocoder finds
            MobileRoomViewModel.getAddressForProperty(RoomHandler.keyHash, SesInfoID, RoomID, Initializer.deviceHandler);
            Assert.True(harness.Phone.WaitFor(() => SQLActions2.query<RoomLocationData>("SELECT * FROM RoomLocationData WHERE SESInfoID = ? AND RoomID = ?", SesInfoID, RoomID).Count == 1));
            RoomLocationData home = SQLActions2.query<RoomLocationData>("SELECT * FROM RoomLocationData").Single();
            // The stored home has the address's point and a default radius of 1000 ft, kept in
            // meters through Methods.feetToMeters.
            Assert.Equal((37.6872, -97.3301, Methods.feetToMeters(1000)), (home.Latitude, home.Longitude, home.Radius));
        }

        [Fact]
        public void GpsOffWhileSettingTheHomeShowsTheLocationError()
        {
            using var harness = new PhoneHarness();
            harness.Pair();
            // GPS is turned off before the Location screen opens, so the current-position lookup
            // behind the set-home dialog fails.
            harness.Do("gps off", "tap navigationButton", "dialog 6");
            Assert.True(harness.WaitForScreen("geolocate_checkbox Switch [ ]"), harness.Phone.Screen());
            harness.Do("tap geolocate_checkbox");
            Assert.Contains("message \"Failed to get current location. Please make sure Location Services are turned on and try again.\"", harness.Do("dialog OK"));
        }
    }
}
