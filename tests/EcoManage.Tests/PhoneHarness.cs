using System;
using System.IO;
using System.Net.Http;
using System.Threading;
using Android;
using EcoManageAndroid;
using EcoManageAndroid.Activities;
using EcoManageAndroid.Fragments;
using EcoManageLibs;
using EcoManageLibs.Backend;
using Server;
using Xunit;

namespace EcoManage.Tests
{
    // A new phone (a fresh data folder) running the app against an in-process cloud API stand-in.
    // Phone: the booted Device; Restart(): the app starts again on the same phone (prefs and database kept);
    // PairByCode(): Welcome → Thermostat Code → Bind, waiting on the Verify screen; OpenVerificationLink(): the
    // user opens the mailed link; Pair(): both, ending on the thermostat view.
    public sealed class PhoneHarness : IDisposable
    {
        public const string Token = "3f9a1c0b7d2e4a61", Email = "ann@example.com";

        public readonly CloudServer Server = new CloudServer();
        public Device Phone;
        /// <summary>
        /// Each harness gets its own folder, so no two phones share prefs or a database.
        /// </summary>
        string folder = Path.Combine(Path.GetTempPath(), "ecomanage-test-" + Guid.NewGuid());

        public PhoneHarness()
        {
            Server.Start();
            // This is set before the first boot, so the app reaches this server and not another
            // one.
            Environment.SetEnvironmentVariable("ECOMANAGE_API_URL", Server.Url);
            Restart();
        }

        public void Restart()
        {
            // the app starts as a new process would: no backend, no current thermostat, no eSense pause
            Initializer.deviceHandler?.killAutoRefreshTimer();
            // Only a phone that has already run can have replies still in flight.
            if (Phone != null)
                Settle();
            // The app's statics outlive a boot, so they are cleared here by hand.
            Initializer.deviceHandler = null;
            DeviceHandler.CurrentThermostat = null;
            ESenseFragment.shouldReject = false;
            Phone = new Device(folder);
            Phone.Boot(typeof(MainApplication).Assembly);
        }

        // A second, fresh phone against the same server, booted once the first one is put away (the app's statics are process-wide).
        public void NewPhone()
        {
            // A new folder means empty prefs and database; the server and its data stay.
            folder = Path.Combine(Path.GetTempPath(), "ecomanage-test-" + Guid.NewGuid());
            Restart();
        }

        // Runs host commands (each must answer ok) and returns the screen.
        public string Do(params string[] commands)
        {
            foreach (string command in commands)
            {
                string answer = Phone.Command(command);
                // A command that does not answer ok fails the test, naming the command and its
                // answer.
                Assert.True(answer == "ok", command + ": " + answer);
            }
            return Phone.Screen();
        }

        public bool WaitForScreen(string text) => Phone.WaitFor(() => Phone.Screen().Contains(text));

        public void PairByCode(string token = Token, string email = Email)
        {
            Do("tap thermostatButton", "type bindTextKey " + token, "type emailAddress " + email, "type fullName Ann", "tap bindButton");
            Assert.True(Phone.WaitFor(() => Phone.Activity is AwaitingVerificationActivity), Phone.Screen());
        }

        // setupDone: the onboarding counts as finished, so the thermostat view opens rather than the onboarding.
        public void OpenVerificationLink(string email = Email, bool setupDone = true)
        {
            // This is set before the link is opened, because the app picks the next screen once
            // verification is seen.
            Initializer.uipreferenceHandler.setBool("did_compelte_setup", setupDone);
            // Opening the link marks the address verified on the server; the phone learns of it
            // while waiting below.
            new HttpClient().GetAsync(Server.VerificationLink(email)).Result.EnsureSuccessStatusCode();
            Assert.True(Phone.WaitFor(() => !(Phone.Activity is AwaitingVerificationActivity)), Phone.Screen());
        }

        public void Pair()
        {
            PairByCode();
            OpenVerificationLink();
            Assert.True(WaitForScreen("activity: MainActivity (RoomFragment)"), Phone.Screen());
        }

        // The phone's app ends with it: its refresh and its Power tab's live data stop asking the next test's server.
        public void Dispose()
        {
            // The timers are stopped before settling, so settling can see the app fall quiet; the
            // server goes last.
            Initializer.deviceHandler?.killAutoRefreshTimer();
            Initializer.deviceHandler?.stopDataStream();
            Settle();
            Server.Dispose();
        }

        // The app falls quiet (no request answered for a quarter second, at most 5 s) so that a late reply of this phone
        // does not land in the next one: the app's statics are process-wide.
        void Settle()
        {
            // Starting seen at -1 forces at least one round. The loop ends after a round with no
            // new request, or after 20 rounds of 250 ms, which is 5 s.
            for (int seen = -1, i = 0; seen != Server.Requests && i < 20; i++)
            {
                seen = Server.Requests;
                Phone.Idle();
                Thread.Sleep(250);
            }
        }
    }
}
