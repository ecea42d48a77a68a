/*
 * Covers the room's users page, sharing a room by QR code, the support contact, the initial setup
 * screen and the plain menu pages. Besides host commands, the tests call the server's room-key
 * endpoints directly through Post, both to add a second user and to read the rights a key holds.
 * ShownQrCode reads the shared code off the screen's bitmap. A second phone, made by NewPhone,
 * scans that code to check the rights it gets.
 */
using System.Linq;
using System.Net.Http;
using System.Text;
using Android;
using Android.Graphics.Drawables;
using Android.Widget;
using EcoManageLibs;
using EcoManageLibs.Backend;
using Xunit;
using ZXing;

namespace EcoManage.Tests
{
    // Jobs 15-18: users of the room, sharing a room by QR code, support, the initial setup choices and the empty pages.
    [Collection("App")]
    public class UsersAndSharingTests
    {
        // The server's answer to a room-key call (what it holds for that key).
        static string Post(PhoneHarness harness, string path, string form) => new HttpClient().PostAsync(harness.Server.Url + "MobileRoomKey/" + path,
            new StringContent(form, Encoding.UTF8, "application/x-www-form-urlencoded")).Result.Content.ReadAsStringAsync().Result;

        // The text of the QR code on the screen, read back as a scanner would (a pure barcode: the default search misses some).
        static string ShownQrCode(Device phone)
        {
            var bitmap = ((BitmapDrawable)phone.Activity.FindViewById<ImageView>(EcoManageAndroid.Resource.Id.imageview_image).Drawable).Bitmap;
            var gray = new byte[bitmap.Width * bitmap.Height];
            for (int i = 0; i < gray.Length; i++)
                gray[i] = (byte)bitmap.GetPixel(i % bitmap.Width, i / bitmap.Width);
            // PureBarcode tells the reader the image holds only the code.
            return new BarcodeReaderGeneric { Options = { PureBarcode = true } }.Decode(new RGBLuminanceSource(gray, bitmap.Width, bitmap.Height, RGBLuminanceSource.BitmapFormat.Gray8)).Text;
        }

        [Fact]
        public void MasterPromotesAndRemovesAnotherUserThenDemotesItself()
        {
            using var harness = new PhoneHarness();
            harness.Pair();
            // Bob's key is created directly on the server with the room's token, the way another
            // phone pairing would create it.
            Post(harness, "createWithToken", "KeyHash=bobphone&Email=bob%40example.com&Name=Bob&DeviceAgent=iPhone&Token=" + PhoneHarness.Token);
            harness.Do("tap navigationButton", "dialog 2");
            Assert.True(harness.WaitForScreen("[0] nickname TextView \"Ann (this device)\" | email TextView \"ann@example.com\"\n"
                + "      [1] nickname TextView \"Bob (iPhone)\" | email TextView \"bob@example.com\""), harness.Phone.Screen());

            // Another user's dialog offers Promote and Remove, with an empty message.
            Assert.Contains("dialog \"Editing Bob (iPhone)\"\n  message \"\"\n  buttons \"Promote\" \"Remove\"", harness.Do("tap users_list_view 1"));
            // The list data before promotion, compared by reference below to see that the list was
            // fetched again.
            var listed = Initializer.userHandler.jsonData;
            harness.Do("dialog Promote");
            // The server's rooms for Bob's key list the Master permission once the promotion
            // reaches it.
            Assert.True(harness.Phone.WaitFor(() => Post(harness, "getRoomsForKey", "KeyHash=bobphone").Contains("[\"Master\"]")));
            Assert.True(harness.Phone.WaitFor(() => Initializer.userHandler.jsonData != listed)); // the list reloaded after the promotion
            harness.Do("tap users_list_view 1", "dialog Remove");
            Assert.True(harness.Phone.WaitFor(() => !harness.Phone.Screen().Contains("Bob (iPhone)")), harness.Phone.Screen());
            // After removal, Bob's key has no rooms.
            Assert.Contains("\"data\":[]", Post(harness, "getRoomsForKey", "KeyHash=bobphone"));

            // The phone's own entry opens as this device and offers Demote.
            Assert.Contains("dialog \"Editing this device\"", harness.Do("tap users_list_view 0"));
            harness.Do("dialog Demote");
            Assert.True(harness.Phone.WaitFor(() => Post(harness, "getRoomsForKey", "KeyHash=" + RoomHandler.keyHash).Contains("[\"User\"]")));

            // Restart keeps prefs and database, so the phone stays paired but reloads its room
            // with the User permission.
            harness.Restart(); // the demoted phone starts again and learns its rights: no share "+"
            Assert.True(harness.Phone.WaitFor(() => Initializer.roomHandler.AllRooms.Single().PermissionName == "User"), harness.Phone.Screen());
            harness.Do("tap navigationButton", "dialog 2");
            Assert.True(harness.WaitForScreen("(UsersFragment)"), harness.Phone.Screen());
            Assert.DoesNotContain("topButton", harness.Phone.Screen());
        }

        [Fact]
        public void QrCodeOfTheChosenRoomPairsAFreshPhoneAsAUserWithoutSharing()
        {
            using var harness = new PhoneHarness();
            harness.Pair();
            // The rooms page adds the Bedroom, room 102, by QR code.
            harness.Do("tap navigationButton", "dialog 3", "tap topButton", "dialog QR Code", "scan 41d8a6e3f09b2c57a9c4:15395:102");
            Assert.True(harness.Phone.WaitFor(() => Initializer.roomHandler.AllRooms.Length == 2), harness.Phone.Screen());
            // On the share page the spinner lists the rooms; item 1 is the Bedroom.
            Assert.Contains("[1] \"Maple Court: Bedroom\"", harness.Do("tap navigationButton", "dialog 2", "tap topButton", "pick qr_spinner 1"));
            // The shown code is this phone's key hash, then ":15395:", then the chosen room's ID.
            Assert.Equal(RoomHandler.keyHash + ":15395:102", ShownQrCode(harness.Phone));
            harness.Do("pick qr_spinner 0");
            string code = ShownQrCode(harness.Phone);
            Assert.Equal(RoomHandler.keyHash + ":15395:101", code);

            // The second phone has a fresh folder, so it starts unpaired against the same server.
            harness.NewPhone();
            harness.Do("tap qrButton", "scan " + code, "dialogtype EditTextEmail bob@example.com", "dialogtype EditTextNickname Bob", "dialog OK");
            Assert.True(harness.WaitForScreen("Verification email sent to bob@example.com."), harness.Phone.Screen());
            harness.OpenVerificationLink("bob@example.com");
            var room = Assert.Single(Initializer.roomHandler.AllRooms);
            // Scanning the Living Room code, which ends in 101, pairs the new phone as a User of
            // that room.
            Assert.Equal((101, "User"), (room.RoomID, room.PermissionName));
            harness.Do("tap navigationButton", "dialog 2");
            // On the new phone's list, Ann's phone comes second, as Ann (Android).
            Assert.True(harness.WaitForScreen("[1] nickname TextView \"Ann (Android)\""), harness.Phone.Screen());
            Assert.DoesNotContain("topButton", harness.Phone.Screen());
        }

        [Fact]
        public void ContactOpensTheMailAppToSupport()
        {
            using var harness = new PhoneHarness();
            harness.Pair();
            Assert.Contains("other app: android.intent.action.SEND type=message/rfc822 android.intent.extra.EMAIL=mobile-support@example.com "
                + "android.intent.extra.SUBJECT=Support Needed for EcoSmart Mobile", harness.Do("tap navigationButton", "dialog 9", "tap support_contact_button"));
        }

        [Fact]
        public void InitialSetupAllowsSetThePrefsThenTheEmptyPagesOpen()
        {
            using var harness = new PhoneHarness();
            harness.Pair();
            // Each allow button sets its pref and returns to MainActivity, whose name starts the
            // screen text.
            Assert.StartsWith("activity: MainActivity", harness.Do("start InitialSetupActivity", "tap GeoAllowButton"));
            Assert.StartsWith("activity: MainActivity", harness.Do("start InitialSetupActivity", "tap NotifyAllowButton"));
            Assert.True(Initializer.uipreferenceHandler.getBool("geolocation_checkbox") && Initializer.uipreferenceHandler.getBool("geolocation_notifications"));

            // Menu items 10 to 13 each open their own page inside MainActivity.
            foreach (var (item, page) in new[] { (10, "Schedule"), (11, "Vacation"), (12, "Impact"), (13, "Blank") })
                Assert.StartsWith("activity: MainActivity (" + page + "Fragment)", harness.Do("tap navigationButton", "dialog " + item));
        }
    }
}
