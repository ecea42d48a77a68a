/*
 * Drives the onboarding wizard of a newly paired phone, page by page. StartWizard can change the
 * server's state before pairing. It then verifies with setup marked unfinished and waits until the
 * room's shadow profiles are loaded. Go runs one host command and waits for the page it should
 * reach. The tests check what each page shows, the prefs the wizard writes, and the setpoints and
 * room key the server holds afterwards.
 */
using System;
using System.Linq;
using System.Text.Json.Nodes;
using EcoManageAndroid.Activities;
using EcoManageLibs;
using EcoManageLibs.Backend;
using Xunit;

namespace EcoManage.Tests
{
    // Job 5: the onboarding wizard of a phone just paired and verified (setup not done).
    [Collection("App")]
    public class OnboardingTests
    {
        // A new phone paired to the Living Room (the server's data first changed by arrange), on the wizard's first page
        // once the room's profiles are loaded.
        static PhoneHarness StartWizard(Func<JsonObject, object> arrange = null)
        {
            var harness = new PhoneHarness();
            // arrange runs on the server's state before the phone pairs; its result is ignored, so
            // it returns null and the default changes nothing.
            harness.Server.State(arrange ?? (state => null));
            harness.PairByCode();
            harness.OpenVerificationLink(setupDone: false);
            // Both the activity and the loaded profiles are awaited; on failure the current screen
            // is the assertion message.
            Assert.True(harness.Phone.WaitFor(() => harness.Phone.Activity is ConnectedActivity
                && Initializer.shadowProfileHandler.getShadowProfilesForSelectedRoom() != null), harness.Phone.Screen());
            return harness;
        }

        static void Go(PhoneHarness harness, string command, string page)
        {
            harness.Do(command);
            Assert.True(harness.WaitForScreen(page), harness.Phone.Screen());
        }

        [Fact]
        public void TheWholeWizardEndsOnTheThermostatViewWithTheServerHoldingTheChosenSetpoints()
        {
            using var harness = StartWizard();
            Assert.Equal("", MobilePropertyDataHandler.getCurrentPropertyTypeString()); // not fetched yet
            // Back on the wizard's first page is expected to leave ConnectedFragment on screen;
            // its nextButton then opens the Home setpoint page.
            Go(harness, "back", "(ConnectedFragment)");
            Go(harness, "tap nextButton", "(DesiredTempHomeFragment)");
            // Thirteen taps, then a fourteenth whose screen is read: the Home setpoint ends at
            // 60°F, which the server holds as 60 below.
            for (int i = 0; i < 13; i++)
                harness.Do("tap ButtonDown");
            Assert.Contains("TextSetPoint TextView \"60°F\"", harness.Do("tap ButtonDown")); // the profile's lowest
            Go(harness, "tap ButtonNext", "(DesiredTempAwayFragment)");
            // The °C button converts the Away setpoint to 26°C. One tap down makes 25°C, which the
            // server holds as 77 and the summary shows as 25°.
            Assert.Contains("textSetPoint TextView \"26°C\"", harness.Do("tap celsiusButton"));
            harness.Do("tap downButton");
            Go(harness, "tap nextButton", "(DesiredTempSleepFragment)");
            // Sleep is already shown in °C, so one tap up shows 22°C; the server holds 72, as 22°C
            // is 71.6°F rounded.
            Assert.Contains("TextSetPoint TextView \"22°C\"", harness.Do("tap ButtonUp"));
            Go(harness, "tap ButtonNext", "(ComfortSetupFragment)");
            // Slider position 2 ends up in the room key as ComfortLevel 3.
            harness.Do("slide comfortSlider 2");
            Go(harness, "tap nextButton", "(GeoSetupFragment)");
            // Yes, back, then yes again: the Geo page has to work when revisited, and it leaves
            // geolocation_checkbox set.
            Go(harness, "tap traditionalinfoyes", "(PetSetupFragment)");
            Go(harness, "back", "(GeoSetupFragment)");
            Go(harness, "tap traditionalinfoyes", "(PetSetupFragment)");
            Assert.True(Initializer.uipreferenceHandler.getBool("geolocation_checkbox"));
            Go(harness, "tap setup_pet_positive_button", "(AllSetupControlFragment)");
            // Back on the summary pages is expected to stay on them.
            Go(harness, "back", "(AllSetupControlFragment)");
            Go(harness, "swipe left", "(AllSetupComfortFragment)");
            string comfort = harness.Phone.Screen();
            // Home's 60°F shows as 16° (15.6°C rounded), beside the Away and Sleep values chosen
            // in °C.
            Assert.All(new[] { "Profile1Text TextView \"16°\"", "Profile2Text TextView \"25°\"", "Profile3Text TextView \"22°\"" }, text => Assert.Contains(text, comfort));
            Go(harness, "swipe left", "(AllSetupElocateFragment)");
            Go(harness, "swipe left", "(AllSetupEcosenseFragment)");
            Go(harness, "tap AllSetupNextButton", "activity: MainActivity (RoomFragment)");

            Assert.True(Initializer.uipreferenceHandler.getBool("did_compelte_setup"));
            // Profiles in server order: Home, Away and Sleep as set above, then a fourth that no
            // page here changed.
            Assert.Equal(new[] { 60, 77, 72, 82 }, harness.Server.State(state => state["ShadowProfiles"].AsArray().Select(p => (int)p["UserSetPoint"]).ToArray()));
            var key = harness.Server.State(state => state["MobileRoomKeys"].AsArray().Single().DeepClone());
            // No water page appeared for this property, so WillControlSmartWater stays false; the
            // positive pet answer gives HasLargePets.
            Assert.Equal((true, false, 3), ((bool)key["HasLargePets"], (bool)key["WillControlSmartWater"], (int)key["ComfortLevel"]));
        }

        [Theory]
        [InlineData(1)]
        [InlineData(2)]
        public void ARoomWithoutSleepOfAWaterHeaterPropertySkipsTheMissingProfilesAndAsksAboutWaterAndAFailedSendKeepsThePetsPage(int profiles)
        {
            using var harness = StartWizard(state =>
            {
                state["Properties"][0]["MobileAppType"] = "WaterHeater";
                // With profiles 1, slots 2 to 4 lose their profile; with 2, slots 3 and 4 do.
                // Either way Sleep is absent.
                foreach (int slot in new[] { 2, 3, 4 }.Where(slot => slot > profiles))
                    state["Thermostats"][0]["Profile" + slot]["ProfileID"] = 0; // no profile in that slot
                return null;
            });
            Initializer.shadowProfileHandler.writeSetupTemp(profiles + 1, 70); // no profile in that slot: nothing to write or show
            Initializer.shadowProfileHandler.displayShadowTemp(profiles + 1);
            Go(harness, "tap nextButton", "(DesiredTempHomeFragment)");
            // Home and Sleep pages use ButtonNext, the Away page uses nextButton; with one profile
            // the Home page leads straight to the comfort page.
            if (profiles == 2)
                Go(harness, "tap ButtonNext", "(DesiredTempAwayFragment)");
            Go(harness, profiles == 2 ? "tap nextButton" : "tap ButtonNext", "(ComfortSetupFragment)");
            // The WaterHeater property type adds the water page after the comfort page.
            Go(harness, "tap nextButton", "(WaterSetupFragment)");
            Go(harness, "tap setup_yes", "(GeoSetupFragment)");
            Go(harness, "tap traditionalinfono", "(PetSetupFragment)");

            // With the server stopped, sending the answers from the last page fails.
            harness.Server.Stop();
            Go(harness, "tap setup_pet_negative_button", "message \"Sorry, something went wrong. Please wait a moment, and try again.\"");
            Assert.Contains("(PetSetupFragment)", harness.Do("dialog OK")); // the message can be shown again
        }
    }
}
