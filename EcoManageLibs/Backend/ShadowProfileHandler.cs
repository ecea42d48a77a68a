/*
 * Supplies the values, limits and titles for the setback-profile editing screen of the currently
 * selected room, reading ShadowProfiles rows from the local SQL store and writing edits back both
 * locally and to the server. A row click flows through getMinMaxStart for the allowed range,
 * getValueFromSetbackValue for the current value (converted to Celsius when the "temp_units"
 * preference is set) and getTitleFromSetbackValue, then on to the UI settings handler. Edits come
 * back through setProfileFromSetbackValue, which also raises the matching _override flag, and are
 * persisted with SQLActions.update before updateShadowProfile pushes them through
 * MobileRoomViewModel.setShadowProfiles. The selected room comes from RoomHandler.CurrentRoom, and
 * the selected profile slot from the profile spinner position.
 */
using CrossSQL.SQLTables;
using ZalvaDor;
using ZalvaDor.JSONObjects;
using ZalvaDor.MobileRoomViewModels;
using ZalvaDor.ViewModels;
using EcoManageLibs.UIInterfaces;
using System;
using System.Collections.Generic;
using System.Linq;
using static ZalvaDor.MobileRoomViewModels.MobileRoomViewModel;

namespace EcoManageLibs.Backend
{
    public class ShadowProfileHandler : BaseConnectionHandler
    {
        /// <summary>
        /// Holds only the lower and upper bound for one setting; the callers pass a start value of
        /// 0 to the dialog separately.
        /// </summary>
        public class ShadowProfileMinMaxStart
        {
            public ShadowProfileMinMaxStart(int min, int max)
            {
                this.min = min;
                this.max = max;
            }
            public int min
            {
                get; set;
            }
            public int max
            {
                get; set;
            }
        }
        /// <summary>
        /// Loads the user set-point limits from the KeyProfile that the room's first thermostat row
        /// marks as active. CurrentlyActiveProfileType 1 to 7 selects Profile1 to Profile7; any
        /// other type leaves the ID at -1 for the query. If no thermostat row or no matching
        /// KeyProfile exists, uspMin and uspMax keep whatever the caller passed in (0 from
        /// getMinMaxStart).
        /// </summary>
        private void setUspMinMax(ref int uspMin, ref int uspMax, ShadowProfiles shadowProfile)
        {
            var thermostats = CrossSQL.SQLActions.query<KeyRoomDeviceData>("SELECT * FROM KeyRoomDeviceData WHERE SESInfoID = ? AND RoomID = ?", shadowProfile.SESInfoID, shadowProfile.RoomID).ToArray();
            if (thermostats.Length > 0)
            {
                var thermostat = thermostats[0];
                int currentlyActiveProfile = -1;
                if (thermostat.CurrentlyActiveProfileType == 1)
                {
                    currentlyActiveProfile = thermostat.Profile1;
                }
                else if (thermostat.CurrentlyActiveProfileType == 2)
                {
                    currentlyActiveProfile = thermostat.Profile2;
                }
                else if (thermostat.CurrentlyActiveProfileType == 3)
                {
                    currentlyActiveProfile = thermostat.Profile3;
                }
                else if (thermostat.CurrentlyActiveProfileType == 4)
                {
                    currentlyActiveProfile = thermostat.Profile4;
                }
                else if (thermostat.CurrentlyActiveProfileType == 5)
                {
                    currentlyActiveProfile = thermostat.Profile5;
                }
                else if (thermostat.CurrentlyActiveProfileType == 6)
                {
                    currentlyActiveProfile = thermostat.Profile6;
                }
                else if (thermostat.CurrentlyActiveProfileType == 7)
                {
                    currentlyActiveProfile = thermostat.Profile7;
                }
                var keyProfiles = CrossSQL.SQLActions.query<KeyProfile>("SELECT * FROM KeyProfile WHERE ProfileID = ?", currentlyActiveProfile).ToArray();
                if (keyProfiles.Length > 0)
                {
                    KeyProfile kp = keyProfiles[0];
                    uspMin = kp.UserSetPointLimitMin;
                    uspMax = kp.UserSetPointLimitMax;
                }
            }
        }
        /// <summary>
        /// Gets the set-point range by converting the room's first thermostat row to its JSON form
        /// and letting ThermostatViewModel.parseMinMax read it; element 0 is the minimum and
        /// element 1 the maximum. With no thermostat row, min and max stay unchanged.
        /// </summary>
        private void parseMinMaxFromShadow(ShadowProfiles shadowProfile, ref int min, ref int max)
        {
            DeviceAndEMS jsonData;
            var thermostats = CrossSQL.SQLActions.query<KeyRoomDeviceData>("SELECT * FROM KeyRoomDeviceData WHERE SESInfoID = ? AND RoomID = ?", shadowProfile.SESInfoID, shadowProfile.RoomID).ToArray();
            if (thermostats.Length > 0)
            {
                int[] minMax;
                var thermostat = thermostats[0];
                jsonData = Initializer.deviceHandler.deviceSQLToJson(thermostat);
                minMax = ThermostatViewModel.parseMinMax(jsonData);
                min = minMax[0];
                max = minMax[1];
            }
        }
        /// <summary>
        /// Builds the allowed range for one setting. Both lookups run first, whatever the setting,
        /// so their results are ready for the temperature branches. Fixed ranges apply to the
        /// counts and durations, for example 5 to 45 for the minutes-to-return settings. Any
        /// setting not listed returns 0 to 0.
        /// </summary>
        public ShadowProfileMinMaxStart getMinMaxStart(SetbackValue setbackValue, ShadowProfiles shadowProfile)
        {
            int min = 0;
            int max = 0;
            int uspMin = 0;
            int uspMax = 0;
            setUspMinMax(ref uspMin, ref uspMax, shadowProfile);
            int smin = 0;
            int smax = 0;
            parseMinMaxFromShadow(shadowProfile, ref smin, ref smax);

            // The default mode is edited as an index into deviceHandler.Modes, so four modes give
            // the range 0 to 3.
            if (setbackValue == SetbackValue.DefaultMode)
            {
                min = 0;
                max = Initializer.deviceHandler.Modes.Length - 1;
            }
            else if (setbackValue == SetbackValue.SetPoint)
            {
                min = smin;
                max = smax;
            }
            else if (setbackValue == SetbackValue.LowestAllowedTemperature)
            {
                min = shadowProfile.FSBVacationTempMin;
                max = uspMin;
            }
            else if (setbackValue == SetbackValue.VacationLowestAllowedTemperature)
            {
                min = 40;
                max = shadowProfile.SetbackLimitMin;
            }
            else if (setbackValue == SetbackValue.HighestAllowedTemperature)
            {
                min = uspMax;
                max = shadowProfile.FSBVacationTempMax;
            }
            else if (setbackValue == SetbackValue.VacationHighestAllowedTemperature)
            {
                min = shadowProfile.SetbackLimitMax;
                max = 90;
            }
            else if (setbackValue == SetbackValue.HoursToVacationMode)
            {
                min = 1;
                max = 48;
            }
            else if (setbackValue == SetbackValue.DegreesAllowedFromSetPoint || setbackValue == SetbackValue.VacationDegreesAllowedFromSetPoint)
            {
                min = 1;
                max = 30;
            }
            else if (setbackValue == SetbackValue.MinutesToReturnToSetPoint || setbackValue == SetbackValue.VacationMinutesToReturnToSetPoint)
            {
                min = 5;
                max = 45;
            }
            else if (setbackValue == SetbackValue.DayTimeMinutesToUnoccupied || setbackValue == SetbackValue.NightTimeMinutesToUnoccupied)
            {
                min = 1;
                max = 96;
            }
            return new ShadowProfileMinMaxStart(min, max);
        }
        /// <summary>
        /// Returns the stored value of one setting as the dialog shows it, with 0 for a null
        /// profile or an unlisted setting. Absolute temperatures go through Methods.toCelsius when
        /// "temp_units" is set, while counts and minutes are returned as stored.
        /// </summary>
        public int getValueFromSetbackValue(SetbackValue setbackValue, ShadowProfiles shadowProfile)
        {
            if (shadowProfile == null)
            {
                return 0;
            }
            bool isCelsius = Initializer.uipreferenceHandler.getBool("temp_units");
            if (setbackValue == SetbackValue.SetPoint)
            {
                return isCelsius ? Methods.toCelsius(shadowProfile.UserSetPoint) : shadowProfile.UserSetPoint;
            }
            else if (setbackValue == SetbackValue.DefaultMode)
            {
                if (Initializer.deviceHandler.Modes == null)
                {
                    return 0;
                }
                // Converts the stored HeatCoolFanSetting into an index into the Modes list, the
                // same index that getMinMaxStart's DefaultMode range covers.
                return MobileRoomViewModel.getDefaultModeValue(shadowProfile.HeatCoolFanSetting, Initializer.deviceHandler.Modes.ToList());
            }
            else if (setbackValue == SetbackValue.LowestAllowedTemperature)
            {
                return isCelsius ? Methods.toCelsius(shadowProfile.SetbackLimitMin) : shadowProfile.SetbackLimitMin;
            }
            else if (setbackValue == SetbackValue.HighestAllowedTemperature)
            {
                return isCelsius ? Methods.toCelsius(shadowProfile.SetbackLimitMax) : shadowProfile.SetbackLimitMax;
            }
            else if (setbackValue == SetbackValue.VacationLowestAllowedTemperature)
            {
                return isCelsius ? Methods.toCelsius(shadowProfile.FSBVacationTempMin) : shadowProfile.FSBVacationTempMin;
            }
            else if (setbackValue == SetbackValue.VacationHighestAllowedTemperature)
            {
                return isCelsius ? Methods.toCelsius(shadowProfile.FSBVacationTempMax) : shadowProfile.FSBVacationTempMax;
            }
            else if (setbackValue == SetbackValue.HoursToVacationMode)
            {
                return shadowProfile.DeepSetbackRecoveryTimeStep;
            }
            else if (setbackValue == SetbackValue.DegreesAllowedFromSetPoint)
            {
                return isCelsius ? (int)(shadowProfile.SetbackLimit / 1.8f + 0.5f) : shadowProfile.SetbackLimit;
            }
            else if (setbackValue == SetbackValue.VacationDegreesAllowedFromSetPoint)
            {
                return isCelsius ? (int)(shadowProfile.DeepSetbackLimit / 1.8f + 0.5f) : shadowProfile.DeepSetbackLimit;
            }
            else if (setbackValue == SetbackValue.MinutesToReturnToSetPoint)
            {
                return shadowProfile.RecoveryTimeLimit;
            }
            else if (setbackValue == SetbackValue.VacationMinutesToReturnToSetPoint)
            {
                return shadowProfile.DeepSetbackRecoveryTimeLimit;
            }
            else if (setbackValue == SetbackValue.DayTimeMinutesToUnoccupied)
            {
                return shadowProfile.UnOccDelayDaytime;
            }
            else if (setbackValue == SetbackValue.NightTimeMinutesToUnoccupied)
            {
                return shadowProfile.UnOccDelay1stNight;
            }
            return 0;
        }
        /// <summary>
        /// Stores a value into the field that matches the setting and sets its _override flag; the
        /// value is stored as given, so temperatures must already be in Fahrenheit (writeSetupTemp
        /// converts before calling). The same object is returned after being changed in place, and
        /// nothing is saved here.
        /// </summary>
        public ShadowProfiles setProfileFromSetbackValue(SetbackValue setbackValue, ShadowProfiles shadowProfile, int value)
        {
            // One set point is copied into the normal, sleep and displayed set points together.
            if (setbackValue == SetbackValue.SetPoint)
            {
                shadowProfile.UserSetPoint = value;
                shadowProfile.UserSetPointSleep = value;
                shadowProfile.UIDisplayTemp = value;
                shadowProfile.UserSetPoint_override = true;
                shadowProfile.UserSetPointSleep_override = true;
                shadowProfile.UIDisplayTemp_override = true;
                // The heat and cool set points follow the profile's default mode: Heat updates the
                // heat set point, Cool the cool set point, and Auto updates both. Any other mode
                // leaves both unchanged.
                String mode = Initializer.deviceHandler.Modes[MobileRoomViewModel.getDefaultModeValue(shadowProfile.HeatCoolFanSetting, Initializer.deviceHandler.Modes.ToList())];
                if (mode == "Heat" || mode == "Auto")
                {
                    shadowProfile.UserSetPointHeat = value;
                    shadowProfile.UserSetPointHeat_override = true;
                }
                if (mode == "Cool" || mode == "Auto")
                {
                    shadowProfile.UserSetPointCool = value;
                    shadowProfile.UserSetPointCool_override = true;
                }
            }
            else if (setbackValue == SetbackValue.DefaultMode)
            {
                // Values outside the Modes index range are ignored and leave the profile
                // unchanged.
                if (value >= 0 && value < Initializer.deviceHandler.Modes.Length)
                {
                    shadowProfile.HeatCoolFanSetting = MobileRoomViewModel.setDefaultMode(value, shadowProfile.HeatCoolFanSetting, Initializer.deviceHandler.Modes.ToList());
                    shadowProfile.HeatCoolFanSetting_override = true;
                    // Reapplies the current set point so that the heat and cool set points match
                    // the newly chosen mode.
                    setProfileFromSetbackValue(SetbackValue.SetPoint, shadowProfile, shadowProfile.UserSetPoint);
                }
            }
            else if (setbackValue == SetbackValue.LowestAllowedTemperature)
            {
                shadowProfile.SetbackLimitMin = value;
                shadowProfile.SetbackLimitMin_override = true;
            }
            else if (setbackValue == SetbackValue.HighestAllowedTemperature)
            {
                shadowProfile.SetbackLimitMax = value;
                shadowProfile.SetbackLimitMax_override = true;
            }
            else if (setbackValue == SetbackValue.VacationLowestAllowedTemperature)
            {
                shadowProfile.FSBVacationTempMin = value;
                shadowProfile.FSBVacationTempMin_override = true;
            }
            else if (setbackValue == SetbackValue.VacationHighestAllowedTemperature)
            {
                shadowProfile.FSBVacationTempMax = value;
                shadowProfile.FSBVacationTempMax_override = true;
            }
            else if (setbackValue == SetbackValue.HoursToVacationMode)
            {
                shadowProfile.DeepSetbackRecoveryTimeStep = value;
                shadowProfile.DeepSetbackRecoveryTimeStep_override = true;
            }
            else if (setbackValue == SetbackValue.DegreesAllowedFromSetPoint)
            {
                shadowProfile.SetbackLimit = value;
                shadowProfile.SetbackLimit_override = true;
            }
            else if (setbackValue == SetbackValue.VacationDegreesAllowedFromSetPoint)
            {
                shadowProfile.DeepSetbackLimit = value;
                shadowProfile.DeepSetbackLimit_override = true;
            }
            else if (setbackValue == SetbackValue.MinutesToReturnToSetPoint)
            {
                shadowProfile.RecoveryTimeLimit = value;
                shadowProfile.RecoveryTimeLimit_override = true;
            }
            else if (setbackValue == SetbackValue.VacationMinutesToReturnToSetPoint)
            {
                shadowProfile.DeepSetbackRecoveryTimeLimit = value;
                shadowProfile.DeepSetbackRecoveryTimeLimit_override = true;
            }
            else if (setbackValue == SetbackValue.DayTimeMinutesToUnoccupied)
            {
                shadowProfile.UnOccDelayDaytime = value;
                shadowProfile.UnOccDelayDaytime_override = true;
            }
            else if (setbackValue == SetbackValue.NightTimeMinutesToUnoccupied)
            {
                // One value covers the night delay, so it is written to both the first-night and
                // the second-night fields.
                shadowProfile.UnOccDelay1stNight = value;
                shadowProfile.UnOccDelay1stNight_override = true;
                shadowProfile.UnOccDelay2ndNight = value;
                shadowProfile.UnOccDelay2ndNight_override = true;
            }
            return shadowProfile;
        }
        /// <summary>
        /// Reads the current room's profiles, optionally only those whose Slot is in slots. It
        /// returns null when no room is selected or nothing matches, never an empty array, which
        /// lets callers index [0] after a null check.
        /// </summary>
        public ShadowProfiles[] getShadowProfilesForSelectedRoom(List<int> slots = null)
        {
            KeyRoomPropertyData keyRoomPropertyData = RoomHandler.CurrentRoom;
            if (keyRoomPropertyData != null)
            {
                if (slots != null && slots.Count > 0)
                {
                    var allShadowProfiles = CrossSQL.SQLActions.query<ShadowProfiles>("SELECT * FROM ShadowProfiles WHERE SESInfoID = ? AND RoomID = ?", keyRoomPropertyData.SESInfoID, keyRoomPropertyData.RoomID).Where(p => slots.Contains(p.Slot)).ToArray();
                    if (allShadowProfiles.Length > 0)
                    {
                        return allShadowProfiles;
                    }
                }
                else
                {
                    var allShadowProfiles = CrossSQL.SQLActions.query<ShadowProfiles>("SELECT * FROM ShadowProfiles WHERE SESInfoID = ? AND RoomID = ?", keyRoomPropertyData.SESInfoID, keyRoomPropertyData.RoomID).ToArray();
                    if (allShadowProfiles.Length > 0)
                    {
                        return allShadowProfiles;
                    }
                }
            }
            return null;
        }
        /// <summary>
        /// Picks the profile whose Slot equals the spinner position plus one, since slots count
        /// from 1: spinner position 0 selects slot 1. Returns null if there is none.
        /// </summary>
        public ShadowProfiles getProfileForSelectedRoom()
        {
            var profiles = getShadowProfilesForSelectedRoom();
            if (profiles != null)
            {
                var currentProfiles = profiles.Where(p => p.Slot == Initializer.uisettingsHandler.getProfileSpinnerPosition() + 1).ToArray();
                if (currentProfiles.Length > 0)
                {
                    return currentProfiles[0];
                }
            }
            return null;
        }
        /// <summary>
        /// Maps each setting to its dialog title; an unlisted setting gets an empty string.
        /// </summary>
        public string getTitleFromSetbackValue(SetbackValue setbackValue)
        {
            if (setbackValue == SetbackValue.SetPoint)
            {
                return "Set point";
            }
            else if (setbackValue == SetbackValue.DefaultMode)
            {
                return "Default mode";
            }
            else if (setbackValue == SetbackValue.LowestAllowedTemperature)
            {
                return "Lowest allowed temperature";
            }
            else if (setbackValue == SetbackValue.HighestAllowedTemperature)
            {
                return "Highest allowed temperature";
            }
            else if (setbackValue == SetbackValue.VacationLowestAllowedTemperature)
            {
                return "Vacation lowest allowed temperature";
            }
            else if (setbackValue == SetbackValue.VacationHighestAllowedTemperature)
            {
                return "Vacation highest allowed temperature";
            }
            else if (setbackValue == SetbackValue.HoursToVacationMode)
            {
                return "Hours to vacation mode";
            }
            else if (setbackValue == SetbackValue.DegreesAllowedFromSetPoint)
            {
                return "Degrees allowed from set point";
            }
            else if (setbackValue == SetbackValue.VacationDegreesAllowedFromSetPoint)
            {
                return "Vacation degrees allowed from set point";
            }
            else if (setbackValue == SetbackValue.MinutesToReturnToSetPoint)
            {
                return "Minutes to return to set point";
            }
            else if (setbackValue == SetbackValue.VacationMinutesToReturnToSetPoint)
            {
                return "Vacation minutes to return to set point";
            }
            else if (setbackValue == SetbackValue.DayTimeMinutesToUnoccupied)
            {
                return "Day time minutes to unoccupied";
            }
            else if (setbackValue == SetbackValue.NightTimeMinutesToUnoccupied)
            {
                return "Night time minutes to unoccupied";
            }
            else
            {
                return "";
            }
        }
        /// <summary>
        /// Opens the edit dialog for a setting of the spinner-selected profile; nothing happens if
        /// that profile is missing.
        /// </summary>
        public void handleShadowProfileRowClick(SetbackValue setbackValue)
        {
            ShadowProfiles shadowProfile = getProfileForSelectedRoom();
            if (shadowProfile == null)
            {
                return;
            }
            ShadowProfileMinMaxStart minMaxStart = getMinMaxStart(setbackValue, shadowProfile);
            int max = minMaxStart.max;
            int min = minMaxStart.min;
            // the limits are in °F; the dialog shows the value in the user's units
            if (setbackValue == SetbackValue.SetPoint && Initializer.uipreferenceHandler.getBool("temp_units"))
            {
                max = Methods.toCelsius(max);
                min = Methods.toCelsius(min);
            }
            int start = 0;
            int value = getValueFromSetbackValue(setbackValue, shadowProfile);
            String title = getTitleFromSetbackValue(setbackValue);
            Initializer.uisettingsHandler.handleShadowProfileRowClick(shadowProfile, setbackValue, min, max, start, value, title);
        }
        /// <summary>
        /// Opens the edit dialog for a given profile. Unlike the overload above, it leaves the
        /// limits as getMinMaxStart returns them, even for the set point.
        /// </summary>
        public void handleShadowProfileRowClick(SetbackValue setbackValue, ShadowProfiles profile)
        {
            if (profile == null)
            {
                return;
            }
            ShadowProfileMinMaxStart minMaxStart = getMinMaxStart(setbackValue, profile);
            int max = minMaxStart.max;
            int min = minMaxStart.min;
            int start = 0;
            int value = getValueFromSetbackValue(setbackValue, profile);
            String title = getTitleFromSetbackValue(setbackValue);
            // For the default mode the title is prefixed with the profile's name, taken from
            // ProfileNames at Slot - 1; any exception while building it leaves the plain title.
            if (setbackValue == SetbackValue.DefaultMode)
            {
                try
                {
                    title = Initializer.deviceHandler.ProfileNames[(profile.Slot - 1)] + " - " + title;
                }
                catch (Exception)
                {
                }
            }
            Initializer.uisettingsHandler.handleShadowProfileRowClick(profile, setbackValue, min, max, start, value, title);
        }
        /// <summary>
        /// Maps the picker position to a setback type: 0 is Timed, 1 is Delta and any other
        /// position is Fixed. MobileRoomViewModel.parseSetSetbackType folds that type into
        /// OptionBits2.
        /// </summary>
        public void handleSetbackTypeChange(int position)
        {
            var profile = getProfileForSelectedRoom();
            if (profile != null)
            {
                SetbackType type;
                switch (position)
                {
                    case 1:
                        type = SetbackType.Delta;
                        break;
                    case 0:
                        type = SetbackType.Timed;
                        break;
                    default:
                        type = SetbackType.Fixed;
                        break;
                }
                int returned = MobileRoomViewModel.parseSetSetbackType(type, profile.OptionBits2);
                // Only a changed bit field is saved locally, sent to the server and shown with its
                // new description, so picking the current type again does nothing.
                if (returned != profile.OptionBits2)
                {
                    profile.OptionBits2 = returned;
                    CrossSQL.SQLActions.update(profile);
                    MobileRoomViewModel.setShadowProfiles(RoomHandler.keyHash, Initializer.deviceHandler.shadowSQLToJSON(new ShadowProfiles[] { profile }), this);
                    setSetbackDescription(type);
                }
            }
        }
        /// <summary>
        /// Delta has no branch of its own; it falls through to the last description.
        /// </summary>
        public void setSetbackDescription(SetbackType type)
        {
            String description = "";
            if (type == SetbackType.Timed)
            {
                description = "When you're gone the temperature will drift up to a maximum time required to return to the set point.";
            }
            else if (type == SetbackType.Fixed)
            {
                description = "When you're gone the temperature will drift up or down to a set of fixed temperature values.";
            }
            else
            {
                description = "When you're gone the temperature will drift a set amount of degrees from the set point.";
            }
            Initializer.uisettingsHandler.setTypeDescription(description);
        }
        /// <summary>
        /// Sends the profile to the server without saving it locally, so callers run
        /// SQLActions.update first.
        /// </summary>
        public void updateShadowProfile(ShadowProfiles profile)
        {
            ShadowProfileReadData jsonData = Initializer.deviceHandler.shadowSQLToJSON(new ShadowProfiles[] { profile });
            MobileRoomViewModel.setShadowProfiles(RoomHandler.keyHash, jsonData, this);
        }
        //this function sets mode and re-displays temp
        public void displayShadowTemp(int profileNumber)
        {
            // The null-conditional index is enough here because the lookup returns either null or
            // a non-empty array.
            var profile = getShadowProfilesForSelectedRoom(new List<int>() { profileNumber })?[0];
            if (profile == null)
            {
                return;
            }

            // display the Set temp here
            int setTemp = getValueFromSetbackValue(SetbackValue.SetPoint, profile);
            // Turns the profile's default mode into a device mode; any mode name other than Heat,
            // Cool or Auto selects Off.
            String mode = Initializer.deviceHandler.Modes[MobileRoomViewModel.getDefaultModeValue(profile.HeatCoolFanSetting, Initializer.deviceHandler.Modes.ToList())];
            if (mode == "Heat")
            {
                Initializer.deviceHandler.setMode(Mode.Heat);
            }
            else if (mode == "Cool")
            {
                Initializer.deviceHandler.setMode(Mode.Cool);
            }
            else if (mode == "Auto")
            {
                Initializer.deviceHandler.setMode(Mode.Auto);
            }
            else
            {
                Initializer.deviceHandler.setMode(Mode.Off);
            }
            Initializer.uideviceHandler.displaySetpointValue(setTemp.ToString());
        }
        /// <summary>
        /// Replies to requests sent with this handler, such as setShadowProfiles, are not
        /// processed.
        /// </summary>
        public override void continueConnectionHandling(Connection connection)
        {
        }
        public ShadowProfileMinMaxStart getMinMaxValuesForSetup(ShadowProfiles shadowProfile)
        {
            return getMinMaxStart(SetbackValue.SetPoint, shadowProfile);
        }
        /// <summary>
        /// Stores a set point typed in the user's units: with "temp_units" set, the value goes
        /// through Methods.toFahrenheit first. It then saves the profile locally and sends it to
        /// the server.
        /// </summary>
        public void writeSetupTemp(int profileNumber, int value)
        {
            var profile = getShadowProfilesForSelectedRoom(new List<int>() { profileNumber })?[0];
            if (profile == null)
            {
                return;
            }
            int returnValue = Initializer.uipreferenceHandler.getBool("temp_units") ? Methods.toFahrenheit(value) : value;
            setProfileFromSetbackValue(SetbackValue.SetPoint, profile, returnValue);
            CrossSQL.SQLActions.update(profile);
            updateShadowProfile(profile);
        }
    }
}
