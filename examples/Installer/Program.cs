// Example of ZalvaDor's installer/admin API: logs in with an installer account (arguments USERNAME PASSWORD,
// default the server stand-in's installer / ecosmart), lists the installer's properties and the first one's
// devices, and shows the state of its first thermostat. The API is at ECOMANAGE_API_URL (default http://localhost:5080/).
using System;
using System.Linq;
using System.Threading;
using ZalvaDor;
using ZalvaDor.JSONObjects;
using ZalvaDor.ViewModels;

namespace Installer
{
    /// <summary>
    /// Serves as the handler for every request Main sends. Each finished request stores its
    /// Connection and signals the event, so Main can send one request, block until it ends, then
    /// read the result before sending the next.
    /// </summary>
    class Program : ConnectionHandler
    {
        /// <summary>
        /// Set by handleConnectionFinished. Each WaitOne uses up one signal and resets the event,
        /// so one wait matches one finished request; a finish that comes before the wait is not
        /// lost.
        /// </summary>
        readonly AutoResetEvent finished = new AutoResetEvent(false);
        /// <summary>
        /// The most recently finished request's connection; replied reads it only after the wait
        /// returns.
        /// </summary>
        Connection last;

        /// <summary>
        /// Main prints this when login leaves Session.apiKey null.
        /// </summary>
        public string ErrorMessage { get; set; }
        public void handleConnectionFinished(Connection connection) { last = connection; finished.Set(); }
        /// <summary>
        /// Left empty: nothing is shown while a request runs.
        /// </summary>
        public void showLoading() { }
        public void stopLoading() { }

        // Waits for the reply of the request just sent; false (saying why) if it failed.
        bool replied()
        {
            finished.WaitOne();
            if (last.DidFail)
                Console.WriteLine("Failed: " + last.ErrorMsg);
            return !last.DidFail;
        }

        /// <summary>
        /// Returns 1 when login or any request fails and 0 otherwise, including when there is no
        /// thermostat. Each step waits for its reply before it reads from Session.
        /// </summary>
        static int Main(string[] args)
        {
            Program handler = new Program();
            LoginViewModel.logInClicked(args.Length > 0 ? args[0] : "installer", args.Length > 1 ? args[1] : "ecosmart", handler);
            // Consumes the login request's signal without checking DidFail; whether login worked
            // is judged below by Session.apiKey.
            handler.finished.WaitOne();
            LoginViewModel.receiveApiKey(handler);
            if (Session.apiKey == null)
            {
                Console.WriteLine(handler.ErrorMessage);
                return 1;
            }
            // After receiveApiKey, one more finished request is awaited before the login is
            // completed.
            if (!handler.replied())
                return 1;
            LoginViewModel.finishLogin();
            Console.WriteLine("Properties of " + Session.username + ":");
            foreach (Property property in Session.jsonGetAllNTSEChildren.data)
                Console.WriteLine("  " + property.ID + "  " + property.PropertyName);

            // An installer with no properties makes data[0] throw here.
            Property first = Session.jsonGetAllNTSEChildren.data[0];
            PropertySelectionViewModel.selectProperty(first.ID, first.PropertyName);
            DeviceSelectionViewModel.refresh(handler);
            if (!handler.replied())
                return 1;
            DeviceSelectionViewModel.translateRoomNames();
            Console.WriteLine("Devices of " + Session.propertyName + ":");
            foreach (Device device in Session.jsonSmartEnergyDevice.data)
                Console.WriteLine("  " + device.DeviceID + "  " + device.Room + " (" + device.DeviceType + ")");

            // Only devices of type LCM1000 count as thermostats; a DeviceID of 0 below means none
            // was found, which ends the run with 0.
            Device thermostat = Session.jsonSmartEnergyDevice.data.FirstOrDefault(d => d.DeviceType == "LCM1000");
            if (thermostat.DeviceID == 0)
                return 0;
            DeviceSelectionViewModel.selectDevice(thermostat.DeviceID, thermostat.Room, thermostat.ZigAddress, handler);
            if (!handler.replied())
                return 1;
            DeviceAndEMS state = Session.jsonGetDeviceAndEMS.data[0];
            ThermostatViewModel.parseActiveProfile();
            // Example: a Temperature of 4270 with a Calibration of 1.5 gives 4270 / 61 + 1.5 =
            // 71.5, printed "71.5". activeProfile is used 1-based, so 1 picks the first profile
            // name.
            Console.WriteLine("Thermostat " + thermostat.DeviceID + " (" + thermostat.Room + "): " + (state.Temperature / 61f + state.DeviceCalibration.Calibration).ToString("0.#")
                + "°F, set point " + state.UserSetPoint + "°F, mode " + ThermostatViewModel.parseMode()
                + ", humidity " + ThermostatViewModel.parseHumidity() + ", " + ThermostatViewModel.parseOccupancy() + ", profile " + ThermostatViewModel.parseProfileNames()[Session.activeProfile - 1]);
            return 0;
        }
    }
}
