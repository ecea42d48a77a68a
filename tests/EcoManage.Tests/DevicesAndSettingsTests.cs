/*
 * Pairs a phone through PhoneHarness for each test and opens screens through the navigation
 * dialog. Each test checks three things: the screen dump, the local CrossSQL tables, and the
 * profiles the server stores. Pair holds the test until the Living Room's shadow profiles and eco
 * devices are stored locally. Open taps the navigation button and picks a dialog entry by index.
 * ServerHolds polls the server directly over HTTP with the room's key hash. Changes are checked
 * both on screen and where they are kept: SQLActions tables, UI preferences or the server.
 */
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using CrossSQL;
using CrossSQL.SQLTables;
using EcoManageLibs;
using EcoManageLibs.Backend;
using EcoManageLibs.UIInterfaces;
using Xunit;

namespace EcoManage.Tests
{
    // Jobs 9, 10, 11, 13 and 14: devices and groups, scenes, default mode, notification preferences and settings,
    // each opened from the navigation list of the paired app.
    [Collection("App")]
    public class DevicesAndSettingsTests
    {
        // Paired on the Living Room, its devices and comfort profiles loaded.
        static void Pair(PhoneHarness harness)
        {
            harness.Pair();
            // Both conditions must hold before the test goes on: four shadow profiles for the room
            // and two KeyRoomEcoDeviceData rows. The ?. stops the poll from throwing while the
            // profiles are still null.
            Assert.True(harness.Phone.WaitFor(() => Initializer.shadowProfileHandler.getShadowProfilesForSelectedRoom()?.Length == 4
                && SQLActions.query<KeyRoomEcoDeviceData>("SELECT * FROM KeyRoomEcoDeviceData").Count == 2));
        }

        /// <summary>
        /// Entries used in these tests: 0 the thermostat view, 1 Scenes, 3 devices, 4 settings, 5
        /// notifications.
        /// </summary>
        static string Open(PhoneHarness harness, int screen) => harness.Do("tap navigationButton", "dialog " + screen);

        // Waits until the server holds this value, as set by the app, in the Living Room's profile of this slot.
        static bool ServerHolds(PhoneHarness harness, int slot, string field, int value) => harness.Phone.WaitFor(() =>
        {
            // Each poll posts a new form for property 10161, SES 15395 and room 101. It picks the
            // profile whose Slot matches, then requires both the value and the field's _override
            // flag to be true.
            var form = new FormUrlEncodedContent(new Dictionary<string, string> { ["KeyHash"] = RoomHandler.keyHash, ["PropertyID"] = "10161", ["SESInfoID"] = "15395", ["RoomID"] = "101" });
            string reply = new HttpClient().PostAsync(harness.Server.Url + "MobileRoomKey/readProfilesForRoom", form).Result.Content.ReadAsStringAsync().Result;
            JsonNode profile = JsonNode.Parse(reply)["data"].AsArray().First(p => (int)p["Slot"] == slot);
            return (int)profile[field] == value && (bool)profile[field + "_override"];
        });

        [Fact]
        public void AddedHomeByCodeThenALightGroupIsMadeAndDeletedAndARenamedLightShowsOnTheThermostatView()
        {
            using var harness = new PhoneHarness();
            harness.Server.Device(2525, d => d["Flags2"] = 0x40); // someone is in the Bedroom: no eSense screen there
            Pair(harness);
            // The devices list opens with a Thermostats header at index 0 and names the EcoSwitch
            // by its room label.
            string devices = Open(harness, 3);
            Assert.Contains("[0] nameTextView TextView \"Thermostats\"", devices);
            Assert.Contains("\"Light\" | descriptionText TextView \"Living Room EcoSwitch\"", devices);

            // Adding a home by code brings a second room into AllRooms. The title still shows
            // Maple Court's Living Room.
            harness.Do("tap topButton", "dialog 4-Digit Code");
            Assert.True(harness.WaitForScreen("EditTextKey EditText"), harness.Phone.Screen());
            harness.Do("dialogtype EditTextKey b7e20d94c13f5a08", "dialog OK");
            Assert.True(harness.WaitForScreen("propTitle TextView \"Maple Court\\nLiving Room ▼\""), harness.Phone.Screen());
            Assert.Equal(2, Initializer.roomHandler.AllRooms.Length);

            // Entry 1 of the room dialog selects room 102. The test waits for its four eco devices
            // and two KeyRoomDeviceData rows before the devices list is opened again.
            harness.Do("tap propTitle", "dialog 1");
            Assert.True(harness.Phone.WaitFor(() => SQLActions.query<KeyRoomEcoDeviceData>("SELECT * FROM KeyRoomEcoDeviceData WHERE RoomID = 102").Count == 4
                && SQLActions.query<KeyRoomDeviceData>("SELECT * FROM KeyRoomDeviceData WHERE RoomID = 102").Count == 2));
            Open(harness, 3);
            Assert.True(harness.WaitForScreen("\"Power\" | descriptionText TextView \"Heater Outlet\""), harness.Phone.Screen());

            // A light group named Night lights is saved, and then dialog entry 1 is chosen as its
            // only member. The list shows the group at index 4 with the lightgrplist icon.
            harness.Do("tap topButton", "dialog Light Group", "dialogtype EditTextField Night lights", "dialog Save");
            Assert.True(harness.WaitForScreen("\"Select Switches for Group\""), harness.Phone.Screen());
            harness.Do("tap dialog 1", "dialog OK");
            Assert.True(harness.WaitForScreen("[4] imageView ImageView src=lightgrplist | titleTextView TextView \"Light Group\" | descriptionText TextView \"Night lights\""), harness.Phone.Screen());
            int group = SQLActions2.query<DeviceGroup>("SELECT * FROM DeviceGroup").Single().GroupID;
            var member = SQLActions2.query<DeviceGroupDevice>("SELECT * FROM DeviceGroupDevice WHERE GroupID = ?", group).Single();
            // The member's DeviceID is the PKey of an eco device row whose Room column holds
            // Ceiling Light.
            Assert.Equal("Ceiling Light", SQLActions.query<KeyRoomEcoDeviceData>("SELECT * FROM KeyRoomEcoDeviceData WHERE PKey = ?", member.DeviceID).Single().Room);

            // Renaming list item 6 to Reading Light changes its row in the returned list straight
            // away.
            Assert.Contains("\"Light\" | descriptionText TextView \"Reading Light\"", harness.Do("tap ListView1 6", "dialogtype EditTextField Reading Light", "dialog Save"));
            // Tapping the group at index 4 opens an edit dialog with Delete. Confirming it removes
            // the group from the list and removes its DeviceGroupDevice rows.
            Assert.Contains("buttons \"Cancel\" \"Delete\" \"Save\"", harness.Do("tap ListView1 4"));
            Assert.DoesNotContain("Night lights", harness.Do("dialog Delete", "dialog Yes"));
            Assert.Empty(SQLActions2.query<DeviceGroupDevice>("SELECT * FROM DeviceGroupDevice WHERE GroupID = ?", group));

            // The renamed light also appears in the thermostat view's light menu.
            Open(harness, 0);
            Assert.Contains("\"Reading Light\"", harness.Do("tap button_light_menu"));
        }

        [Fact]
        public void AGroupIsListedBeforeItsDevicesWhileItHasMembersAndDroppedWhenItHasNone()
        {
            using var harness = new PhoneHarness();
            Pair(harness);
            KeyRoomPropertyData room = RoomHandler.CurrentRoom;
            int outlet = SQLActions.query<KeyRoomEcoDeviceData>("SELECT * FROM KeyRoomEcoDeviceData WHERE DeviceType = 'EcoGuard'").Single().PKey;
            // Two groups are written straight into the database for the current room. Only Kept
            // gets a member, the room's single EcoGuard.
            foreach (string name in new[] { "Kept", "Empty" })
                SQLActions2.insert(new DeviceGroup { GroupName = name, SESInfoID = room.SESInfoID, RoomID = room.RoomID, Type = DeviceGroupType.Outlet });
            SQLActions2.insert(new DeviceGroupDevice { GroupID = SQLActions2.query<DeviceGroup>("SELECT * FROM DeviceGroup WHERE GroupName = 'Kept'").Single().GroupID, DeviceID = outlet });

            string devices = Open(harness, 3);
            // Kept is listed at 5, just before its EcoGuard at 6. Empty is not listed, and its row
            // is gone from DeviceGroup once the list has been built.
            Assert.Contains("[5] imageView ImageView src=outgrplist | titleTextView TextView \"Power Group\" | descriptionText TextView \"Kept\"", devices);
            Assert.Contains("[6] imageView ImageView src=outletlist | titleTextView TextView \"Power\" | descriptionText TextView \"Living Room EcoGuard\"", devices);
            Assert.DoesNotContain("Empty", devices);
            Assert.Equal(new[] { "Kept" }, SQLActions2.query<DeviceGroup>("SELECT * FROM DeviceGroup").Select(g => g.GroupName));
        }

        [Fact]
        public void ScenesDesiredTemperatureStaysWithinTheLimitsAndIsSavedSentAndShown()
        {
            using var harness = new PhoneHarness();
            Pair(harness);
            Open(harness, 1);
            // The Home scene shows 72°F, and its slider opens at 12 of 25 steps, a range of 60 to
            // 85. Sliding to 40 stops at step 25, which is 85; OK saves that value and shows 85°F.
            Assert.Contains("\"72°F\"", harness.Do("tap scrollViewScenes 0"));
            Assert.Contains("seek SeekBar 12/25", harness.Do("tap scrollViewScenes 1"));
            Assert.Contains("seekText TextView \"85\"\n  seek SeekBar 25/25", harness.Do("slide seek 40"));
            Assert.Contains("\"85°F\"", harness.Do("dialog OK"));
            // Slot 1 holds 85 both in the local shadow profile and on the server, where its
            // override flag is also set.
            Assert.Equal(85, Initializer.shadowProfileHandler.getShadowProfilesForSelectedRoom(new List<int> { 1 })[0].UserSetPoint);
            Assert.True(ServerHolds(harness, 1, "UserSetPoint", 85));
            Assert.Single(Regex.Matches(harness.Do("tap scrollViewScenes 2"), "Desired Temp")); // opening Away closes Home

            // The automate button opens the location screen, and back returns to Scenes.
            Assert.StartsWith("activity: MainActivity (LocationFragment)", harness.Do("tap automateButton"));
            Assert.StartsWith("activity: MainActivity (ScenesFragment)", harness.Do("back"));
        }

        [Fact]
        public void ScenesListsTheProfilesAfterOneTheRoomHasNoShadowProfileFor()
        {
            using var harness = new PhoneHarness();
            harness.Server.Device(2525, d => d["Flags2"] = 0x40); // someone is in the Bedroom: no eSense screen there
            // the Bedroom's profiles are read from its first thermostat, whose Away slot is not in use; Bedroom Window names all four
            harness.Server.Device(2525, d => d["Profile2"]["ProfileID"] = 0);
            harness.PairByCode("b7e20d94c13f5a08");
            harness.OpenVerificationLink();
            Assert.True(harness.WaitForScreen("select_thermostat TextView \"Bedroom ▼\""), harness.Phone.Screen());
            harness.Do("tap select_thermostat", "dialog 1");
            // Scenes is opened only after the Bedroom has four profile names and three shadow
            // profiles.
            Assert.True(harness.Phone.WaitFor(() => Initializer.deviceHandler.ProfileNames?.Length == 4
                && Initializer.shadowProfileHandler.getShadowProfilesForSelectedRoom()?.Length == 3), harness.Phone.Screen());
            // The three profiles fill indexes 0 to 2 with no gap where Away is missing.
            Assert.Contains("[0] \"Home\"\n          [1] \"Sleep\"\n          [2] \"Vacation\"", Open(harness, 1));
        }

        [Fact]
        public void InCelsiusTheSetPointDialogShowsCelsiusLimitsAndTheServerGetsFahrenheit()
        {
            using var harness = new PhoneHarness();
            Pair(harness);
            // The temperature setting is tapped once in settings to switch units to Celsius before
            // Scenes opens.
            Open(harness, 4);
            harness.Do("tap settings_temp_layout");
            Open(harness, 1);
            Assert.Contains("\"22°C\"", harness.Do("tap scrollViewScenes 0"));
            // In Celsius, 22 sits at step 6 of 13, so the bar runs from 16 to 29. Sliding to 9
            // gives 25°C, and the server receives the Fahrenheit value 77.
            Assert.Contains("seekText TextView \"22\"\n  seek SeekBar 6/13", harness.Do("tap scrollViewScenes 1"));
            Assert.Contains("\"25°C\"", harness.Do("slide seek 9", "dialog OK"));
            Assert.True(ServerHolds(harness, 1, "UserSetPoint", 77));
        }

        [Fact]
        public void DefaultModeFromSettingsSetsAProfilesModeAndBackReturnsToSettings()
        {
            using var harness = new PhoneHarness();
            Pair(harness);
            Open(harness, 4);
            // The default-mode screen is reached from settings and lists the Away profile as
            // default mode.
            string modes = harness.Do("tap settings_default_mode_layout");
            Assert.StartsWith("activity: MainActivity (DefaultModeFragment)", modes);
            Assert.Contains("\"Away - Default Mode\"", modes);

            // Opening the Away profile (index 2) shows Cool checked. Choosing entry 2 of the
            // fan-state group and pressing OK shows Heat. The server's slot 2 HeatCoolFanSetting
            // then becomes 16.
            Assert.Contains("[3] RadioButton [x] \"Cool\"", harness.Do("tap scrollViewScenes 2"));
            Assert.Contains("Away Status.\"\n          \"Heat\"", harness.Do("tap radioGroupFanState 2", "dialog OK"));
            Assert.True(ServerHolds(harness, 2, "HeatCoolFanSetting", 16));
            Assert.StartsWith("activity: MainActivity (SettingsFragment)", harness.Do("back"));
        }

        [Fact]
        public void NotificationTypeToggledIsKeptAndShownOnReopening()
        {
            using var harness = new PhoneHarness();
            Pair(harness);
            string types = Open(harness, 5);
            Assert.Contains("[0] titleView TextView \"Notification Types\"", types);
            Assert.Contains("[2] titleView TextView \"Mode\" | descriptionView TextView \"When a thermostat switches between heat, cool, auto and off\" | settingCheckBox CheckBox [ ] \"\"", types);
            // Row 2's checkbox stores true under NOTIFICATION_MODE in the UI preferences.
            harness.Do("tap notifications_parent_table 2");
            Assert.True(Initializer.uipreferenceHandler.getBool(PreferenceConstants.NOTIFICATION_MODE));

            // Going through settings and back rebuilds the list from that preference, so the box
            // is now checked.
            Open(harness, 4);
            Assert.Contains("\"Mode\" | descriptionView TextView \"When a thermostat switches between heat, cool, auto and off\" | settingCheckBox CheckBox [x] \"\"", Open(harness, 5));
        }

        [Fact]
        public void SettingsNewEmailIsVerifiedAgainUnitsReachTheThermostatViewAndDeleteEmptiesTheDatabase()
        {
            using var harness = new PhoneHarness();
            Pair(harness);
            // Settings show no submit button until a field has been edited.
            Assert.DoesNotContain("settings_submit_button", Open(harness, 4));
            Assert.Contains("settings_submit_button Button", harness.Do("type settings_device_name_edit Annie", "type settings_email_edit annie@example.com"));
            harness.Do("tap settings_submit_button");
            // Submitting sends a verification email to the new address and stores the nickname.
            // The link is then opened for that address.
            Assert.True(harness.WaitForScreen("Verification email sent to annie@example.com."), harness.Phone.Screen());
            Assert.Equal("Annie", Initializer.uipreferenceHandler.getString("nickname"));
            harness.OpenVerificationLink("annie@example.com");

            // The units setting switches to Celsius, and the thermostat view then shows °C.
            Assert.Contains("settings_temperature_value TextView \"Celsius\"", harness.Do("tap settings_temp_layout"));
            Open(harness, 0);
            Assert.True(harness.WaitForScreen("temp_type TextView \"°C\""), harness.Phone.Screen());

            Open(harness, 4);
            // A WifiLocationData row is added so the delete can be seen to clear that table as
            // well. After Yes, no rooms remain and the devices screen says there are no homes.
            SQLActions2.insert(new WifiLocationData());
            Assert.Contains("buttons \"No\" \"Yes\"", harness.Do("tap settings_delete_button"));
            harness.Do("dialog Yes");
            Assert.Empty(Initializer.roomHandler.AllRooms);
            Assert.Empty(SQLActions2.query<WifiLocationData>("SELECT * FROM WifiLocationData"));
            Assert.Contains("It appears you are not authenticated to any homes.", Open(harness, 3));
        }
    }
}
