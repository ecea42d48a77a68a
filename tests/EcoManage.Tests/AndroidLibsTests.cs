using System;
using System.IO;
using Android;
using Android.App;
using AndroidLibs;
using Xunit;

namespace EcoManage.Tests
{
    // AndroidLibs' own code on the stand-in phone.
    [Collection("App")]
    public class AndroidLibsTests
    {
        [Activity(MainLauncher = true)]
        public class TestActivity : Activity
        {
        }

        static Device Boot()
        {
            var device = new Device(Path.Combine(Path.GetTempPath(), "androidlibs-" + Guid.NewGuid()));
            device.Boot(typeof(AndroidLibsTests).Assembly);
            return device;
        }

        [Fact]
        public void MessageIsShownOnceUntilItsButtonIsPressed()
        {
            var device = Boot();
            const string text = "Please fill out all required fields.";
            AndroidMethods.message("Error", text, "OK", device.Activity);
            AndroidMethods.message("Error", text, "OK", device.Activity);
            device.Idle();
            Assert.Contains("message \"" + text + "\"", device.Screen());

            Assert.Equal("ok", device.Command("dialog OK"));
            Assert.DoesNotContain("dialog", device.Screen());

            AndroidMethods.message("Error", text, "OK", device.Activity);
            device.Idle();
            Assert.Contains("message \"" + text + "\"", device.Screen());
            device.Command("dialog OK");
        }
    }
}
