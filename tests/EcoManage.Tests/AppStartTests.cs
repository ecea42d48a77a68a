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
    }
}
