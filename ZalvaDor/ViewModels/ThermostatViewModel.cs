/*
 * Turns the cached device-and-EMS record of a thermostat into display values and sends control
 * commands back. Each parse method comes in two forms. One reads
 * Session.jsonGetDeviceAndEMS.data[0] once isValidForParse passes and returns a fallback
 * otherwise. The other takes a DeviceAndEMS directly and does no check. Most values come from bit
 * masks on integer fields such as ThermostatMode, Flags2 and the active profile's option bits, and
 * parseFanStateChange and parseNewMode set those same bits for a change. Setpoint steps return the
 * new value at once but send it only after 3.5 seconds without another step, through one shared
 * static timer.
 */
using ZalvaDor;
using ZalvaDor.JSONObjects;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace ZalvaDor.ViewModels
{
    /// <summary>
    /// createCommand, createKeyCommand, isValidForParse, getActiveProfile and the command constants
    /// come from the Commands base. Every member besides the empty constructor is static, so all
    /// state lives in the three static fields below.
    /// </summary>
    public class ThermostatViewModel : Commands
    {
        public ThermostatViewModel()
        {
        }

        /// <summary>
        /// Last value left by the session-path setPointUp or setPointDown; finalizeSp reads it when
        /// the timer fires, so only the final value of a burst of steps is sent.
        /// </summary>
        private static int mSetpoint;
        /// <summary>
        /// Handler saved by the session-path setpoint methods for finalizeSp to use later on the
        /// timer thread.
        /// </summary>
        private static ConnectionHandler mHandler;
        /// <summary>
        /// One debounce timer shared by both restartUSPTimer overloads; creating a new one disposes
        /// the previous, so a send from either path that has not yet fired is cancelled.
        /// </summary>
        private static Timer mTimer;

        /// <summary>
        /// Sends the setpoint through the session-path command; it is called only from finalizeSp,
        /// never straight from a step.
        /// </summary>
        private static void finalizeSetPoint(ConnectionHandler handler, int setPoint)
        {
            createCommand(handler, USER_SETPOINT, setPoint);
        }

        /// <summary>
        /// Key-path counterpart, reached only through the lambda built in the key overload of
        /// restartUSPTimer.
        /// </summary>
        private static void finalizeSetPoint(ConnectionHandler handler, int setPoint, int propertyID,
            int deviceID, string macAddress, string keyHash, int sesInfoID, int roomID)
        {
            createKeyCommand(handler, USER_SETPOINT, setPoint, propertyID, deviceID, macAddress,
                keyHash, sesInfoID, roomID);
        }

        public static void switchProfile(ConnectionHandler handler, int profile)
        {
            createCommand(handler, SWITCH_PROFILE, profile);
        }

        public static void switchProfile(ConnectionHandler handler, int profile, int propertyID, int deviceID,
            string macAddress, string keyHash, int sesInfoID, int roomID)
        {
            createKeyCommand(handler, SWITCH_PROFILE, profile, propertyID, deviceID, macAddress,
                keyHash, sesInfoID, roomID);
        }

        public static void switchMode(ConnectionHandler handler, string mode)
        {
            // The mode string is passed unchanged here, while the key-path overload below
            // uppercases it first.
            createCommand(handler, MODE, mode, true);
        }

        public static void switchMode(ConnectionHandler handler, string mode, int propertyID, int deviceID,
            string macAddress, string keyHash, int sesInfoID, int roomID)
        {
            // ToUpper throws a NullReferenceException if mode is null.
            createKeyCommand(handler, MODE, mode.ToUpper(), propertyID, deviceID, macAddress, keyHash,
                sesInfoID, roomID, true);
        }

        public static void switchFanSpeed(ConnectionHandler handler, string fanSpeed)
        {
            // Fan speed is passed unchanged here; the key-path overload uppercases it.
            createCommand(handler, FAN, fanSpeed, true);
        }

        public static void switchFanSpeed(ConnectionHandler handler, string fanSpeed, int propertyID, int deviceID,
            string macAddress, string keyHash, int sesInfoID, int roomID)
        {
            createKeyCommand(handler, FAN, fanSpeed.ToUpper(), propertyID, deviceID, macAddress,
                keyHash, sesInfoID, roomID, true);
        }

        //Finds the Active Profile at index 0-6
        public static void parseActiveProfile()
        {
            if (isValidForParse())
            {
                // Strips bit 0x40 from the profile type and writes the result into both the cached
                // record and Session.activeProfile. For example, 0x42 becomes 2. Because the
                // cached field is overwritten, a second call gives the same value.
                DeviceAndEMS dae = Session.jsonGetDeviceAndEMS.data[0];

                //Calculates active profile index by bypassing the binary bit (0x40) which is used to
                //signal the device to switch profiles
                Session.activeProfile = dae.CurrentlyActiveProfileType = (dae.CurrentlyActiveProfileType & ~0x40);
            }
        }

        public static int parseActiveProfile(DeviceAndEMS deviceAndEMS)
        {
            // Same mask as the session version, but it writes back only into the passed record and
            // returns the value; Session.activeProfile is not touched.
            return deviceAndEMS.CurrentlyActiveProfileType = (deviceAndEMS.CurrentlyActiveProfileType & ~0x40);
        }

        //Obtain the display value of the OPTO on the device
        public static int parseBrightness()
        {
            if (isValidForParse())
            {
                int opto = Session.jsonGetDeviceAndEMS.data[0].Opto;
                // Maps the 0–255 Opto reading inversely onto 0–100 and truncates: 0 gives 100, 255
                // gives 0, and 128 gives 100 - 50.2 = 49.8, which is cast to 49.
                return (int)(100 - (opto * 100f / 255f));
            }
            // Without valid data the result is 0, the same value an Opto reading of 255 produces.
            return 0;
        }

        public static int parseBrightness(DeviceAndEMS deviceAndEMS)
        {
            int opto = deviceAndEMS.Opto;
            // Same inverse scaling as the session overload, without the validity check.
            return (int)(100 - (opto * 100f / 255f));
        }

        //Obtains the occupancy status of the device, either "Occupied" or "Unoccupied"
        public static string parseOccupancy()
        {
            // Without valid data the text is "N/A" rather than either status.
            if (isValidForParse())
            {
                // Only bit 0x40 of Flags2 is tested; every other bit in the field is ignored.
                if ((Session.jsonGetDeviceAndEMS.data[0].Flags2 & 0x40) > 0)
                    return "Occupied";
                else
                    return "Unoccupied";
            }
            else
                return "N/A";
        }

        public static string parseOccupancy(DeviceAndEMS deviceAndEMS)
        {
            if ((deviceAndEMS.Flags2 & 0x40) > 0)
                return "Occupied";
            else
                return "Unoccupied";
        }

        //Obtain the N/A-able humidity of the device
        public static string parseHumidity()
        {
            if (isValidForParse())
            {
                int humidity = Session.jsonGetDeviceAndEMS.data[0].RH;

                // Only 1 through 100 count as a reading. For example, 45 gives "45%", while 0,
                // negative values or anything above 100 give "N/A".
                if (humidity >= 1 && humidity <= 100)
                    return humidity + "%";
                else
                    return "N/A";
            }
            else
                return "N/A";
        }

        public static string parseHumidity(DeviceAndEMS deviceAndEMS)
        {
            int humidity = deviceAndEMS.RH;
            // Same range check as the session overload, without the validity check.
            if (humidity >= 1 && humidity <= 100)
                return humidity + "%";
            else
                return "N/A";
        }

        //Figures out what modes the current profile supports and returns them in a String array
        public static string[] parseAvailableModes()
        {
            // Without valid data the only mode offered is "Off".
            if (isValidForParse())
            {
                // With no arguments getActiveProfile works from the session data; the direct
                // overload instead passes the record and its CurrentlyActiveProfileType.
                Profile activeProfile = getActiveProfile();

                List<string> modes = new List<string>();

                int optionBits3 = activeProfile.OptionBits3;
                int optionBits4 = activeProfile.OptionBits4;
                int heatCoolFanSetting = activeProfile.HeatCoolFanSetting;

                // A set bit 0x20 in OptionBits4 hides Off.
                if ((optionBits4 & 0x20) == 0)
                    modes.Add("Off");

                // A set bit 0x80 in HeatCoolFanSetting hides Auto.
                if ((heatCoolFanSetting & 0x80) == 0)
                    modes.Add("Auto");

                // Bits 0x08 and 0x04 of OptionBits3 each pick a mode. 0x08 alone offers only Heat,
                // 0x04 alone only Cool, and neither offers both. Both set offers neither, so
                // OptionBits3 = 0x0C with the other two bits clear yields just Off and Auto.
                if (!((optionBits3 & 0x08) > 0 && (optionBits3 & 0x04) > 0))
                {
                    if ((optionBits3 & 0x08) > 0)
                        modes.Add("Heat");
                    else if ((optionBits3 & 0x04) > 0)
                        modes.Add("Cool");
                    else
                    {
                        modes.Add("Heat");
                        modes.Add("Cool");
                    }
                }

                // Entries keep the order Off, Auto, Heat, Cool for whichever are present, so an
                // index into this array is not a fixed mode.
                return modes.ToArray();
            }
            else
                return new string[] { "Off" };
        }

        public static string[] parseAvailableModes(DeviceAndEMS deviceAndEMS)
        {
            // CurrentlyActiveProfileType is passed as stored; parseActiveProfile(deviceAndEMS) is
            // what clears bit 0x40 in that field.
            Profile activeProfile = getActiveProfile(deviceAndEMS, deviceAndEMS.CurrentlyActiveProfileType);

            List<string> modes = new List<string>();

            int optionBits3 = activeProfile.OptionBits3;
            int optionBits4 = activeProfile.OptionBits4;
            int heatCoolFanSetting = activeProfile.HeatCoolFanSetting;

            // Same bit rules and order as the session overload.
            if ((optionBits4 & 0x20) == 0)
                modes.Add("Off");

            if ((heatCoolFanSetting & 0x80) == 0)
                modes.Add("Auto");

            if (!((optionBits3 & 0x08) > 0 && (optionBits3 & 0x04) > 0))
            {
                if ((optionBits3 & 0x08) > 0)
                    modes.Add("Heat");
                else if ((optionBits3 & 0x04) > 0)
                    modes.Add("Cool");
                else
                {
                    modes.Add("Heat");
                    modes.Add("Cool");
                }
            }

            return modes.ToArray();
        }

        //Figures out the available fan speeds from the number of fan relays
        public static string[] parseFanSpeeds()
        {
            // Without valid data the list is just "Off", with no "Auto" entry.
            if (isValidForParse())
            {
                // Counts relays whose configured name contains "fan" in any letter case. For
                // example, relays named "Fan Low" and "Fan High" give a count of 2.
                HVACConfigs hvacConfigs = Session.jsonGetDeviceAndEMS.data[0].HVACConfig;
                string[] fans = { hvacConfigs.HVACRelay1,
                                hvacConfigs.HVACRelay2,
                                hvacConfigs.HVACRelay3,
                                hvacConfigs.HVACRelay4,
                                hvacConfigs.HVACRelay5,
                                hvacConfigs.HVACRelay6,
                                hvacConfigs.HVACRelay7 };
                int hasFanCount = 0;
                foreach (string fan in fans)
                {
                    // ToLower throws if a relay name is null.
                    if (fan.ToLower().Contains("fan"))
                        hasFanCount++;
                }

                List<string> availableSpeeds = new List<string>();
                // Auto always comes first. One fan relay adds High, two add Low and High, three
                // add Low, Med and High. A count of 0 or above 3 leaves Auto alone.
                availableSpeeds.Add("Auto");

                if (hasFanCount == 1)
                    availableSpeeds.Add("High");
                else if (hasFanCount == 2)
                {
                    availableSpeeds.Add("Low");
                    availableSpeeds.Add("High");
                }
                else if (hasFanCount == 3)
                {
                    availableSpeeds.Add("Low");
                    availableSpeeds.Add("Med");
                    availableSpeeds.Add("High");
                }

                return availableSpeeds.ToArray();
            }
            else
                return new string[] { "Off" };
        }

        public static string[] parseFanSpeeds(DeviceAndEMS deviceAndEMS)
        {
            // Same counting and mapping as the session overload, without the validity check.
            HVACConfigs hvacConfigs = deviceAndEMS.HVACConfig;
            string[] fans = { hvacConfigs.HVACRelay1,
                                hvacConfigs.HVACRelay2,
                                hvacConfigs.HVACRelay3,
                                hvacConfigs.HVACRelay4,
                                hvacConfigs.HVACRelay5,
                                hvacConfigs.HVACRelay6,
                                hvacConfigs.HVACRelay7 };
            int hasFanCount = 0;
            foreach (string fan in fans)
            {
                if (fan.ToLower().Contains("fan"))
                    hasFanCount++;
            }

            List<string> availableSpeeds = new List<string>();
            availableSpeeds.Add("Auto");

            if (hasFanCount == 1)
                availableSpeeds.Add("High");
            else if (hasFanCount == 2)
            {
                availableSpeeds.Add("Low");
                availableSpeeds.Add("High");
            }
            else if (hasFanCount == 3)
            {
                availableSpeeds.Add("Low");
                availableSpeeds.Add("Med");
                availableSpeeds.Add("High");
            }

            return availableSpeeds.ToArray();
        }

        //Figes out the current fan speed based on bits in the binary value for thermostat mode
        public static int parseFanState()
        {
            if (isValidForParse())
            {
                // Fan speed is held in the two low bits of ThermostatMode: 0x02 high and 0x01 low.
                // Both set returns 3, so 0x13 gives 3 and 0x12 gives 2.
                int thermostatMode = Session.jsonGetDeviceAndEMS.data[0].ThermostatMode;
                bool isHigh = ((thermostatMode & 0x02) / 2) > 0;
                bool isLow = ((thermostatMode & 0x01) / 1) > 0;
                // 2 = high, 1 = low, 0 = auto
                if (isLow && isHigh)
                    return 3;
                else if (isHigh)
                    return 2;
                else if (isLow)
                    return 1;
            }
            // Reached both without valid data and when neither bit is set, so 0 covers auto and
            // missing data alike.
            return 0;
        }

        public static int parseFanState(DeviceAndEMS deviceAndEMS)
        {
            // Same bit reading as the session overload, without the validity check.
            int thermostatMode = deviceAndEMS.ThermostatMode;
            bool isHigh = ((thermostatMode & 0x02) / 2) > 0;
            bool isLow = ((thermostatMode & 0x01) / 1) > 0;
            // 2 = high, 1 = low, 0 = auto
            if (isLow && isHigh)
                return 3;
            else if (isHigh)
                return 2;
            else if (isLow)
                return 1;

            return 0;
        }

        /// <summary>
        /// Writes the two low bits for the requested speed and keeps every other bit, the inverse
        /// of parseFanState. For example, mode 0x31 with speed 2 clears 0x01 and sets 0x02, giving
        /// 0x32. Any speed outside 1–3 clears both bits.
        /// </summary>
        public static int parseFanStateChange(int thermostatMode, int fanSpeed)
        {
            if (fanSpeed == 3)
            {
                thermostatMode |= 0x01;
                thermostatMode |= 0x02;
            }
            else if (fanSpeed == 2)
            {
                thermostatMode &= ~(0x01);
                thermostatMode |= 0x02;
            }
            else if (fanSpeed == 1)
            {
                thermostatMode |= 0x01;
                thermostatMode &= ~(0x02);
            }
            else
            {
                thermostatMode &= ~(0x01);
                thermostatMode &= ~(0x02);
            }

            return thermostatMode;
        }

        //Figes out the current mode(heat,cool,off,auto) based on bits in the binary value for thermostat mode
        public static string parseMode()
        {
            if (isValidForParse())
            {
                // Heat is bit 0x10 and cool is bit 0x20 of ThermostatMode; both set reads as Auto,
                // so 0x31 gives Auto and 0x21 gives Cool.
                int thermostatMode = Session.jsonGetDeviceAndEMS.data[0].ThermostatMode;
                bool isCool = ((thermostatMode & 0x20) / 32) > 0;
                bool isHeat = ((thermostatMode & 0x10) / 16) > 0;
                if (isHeat && isCool)
                    return "Auto";
                else if (isHeat)
                    return "Heat";
                else if (isCool)
                    return "Cool";
            }
            // Also reached without valid data, so missing data shows as Off.
            return "Off";
        }

        /// <summary>
        /// Same bit reading as the session overload, without the validity check.
        /// </summary>
        public static string parseMode(DeviceAndEMS deviceAndEMS)
        {
            int thermostatMode = deviceAndEMS.ThermostatMode;
            bool isCool = ((thermostatMode & 0x20) / 32) > 0;
            bool isHeat = ((thermostatMode & 0x10) / 16) > 0;
            if (isHeat && isCool)
                return "Auto";
            else if (isHeat)
                return "Heat";
            else if (isCool)
                return "Cool";

            return "Off";
        }

        /// <summary>
        /// Inverse of parseMode: the name is matched case-insensitively and bits 0x10 and 0x20 are
        /// written while the fan bits and the rest are kept. For example, 0x12 with "Cool" gives
        /// 0x22. Any name not recognised, "off" included, clears both bits.
        /// </summary>
        public static int parseNewMode(int thermostatMode, string mode)
        {
            mode = mode.ToLower();
            if (mode == "auto")
            {
                thermostatMode |= 0x10;
                thermostatMode |= 0x20;
            }
            else if (mode == "heat")
            {
                thermostatMode |= 0x10;
                thermostatMode &= ~0x20;
            }
            else if (mode == "cool")
            {
                thermostatMode &= ~0x10;
                thermostatMode |= 0x20;
            }
            else
            {
                thermostatMode &= ~0x10;
                thermostatMode &= ~0x20;
            }

            return thermostatMode;
        }

        //Checks the important option bits of the active profile to determine if CELSIUS is being used
        public static bool parseIsCelsius()
        {
            // Bit 0x80 of the active profile's OptionBits marks Celsius; without valid data
            // Fahrenheit is assumed.
            if (isValidForParse())
                if ((getActiveProfile().OptionBits & 0x80) > 0)
                    return true;
                else
                    return false;
            else
                return false;
        }

        //Finds the minumum and maximum temperature range posible for switching setpoints
        public static int[] parseMinMax()
        {
            // Without valid data this returns {0, 0}; the setpoint methods treat a min of 0 as a
            // lock and refuse to step.
            if (isValidForParse())
            {
                // The range is the tightest of three limit pairs. The minimum rises to the largest
                // of the three minimums; the maximum drops to the smallest maximum, ignoring any
                // max limit of 0 or below. For example, user 60–85, setback 62–80 and vacation 0–0
                // give 62–80.
                Profile activeProfile = getActiveProfile();

                int min = activeProfile.UserSetPointLimitMin;
                if (min < activeProfile.SetbackLimitMin)
                    min = activeProfile.SetbackLimitMin;
                if (min < activeProfile.FSBVacationTempMin)
                    min = activeProfile.FSBVacationTempMin;
                int max = activeProfile.UserSetPointLimitMax;
                if (max > activeProfile.SetbackLimitMax && activeProfile.SetbackLimitMax > 0)
                    max = activeProfile.SetbackLimitMax;
                if (max > activeProfile.FSBVacationTempMax && activeProfile.FSBVacationTempMax > 0)
                    max = activeProfile.FSBVacationTempMax;

                return new int[] { min, max };
            }
            else
                return new int[2];
        }

        public static int[] parseMinMax(DeviceAndEMS deviceAndEMS)
        {
            // Same limit logic as the session overload; the profile is looked up by
            // CurrentlyActiveProfileType as stored.
            Profile activeProfile = getActiveProfile(deviceAndEMS, deviceAndEMS.CurrentlyActiveProfileType);

            int min = activeProfile.UserSetPointLimitMin;
            if (min < activeProfile.SetbackLimitMin)
                min = activeProfile.SetbackLimitMin;
            if (min < activeProfile.FSBVacationTempMin)
                min = activeProfile.FSBVacationTempMin;
            int max = activeProfile.UserSetPointLimitMax;
            if (max > activeProfile.SetbackLimitMax && activeProfile.SetbackLimitMax > 0)
                max = activeProfile.SetbackLimitMax;
            if (max > activeProfile.FSBVacationTempMax && activeProfile.FSBVacationTempMax > 0)
                max = activeProfile.FSBVacationTempMax;

            return new int[] { min, max };
        }

        public static string[] parseProfileNames()
        {
            if (isValidForParse())
            {
                // Names are taken from Profile1 through Profile7 in order and empty ones are
                // skipped, so an array position matches the profile number only while no earlier
                // name is empty.
                DeviceAndEMS deviceAndEMS = Session.jsonGetDeviceAndEMS.data[0];
                List<string> profileNames = new List<string>();
                if (deviceAndEMS.Profile1.ProfileName != string.Empty)
                    profileNames.Add(deviceAndEMS.Profile1.ProfileName);
                if (deviceAndEMS.Profile2.ProfileName != string.Empty)
                    profileNames.Add(deviceAndEMS.Profile2.ProfileName);
                if (deviceAndEMS.Profile3.ProfileName != string.Empty)
                    profileNames.Add(deviceAndEMS.Profile3.ProfileName);
                if (deviceAndEMS.Profile4.ProfileName != string.Empty)
                    profileNames.Add(deviceAndEMS.Profile4.ProfileName);
                if (deviceAndEMS.Profile5.ProfileName != string.Empty)
                    profileNames.Add(deviceAndEMS.Profile5.ProfileName);
                if (deviceAndEMS.Profile6.ProfileName != string.Empty)
                    profileNames.Add(deviceAndEMS.Profile6.ProfileName);
                if (deviceAndEMS.Profile7.ProfileName != string.Empty)
                    profileNames.Add(deviceAndEMS.Profile7.ProfileName);
                return profileNames.ToArray();
            }
            else
                return new string[] { "N/A" };
        }

        public static string[] parseProfileNames(DeviceAndEMS deviceAndEMS)
        {
            // Same skipping rule as the session overload, without the validity check.
            List<string> profileNames = new List<string>();
            if (deviceAndEMS.Profile1.ProfileName != string.Empty)
                profileNames.Add(deviceAndEMS.Profile1.ProfileName);
            if (deviceAndEMS.Profile2.ProfileName != string.Empty)
                profileNames.Add(deviceAndEMS.Profile2.ProfileName);
            if (deviceAndEMS.Profile3.ProfileName != string.Empty)
                profileNames.Add(deviceAndEMS.Profile3.ProfileName);
            if (deviceAndEMS.Profile4.ProfileName != string.Empty)
                profileNames.Add(deviceAndEMS.Profile4.ProfileName);
            if (deviceAndEMS.Profile5.ProfileName != string.Empty)
                profileNames.Add(deviceAndEMS.Profile5.ProfileName);
            if (deviceAndEMS.Profile6.ProfileName != string.Empty)
                profileNames.Add(deviceAndEMS.Profile6.ProfileName);
            if (deviceAndEMS.Profile7.ProfileName != string.Empty)
                profileNames.Add(deviceAndEMS.Profile7.ProfileName);

            return profileNames.ToArray();
        }

        /// <summary>
        /// Works out what the HVAC equipment is doing by pairing each relay's configured function
        /// with its live state. Relay n (1–7) is on when bit n-1 of RelayMap is set.
        /// </summary>
        public static DrivingData parseDrivingData(DeviceAndEMS deviceAndEMS)
        {
            // Relay names that count as heating, matched exactly after lowercasing, not by
            // substring.
            List<string> heats = new List<string>() { "heat", "strip heat", "e heat" };

            bool heatOn = false, coolOn = false;
            int drivingFanSpeed = 0;

            HVACConfigs hvacConfigs = deviceAndEMS.HVACConfig;
            int relayMap = deviceAndEMS.RelayMap;

            List<string> configs = new List<string>() { hvacConfigs.HVACRelay1.ToLower(), hvacConfigs.HVACRelay2.ToLower(), hvacConfigs.HVACRelay3.ToLower(),
                hvacConfigs.HVACRelay4.ToLower(), hvacConfigs.HVACRelay5.ToLower(), hvacConfigs.HVACRelay6.ToLower(), hvacConfigs.HVACRelay7.ToLower()};
            int configsLength = configs.Count;
            bool compressorConfigured = false;
            bool changeoverHeatConfigured = false;
            bool changeoverCoolConfigured = false;
            bool compressorOn = false;
            bool changeoverHeatOn = false;
            bool changeoverCoolOn = false;

            for (int i = 0; i < configsLength; i++)
            {
                string ioSetting = configs[i];
                // For example, RelayMap 0x05 energises relays 1 and 3.
                int state = relayMap & (1 << i);

                // Once one of heat or cool is seen on, relays of the other kind are skipped. So
                // after this loop at most one of heatOn and coolOn is true, decided by relay
                // order.
                if (heats.IndexOf(ioSetting) > -1 && !coolOn)
                {
                    if (state > 0)
                        heatOn = true;
                }
                else if (ioSetting == "cool" && !heatOn)
                {
                    if (state > 0)
                        coolOn = true;
                }
                else if (ioSetting.Contains("fan"))
                {
                    // Speed comes from the name of an energised fan relay: "med" gives 2, "high"
                    // gives 3, otherwise 1. If several fan relays are on, the last in relay order
                    // wins.
                    if (state > 0)
                        drivingFanSpeed = ioSetting.Contains("med") ? 2 : (ioSetting.Contains("high") ? 3 : 1);
                }
                else if (ioSetting.Contains("compressor"))
                {
                    compressorConfigured = true;
                    if (state > 0)
                        compressorOn = true;
                }
                else if (ioSetting.Contains("changeover heat"))
                {
                    changeoverHeatConfigured = true;
                    if (state > 0)
                        changeoverHeatOn = true;
                }
                else if (ioSetting.Contains("changeover cool"))
                {
                    changeoverCoolConfigured = true;
                    if (state > 0)
                        changeoverCoolOn = true;
                }
            }

            // Compressor case: with a changeover-cool relay, a running compressor means cooling if
            // that relay is on, otherwise heating unless a cool relay already showed cooling. For
            // example, compressor on relay 1, changeover cool on relay 2 and RelayMap 0x01 give
            // heatOn. Changeover cool is checked before changeover heat when both are configured.
            if (changeoverCoolConfigured && compressorConfigured)
            {
                if (compressorOn)
                {
                    if (changeoverCoolOn)
                        coolOn = true;
                    else if (!coolOn)
                        heatOn = true;
                }
            }
            else if (changeoverHeatConfigured && compressorConfigured)
            {
                if (compressorOn)
                {
                    if (changeoverHeatOn)
                        heatOn = true;
                    else if (!heatOn)
                        coolOn = true;
                }
            }

            return new DrivingData(heatOn, coolOn, drivingFanSpeed);
        }

        /// <summary>
        /// Read-only result of parseDrivingData. Fan speed is 0 when no fan relay is energised, 2
        /// for med, 3 for high and 1 for any other fan relay.
        /// </summary>
        public class DrivingData
        {
            private bool heatOn, coolOn;
            private int drivingFanSpeed;

            public bool HeatOn
            {
                get { return heatOn; }
            }

            public bool CoolOn
            {
                get { return coolOn; }
            }

            public int DrivingFanSpeed
            {
                get { return drivingFanSpeed; }
            }

            public DrivingData(bool heatOn, bool coolOn, int drivingFanSpeed)
            {
                this.heatOn = heatOn;
                this.coolOn = coolOn;
                this.drivingFanSpeed = drivingFanSpeed;
            }
        }

        /// <summary>
        /// Timer callback for the session path. It reads mHandler and mSetpoint when it fires, not
        /// when the timer was started, so it sends whatever the latest step left there.
        /// </summary>
        static void finalizeSp(Object stateInfo)
        {
            finalizeSetPoint(mHandler, mSetpoint);
        }

        private static void restartUSPTimer()
        {
            if (mTimer != null)
                mTimer.Dispose();
            // Replacing the timer restarts the 3.5-second countdown, so rapid presses send one
            // command after the last press. The infinite period makes each timer fire once.
            mTimer = new Timer(finalizeSp, null, TimeSpan.FromMilliseconds(3500), Timeout.InfiniteTimeSpan);
        }

        private static void restartUSPTimer(ConnectionHandler handler, int setPoint, int propertyID,
            int deviceID, string macAddress, string keyHash, int sesInfoID, int roomID)
        {
            if (mTimer != null)
                mTimer.Dispose();
            // Here the lambda captures the values at the moment of the step instead of reading the
            // static fields, so each restart carries that step's setpoint and identifiers.
            mTimer = new Timer(
                o => finalizeSetPoint(handler, setPoint, propertyID, deviceID, macAddress, keyHash, sesInfoID, roomID),
                null, TimeSpan.FromMilliseconds(3500), Timeout.InfiniteTimeSpan);
        }

        //Raises the setpoint by one degree
        public static int setPointUp(bool isCelsius, int max, int min, int setpoint, ConnectionHandler handler)
        {
            // Saved before any check, so finalizeSp uses this handler even if this call takes no
            // step.
            mHandler = handler;
            // The setpoint is kept in Fahrenheit; csetpoint is used only for stepping in Celsius.
            int csetpoint = Methods.toCelsius(setpoint);
            if (!isCelsius)
            {
                // min > 0 also acts as a data check: parseMinMax returns {0, 0} without data,
                // which blocks any step.
                if (setpoint < max && min > 0)
                {
                    setpoint++;
                    restartUSPTimer();
                }
            }
            else
            {
                // In Celsius the value moves one Celsius degree through a round trip with
                // Methods.toCelsius and Methods.toFahrenheit, and the limit is compared in Celsius
                // as well. The returned value is still Fahrenheit.
                if (csetpoint < Methods.toCelsius(max) && min > 0)
                {
                    csetpoint++;
                    setpoint = Methods.toFahrenheit(csetpoint);
                    restartUSPTimer();
                }
            }

            // Saved even when no step was taken; a timer still pending from an earlier step then
            // sends this same value.
            mSetpoint = setpoint;
            return setpoint;
        }

        /// <summary>
        /// Key-path version: it leaves mHandler and mSetpoint alone and hands every value to the
        /// timer closure instead.
        /// </summary>
        public static int setPointUp(bool isCelsius, int max, int min, int setpoint, ConnectionHandler handler,
            int propertyID, int deviceID, string macAddress, string keyHash, int sesInfoID, int roomID)
        {
            int csetpoint = Methods.toCelsius(setpoint);
            if (!isCelsius)
            {
                if (setpoint < max && min > 0)
                {
                    setpoint++;
                    restartUSPTimer(handler, setpoint, propertyID, deviceID, macAddress, keyHash,
                        sesInfoID, roomID);
                }
            }
            else
            {
                if (csetpoint < Methods.toCelsius(max) && min > 0)
                {
                    csetpoint++;
                    setpoint = Methods.toFahrenheit(csetpoint);
                    restartUSPTimer(handler, setpoint, propertyID, deviceID, macAddress, keyHash,
                        sesInfoID, roomID);
                }
            }
            return setpoint;
        }

        //Lowers the setpoint by one degree
        public static int setPointDown(bool isCelsius, int min, int setpoint, ConnectionHandler handler)
        {
            // Mirror of setPointUp that steps down only while above min, with the same unit
            // handling and the same min > 0 lock.
            mHandler = handler;
            int csetpoint = Methods.toCelsius(setpoint);
            if (!isCelsius)
            {
                if (setpoint > min && min > 0)
                {
                    setpoint--;
                    restartUSPTimer();
                }
            }
            else
            {
                if (csetpoint > Methods.toCelsius(min) && min > 0)
                {
                    csetpoint--;
                    setpoint = Methods.toFahrenheit(csetpoint);
                    restartUSPTimer();
                }
            }

            mSetpoint = setpoint;
            return setpoint;
        }

        /// <summary>
        /// Key-path version of setPointDown; like the key setPointUp, it touches no static field
        /// except the timer.
        /// </summary>
        public static int setPointDown(bool isCelsius, int min, int setpoint, ConnectionHandler handler,
            int propertyID, int deviceID, string macAddress, string keyHash, int sesInfoID, int roomID)
        {
            int csetpoint = Methods.toCelsius(setpoint);
            if (!isCelsius)
            {
                if (setpoint > min && min > 0)
                {
                    setpoint--;
                    restartUSPTimer(handler, setpoint, propertyID, deviceID, macAddress, keyHash,
                        sesInfoID, roomID);
                }
            }
            else
            {
                if (csetpoint > Methods.toCelsius(min) && min > 0)
                {
                    csetpoint--;
                    setpoint = Methods.toFahrenheit(csetpoint);
                    restartUSPTimer(handler, setpoint, propertyID, deviceID, macAddress, keyHash,
                        sesInfoID, roomID);
                }
            }
            return setpoint;
        }

        //Requests the current status of all the devices
        public static void refresh(ConnectionHandler handler)
        {
            // Clears the cached record before the request goes out, so the old data is not kept
            // while the request is outstanding.
            Session.jsonGetDeviceAndEMS = null;
            Connection conn = new Connection();
            conn.Flag = Connection.Flags.REFRESH;
            // Device and property come from Session. The relations value is already
            // percent-encoded and appended as is.
            String parameters = "DeviceID=" + Session.deviceID + "&PropertyID=" + Session.propertyID + "&relations=%5B%22DeviceCalibration%22%5D";
            conn.sendRequest("SmartEnergy", "SmartEnergyDevice/getDeviceAndEMS", parameters,
                Connection.RequestMethods.POST, new GetDeviceAndEMS(), handler);
        }

        public static void refresh(ConnectionHandler handler, int deviceID, int propertyID, int sesInfoID, int roomID,
            string keyHash)
        {
            // Key path: the key hash goes to sendRequestWithHashKey, no Flag is set, and the
            // session cache is left as it is.
            Connection conn = new Connection();
            String parameters = "DeviceID=" + deviceID + "&PropertyID=" + propertyID + "&SESInfoID=" + sesInfoID + "&RoomID=" 
                + roomID + "&relations=%5B%22DeviceCalibration%22%5D";
            conn.sendRequestWithHashKey("MobileRoomKey/getDeviceAndEMS", parameters, keyHash,
                Connection.RequestMethods.POST, new GetDeviceAndEMS(), handler);
        }
    }
}
