using System;
using System.IO;
using Android;
using EcoManageAndroid;
using EcoManageLibs;
using Server;
using Xunit;

namespace EcoManage.Tests
{
    // A new phone (a fresh data folder) running the app against an in-process cloud API stand-in.
    // Phone: the booted Device; Restart(): the app starts again on the same phone (prefs and database kept).
    public sealed class PhoneHarness : IDisposable
    {
        public readonly CloudServer Server = new CloudServer();
        public Device Phone;
        readonly string folder = Path.Combine(Path.GetTempPath(), "ecomanage-test-" + Guid.NewGuid());

        public PhoneHarness()
        {
            Server.Start();
            Environment.SetEnvironmentVariable("ECOMANAGE_API_URL", Server.Url);
            Restart();
        }

        public void Restart()
        {
            Phone = new Device(folder);
            Phone.Boot(typeof(MainApplication).Assembly);
        }

        // Runs host commands (each must answer ok) and returns the screen.
        public string Do(params string[] commands)
        {
            foreach (string command in commands)
                Assert.Equal("ok", Phone.Command(command));
            return Phone.Screen();
        }

        public void Dispose()
        {
            Initializer.deviceHandler?.killAutoRefreshTimer();
            Server.Dispose();
        }
    }
}
