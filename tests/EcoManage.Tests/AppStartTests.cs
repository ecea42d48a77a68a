/*
 * Drives a PhoneHarness phone through a first launch and through restarts, and checks which screen
 * the launcher opens. A fresh phone gets the welcome screen with both pairing buttons. While the
 * awaiting-verification flag is set, a restart opens the verification screen. Once the email link
 * has been opened, a restart opens the main activity's room view.
 */
using EcoManageLibs;
using Xunit;

namespace EcoManage.Tests
{
    // Job 1: the launcher routes by what the phone holds.
    [Collection("App")]
    public class AppStartTests
    {
        [Fact]
        public void FreshPhoneOpensOnWelcomeWithBothPairingButtons()
        {
            using var harness = new PhoneHarness();
            string screen = harness.Phone.Screen();
            Assert.StartsWith("activity: WelcomeActivity", screen);
            Assert.Contains("thermostatButton LinearLayout\n    \"Thermostat Code\"", screen);
            Assert.Contains("qrButton LinearLayout\n    \"Scan Code\"", screen);
        }

        [Fact]
        public void RestartOpensVerifyWhileAwaitingThenTheThermostatViewOfTheLastRoom()
        {
            using var harness = new PhoneHarness();
            harness.PairByCode();
            harness.Restart();
            Assert.StartsWith("activity: AwaitingVerificationActivity", harness.Phone.Screen());
            Assert.True(Initializer.uipreferenceHandler.getBool("is_awaiting_email_verification"));

            // Opening the link is not enough on its own; a restart is needed too. The room view
            // appears later, so WaitForScreen polls for it before last_room_id is checked to be
            // room 101.
            harness.OpenVerificationLink();
            harness.Restart();
            Assert.True(harness.WaitForScreen("activity: MainActivity (RoomFragment)"), harness.Phone.Screen());
            Assert.Equal(101, Initializer.uipreferenceHandler.getInt("last_room_id"));
        }
    }
}
