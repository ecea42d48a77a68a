/*
 * Checks the paired phone's thermostat view, device tiles and eSense screen against the in-process
 * server. Each test acts through host commands or by editing a device on the server. Holds then
 * waits until the server's record of a device meets a condition, and Sees waits until the screen
 * shows given texts, so changes are checked in both directions. AddCopy adds devices before
 * pairing so the phone loads them with the rest.
 */
using System;
using System.Text.Json.Nodes;
using EcoManageLibs;
using Xunit;

namespace EcoManage.Tests
{
    // Jobs 6-8: the thermostat view, lights and outlets, and the eSense screen, on a paired phone.
    [Collection("App")]
    public class ThermostatTests
    {
        const int LivingRoomStat = 2524, BedroomStat = 2525, EcoSwitch = 3101, EcoGuard = 3102;

        // What the screen settles on (a refresh already under way may show the old value first).
        static void Sees(PhoneHarness harness, params string[] texts)
        {
            // Texts are awaited in order, each for up to 25 s; the failure message carries the
            // whole screen.
            foreach (string text in texts)
                Assert.True(harness.Phone.WaitFor(() => harness.Phone.Screen().Contains(text), 25000), text + " not in\n" + harness.Phone.Screen());
        }

        static void Holds(PhoneHarness harness, int device, Func<JsonObject, bool> condition)
        {
            // Waits up to 15 s for the server's record of the device to meet the condition; on
            // failure the record's JSON and the screen are shown.
            Assert.True(harness.Phone.WaitFor(() => harness.Server.Device(device, condition), 15000), harness.Server.Device(device, d => d.ToJsonString()) + "\n" + harness.Phone.Screen());
        }

        // A second device of the same kind in the device's room, as an installer adds one.
        static void AddCopy(PhoneHarness harness, int device, int newID, string name, Action<JsonObject> change)
        {
            harness.Server.Device(device, d =>
            {
                // The copy keeps every field of the original except the three reassigned below;
                // its address ends in the new ID, so each copy's address differs.
                JsonObject copy = d.DeepClone().AsObject();
                (copy["DeviceID"], copy["Room"], copy["ZigAddress"]) = (newID, name, "0x00078137E300" + newID);
                change(copy);
                // Appended to the same array as the original, so the phone loads it alongside the
                // original.
                d.Parent.AsArray().Add(copy);
                return copy;
            });
        }

        // Paired, with the four profiles of the room loaded (the scene picker needs them).
        static void PairAndLoad(PhoneHarness harness)
        {
            harness.Pair();
            // The scene picker's entries come from these profiles: below, dialog 1 picks Away and
            // dialog 3 picks Vacation.
            Assert.True(harness.Phone.WaitFor(() => Initializer.shadowProfileHandler.getShadowProfilesForSelectedRoom()?.Length == 4));
            Sees(harness, "scene_selector_text TextView \"Home\"");
        }

        [Fact]
        public void ThermostatViewShowsTheThermostatSendsEachChangeAndFollowsTheServer()
        {
            using var harness = new PhoneHarness();
            PairAndLoad(harness);
            Sees(harness, "current_temp TextView \"temperature now 75°F\"", "setpoint_temp TextView \"72\"", "temp_type TextView \"°F\"",
                "linear_layout_cool LinearLayout bg=backgroundRoomTabActive", "scene_selector_text TextView \"Home\"");

            // Two taps up move the setpoint from 72 to 74, and the server has to hold 74.
            harness.Do("tap button_set_temp_up", "tap button_set_temp_up");
            Holds(harness, LivingRoomStat, d => (int)d["UserSetPoint"] == 74);
            Sees(harness, "setpoint_temp TextView \"74\"");

            harness.Do("tap button_set_heat");
            // The tests read the mode from ThermostatMode's bits under 0x30 and the fan from those
            // under 0x03; heat reads 0x10 there and off reads 0.
            Holds(harness, LivingRoomStat, d => ((int)d["ThermostatMode"] & 0x30) == 0x10);
            Sees(harness, "linear_layout_heat LinearLayout bg=backgroundRoomTabActive");
            // The trailing newline makes the cool tab's background exactly backgroundRoomTab, not
            // backgroundRoomTabActive.
            Assert.Contains("linear_layout_cool LinearLayout bg=backgroundRoomTab\n", harness.Do("tap button_set_heat")); // heating already: not auto

            harness.Do("tap button_set_off");
            Holds(harness, LivingRoomStat, d => ((int)d["ThermostatMode"] & 0x30) == 0);
            Sees(harness, "setpoint_temp TextView \"OFF\"");
            // With the mode off, the up button is gone from the view.
            Assert.DoesNotContain("button_set_temp_up", harness.Phone.Screen());

            // the Off command's follow-up refresh (5 s on) would bring back the old fan speed within the fan's 2 s delay
            System.Threading.Thread.Sleep(5000);
            // Fan low reads 1 in the fan bits.
            harness.Do("tap button_set_fan");
            Holds(harness, LivingRoomStat, d => ((int)d["ThermostatMode"] & 0x03) == 1);
            Sees(harness, "bg=IXBETIA_Icon_Fan_Low");

            harness.Do("tap scene_selector", "dialog 1");
            // Picker item 1 makes Away active, profile type 2, and brings its setpoint of 78.
            Holds(harness, LivingRoomStat, d => (int)d["CurrentlyActiveProfileType"] == 2 && (int)d["UserSetPoint"] == 78);
            Sees(harness, "scene_selector_image ImageView src=stateAway", "scene_selector_text TextView \"Away\"", "setpoint_temp TextView \"78\"");

            // someone sets the thermostat itself: the auto-refresh brings it
            harness.Server.Device(LivingRoomStat, d => d["UserSetPoint"] = 76);
            Sees(harness, "setpoint_temp TextView \"76\"");
            // Every command above was processed, so no failure message appears.
            Assert.DoesNotContain("Device command failed", harness.Phone.Screen());
        }

        [Fact]
        public void RoomAndThermostatPickersSwitchWhatIsShown()
        {
            using var harness = new PhoneHarness();
            // Bit 0x40 of Flags2 marks the Bedroom as occupied, so it opens on the thermostat view
            // rather than eSense.
            harness.Server.Device(BedroomStat, d => d["Flags2"] = 0x40);
            harness.Pair();
            // Menu item 3 is the page whose topButton adds a room; here the room is added by
            // typing its code.
            harness.Do("tap navigationButton", "dialog 3", "tap topButton", "dialog 4-Digit Code");
            Sees(harness, "EditTextKey EditText");
            harness.Do("dialogtype EditTextKey b7e20d94c13f5a08", "dialog OK");
            Assert.True(harness.Phone.WaitFor(() => Initializer.roomHandler.AllRooms.Length == 2), harness.Phone.Screen());

            // Menu item 0 returns to the thermostat view, still on the Living Room.
            harness.Do("tap navigationButton", "dialog 0");
            Sees(harness, "room_selector TextView \"Maple Court\\nLiving Room ▼\"");
            harness.Do("tap room_selector", "dialog 1");
            Sees(harness, "room_selector TextView \"Maple Court\\nBedroom ▼\"", "setpoint_temp TextView \"70\"", "linear_layout_heat LinearLayout bg=backgroundRoomTabActive",
                "select_thermostat TextView \"Bedroom ▼\"");

            // Thermostat picker item 1 is the Bedroom's second thermostat, Bedroom Window, at 66.
            harness.Do("tap select_thermostat", "dialog 1");
            Sees(harness, "select_thermostat TextView \"Bedroom Window ▼\"", "setpoint_temp TextView \"66\"");
        }

        [Fact]
        public void LightAndOutletTilesAndTheAllTilesSwitchTheEcoDevicesAndThePowerTabStreams()
        {
            using var harness = new PhoneHarness();
            // Both copies start off, RelayStatus 0, so the lamp tile [2] shows off while the
            // original EcoSwitch [1] shows on.
            AddCopy(harness, EcoSwitch, 3107, "Living Room Lamp", d => d["RelayStatus"] = 0);
            AddCopy(harness, EcoGuard, 3108, "Living Room Heater", d => d["RelayStatus"] = 0);
            harness.Pair();
            Sees(harness, "button_light_menu", "button_power_menu");

            harness.Do("tap button_light_menu");
            Sees(harness, "\"All Lights\"", "[1] ImageView src=IXBETIA_Surface_Light_On", "[2] ImageView src=IXBETIA_Surface_Light_Off");
            harness.Do("tap scroll_view_room_lights 2");
            // Tapping the lamp tile sets its RelayStatus to 2.
            Holds(harness, 3107, d => (int)d["RelayStatus"] == 2);
            Sees(harness, "[2] ImageView src=IXBETIA_Surface_Light_On");
            harness.Do("tap scroll_view_room_lights 0"); // All Lights: some are on, so all go off
            Holds(harness, EcoSwitch, d => (int)d["RelayStatus"] == 0);
            Holds(harness, 3107, d => (int)d["RelayStatus"] == 0);
            Sees(harness, "[0] ImageView src=LIGHT_OFF");

            harness.Do("tap button_power_menu");
            // The Power tab's stream shows up on the server as the EcoGuard's live voltage of
            // 12000.
            Holds(harness, EcoGuard, d => (int?)d["LCMLiveData"]["Voltage"] == 12000); // live data streamed
            Sees(harness, "\"All Power\"", "ImageView src=bottom_high");
            harness.Do("tap scroll_view_room_power 1"); // the EcoGuard's top outlet
            // The EcoGuard starts with its bottom outlet on (bottom_high); turning the top one on
            // too gives RelayStatus 3 and the both_high icon.
            Holds(harness, EcoGuard, d => (int)d["RelayStatus"] == 3);
            Sees(harness, "ImageView src=both_high");
            harness.Do("tap scroll_view_room_power 0"); // All Power: one is fully on, so all go off
            Holds(harness, EcoGuard, d => (int)d["RelayStatus"] == 0);
            Sees(harness, "[0] ImageView src=outletOff");
        }

        [Fact]
        public void UnoccupiedRoomShowsESenseUntilOccupiedAndGoHomeReturnsToTheThermostatView()
        {
            using var harness = new PhoneHarness();
            // Pairing with the Bedroom's code, whose thermostat lacks the 0x40 occupancy bit,
            // opens eSense after verification.
            harness.PairByCode("b7e20d94c13f5a08");
            harness.OpenVerificationLink();
            Sees(harness, "activity: MainActivity (ESenseFragment)");

            // the room's sensor sees someone: the eSense refresh returns to the thermostat view
            harness.Server.Device(BedroomStat, d => d["Flags2"] = 0x40);
            Sees(harness, "activity: MainActivity (RoomFragment)");
            harness.Server.Device(BedroomStat, d => d["Flags2"] = 0);
            Sees(harness, "activity: MainActivity (ESenseFragment)");

            harness.Do("tap ButtonGoHome");
            Sees(harness, "activity: MainActivity (RoomFragment)");
            // Go Home makes Home active, type 1, and sets the occupancy bit on the server.
            Holds(harness, BedroomStat, d => (int)d["CurrentlyActiveProfileType"] == 1 && ((int)d["Flags2"] & 0x40) > 0);
        }

        // Rules: the setpoint stops at the active profile's limit; temp_units (Settings) shows and sets in °C.
        [Fact]
        public void SetpointStopsAtTheActiveProfilesLimitAndCelsiusIsShownAndSent()
        {
            using var harness = new PhoneHarness();
            // Away's upper limit is lowered to 80, two above its setpoint of 78.
            harness.Server.Device(LivingRoomStat, d => d["Profile2"]["UserSetPointLimitMax"] = 80);
            PairAndLoad(harness);
            harness.Do("tap scene_selector", "dialog 1");
            Holds(harness, LivingRoomStat, d => (int)d["CurrentlyActiveProfileType"] == 2);
            Sees(harness, "setpoint_temp TextView \"78\"");
            // Three taps up from 78 give 79, then 80, then stop at the limit.
            harness.Do("tap button_set_temp_up", "tap button_set_temp_up", "tap button_set_temp_up");
            Sees(harness, "setpoint_temp TextView \"80\"");
            Holds(harness, LivingRoomStat, d => (int)d["UserSetPoint"] == 80);

            // Menu item 4 opens Settings, where the temperature row switches units to °C; item 0
            // goes back to the thermostat view.
            harness.Do("tap navigationButton", "dialog 4", "tap settings_temp_layout", "tap navigationButton", "dialog 0");
            // 75°F shows as 24°C (23.9 rounded), and the setpoint of 80 shows as 27 (26.7
            // rounded).
            Sees(harness, "current_temp TextView \"temperature now 24°C\"", "setpoint_temp TextView \"27\"", "temp_type TextView \"°C\"");
            harness.Do("tap button_set_temp_down");
            // One tap down gives 26°C, sent as 79 (78.8°F rounded).
            Holds(harness, LivingRoomStat, d => (int)d["UserSetPoint"] == 79);
        }

        // Rule: a command the device refuses (its queue entry ends in Error) is reported; a processed one is not (above).
        [Fact]
        public void ARefusedCommandIsReportedAsFailed()
        {
            using var harness = new PhoneHarness();
            PairAndLoad(harness);
            harness.Do("tap scene_selector");
            // Vacation, picker item 3, loses its profile after the picker opened, so the phone
            // still offers it.
            harness.Server.Device(LivingRoomStat, d => d["Profile4"]["ProfileID"] = 0); // the installer removes Vacation meanwhile
            harness.Do("dialog 3");
            Sees(harness, "message \"Device command failed. Please try again.\"");
            // The refused change leaves Home, type 1, active.
            Assert.Equal(1, harness.Server.Device(LivingRoomStat, d => (int)d["CurrentlyActiveProfileType"]));
        }
    }
}
