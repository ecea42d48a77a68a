/*
 * Covers the two ways a new phone pairs. One is typing a thermostat code on the bind form and then
 * opening the mailed verification link. The other is scanning a QR code, which asks for e-mail and
 * nickname in a dialog. It also checks the bind form's error messages.
 */
using System.Linq;
using EcoManageAndroid.Activities;
using EcoManageLibs;
using EcoManageLibs.Backend;
using Xunit;

namespace EcoManage.Tests
{
    // Jobs 2-4: pairing a new phone by thermostat code or QR code, then verifying the e-mail address.
    [Collection("App")]
    public class PairingTests
    {
        [Fact]
        public void CodePairingThenTheMailedLinkOpensTheRoomAndItsOnboarding()
        {
            using var harness = new PhoneHarness();
            harness.PairByCode();
            Assert.Contains("Verification email sent to ann@example.com.", harness.Phone.Screen());

            // With setup unfinished, the link leads to ConnectedActivity, the onboarding, rather
            // than the thermostat view.
            harness.OpenVerificationLink(setupDone: false);
            Assert.True(harness.Phone.WaitFor(() => harness.Phone.Activity is ConnectedActivity), harness.Phone.Screen());
            Assert.True(Initializer.uipreferenceHandler.getBool("email_verified"));
            var room = Assert.Single(Initializer.roomHandler.AllRooms);
            Assert.Equal("Maple Court\nLiving Room", room.PropertyName + "\n" + room.RoomName);
            // The one paired room also becomes the current room.
            Assert.Equal(room.RoomID, RoomHandler.CurrentRoom.RoomID);
        }

        [Fact]
        public void EmptyFieldOrUnknownCodeShowsTheBindError()
        {
            using var harness = new PhoneHarness();
            // No full name is typed, so the form refuses at once: the screen returned by Do
            // already holds the error.
            Assert.Contains("errorMessage TextView \"Please fill out all required fields.\"",
                harness.Do("tap thermostatButton", "type bindTextKey " + PhoneHarness.Token, "type emailAddress ann@example.com", "tap bindButton"));

            harness.Do("type bindTextKey 0000000000000000", "type fullName Ann", "tap bindButton");
            // A code the server does not know is refused by the server, so this message has to be
            // awaited, and the bind screen stays.
            Assert.True(harness.WaitForScreen("This code could not be used to pair with a thermostat."), harness.Phone.Screen());
            Assert.StartsWith("activity: ThermostatBindActivity", harness.Phone.Screen());
        }

        [Fact]
        public void QrCodeWithMasterKeyPairsAfterAnInvalidOne()
        {
            using var harness = new PhoneHarness();
            Assert.Contains("message \"Invalid QR code.\"", harness.Do("tap qrButton", "scan hello"));
            // Dismissing the message reopens the camera for another scan.
            Assert.Contains("camera: scanning", harness.Do("dialog OK"));

            // A code of this shape opens the e-mail and nickname dialog instead of the bind form.
            Assert.Contains("EditTextEmail EditText", harness.Do("scan 9c2e71d04b8a3f65e0d1:15395:101"));
            harness.Do("dialogtype EditTextEmail bob@example.com", "dialogtype EditTextNickname Bob", "dialog OK");
            Assert.True(harness.WaitForScreen("Verification email sent to bob@example.com."), harness.Phone.Screen());
            Assert.NotNull(harness.Server.VerificationLink("bob@example.com"));
        }
    }
}
