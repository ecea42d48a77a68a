using System;
using System.IO;
using Android;
using Android.App;
using Android.Content;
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
        public void PreferencesKeepTypedValues()
        {
            var device = Boot();
            AbstractPreferences.preferences = null;
            AbstractPreferences.setBool("is_authed", true);
            Assert.Equal("", AbstractPreferences.getString("email"));

            AbstractPreferences.preferences = device.Activity.GetSharedPreferences("com.zendavio.EcoControl.service", FileCreationMode.Private);
            Assert.False(AbstractPreferences.getBool("is_authed"));
            AbstractPreferences.setString("email", "ann@example.com");
            AbstractPreferences.setInt("comfort_level", 3);
            AbstractPreferences.setLong("since", 1L << 40);
            AbstractPreferences.setFloat("radius", 2.5f);
            AbstractPreferences.setBool("is_authed", true);
            Assert.Equal("ann@example.com", AbstractPreferences.getString("email"));
            Assert.Equal(3, AbstractPreferences.getInt("comfort_level"));
            Assert.Equal(1L << 40, AbstractPreferences.getLong("since"));
            Assert.Equal(2.5f, AbstractPreferences.getFloat("radius"));
            Assert.True(AbstractPreferences.getBool("is_authed"));
            Assert.Equal(0, AbstractPreferences.getInt("missing"));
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
