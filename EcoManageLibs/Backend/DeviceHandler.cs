/*
 * Keeps a local SQL cache of one room's thermostats and plug-in devices (device types containing
 * "guard" are shown as outlets, all others as switches) in step with the server, and pushes what
 * it holds to the UI device handler. User actions change the cached row first, save it, then send
 * the command through ThermostatViewModel, EcoDeviceViewModel or MobileRoomViewModel with this
 * instance as the connection handler. Replies come back through continueConnectionHandling, which
 * inserts or updates rows, deletes rows the server no longer lists and redraws. The static current
 * thermostat and the instance fields filled by displayCurrentThermostatData are shared by every
 * setter, so that method must have run before changeSetpoint, setMode or setFanSpeed. Several
 * one-shot Timers handle polling, debouncing and staggering of commands.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

using CrossSQL;
using ZalvaDor;
using ZalvaDor.JSONObjects;
using ZalvaDor.ViewModels;
using ZalvaDor.MobileRoomViewModels;
using EcoManageLibs.UIInterfaces;
using CrossSQL.SQLTables;
using EcoDevice = ZalvaDor.JSONObjects.EcoDevice;

namespace EcoManageLibs.Backend
{
    /// <summary>
    /// Derives from BaseConnectionHandler: every request started here passes `this`, so the base
    /// class routes replies of types it does not handle itself into continueConnectionHandling.
    /// </summary>
    public class DeviceHandler : BaseConnectionHandler
    {
        /// <summary>
        /// One-shot timer rather than a periodic one: its callback arms it again after the refresh
        /// work, so two ticks never run at the same time.
        /// </summary>
        Timer autoRefreshTimer;
        static object autoRefreshLock = new object();

        /// <summary>
        /// Names line up by index with the thermostats array, so a UI list built from them can be
        /// passed back to onSelectedThermostatChange(int). A ThermostatNameOverride row matched by
        /// PKey wins over the device's Room text. Returns null, not an empty array, when no room
        /// has been loaded or the room has no thermostats.
        /// </summary>
        public string[] ThermostatNames
        {
            get
            {
                if (thermostats != null && thermostats.Length > 0)
                {
                    int statCount = thermostats.Length;
                    string[] names = new string[statCount];
                    for (int i = 0; i < statCount; i++)
                    {
                        // Runs one query per thermostat on every read of the property, so callers
                        // should keep the result rather than read the property in a loop.
                        ThermostatNameOverride[] statOverrides = SQLActions2.query<ThermostatNameOverride>("SELECT * FROM `ThermostatNameOverride` WHERE `PKey` = ?", thermostats[i].PKey).ToArray();
                        if (statOverrides.Length > 0)
                            names[i] = statOverrides[0].Name;
                        else
                            names[i] = thermostats[i].Room;
                    }
                    return names;
                }
                else
                    return null;
            }
        }

        /// <summary>
        /// Upper and lower setpoint limits from ThermostatViewModel.parseMinMax, passed to
        /// setPointUp/setPointDown so a step cannot leave the allowed range.
        /// </summary>
        int maxSetpoint;
        int minSetpoint;
        /// <summary>
        /// Setpoint held in Fahrenheit; setPointC is always derived from it with Methods.toCelsius,
        /// and changeSetpoint replaces it with the value returned by setPointUp/setPointDown.
        /// </summary>
        int setPointF;
        /// <summary>
        /// Room temperature in Fahrenheit computed in displayCurrentThermostatData; changeSetpoint
        /// shows it again without recomputing it.
        /// </summary>
        int tempF;
        int setPointC;
        int tempC;
        /// <summary>
        /// Cached profile type used by setState to skip a request that would not change anything.
        /// </summary>
        int currentlyActiveProfileType;
        /// <summary>
        /// Index into fanSpeeds; setFanSpeed wraps it back to 0 after the last entry.
        /// </summary>
        int fanSpeed;
        string[] fanSpeeds;
        /// <summary>
        /// Mode names parsed from the device; setMode and setState look requested modes up in this
        /// list, so it must be filled before they run.
        /// </summary>
        string[] modes;
        /// <summary>
        /// Current mode in lower case; compared against "off", "auto", "cool" and "heat" when
        /// drawing and when choosing a mode.
        /// </summary>
        string mode;
        ThermostatViewModel.DrivingData drivingData;

        /// <summary>
        /// Thermostat rows for the room last loaded by getDevicesInRoom or
        /// handleRoomChangeFromSettings.
        /// </summary>
        KeyRoomDeviceData[] thermostats;
        /// <summary>
        /// Static, so every DeviceHandler instance and the static helpers share one selection.
        /// </summary>
        static KeyRoomDeviceData currentThermostat;
        /// <summary>
        /// The getter re-checks its cached value against RoomHandler.CurrentRoom and, when they
        /// disagree, reloads the selection from the saved preferences. The setter stores only
        /// last_device_id; the getter also reads last_ses_info_id and last_room_id from the same
        /// preference store.
        /// </summary>
        public static KeyRoomDeviceData CurrentThermostat
        {
            get
            {
                // Reload when nothing is cached, when no room is selected, or when the cached
                // thermostat belongs to a different SES info or room. With no room selected this
                // branch runs on every read, each time querying the database.
                if (currentThermostat == null || 
                    RoomHandler.CurrentRoom == null || 
                    (currentThermostat.SESInfoID != RoomHandler.CurrentRoom.SESInfoID ||
                    currentThermostat.RoomID != RoomHandler.CurrentRoom.RoomID))
                {
                    int lastSESInfo = Initializer.uipreferenceHandler.getInt("last_ses_info_id");
                    int lastRoomID = Initializer.uipreferenceHandler.getInt("last_room_id");
                    int lastDeviceID = Initializer.uipreferenceHandler.getInt("last_device_id");
                    KeyRoomDeviceData[] devices = SQLActions.query<KeyRoomDeviceData>("SELECT * FROM `KeyRoomDeviceData` WHERE `SESInfoID` = ? AND `RoomID` = ? AND `DeviceID` = ?",
                        lastSESInfo,
                        lastRoomID,
                        lastDeviceID).ToArray();
                    // An exact match on SES info, room and device id restores the thermostat the
                    // user last picked.
                    if (devices.Length > 0)
                        currentThermostat = devices[0];
                    else
                    {
                        // The saved device is gone, so fall back to the first thermostat in the
                        // saved room. If that room has none either, currentThermostat keeps its
                        // previous value, which may still belong to another room or be null.
                        KeyRoomDeviceData[] stats = SQLActions.query<KeyRoomDeviceData>("SELECT * FROM `KeyRoomDeviceData` WHERE `SESInfoID` = ? AND `RoomID` = ?",
                            lastSESInfo,
                            lastRoomID).ToArray();
                        if (stats.Length > 0)
                            currentThermostat = stats[0];
                    }
                }
                return currentThermostat;
            }
            set
            {
                // Clearing the selection does not touch the preference, so the last picked device
                // id is kept for the next reload.
                if (value != null)
                    Initializer.uipreferenceHandler.setInt("last_device_id", value.DeviceID);
                currentThermostat = value;
            }
        }


        /// <summary>
        /// If the current thermostat is an esense thermostat and no occupied state but the active profile is heel/sleep return true
        /// </summary>
        /// <returns></returns>
        public static bool shouldDisplayEsenseView()
        {
            // Each reference to CurrentThermostat goes through the getter above and may query the
            // database. Type 1 together with a Flags2 value that isMobileRoomViewModel.isOccupied
            // rejects yields true.
            return RoomHandler.CurrentRoom != null &&
            CurrentThermostat != null &&
            CurrentThermostat.CurrentlyActiveProfileType == 1 &&
            !MobileRoomViewModel.isOccupied(CurrentThermostat.Flags2);
        }

        /// <summary>
        /// Returns the array parsed by the last displayCurrentThermostatData or
        /// handleRoomChangeFromSettings; null until one of them has run.
        /// </summary>
        public string[] Modes
        {
            get
            {
                return modes;
            }
        }

        /// <summary>
        /// Profile names parsed from the current thermostat; an empty or null value makes
        /// displayCurrentThermostatData schedule a retry.
        /// </summary>
        string[] profileNames;

        public string[] ProfileNames
        {
            get
            {
                return profileNames;
            }
        }

        public DeviceHandler() : base()
        {
            // The timer is created stopped (Infinite due time) and only armed by
            // restartAutoRefreshTimer below, so the callback cannot fire before the field is
            // assigned. Each tick refreshes the current thermostat or, with none selected, the
            // whole room, unless the welcome view is showing.
            autoRefreshTimer = new Timer((object o) =>
            {
                if (!Initializer.uiverificationLooper.welcomeViewIsActive())
                {
                    if (CurrentThermostat != null)
                        refreshSingleThermostat(CurrentThermostat, true);
                    else
                        Initializer.roomHandler.refreshRoomData();
                }
                // Arming again after the work gives a 10 second gap between the end of one refresh
                // and the start of the next, even when the welcome view skipped the work.
                restartAutoRefreshTimer();
            }, null, Timeout.Infinite, Timeout.Infinite);
            restartAutoRefreshTimer();
        }

        /// <summary>
        /// Stops the timer without disposing it, so restartAutoRefreshTimer can start it again
        /// later.
        /// </summary>
        public void killAutoRefreshTimer()
        {
            if (autoRefreshTimer != null)
                autoRefreshTimer.Change(Timeout.Infinite, Timeout.Infinite);
        }

        /// <summary>
        /// Moves the next automatic refresh to 10 seconds from now. The setters call it first, so a
        /// refresh does not fire right after a user change and the redraw from that refresh comes
        /// no earlier than 10 seconds later.
        /// </summary>
        public void restartAutoRefreshTimer()
        {
            if (autoRefreshTimer != null)
                autoRefreshTimer.Change(TimeSpan.FromMilliseconds(10000), Timeout.InfiniteTimeSpan);
        }

        /// <summary>
        /// Reloads only the thermostat list, modes and profile names; it draws nothing and sends no
        /// request. RoomHandler.CurrentRoom must be set, since its ids are read without a null
        /// check.
        /// </summary>
        public void handleRoomChangeFromSettings()
        {
            thermostats = SQLActions.query<KeyRoomDeviceData>("SELECT * FROM KeyRoomDeviceData WHERE `SESInfoID` = ? AND `RoomID` = ?",
                RoomHandler.CurrentRoom.SESInfoID,
                RoomHandler.CurrentRoom.RoomID).ToArray();
            // CurrentThermostat may reload itself from preferences here, because the room check in
            // its getter compares against the newly selected room.
            if (thermostats.Length > 0 && CurrentThermostat != null)
            {
                DeviceAndEMS deviceJSON = deviceSQLToJson(CurrentThermostat);
                modes = ThermostatViewModel.parseAvailableModes(deviceJSON);
                profileNames = ThermostatViewModel.parseProfileNames(deviceJSON);
            }
        }

        /// <summary>
        /// Draws everything cached for the room, then asks the server for fresh data when the cache
        /// is stale, when instant is true, or when the room has no cached devices at all. Replies
        /// land in continueConnectionHandling, which calls back here with invokeRefresh false so
        /// that redraw does not start another request.
        /// </summary>
        public void getDevicesInRoom(KeyRoomPropertyData room, bool instant = false, bool invokeRefresh = true)
        {
            // Thermostats and plug-in devices live in separate tables and are loaded
            // independently; each list can be empty while the other is not.
            thermostats = SQLActions.query<KeyRoomDeviceData>("SELECT * FROM KeyRoomDeviceData WHERE `SESInfoID` = ? AND `RoomID` = ?",
                room.SESInfoID, room.RoomID).ToArray();

            KeyRoomEcoDeviceData[] devices = SQLActions.query<KeyRoomEcoDeviceData>("SELECT * FROM KeyRoomEcoDeviceData WHERE `SESInfoID` = ? AND `RoomID` = ?",
                room.SESInfoID, room.RoomID).ToArray();

            DeviceGroup[] groups = SQLActions2.query<DeviceGroup>("SELECT * FROM `DeviceGroup` WHERE `SESInfoID` = ? AND `RoomID` = ?", room.SESInfoID, room.RoomID).ToArray();

            // Outlets and switches are drawn from the cache before any request, so the UI shows
            // the last known state at once.
            displayOutletAndSwitchData(devices, groups);

            if (devices.Length > 0)
            {
                DateTime dateTime = DateTime.Now;
                // Staleness is judged by the first row only. Example: its LastUpdate was 3 seconds
                // ago and instant is false, so no request; 6 seconds ago, a request is sent,
                // provided invokeRefresh is true.
                if ((dateTime.Subtract(devices[0].LastUpdate.ToLocalTime()).TotalSeconds >= 5 || instant) && invokeRefresh)
                    MobileRoomViewModel.getDevicesForRoom(RoomHandler.keyHash, room.SESInfoID, room.RoomID, this);
            }

            if (thermostats.Length > 0)
            {
                // With no thermostat selected yet, the first one in the room becomes current; the
                // setter saves its device id to preferences.
                if (CurrentThermostat == null)
                    CurrentThermostat = thermostats[0];
                displayCurrentThermostatData();
                DateTime dateTime = DateTime.Now;
                if ((dateTime.Subtract(thermostats[0].LastUpdate.ToLocalTime()).TotalSeconds >= 5 || instant) && invokeRefresh)
                    MobileRoomViewModel.getDevicesForRoom(RoomHandler.keyHash, room.SESInfoID, room.RoomID, this);
            }

            // A room with no cached devices always requests data, even when invokeRefresh is
            // false, since otherwise nothing would ever fill it.
            if (thermostats.Length < 1 && devices.Length < 1)
                MobileRoomViewModel.getDevicesForRoom(RoomHandler.keyHash, room.SESInfoID, room.RoomID, this);

            //display the available thermostats in the UI
            Initializer.uideviceHandler.displayAvailableThermostats();

            //display the available internal tabs
            Initializer.uideviceHandler.displayAvailableTabs(thermostats.Length > 0,
                                                             devices.Where((d) => d.DeviceType.ToLower().Contains("switch")).ToArray().Length > 0,
                                                             devices.Where((d) => d.DeviceType.ToLower().Contains("guard")).ToArray().Length > 0);
        }

        /// <summary>
        /// Builds the full lists of outlet and switch tiles, groups first and single devices after,
        /// and hands both to the UI, which receives complete replacements on every call.
        /// </summary>
        void displayOutletAndSwitchData(KeyRoomEcoDeviceData[] devices, DeviceGroup[] groups)
        {
            List<UIOutletObject> outletObjs = new List<UIOutletObject>();
            List<UISwitchObject> switchObjs = new List<UISwitchObject>();

            foreach(DeviceGroup group in groups)
            {
                // A group is shown as on if any one member is on; members whose rows are missing
                // from the cache are skipped.
                bool on = false;
                foreach (DeviceGroupDevice groupDevice in SQLActions2.query<DeviceGroupDevice>("SELECT * FROM `DeviceGroupDevice` WHERE `GroupID` = ?", group.GroupID).ToArray())
                {
                    KeyRoomEcoDeviceData[] groupData = SQLActions.query<KeyRoomEcoDeviceData>("SELECT * FROM `KeyRoomEcoDeviceData` WHERE `PKey` = ?", groupDevice.DeviceID).ToArray();
                    if (groupData.Length > 0)
                    {
                        var groupValues = EcoDeviceViewModel.getEcoGuardValues(ecoDeviceSQLToJson(groupData[0]));
                        // Bit 0x2 of relayStatus counts for every member, bit 0x1 only for guard
                        // members. Example: a switch member with relayStatus 0x1 leaves the group
                        // off, while a guard member with 0x1 turns it on.
                        if (((groupValues.relayStatus & 0x2) > 0) || (((groupValues.relayStatus & 0x01) > 0) && groupData[0].DeviceType.ToLower().Contains("guard")))
                            on = true;
                    }
                }

                if (group.Type == DeviceGroupType.Outlet)
                    outletObjs.Add(new UIOutletObject(group.GroupID, on, on, group.GroupName, GroupType.Group));
                else if (group.Type == DeviceGroupType.Switch)
                    switchObjs.Add(new UISwitchObject(group.GroupID, on, group.GroupName, GroupType.Group));
            }

            foreach (KeyRoomEcoDeviceData device in devices)
            {

                // Any type that does not contain "guard" is treated as a switch, including types
                // that contain neither word.
                if (device.DeviceType.ToLower().Contains("guard"))
                {
                    var values = EcoDeviceViewModel.getEcoGuardValues(ecoDeviceSQLToJson(device));

                    // Top half is bit 0x02, bottom half bit 0x01. Example: relayStatus 3 shows
                    // both halves on, 2 shows only the top on.
                    bool top = (values.relayStatus & 0x02) > 0;
                    bool bottom = (values.relayStatus & 0x01) > 0;

                    // A name from OutletNameOverride matched by PKey replaces the device's Room
                    // text.
                    OutletNameOverride[] overrides = SQLActions2.query<OutletNameOverride>("SELECT * FROM `OutletNameOverride` WHERE `PKey` = ?",
                            device.PKey).ToArray();

                    string name = device.Room;

                    if (overrides.Length > 0)
                        name = overrides[0].Name;

                    // Single devices are identified by PKey, groups by GroupID; setOutlet and
                    // setSwitch use the GroupType to tell which one the id is.
                    outletObjs.Add(new UIOutletObject(device.PKey, top, bottom, name, GroupType.Single));
                }
                else
                {
                    var values = EcoDeviceViewModel.getEcoSwitchValues(ecoDeviceSQLToJson(device));

                    // A switch counts as on for any nonzero relay status.
                    bool on = values.relayStatus > 0;

                    // SwitchNameOverride plays the same role for switches as OutletNameOverride
                    // does for outlets.
                    SwitchNameOverride[] overrides = SQLActions2.query<SwitchNameOverride>("SELECT * FROM `SwitchNameOverride` WHERE `PKey` = ?",
                            device.PKey).ToArray();

                    string name = device.Room;

                    if (overrides.Length > 0)
                        name = overrides[0].Name;

                    switchObjs.Add(new UISwitchObject(device.PKey, on, name, GroupType.Single));
                }
            }

            Initializer.uideviceHandler.displayOutlets(outletObjs.ToArray());
            Initializer.uideviceHandler.displaySwitches(switchObjs.ToArray());
        }

        /// <summary>
        /// Called when the current thermostat's Profile1 is 0. Copies all seven profile ids from
        /// the first thermostat in the same room that has a nonzero Profile1, then saves the
        /// current row, so rooms whose thermostats share profiles can show them even when one row
        /// lacks the ids.
        /// </summary>
        void getProfilesOnCurrentStat()
        {
            if (CurrentThermostat != null && RoomHandler.CurrentRoom != null)
            {
                foreach (KeyRoomDeviceData stat in SQLActions.query<KeyRoomDeviceData>("SELECT * FROM `KeyRoomDeviceData` WHERE `SESInfoID` = ? AND `RoomID` = ?",
                    CurrentThermostat.SESInfoID,
                    CurrentThermostat.RoomID))
                {
                    if (stat.Profile1 != 0)
                    {
                        CurrentThermostat.Profile1 = stat.Profile1;
                        CurrentThermostat.Profile2 = stat.Profile2;
                        CurrentThermostat.Profile3 = stat.Profile3;
                        CurrentThermostat.Profile4 = stat.Profile4;
                        CurrentThermostat.Profile5 = stat.Profile5;
                        CurrentThermostat.Profile6 = stat.Profile6;
                        CurrentThermostat.Profile7 = stat.Profile7;
                        SQLActions.update(CurrentThermostat);
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Rebuilds the JSON form of the current thermostat from its cached row, parses every
        /// display value into the instance fields and draws them. CurrentThermostat must not be
        /// null here, because deviceSQLToJson and the timestamp line read it directly.
        /// </summary>
        public void displayCurrentThermostatData()
        {
            bool isCelsius = Initializer.uipreferenceHandler.getBool("temp_units");
            // Missing profile ids are filled from another thermostat in the room before parsing,
            // so parseProfileNames has profiles to work with.
            if (CurrentThermostat != null && CurrentThermostat.Profile1 == 0)
                getProfilesOnCurrentStat();
            DeviceAndEMS deviceJSON = deviceSQLToJson(CurrentThermostat);
            ThermostatViewModel.parseBrightness(deviceJSON);
            ThermostatViewModel.parseOccupancy(deviceJSON);
            ThermostatViewModel.parseHumidity(deviceJSON);
            // Modes, mode, fan speeds and limits are kept in fields because setMode, setFanSpeed
            // and changeSetpoint read them later without parsing again.
            modes = ThermostatViewModel.parseAvailableModes(deviceJSON);
            mode = ThermostatViewModel.parseMode(deviceJSON).ToLower();
            fanSpeeds = ThermostatViewModel.parseFanSpeeds(deviceJSON);
            fanSpeed = ThermostatViewModel.parseFanState(deviceJSON);
            // parseMinMax returns the minimum first and the maximum second.
            int[] arr = ThermostatViewModel.parseMinMax(deviceJSON);
            minSetpoint = arr[0];
            maxSetpoint = arr[1];
            profileNames = ThermostatViewModel.parseProfileNames(deviceJSON);
            drivingData = ThermostatViewModel.parseDrivingData(deviceJSON);

            long statDateTime = Methods.millisecondsSince1970(CurrentThermostat.DateTime.ToLocalTime());
            long thisDateTime = Methods.millisecondsSince1970(DateTime.Now);
            if (statDateTime > thisDateTime)
                statDateTime -= 18000000;
            int diffSeconds = (int)((thisDateTime / 1000) - ((statDateTime / 1000)));
            if (diffSeconds < 0 && diffSeconds > -(60 * 60))
                diffSeconds += 3600;

            setPointF = deviceJSON.UserSetPoint;
            // A calibration of zero or less is replaced by 40 before it is added to the scaled
            // temperature.
            int calibration = (deviceJSON.DeviceCalibration.Calibration > 0) ? deviceJSON.DeviceCalibration.Calibration : 40;
            // The raw reading is divided by 61 and offset by the calibration; adding 0.5 before
            // the int cast rounds to the nearest degree for positive values. Example: Temperature
            // 1900 with calibration 40 gives 31.15 + 40 + 0.5 = 71.65, shown as 71 °F.
            tempF = (int)((float)deviceJSON.Temperature / 61 + calibration + .5f);
            currentlyActiveProfileType = CurrentThermostat.CurrentlyActiveProfileType;

            Initializer.uideviceHandler.displayHoldState(CurrentThermostat.HoldState);

            int days = diffSeconds / (60 * 60 * 24);
            int hours = diffSeconds / (60 * 60);
            int minutes = diffSeconds / 60;

            // Both Celsius values are derived from the Fahrenheit ones, so the unit preference
            // only affects what is shown.
            tempC = Methods.toCelsius(tempF);
            setPointC = Methods.toCelsius(setPointF);
            string tempScale = isCelsius ? "°C" : "°F";
            bool off = mode == "off";
            // In off mode the setpoint reads "OFF" and the unit label is blank; the current
            // temperature is still shown with its unit.
            Initializer.uideviceHandler.displaySetpointValue(off ? "OFF" : (isCelsius ? setPointC.ToString() : setPointF.ToString()));
            Initializer.uideviceHandler.displayCurrentTempValue("temperature now " + (isCelsius ? tempC.ToString() : tempF.ToString()) + tempScale);
            Initializer.uideviceHandler.displayTempUnits(off ? "" : tempScale);
            // Any mode text other than auto, cool or heat, including an empty one, is drawn as
            // Off.
            Mode currentMode = (mode == "auto" ? Mode.Auto : (mode == "cool" ? Mode.Cool : (mode == "heat" ? Mode.Heat : Mode.Off)));
            Initializer.uideviceHandler.displayCurrentMode(currentMode);
            Initializer.uideviceHandler.displayFanSpeed(fanSpeed, fanSpeeds);
            Initializer.uideviceHandler.displayCurrentState(currentlyActiveProfileType, profileNames);
            // When no profile names could be parsed, one forced room reload is scheduled 1 second
            // later; a reply that still lacks them schedules another one the same way.
            if ((profileNames == null || profileNames.Length < 1) && CurrentThermostat != null && RoomHandler.CurrentRoom != null)
            {
                Timer timer = null; // referenced by its callback, so it is not collected before it fires
                timer = new Timer((object o) =>
                {
                    // Disposed before the reload, so each scheduled retry releases its own timer.
                    timer.Dispose();
                    getDevicesInRoom(RoomHandler.CurrentRoom, true, true);
                }, null, TimeSpan.FromMilliseconds(1000), Timeout.InfiniteTimeSpan);
            }
        }

        public void getThermostatData(int id)
        {

        }

        /// <summary>
        /// Indexes outside the thermostats array, or a null array, are ignored without changing the
        /// selection or the display.
        /// </summary>
        public void onSelectedThermostatChange(int index)
        {

            if (thermostats != null && index >= 0 && index < thermostats.Length)
            {
                CurrentThermostat = thermostats[index];
                displayCurrentThermostatData();
            }
        }

        /// <summary>
        /// Looks the given thermostat up by SES info and device id and selects it by index. A null
        /// argument, or no match, selects index 0, the first thermostat in the room.
        /// </summary>
        public void onSelectedThermostatChange(KeyRoomDeviceData data)
        {
            if (data == null || thermostats == null)
            {
                onSelectedThermostatChange(0);
                return;
            }
            int selectedIndex = 0;
            for (int i = 0; i < thermostats.Length; i++)
            {
                var stat = thermostats[i];
                if (stat.SESInfoID == data.SESInfoID && stat.DeviceID == data.DeviceID)
                {
                    selectedIndex = i;
                    break;
                }
            }
            onSelectedThermostatChange(selectedIndex);
        }

        /// <summary>
        /// Change the setpoint on the currently selected thermostat
        /// </summary>
        /// <param name="increment"></param>
        public void changeSetpoint(bool increment)
        {
            // Pushes the next automatic refresh back so it does not redraw right after this
            // change.
            restartAutoRefreshTimer();
            bool isCelsius = Initializer.uipreferenceHandler.getBool("temp_units");
            // getSelectedRoom returns null when no thermostat is selected, so the whole change is
            // skipped then and CurrentThermostat is non-null inside the block.
            KeyRoomPropertyData room = getSelectedRoom();
            if (room != null)
            {
                // setPointUp receives both limits, setPointDown only the minimum; each takes the
                // current Fahrenheit setpoint and the device identifiers and returns the new
                // Fahrenheit setpoint.
                if (increment)
                    setPointF = ThermostatViewModel.setPointUp(isCelsius, maxSetpoint, minSetpoint, setPointF, this, room.PropertyID, CurrentThermostat.DeviceID, CurrentThermostat.MacAddress, RoomHandler.keyHash, CurrentThermostat.SESInfoID, CurrentThermostat.RoomID);
                else
                    setPointF = ThermostatViewModel.setPointDown(isCelsius, minSetpoint, setPointF, this, room.PropertyID, CurrentThermostat.DeviceID, CurrentThermostat.MacAddress, RoomHandler.keyHash, CurrentThermostat.SESInfoID, CurrentThermostat.RoomID);
                // The new setpoint is saved to the cached row right away, so a redraw from the
                // cache shows it before the server confirms it.
                currentThermostat.UserSetPoint = setPointF;
                SQLActions.update(currentThermostat);
                setPointC = Methods.toCelsius(setPointF);
                string tempScale = isCelsius ? "°C" : "°F";
                bool off = mode == "off";
                Initializer.uideviceHandler.displaySetpointValue(off ? "OFF" : (isCelsius ? setPointC.ToString() : setPointF.ToString()));
                // Only the setpoint changed, so the temperature line reuses tempF/tempC from the
                // last full redraw.
                Initializer.uideviceHandler.displayCurrentTempValue("temperature now " + (isCelsius ? tempC.ToString() : tempF.ToString()) + tempScale);
                Initializer.uideviceHandler.displayTempUnits(off ? "" : tempScale);
            }
        }

        /// <summary>
        /// Change the mode on the selected thermostat
        /// </summary>
        /// <param name="mode"></param>
        public void setMode(Mode mode)
        {
            // Pushes the next automatic refresh back so it does not redraw right after this
            // change.
            restartAutoRefreshTimer();
            KeyRoomPropertyData room = getSelectedRoom();
            if (room != null)
            {
                bool didChangeMode = false;
                // modes.Any("Cool".Contains) is true when some entry is a substring of "Cool", so
                // "Cool" matches but "COOL" or "Cooling" do not. A request for the mode already
                // active changes nothing.
                if (mode == Mode.Cool && modes.Any("Cool".Contains) && this.mode != "cool")
                {
                    this.mode = "cool";
                    didChangeMode = true;
                }
                else if (mode == Mode.Heat && modes.Any("Heat".Contains) && this.mode != "heat")
                {
                    this.mode = "heat";
                    didChangeMode = true;
                }
                else if (mode == Mode.Auto && modes.Any("Auto".Contains) && this.mode != "auto")
                {
                    this.mode = "auto";
                    didChangeMode = true;
                }
                else if (mode == Mode.Off && modes.Any("Off".Contains) && this.mode != "off")
                {

                    this.mode = "off";
                    didChangeMode = true;
                }
                else if (mode == Mode.Heat && !modes.Any("Heat".Contains) && modes.Any("Auto".Contains) && this.mode != "auto")
                {
                    this.mode = "auto";
                    didChangeMode = true;
                }
                else if (mode == Mode.Cool && !modes.Any("Cool".Contains) && modes.Any("Auto".Contains) && this.mode != "auto")
                {
                    this.mode = "auto";
                    didChangeMode = true;
                }
                // Nothing is saved or sent when the request matched no rule, for example off asked
                // for while already off.
                if (didChangeMode)
                {
                    // parseNewMode rewrites the stored mode value to the chosen mode before the
                    // row is saved, so the redraw below parses the new mode back from the cache.
                    currentThermostat.ThermostatMode = ThermostatViewModel.parseNewMode(currentThermostat.ThermostatMode, this.mode);
                    SQLActions.update(currentThermostat);
                    // The command sends the mode in upper case, for example "HEAT".
                    ThermostatViewModel.switchMode(this, this.mode.ToUpper(), room.PropertyID, CurrentThermostat.DeviceID, CurrentThermostat.MacAddress, RoomHandler.keyHash, CurrentThermostat.SESInfoID, CurrentThermostat.RoomID);
                    displayCurrentThermostatData();
                }
            }
        }

        /// <summary>
        /// Set the profile state of the selected thermostat
        /// </summary>
        /// <param name="state"></param>
        public void setState(int state)
        {
            // Pushes the next automatic refresh back; nothing is done when the requested profile
            // type is already the cached one.
            restartAutoRefreshTimer();
            if (state != currentlyActiveProfileType)
            {
                KeyRoomPropertyData room = getSelectedRoom();
                if (room != null && CurrentThermostat != null)
                {
                    currentlyActiveProfileType = state;
                    // Every thermostat in the current thermostat's room is moved to the new
                    // profile type, not only the current one; rows already on that type are
                    // skipped.
                    foreach (KeyRoomDeviceData stat in SQLActions.query<KeyRoomDeviceData>("SELECT * FROM KeyRoomDeviceData WHERE SESInfoID = ? AND RoomID = ?", CurrentThermostat.SESInfoID, CurrentThermostat.RoomID))
                    {
                        if (stat.CurrentlyActiveProfileType != currentlyActiveProfileType)
                        {
                            ThermostatViewModel.switchProfile(this, currentlyActiveProfileType, room.PropertyID, stat.DeviceID, stat.MacAddress, RoomHandler.keyHash, stat.SESInfoID, stat.RoomID);
                            stat.CurrentlyActiveProfileType = currentlyActiveProfileType;
                            // The shadow profile for the new type supplies the setpoint and the
                            // default heat/cool/fan setting for that thermostat.
                            ShadowProfiles[] data = Initializer.shadowProfileHandler.getShadowProfilesForSelectedRoom(new List<int>() { stat.CurrentlyActiveProfileType });
                            if (data != null && data.Length > 0)
                            {
                                ShadowProfiles sp = data[0];
                                stat.UserSetPoint = sp.UserSetPoint;
                                // The mode index is looked up in the current thermostat's modes
                                // list for every thermostat in the room; an index past the end
                                // keeps the previous mode.
                                int modeIndex = MobileRoomViewModel.getDefaultModeValue(sp.HeatCoolFanSetting, modes.ToList());
                                if (modeIndex < modes.Length)
                                    mode = modes[modeIndex];
                                stat.ThermostatMode = ThermostatViewModel.parseNewMode(stat.ThermostatMode, mode);
                            }
                            SQLActions.update(stat);
                            // Only the row that matches the current thermostat replaces
                            // CurrentThermostat and triggers a redraw; the others are just saved.
                            if (stat.DeviceID == CurrentThermostat.DeviceID && stat.SESInfoID == CurrentThermostat.SESInfoID)
                            {
                                CurrentThermostat = stat;
                                displayCurrentThermostatData();
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Same as setState without the checks: every thermostat in the room gets the switchProfile
        /// command and its shadow setpoint even if it is already on that type. It does not change
        /// the mode and does not push back the automatic refresh.
        /// </summary>
        public void forceSetState(int state)
        {
            KeyRoomPropertyData room = getSelectedRoom();
            if (room != null && CurrentThermostat != null)
            {
                currentlyActiveProfileType = state;
                foreach (KeyRoomDeviceData stat in SQLActions.query<KeyRoomDeviceData>("SELECT * FROM KeyRoomDeviceData WHERE SESInfoID = ? AND RoomID = ?", CurrentThermostat.SESInfoID, CurrentThermostat.RoomID))
                {
                    ThermostatViewModel.switchProfile(this, currentlyActiveProfileType, room.PropertyID, stat.DeviceID, stat.MacAddress, RoomHandler.keyHash, stat.SESInfoID, stat.RoomID);
                    stat.CurrentlyActiveProfileType = currentlyActiveProfileType;
                    ShadowProfiles[] data = Initializer.shadowProfileHandler.getShadowProfilesForSelectedRoom(new List<int>() { stat.CurrentlyActiveProfileType });
                    if (data != null && data.Length > 0)
                    {
                        ShadowProfiles sp = data[0];
                        stat.UserSetPoint = sp.UserSetPoint;
                    }
                    SQLActions.update(stat);
                    if (stat.DeviceID == CurrentThermostat.DeviceID && stat.SESInfoID == CurrentThermostat.SESInfoID)
                    {
                        CurrentThermostat = stat;
                        displayCurrentThermostatData();
                    }
                }
            }
        }

        /// <summary>
        /// Returns the profile type of the first cached thermostat in the current thermostat's
        /// room, which need not be the current thermostat itself; 0 when no thermostat or room is
        /// selected, or the room has no rows.
        /// </summary>
        public int getState()
        {
            if (getSelectedRoom() != null && CurrentThermostat != null)
            {
                foreach (KeyRoomDeviceData stat in SQLActions.query<KeyRoomDeviceData>("SELECT * FROM KeyRoomDeviceData WHERE SESInfoID = ? AND RoomID = ?", CurrentThermostat.SESInfoID, CurrentThermostat.RoomID))
                {
                    return stat.CurrentlyActiveProfileType;
                }
            }
            return 0;
        }

        /// <summary>
        /// Debounce timer for fan changes: only the speed chosen last within 2 seconds is sent.
        /// </summary>
        Timer fanChangeTimer;
        Timer streamTimer; //will refresh outlet/switch data

        /// <summary>
        /// Cycle through the fan speeds on the selected thermostat.
        /// </summary>
        public void setFanSpeed()
        {
            restartAutoRefreshTimer();
            fanSpeed++;
            if (fanSpeed >= fanSpeeds.Length)
                fanSpeed = 0;

            // The fan state is written into the stored mode value and saved at once, so the cache
            // and the UI show the new speed before the command goes out.
            currentThermostat.ThermostatMode = ThermostatViewModel.parseFanStateChange(currentThermostat.ThermostatMode, fanSpeed);
            SQLActions.update(currentThermostat);
            if (fanChangeTimer != null)
                fanChangeTimer.Change(Timeout.Infinite, Timeout.Infinite); //kill the timer if its already running
            // The callback reads fanSpeed when it fires, not when it was created, so several quick
            // presses send one command carrying the final speed.
            fanChangeTimer = new Timer((object o) =>
            {
                //only set the fan speed after 2000 milliseconds
                KeyRoomPropertyData room = getSelectedRoom();
                if (room != null)
                    ThermostatViewModel.switchFanSpeed(this, fanSpeeds[fanSpeed].ToUpper(), room.PropertyID, CurrentThermostat.DeviceID, CurrentThermostat.MacAddress, RoomHandler.keyHash, CurrentThermostat.SESInfoID, CurrentThermostat.RoomID);
            }, null, TimeSpan.FromMilliseconds(2000), Timeout.InfiniteTimeSpan);
            Initializer.uideviceHandler.displayFanSpeed(fanSpeed, fanSpeeds);
            getFanSpeeds();
        }

        /// <summary>
        /// Returns the count of available fan speeds
        /// </summary>
        public int getFanSpeeds()
        {
            // Throws if called before any thermostat has been drawn, since fanSpeeds is only set
            // by displayCurrentThermostatData.
            return fanSpeeds.Length;
        }

        /// <summary>
        /// Saves the hold flag locally before sending it; with no thermostat selected nothing
        /// happens.
        /// </summary>
        public void handleHoldStateSwitch(bool state)
        {
            if (CurrentThermostat != null)
            {
                currentThermostat.HoldState = state;
                SQLActions.update(currentThermostat);
                MobileRoomViewModel.switchHoldState(RoomHandler.keyHash, CurrentThermostat.SESInfoID, CurrentThermostat.RoomID, state, this);
            }
        }

        /// <summary>
        /// Asks the server for live data on one plug-in device and calls itself again 32 seconds
        /// later, so the stream keeps repeating until stopDataStream or another call replaces
        /// streamTimer.
        /// </summary>
        public void beginDataStream(KeyRoomEcoDeviceData ecoData)
        {
            MobileRoomViewModel.refreshDataStream(RoomHandler.keyHash, ecoData.SESInfoID, ecoData.RoomID, ecoData.PropertyID, ecoData.MacAddress, this);

            if (streamTimer != null)
                streamTimer.Change(Timeout.Infinite, Timeout.Infinite); //kill the timer if its already running

            streamTimer = new Timer((object o) =>
            {
                beginDataStream(ecoData);
            }, null, TimeSpan.FromMilliseconds(32000), Timeout.InfiniteTimeSpan);
        }

        public void beginDataStream(KeyRoomEcoDeviceData[] ecoData)
        {
            foreach (KeyRoomEcoDeviceData data in ecoData)
            {
                beginDataStream(data);
            }
        }

        /// <summary>
        /// Stops and disposes the repeating stream timer; later calls do nothing until
        /// beginDataStream starts a new one.
        /// </summary>
        public void stopDataStream()
        {
            if (streamTimer != null)
            {
                streamTimer.Change(Timeout.Infinite, Timeout.Infinite);
                streamTimer.Dispose();
                streamTimer = null;
            }
        }

        /// <summary>
        /// Turns one switch, or every switch in a group, on or off. Each command is sent after a
        /// delay of 300 ms times timerMultiplier, which grows by one per device, so commands are
        /// spread out. Example: a three-member group started with 0 sends at 0, 300 and 600 ms.
        /// </summary>
        public void setSwitch(UISwitchObject switchObj, int timerMultiplier = 0)
        {
            Action<KeyRoomEcoDeviceData> onMatchFound = (KeyRoomEcoDeviceData s) =>
            {
                Timer timer = null;
                // The timer is referenced from its own callback so it can dispose itself once the
                // command is sent.
                timer = new Timer((object o) =>
                {
                    timer.Dispose();
                    EcoDeviceViewModel.switchFlipped(RoomHandler.keyHash, 1, switchObj.on ? 1 : 0, s.PropertyID, s.SESInfoID, s.RoomID, s.DeviceID, s.MacAddress, this);
                }, null, TimeSpan.FromMilliseconds(300 * timerMultiplier), Timeout.InfiniteTimeSpan);
                // On sets bit 0x02 and marks outlet 1 on; off clears the whole relay status to 0,
                // so displayOutletAndSwitchData, which counts any nonzero status as on, shows the
                // change at once.
                if (switchObj.on)
                {
                    s.RelayStatus |= 0x02;
                    s.RelayStateOutlet1 = 1;
                }
                else
                {
                    s.RelayStatus = 0x00;
                    s.RelayStateOutlet1 = 0;
                }
                SQLActions.update(s);
                // The lambda captured the parameter, so this increment carries over to the next
                // group member.
                timerMultiplier++;
            };

            if (switchObj.groupType == GroupType.Single)
            {
                KeyRoomEcoDeviceData[] matches = SQLActions.query<KeyRoomEcoDeviceData>("SELECT * FROM `KeyRoomEcoDeviceData` WHERE `PKey` = ?", switchObj.id).ToArray();
                if (matches.Length > 0)
                {
                    //send api call
                    KeyRoomEcoDeviceData device = matches[0];
                    onMatchFound(device);
                    // Redraws the room's tiles from the cache, which now holds the optimistic
                    // relay state; this query filters by PropertyID and RoomID, the group query by
                    // SESInfoID and RoomID.
                    displayOutletAndSwitchData(SQLActions.query<KeyRoomEcoDeviceData>("SELECT * FROM KeyRoomEcoDeviceData WHERE `PropertyID` = ? AND `RoomID` = ?", device.PropertyID, device.RoomID).ToArray(),
                        SQLActions2.query<DeviceGroup>("SELECT * FROM `DeviceGroup` WHERE `SESInfoID` = ? AND `RoomID` = ?", device.SESInfoID, device.RoomID).ToArray());
                }
            }
            else // its a group
            {
                // Members whose rows are missing from the cache are skipped; the last one found
                // decides which room is redrawn, and nothing is redrawn if none was found.
                DeviceGroupDevice[] groupDevices = SQLActions2.query<DeviceGroupDevice>("SELECT * FROM `DeviceGroupDevice` WHERE `GroupID` = ?", switchObj.id).ToArray();
                KeyRoomEcoDeviceData sampleDevice = null;
                foreach (DeviceGroupDevice groupDevice in groupDevices)
                {
                    KeyRoomEcoDeviceData[] matches = SQLActions.query<KeyRoomEcoDeviceData>("SELECT * FROM `KeyRoomEcoDeviceData` WHERE `PKey` = ?", groupDevice.DeviceID).ToArray();
                    if (matches.Length > 0)
                    {
                        KeyRoomEcoDeviceData device = matches[0];
                        onMatchFound(device);
                        sampleDevice = device;
                    }
                }
                if (sampleDevice != null)
                {
                    displayOutletAndSwitchData(SQLActions.query<KeyRoomEcoDeviceData>("SELECT * FROM KeyRoomEcoDeviceData WHERE `PropertyID` = ? AND `RoomID` = ?", sampleDevice.PropertyID, sampleDevice.RoomID).ToArray(),
                                               SQLActions2.query<DeviceGroup>("SELECT * FROM `DeviceGroup` WHERE `SESInfoID` = ? AND `RoomID` = ?", sampleDevice.SESInfoID, sampleDevice.RoomID).ToArray());
                }
            }
        }

        /// <summary>
        /// Sends on or off to every switch, or every outlet, in the current room, one device after
        /// another 300 ms apart; RoomHandler.CurrentRoom must be set. Both outlet halves are set to
        /// the same value.
        /// </summary>
        public void setAllDevices(bool toOn, bool isSwitch)
        {
            KeyRoomEcoDeviceData[] devices = SQLActions.query<KeyRoomEcoDeviceData>("SELECT * FROM `KeyRoomEcoDeviceData` WHERE `SESInfoID` = ? AND `RoomID` = ?",
                RoomHandler.CurrentRoom.SESInfoID, RoomHandler.CurrentRoom.RoomID).Where((d) => d.DeviceType.ToLower().Contains(isSwitch ? "switch" : "guard")).ToArray();
            int timerMultiplier = 0;
            foreach(KeyRoomEcoDeviceData device in devices)
            {
                if (isSwitch)
                    setSwitch(new UISwitchObject(device.PKey, toOn, device.Room, GroupType.Single), timerMultiplier);
                else
                    setOutlet(new UIOutletObject(device.PKey, toOn, toOn, device.Room, GroupType.Single), timerMultiplier);
                timerMultiplier++;
            }
        }

        /// <summary>
        /// Compares the outlet's cached relay bits with the wanted top and bottom state and sends a
        /// command only for a half that differs: channel 1 for the top, channel 0 for the bottom.
        /// Each command raises the delay by 300 ms.
        /// </summary>
        public void setOutlet(UIOutletObject outletObj, int timerMultiplier = 0)
        {
            KeyRoomEcoDeviceData lastO = null;
            Action<KeyRoomEcoDeviceData> onMatchFound = (KeyRoomEcoDeviceData o) =>
            {
                var values = EcoDeviceViewModel.getEcoGuardValues(ecoDeviceSQLToJson(o));
                bool top = (values.relayStatus & 0x02) > 0;
                bool bottom = (values.relayStatus & 0x01) > 0;

                // Example: status 0x02 (top on) with topOn false and bottomOn true sends top-off
                // at 0 ms and bottom-on at 300 ms, and the saved status becomes 0x01.
                if (top != outletObj.topOn)
                {
                    Timer timer = null;
                    timer = new Timer((oo) =>
                    {
                        timer.Dispose();
                        EcoDeviceViewModel.switchFlipped(RoomHandler.keyHash, 1, outletObj.topOn ? 1 : 0, o.PropertyID, o.SESInfoID, o.RoomID, o.DeviceID, o.MacAddress, this);
                    }, null, TimeSpan.FromMilliseconds(300 * timerMultiplier), Timeout.InfiniteTimeSpan);
                    // The top bit is set or cleared alone, leaving the bottom bit as it was.
                    if (outletObj.topOn)
                        o.RelayStatus |= 0x02;
                    else
                        o.RelayStatus &= ~0x02;
                    o.RelayStateOutlet1 = outletObj.topOn ? 1 : 0;
                    SQLActions.update(o);
                    lastO = o;
                    timerMultiplier++;
                }
                if (bottom != outletObj.bottomOn)
                {
                    Timer timer = null;
                    timer = new Timer((oo) =>
                    {
                        timer.Dispose();
                        EcoDeviceViewModel.switchFlipped(RoomHandler.keyHash, 0, outletObj.bottomOn ? 1 : 0, o.PropertyID, o.SESInfoID, o.RoomID, o.DeviceID, o.MacAddress, this);
                    }, null, TimeSpan.FromMilliseconds(300 * timerMultiplier), Timeout.InfiniteTimeSpan);
                    // The same for the bottom bit, 0x01, and its RelayStateOutlet0 field.
                    if (outletObj.bottomOn)
                        o.RelayStatus |= 0x01;
                    else
                        o.RelayStatus &= ~0x01;
                    o.RelayStateOutlet0 = outletObj.bottomOn ? 1 : 0;
                    SQLActions.update(o);
                    lastO = o;
                    timerMultiplier++;
                }
            };

            // In the single case lastO is only set when a half actually changed, so an outlet
            // already in the wanted state is not redrawn.
            if (outletObj.groupType == GroupType.Single)
            {
                KeyRoomEcoDeviceData[] matches = SQLActions.query<KeyRoomEcoDeviceData>("SELECT * FROM `KeyRoomEcoDeviceData` WHERE `PKey` = ?", outletObj.id).ToArray();
                if (matches.Length > 0)
                {
                    //send api call
                    KeyRoomEcoDeviceData device = matches[0];
                    onMatchFound(device);
                }
            }
            else // its a group
            {
                DeviceGroupDevice[] groupDevices = SQLActions2.query<DeviceGroupDevice>("SELECT * FROM `DeviceGroupDevice` WHERE `GroupID` = ?", outletObj.id).ToArray();
                foreach (DeviceGroupDevice groupDevice in groupDevices)
                {
                    KeyRoomEcoDeviceData[] matches = SQLActions.query<KeyRoomEcoDeviceData>("SELECT * FROM `KeyRoomEcoDeviceData` WHERE `PKey` = ?", groupDevice.DeviceID).ToArray();
                    if (matches.Length > 0)
                    {
                        KeyRoomEcoDeviceData device = matches[0];
                        onMatchFound(device);
                        // In the group case lastO is set for every member found, so the room is
                        // redrawn even when no half changed.
                        lastO = device;
                    }
                }
            }

            if (lastO != null)
            {
                displayOutletAndSwitchData(SQLActions.query<KeyRoomEcoDeviceData>("SELECT * FROM KeyRoomEcoDeviceData WHERE `PropertyID` = ? AND `RoomID` = ?", lastO.PropertyID, lastO.RoomID).ToArray(),
                                           SQLActions2.query<DeviceGroup>("SELECT * FROM `DeviceGroup` WHERE `SESInfoID` = ? AND `RoomID` = ?", lastO.SESInfoID, lastO.RoomID).ToArray());
            }

        }

        /// <summary>
        /// Returns null whenever no thermostat is selected, even if RoomHandler.CurrentRoom is set.
        /// Otherwise returns the selected room, or, with none selected, the cached room that holds
        /// the current thermostat.
        /// </summary>
        KeyRoomPropertyData getSelectedRoom()
        {
            if (CurrentThermostat != null)
            {
                if (RoomHandler.CurrentRoom != null)
                    return RoomHandler.CurrentRoom;
                KeyRoomPropertyData[] localRoom = SQLActions.query<KeyRoomPropertyData>("SELECT * FROM `KeyRoomPropertyData` WHERE `SESInfoID` = ? AND `RoomID` = ?",
                CurrentThermostat.SESInfoID,
                CurrentThermostat.RoomID).ToArray();
                if (localRoom.Length > 0)
                    return localRoom[0];
            }
            return null;
        }

        /// <summary>
        /// Follow-up refresh started by refreshDevice with instant set; a newer call stops a
        /// pending one before replacing it.
        /// </summary>
        Timer instantRefreshTimer;
        Timer singleStatInstantRefreshTimer;

        /// <summary>
        /// Call api to request device ema info for the provided device.
        /// if Instant is set to true when the task completes another task will be created in Time.second
        /// when that timer trips the device will refresh in the ui
        /// </summary>
        /// <param name="deviceData"></param>
        public void refreshDevice(KeyRoomAnyDeviceData deviceData, bool instant = false, int refreshTime = 5000)
        {
            // A null device falls back to refreshing the whole room.
            if (deviceData == null)
                Initializer.roomHandler.refreshRoomData();
            else
            {
                MobileRoomViewModel.getSingleDeviceAndEMS(RoomHandler.keyHash, deviceData.SESInfoID, deviceData.RoomID, deviceData.DeviceID, this, instant);
                if (instant)
                {
                    if (instantRefreshTimer != null)
                        instantRefreshTimer.Change(Timeout.Infinite, Timeout.Infinite); //kill the timer if its already running
                    // The follow-up calls refreshDevice without instant, so it runs once and does
                    // not schedule another.
                    instantRefreshTimer = new Timer((object o) =>
                    {
                        refreshDevice(deviceData);
                        instantRefreshTimer = null;
                    }, null, TimeSpan.FromMilliseconds(refreshTime), Timeout.InfiniteTimeSpan);
                }
            }
        }

        public void refreshDevice(KeyRoomAnyDeviceData[] deviceData, bool instant = false, int refreshTime = 5000)
        {
            foreach (KeyRoomAnyDeviceData data in deviceData)
            {
                refreshDevice(data, instant, refreshTime);
            }
        }

        /// <summary>
        /// Like refreshDevice but with MobileRoomViewModel.refreshSingleThermostat; it schedules no
        /// follow-up timer.
        /// </summary>
        public void refreshSingleThermostat(KeyRoomAnyDeviceData deviceData, bool instant = false)
        {
            if (deviceData == null)
                Initializer.roomHandler.refreshRoomData();
            else
                MobileRoomViewModel.refreshSingleThermostat(RoomHandler.keyHash, deviceData.SESInfoID, deviceData.RoomID, deviceData.DeviceID, this, instant);

        }

        /// <summary>
        /// The ShadowProfileReadData reply is stored by continueConnectionHandling; nothing is
        /// requested when no room can be resolved.
        /// </summary>
        public void refreshShadowProfilesForRoom()
        {
            KeyRoomPropertyData room = getSelectedRoom();
            if (room != null)
                MobileRoomViewModel.getShadowProfiles(RoomHandler.keyHash, room.PropertyID, room.SESInfoID, room.RoomID, this);
        }

        /// <summary>
        /// Converts a device data object into a device and ema json storage object
        /// </summary>
        /// <param name="deviceData"></param>
        /// <returns></returns>
        public DeviceAndEMS deviceSQLToJson(KeyRoomDeviceData deviceData)
        {
            DeviceAndEMS deviceJSON = new DeviceAndEMS();
            deviceJSON.CurrentlyActiveProfileType = deviceData.CurrentlyActiveProfileType;
            deviceJSON.RH = deviceData.RH;
            deviceJSON.DateTime = deviceData.DateTime.ToString();
            deviceJSON.DeviceCalibration = new DeviceCalibration()
            {
                Calibration = deviceData.Calibration
            };
            deviceJSON.DeviceID = deviceData.DeviceID;
            deviceJSON.Flags2 = deviceData.Flags2;
            deviceJSON.RelayMap = deviceData.RelayMap;
            deviceJSON.HoldState = deviceData.HoldState;
            // The row stores only the HVAC config id; the full config comes from KeyHVACConfig,
            // which the reply handler fills.
            KeyHVACConfig[] hvacConfigsSQL = SQLActions.query<KeyHVACConfig>("SELECT * FROM KeyHVACConfig WHERE HVACConfigID = ?", deviceData.HVACConfig).ToArray();
            if (hvacConfigsSQL.Length > 0)
            {
                KeyHVACConfig config = hvacConfigsSQL[0];
                deviceJSON.HVACConfig = new HVACConfigs()
                {
                    HVACConfigID = config.HVACConfigID,
                    HVACConfigName = config.HVACConfigName,
                    HVACRelay1 = config.HVACRelay1,
                    HVACRelay2 = config.HVACRelay2,
                    HVACRelay3 = config.HVACRelay3,
                    HVACRelay4 = config.HVACRelay4,
                    HVACRelay5 = config.HVACRelay5,
                    HVACRelay6 = config.HVACRelay6,
                    HVACRelay7 = config.HVACRelay7
                };
            }
            deviceJSON.Opto = deviceData.Opto;

            // Profile ids 1 to 7 map to loop indexes 0 to 6; an id of 0 marks an empty slot and is
            // not looked up.
            for (int i = 0; i < 7; i++)
            {
                int id = 0;
                switch (i)
                {
                    case 0:
                        id = deviceData.Profile1;
                        break;
                    case 1:
                        id = deviceData.Profile2;
                        break;
                    case 2:
                        id = deviceData.Profile3;
                        break;
                    case 3:
                        id = deviceData.Profile4;
                        break;
                    case 4:
                        id = deviceData.Profile5;
                        break;
                    case 5:
                        id = deviceData.Profile6;
                        break;
                    case 6:
                        id = deviceData.Profile7;
                        break;
                }
                if (id != 0)
                {
                    KeyProfile[] profiles = SQLActions.query<KeyProfile>("SELECT * FROM KeyProfile WHERE ProfileID = ?", id).ToArray();
                    if (profiles.Length > 0)
                    {
                        KeyProfile profile = profiles[0];
                        Profile jProfile = new Profile()
                        {
                            HeatCoolFanSetting = profile.HeatCoolFanSetting,
                            OptionBits = profile.OptionBits,
                            OptionBits3 = profile.OptionBits3,
                            OptionBits4 = profile.OptionBits4,
                            ProfileID = profile.ProfileID,
                            ProfileName = profile.ProfileName,
                            RoomID1 = profile.RoomID1,
                            RoomID2 = profile.RoomID2,
                            SetbackLimitMax = profile.SetbackLimitMax,
                            SetbackLimitMin = profile.SetbackLimitMin,
                            UserSetPointLimitMax = profile.UserSetPointLimitMax,
                            UserSetPointLimitMin = profile.UserSetPointLimitMin,

                            FSBVacationTempMax = profile.FSBVacationTempMax,
                            FSBVacationTempMin = profile.FSBVacationTempMin
                        };
                        // Writes the built profile back to the slot of the same index; index 6
                        // ends up in the final else.
                        if (i == 0)
                            deviceJSON.Profile1 = jProfile;
                        else if (i == 1)
                            deviceJSON.Profile2 = jProfile;
                        else if (i == 2)
                            deviceJSON.Profile3 = jProfile;
                        else if (i == 3)
                            deviceJSON.Profile4 = jProfile;
                        else if (i == 4)
                            deviceJSON.Profile5 = jProfile;
                        else if (i == 5)
                            deviceJSON.Profile6 = jProfile;
                        else
                            deviceJSON.Profile7 = jProfile;
                    }
                }
            }
            // PropertyID comes from the selected room rather than from the row, so it is left
            // unset when getSelectedRoom returns null.
            KeyRoomPropertyData room = getSelectedRoom();
            if (room != null)
                deviceJSON.PropertyID = room.PropertyID;
            deviceJSON.Room = deviceData.Room;
            deviceJSON.RoomID = deviceData.RoomID;
            deviceJSON.Temperature = deviceData.Temperature;
            deviceJSON.ThermostatMode = deviceData.ThermostatMode;
            deviceJSON.UserSetPoint = deviceData.UserSetPoint;
            // The cached MacAddress is sent back as ZigAddress, the same field the reply handler
            // reads it from.
            deviceJSON.ZigAddress = deviceData.MacAddress;

            return deviceJSON;
        }

        /// <summary>
        /// Inverse of the eco branch of continueConnectionHandling: rebuilds the server-shaped
        /// object, including its live-data part, from a cached row so EcoDeviceViewModel can read
        /// the relay bits.
        /// </summary>
        EcoDevice ecoDeviceSQLToJson(KeyRoomEcoDeviceData ecoDeviceData)
        {
            EcoDevice ecoDevice = new EcoDevice()
            {
                DateTime = ecoDeviceData.DateTime.ToString(),
                DeviceID = ecoDeviceData.DeviceID,
                DeviceType = ecoDeviceData.DeviceType,
                HoldState = ecoDeviceData.HoldState,
                InstantAmpsOutlet0 = ecoDeviceData.InstantAmpsOutlet0,
                InstantAmpsOutlet1 = ecoDeviceData.InstantAmpsOutlet1,
                InstantVolts = ecoDeviceData.InstantVolts,
                LCMInfoID = ecoDeviceData.LCMInfoID,
                PanID = ecoDeviceData.PanID,
                PropertyID = ecoDeviceData.PropertyID,
                RelayStatus = ecoDeviceData.RelayStatus,
                Room = ecoDeviceData.Room,
                RoomID = ecoDeviceData.RoomID,
                ZigAddress = ecoDeviceData.MacAddress,
                LCMLiveData = new LCMLiveData()
                {
                    CurrentOutlet0 = ecoDeviceData.CurrentOutlet0,
                    CurrentOutlet1 = ecoDeviceData.CurrentOutlet1,
                    DateTime = ecoDeviceData.LCMLiveDateTime.ToString(),
                    DeviceID = ecoDeviceData.DeviceID,
                    Invalid = ecoDeviceData.Invalid,
                    LCMLiveDataID = ecoDeviceData.LCMLiveDataID,
                    LightLevel = ecoDeviceData.LightLevel,
                    MidPeakWattSecondsOutlet0 = ecoDeviceData.MidPeakWattSecondsOutlet0,
                    MidPeakWattSecondsOutlet1 = ecoDeviceData.MidPeakWattSecondsOutlet1,
                    Occupied = ecoDeviceData.Occupied,
                    OccupiedTime = ecoDeviceData.OccupiedTime,
                    OffPeakWattSecondsOutlet0 = ecoDeviceData.OffPeakWattSecondsOutlet0,
                    OffPeakWattSecondsOutlet1 = ecoDeviceData.OffPeakWattSecondsOutlet1,
                    OnPeakWattSecondsOutlet0 = ecoDeviceData.OnPeakWattSecondsOutlet0,
                    OnPeakWattSecondsOutlet1 = ecoDeviceData.OnPeakWattSecondsOutlet1,
                    PowerFactorOutlet0 = ecoDeviceData.PowerFactorOutlet0,
                    PowerFactorOutlet1 = ecoDeviceData.PowerFactorOutlet1,
                    PowerOutlet0 = ecoDeviceData.PowerOutlet0,
                    PowerOutlet1 = ecoDeviceData.PowerOutlet1,
                    RelayStateOutlet0 = ecoDeviceData.RelayStateOutlet0,
                    RelayStateOutlet1 = ecoDeviceData.RelayStateOutlet1,
                    UnoccupiedTime = ecoDeviceData.UnoccupiedTime,
                    Voltage = ecoDeviceData.Voltage
                }
            };

            return ecoDevice;

        }

        /// <summary>
        /// Packs cached shadow profile rows into the read-data shape. Returns null for a null or
        /// empty array; the property, room and SES info ids are taken from the first row only, so
        /// every row is expected to belong to that room.
        /// </summary>
        public ShadowProfileReadData shadowSQLToJSON(ShadowProfiles[] value)
        {
            if (value == null || value.Length < 1)
                return null;

            ShadowProfileReadData data = new ShadowProfileReadData();
            data.PropertyID = value[0].PropertyID;
            data.RoomID = value[0].RoomID;
            data.SESInfoID = value[0].SESInfoID;
            List<ShadowProfileData> datas = new List<ShadowProfileData>();
            foreach (ShadowProfiles profile in value)
            {
                ShadowProfileData pData = new ShadowProfileData()
                {
                    DeepSetbackLimit = profile.DeepSetbackLimit,
                    DeepSetbackLimit_override = profile.DeepSetbackLimit_override,
                    DeepSetbackRecoveryTimeLimit = profile.DeepSetbackRecoveryTimeLimit,
                    DeepSetbackRecoveryTimeLimit_override = profile.DeepSetbackRecoveryTimeLimit_override,
                    DeepSetbackRecoveryTimeStep = profile.DeepSetbackRecoveryTimeStep,
                    DeepSetbackRecoveryTimeStep_override = profile.DeepSetbackRecoveryTimeStep_override,
                    FSBVacationTempMax = profile.FSBVacationTempMax,
                    FSBVacationTempMax_override = profile.FSBVacationTempMax_override,
                    FSBVacationTempMin = profile.FSBVacationTempMin,
                    FSBVacationTempMin_override = profile.FSBVacationTempMin_override,
                    OptionBits2 = profile.OptionBits2,
                    OptionBits2_override = profile.OptionBits2_override,
                    RecoveryTimeLimit = profile.RecoveryTimeLimit,
                    RecoveryTimeLimit_override = profile.RecoveryTimeLimit_override,
                    SetbackLimit = profile.SetbackLimit,
                    SetbackLimit_override = profile.SetbackLimit_override,
                    SetbackLimitMax = profile.SetbackLimitMax,
                    SetbackLimitMax_override = profile.SetbackLimitMax_override,
                    SetbackLimitMin = profile.SetbackLimitMin,
                    SetbackLimitMin_override = profile.SetbackLimitMin_override,
                    OptionBits5 = profile.OptionBits5,
                    OptionBits5_override = profile.OptionBits5_override,
                    RoomID3 = profile.RoomID3,
                    RoomID3_override = profile.RoomID3_override,
                    UnOccDelayDaytime = profile.UnOccDelayDaytime,
                    UnOccDelayDaytime_override = profile.UnOccDelayDaytime_override,
                    UnOccDelay1stNight = profile.UnOccDelay1stNight,
                    UnOccDelay1stNight_override = profile.UnOccDelay1stNight_override,
                    UnOccDelay2ndNight = profile.UnOccDelay2ndNight,
                    UnOccDelay2ndNight_override = profile.UnOccDelay2ndNight_override,
                    UserSetPoint = profile.UserSetPoint,
                    UserSetPoint_override = profile.UserSetPoint_override,
                    HeatCoolFanSetting = profile.HeatCoolFanSetting,
                    HeatCoolFanSetting_override = profile.HeatCoolFanSetting_override,
                    UserSetPointSleep = profile.UserSetPointSleep,
                    UserSetPointSleep_override = profile.UserSetPointSleep_override,
                    UIDisplayTemp = profile.UIDisplayTemp,
                    UIDisplayTemp_override = profile.UIDisplayTemp_override,
                    UserSetPointHeat = profile.UserSetPointHeat,
                    UserSetPointHeat_override = profile.UserSetPointHeat_override,
                    UserSetPointCool = profile.UserSetPointCool,
                    UserSetPointCool_override = profile.UserSetPointCool_override,
                    Slot = profile.Slot
                };
                datas.Add(pData);
            }
            data.data = datas.ToArray();
            return data;
        }

        /// <summary>
        /// Handles any connection where the caller needs to implement their own logic
        /// </summary>
        /// <param name="connection"></param>
        public override void continueConnectionHandling(Connection connection)
        {
            // Dispatches on the runtime type of the parsed reply; replies of types not listed here
            // are not handled.
            var connectionType = connection.JSON.GetType();
            // Set while thermostat rows are processed and acted on only at the end of the method,
            // after everything has been saved.
            bool shouldDisplayEsense = false;
            if (connectionType == typeof(AllDevices))
            {
                DeviceAndEMS[] stats = ((AllDevices)connection.JSON).data;
                EcoDevice[] ecos = ((AllDevices)connection.JSON).ecoData;

                /***************ECO DEVICE*********************/
                if (ecos != null && ecos.Length > 0)
                {
                    foreach (EcoDevice ecoDevice in ecos)
                    {
                        // Replies do not carry SESInfoID, so it is looked up from the cached
                        // property; devices of properties not in the cache are skipped.
                        KeyRoomPropertyData[] propertyDatas = SQLActions.query<KeyRoomPropertyData>("SELECT * FROM KeyRoomPropertyData WHERE PropertyID = ?", ecoDevice.PropertyID).ToArray();
                        if (propertyDatas != null && propertyDatas.Length > 0)
                        {
                            KeyRoomPropertyData data = propertyDatas[0];
                            int sesInfoID = data.SESInfoID;
                            KeyRoomEcoDeviceData localEcoData = new KeyRoomEcoDeviceData()
                            {
                                CurrentOutlet0 = ecoDevice.LCMLiveData.CurrentOutlet0,
                                CurrentOutlet1 = ecoDevice.LCMLiveData.CurrentOutlet1,
                                DateTime = Methods.tryDateTimeParse(ecoDevice.DateTime),
                                DeviceID = ecoDevice.DeviceID,
                                DeviceType = ecoDevice.DeviceType,
                                InstantAmpsOutlet0 = ecoDevice.InstantAmpsOutlet0,
                                InstantAmpsOutlet1 = ecoDevice.InstantAmpsOutlet1,
                                InstantVolts = ecoDevice.InstantVolts,
                                Invalid = ecoDevice.LCMLiveData.Invalid,
                                LCMInfoID = ecoDevice.LCMInfoID,
                                LCMLiveDataID = ecoDevice.LCMLiveData.LCMLiveDataID,
                                LCMLiveDateTime = Methods.tryDateTimeParse(ecoDevice.LCMLiveData.DateTime),
                                LightLevel = ecoDevice.LCMLiveData.LightLevel,
                                MidPeakWattSecondsOutlet0 = ecoDevice.LCMLiveData.MidPeakWattSecondsOutlet0,
                                MidPeakWattSecondsOutlet1 = ecoDevice.LCMLiveData.MidPeakWattSecondsOutlet1,
                                Occupied = ecoDevice.LCMLiveData.Occupied,
                                OccupiedTime = ecoDevice.LCMLiveData.OccupiedTime,
                                OffPeakWattSecondsOutlet0 = ecoDevice.LCMLiveData.OffPeakWattSecondsOutlet0,
                                OffPeakWattSecondsOutlet1 = ecoDevice.LCMLiveData.OffPeakWattSecondsOutlet1,
                                OnPeakWattSecondsOutlet0 = ecoDevice.LCMLiveData.OnPeakWattSecondsOutlet0,
                                OnPeakWattSecondsOutlet1 = ecoDevice.LCMLiveData.OnPeakWattSecondsOutlet1,
                                PanID = ecoDevice.PanID,
                                PowerFactorOutlet0 = ecoDevice.LCMLiveData.PowerFactorOutlet0,
                                PowerFactorOutlet1 = ecoDevice.LCMLiveData.PowerFactorOutlet1,
                                PowerOutlet0 = ecoDevice.LCMLiveData.PowerOutlet0,
                                PowerOutlet1 = ecoDevice.LCMLiveData.PowerOutlet1,
                                RelayStateOutlet0 = ecoDevice.LCMLiveData.RelayStateOutlet0,
                                RelayStateOutlet1 = ecoDevice.LCMLiveData.RelayStateOutlet1,
                                RelayStatus = ecoDevice.RelayStatus,
                                Room = ecoDevice.Room,
                                RoomID = ecoDevice.RoomID,
                                SESInfoID = sesInfoID,
                                UnoccupiedTime = ecoDevice.LCMLiveData.UnoccupiedTime,
                                Voltage = ecoDevice.LCMLiveData.Voltage,
                                MacAddress = ecoDevice.ZigAddress,
                                PropertyID = ecoDevice.PropertyID,
                                HoldState = ecoDevice.HoldState,
                                LastUpdate = DateTime.Now
                            };
                            // Rows are matched on SESInfoID and DeviceID; copying the existing
                            // PKey makes update overwrite that row instead of adding a duplicate.
                            KeyRoomEcoDeviceData[] localEcoDataArr = SQLActions.query<KeyRoomEcoDeviceData>("SELECT * FROM KeyRoomEcoDeviceData WHERE `SESInfoID` = ? AND `DeviceID` = ?",
                                localEcoData.SESInfoID, localEcoData.DeviceID).ToArray();
                            if (localEcoDataArr != null && localEcoDataArr.Length > 0)
                            {
                                localEcoData.PKey = localEcoDataArr[0].PKey;
                                SQLActions.update(localEcoData);
                            }
                            else
                                SQLActions.insert(localEcoData);
                        }
                    }

                    /**************UPDATE PROPERTY DATA**********/
                    KeyRoomPropertyData room = SQLActions.query<KeyRoomPropertyData>("SELECT * FROM `KeyRoomPropertyData` WHERE `PropertyID` = ?",
                                                                                            ecos[0].PropertyID).ToArray()[0];

                    displayOutletAndSwitchData(SQLActions.query<KeyRoomEcoDeviceData>("SELECT * FROM KeyRoomEcoDeviceData WHERE `PropertyID` = ? AND `RoomID` = ?",
                        ecos[0].PropertyID, ecos[0].RoomID).ToArray(),
                        SQLActions2.query<DeviceGroup>("SELECT * FROM `DeviceGroup` WHERE `SESInfoID` = ? AND `RoomID` = ?", room.SESInfoID, room.RoomID).ToArray());

                }

                // Pruning runs only for room-wide requests: a reply for one device (a URL with
                // "DeviceID=") lists only that device and would otherwise delete the rest. Zero
                // SES info or room ids on the connection also skip it.
                if (!connection.requestUrl.Contains("DeviceID=") && connection.SESInfoID != 0 && connection.RoomID != 0)
                {
                    foreach (var dbEcoDevice in SQLActions.query<KeyRoomEcoDeviceData>("SELECT * FROM `KeyRoomEcoDeviceData` WHERE `SESInfoID` = ? AND `RoomID` = ?",
                            connection.SESInfoID,
                            connection.RoomID).ToArray())
                    {
                        bool deviceNotFound = true;
                        // A reply with no eco data deletes every cached plug-in device of that
                        // room.
                        foreach (EcoDevice cloudEco in ecos ?? new EcoDevice[0])
                        {
                            if (cloudEco.DeviceID == dbEcoDevice.DeviceID && connection.SESInfoID == dbEcoDevice.SESInfoID)
                            {
                                deviceNotFound = false;
                                break;
                            }
                        }
                        if (deviceNotFound)
                            SQLActions.deleteRow(dbEcoDevice);
                    }
                }

                /*****************STAT DEVICE**********************/
                bool statIsCurrent = false;
                foreach (DeviceAndEMS stat in stats)
                {
                    KeyRoomPropertyData[] propertyDatas = SQLActions.query<KeyRoomPropertyData>("SELECT * FROM KeyRoomPropertyData WHERE PropertyID = ?", stat.PropertyID).ToArray();
                    if (propertyDatas != null && propertyDatas.Length > 0)
                    {
                        int SESInfoID = propertyDatas[0].SESInfoID;
                        KeyRoomDeviceData jsonData = new KeyRoomDeviceData();
                        jsonData.DeviceID = stat.DeviceID;
                        jsonData.MacAddress = stat.ZigAddress;
                        jsonData.RoomID = stat.RoomID;
                        jsonData.SESInfoID = SESInfoID;
                        jsonData.Calibration = stat.DeviceCalibration.Calibration;
                        // Bit 0x40 is cleared in both the reply and the row. Example: 65 (0x41) is
                        // stored as 1, the value shouldDisplayEsenseView checks for.
                        stat.CurrentlyActiveProfileType = jsonData.CurrentlyActiveProfileType = stat.CurrentlyActiveProfileType & ~0x40;
                        jsonData.RH = stat.RH;
                        jsonData.DateTime = Methods.tryDateTimeParse(stat.DateTime);
                        jsonData.Flags2 = stat.Flags2;

                        // Only the row belonging to the current thermostat decides whether the
                        // esense view is shown.
                        if (CurrentThermostat != null && jsonData.SESInfoID == CurrentThermostat.SESInfoID && jsonData.DeviceID == CurrentThermostat.DeviceID)
                            shouldDisplayEsense = shouldDisplayEsenseView();
                        
                        jsonData.RelayMap = stat.RelayMap;
                        jsonData.HoldState = stat.HoldState;
                        KeyHVACConfig hvacConfigOption = new KeyHVACConfig()
                        {
                            HVACConfigID = stat.HVACConfig.HVACConfigID,
                            HVACConfigName = stat.HVACConfig.HVACConfigName,
                            HVACRelay1 = stat.HVACConfig.HVACRelay1,
                            HVACRelay2 = stat.HVACConfig.HVACRelay2,
                            HVACRelay3 = stat.HVACConfig.HVACRelay3,
                            HVACRelay4 = stat.HVACConfig.HVACRelay4,
                            HVACRelay5 = stat.HVACConfig.HVACRelay5,
                            HVACRelay6 = stat.HVACConfig.HVACRelay6,
                            HVACRelay7 = stat.HVACConfig.HVACRelay7
                        };
                        // HVAC configs are upserted by id so deviceSQLToJson can rebuild the full
                        // config later.
                        KeyHVACConfig[] hvacConfigArr = SQLActions.query<KeyHVACConfig>("SELECT * FROM KeyHVACConfig WHERE HVACConfigID = ?", hvacConfigOption.HVACConfigID).ToArray();
                        if (hvacConfigArr.Length > 0)
                            SQLActions.update(hvacConfigOption);
                        else
                            SQLActions.insert(hvacConfigOption);
                        jsonData.HVACConfig = hvacConfigOption.HVACConfigID;
                        jsonData.LastUpdate = DateTime.Now;

                        jsonData.Opto = stat.Opto;
                        for (int i = 0; i < 7; i++)
                        {
                            Profile profile;
                            switch (i)
                            {
                                case 0:
                                    profile = stat.Profile1;
                                    break;
                                case 1:
                                    profile = stat.Profile2;
                                    break;
                                case 2:
                                    profile = stat.Profile3;
                                    break;
                                case 3:
                                    profile = stat.Profile4;
                                    break;
                                case 4:
                                    profile = stat.Profile5;
                                    break;
                                case 5:
                                    profile = stat.Profile6;
                                    break;
                                default:
                                    profile = stat.Profile7;
                                    break;
                            }
                            // Profiles with id 0 are not stored, but the 0 is still written into
                            // the row below, and deviceSQLToJson treats it as an empty slot.
                            if (profile.ProfileID != 0)
                            {
                                KeyProfile profileOption = new KeyProfile()
                                {
                                    HeatCoolFanSetting = profile.HeatCoolFanSetting,
                                    OptionBits = profile.OptionBits,
                                    OptionBits3 = profile.OptionBits3,
                                    OptionBits4 = profile.OptionBits4,
                                    ProfileID = profile.ProfileID,
                                    ProfileName = profile.ProfileName,
                                    RoomID1 = profile.RoomID1,
                                    RoomID2 = profile.RoomID2,
                                    SetbackLimitMax = profile.SetbackLimitMax,
                                    SetbackLimitMin = profile.SetbackLimitMin,
                                    UserSetPointLimitMax = profile.UserSetPointLimitMax,
                                    UserSetPointLimitMin = profile.UserSetPointLimitMin,
                                    FSBVacationTempMin = profile.FSBVacationTempMin,
                                    FSBVacationTempMax = profile.FSBVacationTempMax,
                                    UserSetPoint = profile.UserSetPoint,
                                    UserSetPointSleep = profile.UserSetPointSleep,
                                    UIDisplayTemp = profile.UIDisplayTemp,
                                    UserSetPointHeat = profile.UserSetPointHeat,
                                    UserSetPointCool = profile.UserSetPointCool
                                };
                                KeyProfile[] profileArr = SQLActions.query<KeyProfile>("SELECT * FROM KeyProfile WHERE ProfileID = ?", profileOption.ProfileID).ToArray();
                                if (profileArr.Length > 0)
                                    SQLActions.update(profileOption);
                                else
                                    SQLActions.insert(profileOption);
                            }
                        }
                        jsonData.Profile1 = stat.Profile1.ProfileID;
                        jsonData.Profile2 = stat.Profile2.ProfileID;
                        jsonData.Profile3 = stat.Profile3.ProfileID;
                        jsonData.Profile4 = stat.Profile4.ProfileID;
                        jsonData.Profile5 = stat.Profile5.ProfileID;
                        jsonData.Profile6 = stat.Profile6.ProfileID;
                        jsonData.Profile7 = stat.Profile7.ProfileID;

                        jsonData.Temperature = stat.Temperature;
                        jsonData.ThermostatMode = stat.ThermostatMode;
                        jsonData.UserSetPoint = stat.UserSetPoint;
                        jsonData.Room = stat.Room;
                        KeyRoomDeviceData[] jDataInDb = SQLActions.query<KeyRoomDeviceData>("SELECT * FROM KeyRoomDeviceData WHERE SESInfoID = ? AND DeviceID = ?",
                            jsonData.SESInfoID, jsonData.DeviceID).ToArray();
                        if (jDataInDb.Length > 0)
                        {
                            jsonData.PKey = jDataInDb[0].PKey;
                            SQLActions.update(jsonData);
                        }
                        else
                            SQLActions.insert(jsonData);
                        // Only the first matching thermostat in a reply is drawn. If none was
                        // selected, the first thermostat in the reply becomes current; otherwise
                        // only the row with the current thermostat's PKey is redrawn.
                        if (!statIsCurrent)
                        {
                            // The row is read back so it carries the PKey the database holds,
                            // which the PKey comparison needs.
                            KeyRoomDeviceData jsonDataInDb = SQLActions.query<KeyRoomDeviceData>("SELECT * FROM KeyRoomDeviceData WHERE SESInfoID = ? AND DeviceID = ?",
                                jsonData.SESInfoID, jsonData.DeviceID).ToArray()[0];
                            if (CurrentThermostat == null || jsonDataInDb.PKey == CurrentThermostat.PKey)
                            {
                                CurrentThermostat = jsonDataInDb;
                                displayCurrentThermostatData();
                                statIsCurrent = true;
                            }
                        }
                    }
                    // Runs once per thermostat in the reply; invokeRefresh false keeps this redraw
                    // from sending another request while the room has cached devices.
                    getDevicesInRoom(RoomHandler.CurrentRoom, false, false);
                }
                // Thermostat rows are pruned under the same room-wide condition as the plug-in
                // devices above.
                if (!connection.requestUrl.Contains("DeviceID=") && connection.SESInfoID != 0 && connection.RoomID != 0)
                {
                    foreach (var dbStat in SQLActions.query<KeyRoomDeviceData>("SELECT * FROM `KeyRoomDeviceData` WHERE `SESInfoID` = ? AND `RoomID` = ?",
                            connection.SESInfoID,
                            connection.RoomID).ToArray())
                    {
                        bool deviceNotFound = true;
                        foreach (DeviceAndEMS cloudStat in stats)
                        {
                            if (cloudStat.DeviceID == dbStat.DeviceID && connection.SESInfoID == dbStat.SESInfoID)
                            {
                                deviceNotFound = false;
                                break;
                            }
                        }
                        if (deviceNotFound)
                            SQLActions.deleteRow(dbStat);
                    }
                }

                //refresh shadow profiles
                refreshShadowProfilesForRoom();
            }
            else if (connectionType == typeof(SuccessOnly) && connection.requestUrl.Contains("commandWithArg"))
                Commands.commandCallback(this, RoomHandler.keyHash, RoomHandler.CurrentRoom.SESInfoID, connection);
            else if(connectionType == typeof(CommandQueues))
            {
                //check if it fails
                string[] singleLineData = Commands.parseCommandResultMessage((CommandQueues)connection.JSON);
                // A result whose first element is "Error" requests fresh data for the current
                // thermostat, so the change already saved locally is replaced by the server's
                // state, and then tells the user.
                if(singleLineData[0] == "Error")
                {
                    if(CurrentThermostat != null)
                        refreshDevice(CurrentThermostat, false);
                    Initializer.uidialogHandler.message("Error", "Device command failed. Please try again.");
                }
            }
            else if (connectionType == typeof(ShadowProfileReadData))
            {
                ShadowProfileReadData dataJSON = (ShadowProfileReadData)connection.JSON;
                foreach (ShadowProfileData data in dataJSON.data)
                {
                    ShadowProfiles spdata = new ShadowProfiles()
                    {
                        Slot = data.Slot,
                        RoomID = dataJSON.RoomID,
                        SESInfoID = dataJSON.SESInfoID,
                        PropertyID = dataJSON.PropertyID,
                        DeepSetbackLimit = data.DeepSetbackLimit,
                        DeepSetbackLimit_override = data.DeepSetbackLimit_override,
                        DeepSetbackRecoveryTimeLimit = data.DeepSetbackRecoveryTimeLimit,
                        DeepSetbackRecoveryTimeLimit_override = data.DeepSetbackRecoveryTimeLimit_override,
                        RecoveryTimeLimit = data.RecoveryTimeLimit,
                        RecoveryTimeLimit_override = data.RecoveryTimeLimit_override,
                        SetbackLimit = data.SetbackLimit,
                        SetbackLimit_override = data.SetbackLimit_override,
                        SetbackLimitMax = data.SetbackLimitMax,
                        SetbackLimitMax_override = data.SetbackLimitMax_override,
                        SetbackLimitMin = data.SetbackLimitMin,
                        SetbackLimitMin_override = data.SetbackLimitMin_override,
                        OptionBits2 = data.OptionBits2,
                        OptionBits2_override = data.OptionBits2_override,
                        DeepSetbackRecoveryTimeStep = data.DeepSetbackRecoveryTimeStep,
                        DeepSetbackRecoveryTimeStep_override = data.DeepSetbackRecoveryTimeStep_override,
                        FSBVacationTempMin = data.FSBVacationTempMin,
                        FSBVacationTempMin_override = data.FSBVacationTempMin_override,
                        FSBVacationTempMax = data.FSBVacationTempMax,
                        FSBVacationTempMax_override = data.FSBVacationTempMax_override,
                        OptionBits5 = data.OptionBits5,
                        OptionBits5_override = data.OptionBits5_override,
                        RoomID3 = data.RoomID3,
                        RoomID3_override = data.RoomID3_override,
                        UnOccDelayDaytime = data.UnOccDelayDaytime,
                        UnOccDelayDaytime_override = data.UnOccDelayDaytime_override,
                        UnOccDelay1stNight = data.UnOccDelay1stNight,
                        UnOccDelay1stNight_override = data.UnOccDelay1stNight_override,
                        UnOccDelay2ndNight = data.UnOccDelay2ndNight,
                        UnOccDelay2ndNight_override = data.UnOccDelay2ndNight_override,
                        UserSetPoint = data.UserSetPoint,
                        UserSetPoint_override = data.UserSetPoint_override,
                        HeatCoolFanSetting = data.HeatCoolFanSetting,
                        HeatCoolFanSetting_override = data.HeatCoolFanSetting_override,
                        UserSetPointSleep = data.UserSetPointSleep,
                        UserSetPointSleep_override = data.UserSetPointSleep_override,
                        UIDisplayTemp = data.UIDisplayTemp,
                        UIDisplayTemp_override = data.UIDisplayTemp_override,
                        UserSetPointHeat = data.UserSetPointHeat,
                        UserSetPointHeat_override = data.UserSetPointHeat_override,
                        UserSetPointCool = data.UserSetPointCool,
                        UserSetPointCool_override = data.UserSetPointCool_override
                    };
                    // Shadow profiles are matched on slot, room, SES info and property; an
                    // existing row keeps its PKey and is overwritten.
                    ShadowProfiles[] spsInDB = SQLActions.query<ShadowProfiles>("SELECT * FROM ShadowProfiles WHERE Slot = ? AND RoomID = ? AND SESInfoID = ? AND PropertyID = ?",
                        data.Slot, dataJSON.RoomID, dataJSON.SESInfoID, dataJSON.PropertyID).ToArray();
                    if (spsInDB.Length > 0)
                    {
                        spdata.PKey = spsInDB[0].PKey;
                        SQLActions.update(spdata);
                    }
                    else
                        SQLActions.insert(spdata);
                }
            }
            else if (connectionType == typeof(PropertyAddress))
            {
                PropertyAddress addressData = (PropertyAddress)connection.JSON;
                setDefaultGeolocationHome(addressData, connection);
            }
            if (shouldDisplayEsense)
                Initializer.uideviceHandler.displayEsenseView();
        }

        /// <summary>
        /// Stores a default home location for a room once: an existing RoomLocationData row for it
        /// is never overwritten. IntVal1 and IntVal2 of the connection carry the SES info id and
        /// the room id the address was requested for.
        /// </summary>
        void setDefaultGeolocationHome(PropertyAddress addressData, Connection connection)
        {
            int SESInfoID = connection.IntVal1;
            int RoomID = connection.IntVal2;
            if (SQLActions2.query<RoomLocationData>("SELECT * FROM RoomLocationData WHERE SESInfoID = ? AND RoomID = ?", SESInfoID, RoomID).ToArray().Length > 0)
                return;
            RoomLocationData roomLocation = new RoomLocationData()
            {
                RoomID = RoomID,
                SESInfoID = SESInfoID,
                Radius = Methods.feetToMeters(1000)
            };
            // Coordinates from the reply are used as they are unless both are exactly 0, in which
            // case the address is geocoded instead.
            if (addressData.Lat != 0 || addressData.Lon != 0)
            {
                roomLocation.Latitude = addressData.Lat;
                roomLocation.Longitude = addressData.Lon;
                SQLActions2.insert(roomLocation);
                return;
            }

            string address = addressData.Address + ", " + addressData.City + ", " + addressData.State + ", " + addressData.Country;
            RoomLocationData latLon = Initializer.igeolocationHandler.getLatLonFromAddress(address);
            // If geocoding returns null nothing is stored, so a later PropertyAddress reply for
            // the room tries again.
            if(latLon != null)
            {
                roomLocation.Latitude = latLon.Latitude;
                roomLocation.Longitude = latLon.Longitude;
                SQLActions2.insert(roomLocation);
            }
        }
    }
}
