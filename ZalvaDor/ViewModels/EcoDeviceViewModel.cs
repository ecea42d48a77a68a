/*
 * Controls and reads EcoGuard and EcoSwitch relays. Relay changes go out as LCMState commands with
 * an unquoted "outlet,value" argument, either for the device in Session or through a room key. The
 * value helpers prefer the live LCM reading when its timestamp is newer than the stored record and
 * otherwise use the stored instant reading, scaling both into the returned structs.
 */
using System;
namespace ZalvaDor.ViewModels
{
    public class EcoDeviceViewModel : Commands
    {
        /// <summary>
        /// Volts are the raw reading divided by 100 and currents the raw reading times 10. Power is
        /// volts times current divided by 1000. Top is outlet 1 and bottom is outlet 0.
        /// </summary>
        public struct EcoGuardValues
        {
            public int relayStatus;
            public int currentTop;
            public int currentBottom;
            public float volts;
            public float powerTop;
            public float powerBottom;
        }

        public struct EcoSwitchValues
        {
            public int relayStatus;
            public float volts;
            public float switchCurrent;
            public float switchPower;
        }

        /// <summary>
        /// Outlet 0 with value 1 becomes the argument [0,1].
        /// </summary>
        public static void switchFlipped(int outlet, int value, ConnectionHandler handler)
        {
            createCommand(handler, LCM_STATE, outlet + "," + value, false);
        }

        public static void switchFlipped(string keyHash, int outlet, int value, int propertyID, int sesInfoID, int roomID, int deviceID, string macAddress, ConnectionHandler handler)
        {
            createKeyCommand(handler, LCM_STATE, outlet + "," + value, propertyID, deviceID, macAddress, keyHash, sesInfoID, roomID, false);
        }

        public static void refresh(int propertyID, int deviceID, ConnectionHandler handler)
        {
            Session.jsonEcoDevices = null;
            Connection connection = new Connection();
            connection.Flag = Connection.Flags.REFRESH;
            string where = "PropertyID=" + propertyID + "&DeviceID=" + deviceID;
            connection.sendRequest("SmartEnergy", "SmartEnergyDevice/getDeviceAndEMS", where, Connection.RequestMethods.POST, new JSONObjects.EcoDevices(), handler);
        }

        /// <summary>
        /// Returns whole minutes since the timestamp, truncated, so a stamp 90 seconds old gives 1.
        /// A stamp with no zone is treated as UTC by ToLocalTime, and an unparsable stamp throws.
        /// </summary>
        public static int handleTimeStamp(string tStamp)
        {
            DateTime time = DateTime.Parse(tStamp).ToLocalTime();
            return ((int)(((millisecondsSince1970(DateTime.Now.ToLocalTime()) - millisecondsSince1970(time)) / 1000) / 60));
        }
        
        public static void refreshDataStream(int propertyID, string macAddress, ConnectionHandler handler)
        {
            Connection connection = new Connection();
            connection.Flag = Connection.Flags.IGNORE;
            // %22 quotes the Timeout value, so it arrives as "30".
            string where = "PropertyID=" + propertyID + "&TargetID=" + macAddress + "&Timeout=%2230%22";
            connection.sendRequest("SmartEnergy", "CommandQueue/commandStreamData", where, Connection.RequestMethods.POST, new JSONObjects.SuccessOnly(), handler);
        }

        /// <summary>
        /// A double version of Methods.millisecondsSince1970 that keeps fractional milliseconds.
        /// This class uses it only for comparisons and elapsed time.
        /// </summary>
        private static double millisecondsSince1970(DateTime dateTime)
        {
            return dateTime.ToUniversalTime().Subtract(new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalMilliseconds;
        }

        public static EcoSwitchValues getEcoSwitchValues(JSONObjects.EcoDevice data)
        {
            EcoSwitchValues values = new EcoSwitchValues();
            values.relayStatus = data.RelayStatus;
            // -1 marks that live data was not used, and the fallback below then reads the stored
            // instant values.
            values.volts = -1;
            if (data.LCMLiveData.DateTime != "")
            {
                DateTime stamp = DateTime.Parse(data.DateTime);
                // Live data wins only when its time is strictly later than the record's DateTime.
                // An empty live time skips this check entirely.
                if (millisecondsSince1970(DateTime.Parse(data.LCMLiveData.DateTime)) > millisecondsSince1970(stamp))
                {
                    values.relayStatus = data.LCMLiveData.RelayStateOutlet1;
                    values.volts = data.LCMLiveData.Voltage / 100f;
                    // The switch reads outlet 1 only. For example, Voltage 12000 and
                    // CurrentOutlet1 50 give 120 volts, 500 current and 60 power.
                    values.switchCurrent = data.LCMLiveData.CurrentOutlet1 * 10;
                }
            }
            if (values.volts == -1)
            {
                values.volts = data.InstantVolts / 100f;
                values.switchCurrent = data.InstantAmpsOutlet1 * 10;
            }
            values.switchPower = (values.volts * values.switchCurrent) / 1000;
            return values;
        }

        public static EcoGuardValues getEcoGuardValues(JSONObjects.EcoDevice data)
        {
            EcoGuardValues values = new EcoGuardValues();
            values.relayStatus = data.RelayStatus;
            values.volts = -1;
            if (data.LCMLiveData.DateTime != "")
            {
                DateTime stamp = DateTime.Parse(data.DateTime);
                if (millisecondsSince1970(DateTime.Parse(data.LCMLiveData.DateTime)) > millisecondsSince1970(stamp))
                {
                    int relayStatus1 = data.LCMLiveData.RelayStateOutlet0;
                    int relayStatus2 = data.LCMLiveData.RelayStateOutlet1;
                    // Packs both relays into bits: outlet 0 is bit 0 and outlet 1 is bit 1. So
                    // only the top outlet on gives 2, and both on give 3.
                    values.relayStatus = relayStatus1 + (relayStatus2 << 1);
                    values.volts = data.LCMLiveData.Voltage / 100f;
                    values.currentTop = data.LCMLiveData.CurrentOutlet1 * 10;
                    values.currentBottom = data.LCMLiveData.CurrentOutlet0 * 10;
                }
            }
            if (values.volts == -1)
            {
                values.volts = data.InstantVolts / 100f;
                values.currentTop = data.InstantAmpsOutlet1 * 10;
                values.currentBottom = data.InstantAmpsOutlet0 * 10;
            }
            values.powerTop = (values.volts * values.currentTop) / 1000;
            values.powerBottom = (values.volts * values.currentBottom) / 1000;
            return values;
        }
    }
}
