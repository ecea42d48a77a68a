/*
 * Fetches property and device data from the server and mirrors it into local SQL tables through
 * SQLActions, keyed by the shared RoomHandler.keyHash. MobilePropertyDataHandler caches
 * per-property flags and the app type. It also posts comfort preferences and stores them locally
 * only after the server accepts them. EsenseHandler polls every ten seconds for the thermostat in
 * DeviceHandler.CurrentThermostat and upserts eco devices, thermostats, HVAC configs and profiles.
 * It then refreshes CurrentThermostat from the cache and may switch the UI to the thermostat view
 * through Initializer.uiEsenseHandler.
 */
using System;
using System.Linq;
using CrossSQL;
using SQLTables = CrossSQL.SQLTables;
using ZalvaDor;
using ZalvaDor.JSONObjects;
using ZalvaDor.MobileRoomViewModels;
using EcoManageLibs.Frontend;
using EcoManageLibs.Backend;
using EcoManageLibs.GeolocationInterfaces;
using EcoManageLibs.UIInterfaces;

namespace EcoManageLibs.Backend
{
	/// <summary>
	/// Fixed recipient and subject for support mail.
	/// </summary>
	public class MailConstants {
		public const string SUPPORT_EMAIL = "mobile-support@vendor.example";
		public const string SUPPORT_SUBJECT = "Support Needed for EcoSmart Mobile";
	}

	public class MobilePropertyDataHandler {
		/// <summary>
		/// Reports through handleUI, which may be null. It passes true only after the cache row is
		/// written, and false when the connection failed or anything in the caching block threw.
		/// </summary>
		public static void getMobilePropertyData(int propertyID, Action<bool> handleUI) {
			MobileRoomViewModel.getMobilePropertyData(RoomHandler.keyHash, propertyID, connection => {
				if (!connection.DidFail) {
					try {
						// This cast throws if the response is another type. The catch below turns
						// that into a false result instead of crashing the callback.
						var json = (MobilePropertyData)connection.JSON;
						var cachedData = SQLActions.query<SQLTables.MobilePropertyData>(
							"SELECT * FROM `" + nameof(SQLTables.MobilePropertyData) + "` WHERE `" + nameof(SQLTables.MobilePropertyData.PropertyID) +
							"` = ?", propertyID).ToArray();
						// Upsert by PropertyID: an existing row is changed in place, keeping its
						// identity, and only the first match is touched. Otherwise a new row is
						// inserted.
						if (cachedData.Length > 0) {
							var dataToCache = cachedData[0];
							dataToCache.HasSmartWater = json.data.HasSmartWater;
							dataToCache.MobileAppType = json.data.MobileAppType;
							SQLActions.update(dataToCache);
						} else {
							SQLActions.insert(new SQLTables.MobilePropertyData {
								PropertyID = propertyID,
								HasSmartWater = json.data.HasSmartWater,
								MobileAppType = json.data.MobileAppType,
							});
						}
						if (handleUI != null) {
							handleUI.Invoke(true);
						}
					} catch (Exception) {
						if (handleUI != null) {
							handleUI.Invoke(false);
						}
					}
				} else {
					if (handleUI != null) {
						handleUI.Invoke(false);
					}
				}
			});
		}

		/// <summary>
		/// Rejects comfortLevel outside 1 to 5 synchronously, before any request: 0 or 6 throws, 1
		/// and 5 pass. handleUI is invoked without a null check, so callers must supply one.
		/// </summary>
		public static void setMobileUserPreferences(bool hasLargePets, bool willControlSmartWater, int comfortLevel, Action<bool> handleUI) {
			if (comfortLevel < 1 || comfortLevel > 5) {
				throw new Exception("Invalid comfortLevel for setMobileUserPreferences. comfortLevel must be a value greater than 0 and less than 6.");
			}
			MobileRoomViewModel.setMobileUserPreferences(RoomHandler.keyHash, hasLargePets, willControlSmartWater, comfortLevel, connection => {
				if (!connection.DidFail) {
					// Local preferences change only on success, so a failed request leaves the
					// previously stored values intact.
					Initializer.uipreferenceHandler.setBool("has_large_pets", hasLargePets);
					Initializer.uipreferenceHandler.setBool("will_control_smart_water", willControlSmartWater);
					Initializer.uipreferenceHandler.setInt("comfort_level", comfortLevel);
					handleUI(true);
				} else {
					handleUI(false);
				}
			});
		}

		/// <summary>
		/// Falls back to PropertyID 0 when no room is selected. Returns an empty string when no row
		/// is cached for that ID.
		/// </summary>
		public static String getCurrentPropertyTypeString() {
			int currentPropertyID = 0;
			if (RoomHandler.CurrentRoom != null) {
				currentPropertyID = RoomHandler.CurrentRoom.PropertyID;
			}
			// Starts a refresh but does not wait for its callback. The query below returns
			// whatever is cached at that moment.
			MobilePropertyDataHandler.getMobilePropertyData(currentPropertyID, null);
			SQLTables.MobilePropertyData[] mobilePropertyData = CrossSQL.SQLActions.query<SQLTables.MobilePropertyData>(
				"SELECT * FROM `" + nameof(SQLTables.MobilePropertyData) + "` WHERE `" + nameof(SQLTables.MobilePropertyData.PropertyID) + "` = ?", currentPropertyID).
				ToArray();
			return mobilePropertyData.Length > 0 ? mobilePropertyData[0].MobileAppType : "";
		}
	}

	/// <summary>
	/// Keeps a polling loop alive for the current thermostat and writes each response into the
	/// local cache.
	/// </summary>
	public class EsenseHandler {
		/// <summary>
		/// The one-shot timer for the next poll. Null means polling is stopped.
		/// </summary>
		System.Threading.Timer refreshTimer;

		/// <summary>
		/// Each timer fires once after 10000 ms (its period is infinite), sends the request, then
		/// re-runs the action. The action disposes that timer and creates a fresh one, so polls
		/// come about every ten seconds. Calling this again also disposes any existing timer first,
		/// so only one chain runs.
		/// </summary>
		public void startRefreshTimer() {
			// Declared as null first so the lambda can call itself to schedule the next tick.
			Action startRefreshTimerAction = null;
			startRefreshTimerAction = () => {
				stopRefreshTimer();

				refreshTimer = new System.Threading.Timer(o => {
					// CurrentThermostat is read on every tick, so polling follows a change of
					// thermostat without a restart.
					MobileRoomViewModel.getSingleDeviceAndEMS(RoomHandler.keyHash, DeviceHandler.CurrentThermostat.SESInfoID,
						DeviceHandler.CurrentThermostat.RoomID, DeviceHandler.CurrentThermostat.DeviceID, onConnectionFinished, true);
					// stopRefreshTimer nulls the field, which breaks the chain at the next tick
					// instead of rescheduling.
					if (refreshTimer != null) {
						startRefreshTimerAction();
					}
				}, null, TimeSpan.FromMilliseconds(10000), System.Threading.Timeout.InfiniteTimeSpan);
			};
			startRefreshTimerAction();
		}

		public void stopRefreshTimer() {
			// The null-conditional call lets stop be called when no timer exists.
			refreshTimer?.Dispose ();
			refreshTimer = null;
		}

		/// <summary>
		/// Handles only successful responses whose JSON is exactly AllDevices. It runs two passes:
		/// eco devices go into KeyRoomEcoDeviceData, then thermostats go into KeyRoomDeviceData
		/// with their HVAC configs and profiles.
		/// </summary>
		void onConnectionFinished(Connection connection) {
			bool shouldUpdateDisplay = false;

			if (!connection.DidFail && connection.JSON.GetType() == typeof(AllDevices)) {
				var devicesAndEMS = ((AllDevices)connection.JSON).data;
				var ecoDevices = ((AllDevices)connection.JSON).ecoData;

				if (ecoDevices != null && ecoDevices.Length > 0) {
					foreach (var eDev in ecoDevices) {
						// SESInfoID comes from the cached property row. Eco devices whose
						// PropertyID is not cached are skipped entirely.
						var kpd = SQLActions.query<SQLTables.KeyRoomPropertyData>("SELECT * FROM " + nameof(SQLTables.KeyRoomPropertyData) + " WHERE " + nameof(SQLTables.KeyRoomPropertyData.PropertyID) + " = " + "?", eDev.PropertyID).ToArray();
						if (kpd != null && kpd.Length > 0) {
							var sesInfoID = kpd [0].SESInfoID;

							// Built fresh from the response each time. PKey is copied below only
							// when a cached row exists, so update targets that row.
							SQLTables.KeyRoomEcoDeviceData device = new SQLTables.KeyRoomEcoDeviceData ();
							var liveDatum = eDev.LCMLiveData;
							device.CurrentOutlet0 = liveDatum.CurrentOutlet0;
							device.CurrentOutlet1 = liveDatum.CurrentOutlet1;
							device.DateTime = Methods.tryDateTimeParse(eDev.DateTime);
							device.DeviceID = eDev.DeviceID;
							device.DeviceType = eDev.DeviceType;
							device.InstantAmpsOutlet0 = eDev.InstantAmpsOutlet0;
							device.InstantAmpsOutlet1 = eDev.InstantAmpsOutlet1;
							device.InstantVolts = eDev.InstantVolts;
							device.Invalid = liveDatum.Invalid;
							device.LCMInfoID = eDev.LCMInfoID;
							device.LCMLiveDataID = liveDatum.LCMLiveDataID;
							device.LCMLiveDateTime = Methods.tryDateTimeParse(liveDatum.DateTime);
							device.LightLevel = liveDatum.LightLevel;
							device.MidPeakWattSecondsOutlet0 = liveDatum.MidPeakWattSecondsOutlet0;
							device.MidPeakWattSecondsOutlet1 = liveDatum.MidPeakWattSecondsOutlet1;
							device.Occupied = liveDatum.Occupied;
							device.OccupiedTime = liveDatum.OccupiedTime;
							device.OffPeakWattSecondsOutlet0 = liveDatum.OffPeakWattSecondsOutlet0;
							device.OffPeakWattSecondsOutlet1 = liveDatum.OffPeakWattSecondsOutlet1;
							device.OnPeakWattSecondsOutlet0 = liveDatum.OnPeakWattSecondsOutlet0;
							device.OnPeakWattSecondsOutlet1 = liveDatum.OnPeakWattSecondsOutlet1;
							device.PanID = eDev.PanID;
							device.PowerFactorOutlet0 = liveDatum.PowerFactorOutlet0;
							device.PowerFactorOutlet1 = liveDatum.PowerFactorOutlet1;
							device.PowerOutlet0 = liveDatum.PowerOutlet0;
							device.PowerOutlet1 = liveDatum.PowerOutlet1;
							device.RelayStateOutlet0 = liveDatum.RelayStateOutlet0;
							device.RelayStateOutlet1 = liveDatum.RelayStateOutlet1;
							device.RelayStatus = eDev.RelayStatus;
							device.Room = eDev.Room;
							device.RoomID = eDev.RoomID;
							device.SESInfoID = sesInfoID;
							device.UnoccupiedTime = liveDatum.UnoccupiedTime;
							device.Voltage = liveDatum.Voltage;
							device.MacAddress = eDev.ZigAddress;
							device.PropertyID = eDev.PropertyID;
							device.HoldState = eDev.HoldState;
							device.LastUpdate = DateTime.Now;

							// Identity for the upsert is the pair SESInfoID and DeviceID.
							var cachedDevice = CrossSQL.SQLActions.query<SQLTables.KeyRoomEcoDeviceData>(
								"SELECT * FROM " + nameof(SQLTables.KeyRoomEcoDeviceData) + " WHERE `" + nameof(SQLTables.KeyRoomEcoDeviceData.SESInfoID) + "` = ? AND `" + nameof(SQLTables.KeyRoomEcoDeviceData.DeviceID) + "` = ?", device.SESInfoID, device.DeviceID).ToArray();
							if (cachedDevice != null && cachedDevice.Length > 0) {
								device.PKey = cachedDevice [0].PKey;
								CrossSQL.SQLActions.update(device);
							} else {
								SQLActions.insert(device);
							}
						}
					}
				}

				foreach(var devAndEms in devicesAndEMS)
				{
					var kpd = SQLActions.query<SQLTables.KeyRoomPropertyData>("SELECT * FROM KeyRoomPropertyData WHERE PropertyID = ?", devAndEms.PropertyID).ToArray();
					if (kpd != null && kpd.Length > 0) {
						var sesInfoID = kpd [0].SESInfoID;

						SQLTables.KeyRoomDeviceData device = new SQLTables.KeyRoomDeviceData ();
						device.DeviceID = devAndEms.DeviceID;
						device.MacAddress = devAndEms.ZigAddress;
						device.RoomID = devAndEms.RoomID;
						device.SESInfoID = sesInfoID;
						device.Calibration = devAndEms.DeviceCalibration.Calibration;
						// Clears bit 64 from the profile type and writes the cleared value back
						// into the response object as well. For example, 65 becomes 1, while 3
						// stays 3.
						device.CurrentlyActiveProfileType = devAndEms.CurrentlyActiveProfileType = devAndEms.CurrentlyActiveProfileType & ~64;
						device.RH = devAndEms.RH;
						device.DateTime = Methods.tryDateTimeParse(devAndEms.DateTime);
						device.Flags2 = devAndEms.Flags2;
						device.RelayMap = devAndEms.RelayMap;
						device.HoldState = devAndEms.HoldState;

						// Upserted by HVACConfigID. The device row keeps only that ID, so devices
						// sharing a config share one cached row.
						var hvacConfig = new SQLTables.KeyHVACConfig();
						hvacConfig.HVACConfigID = devAndEms.HVACConfig.HVACConfigID;
						hvacConfig.HVACConfigName = devAndEms.HVACConfig.HVACConfigName;
						hvacConfig.HVACRelay1 = devAndEms.HVACConfig.HVACRelay1;
						hvacConfig.HVACRelay2 = devAndEms.HVACConfig.HVACRelay2;
						hvacConfig.HVACRelay3 = devAndEms.HVACConfig.HVACRelay3;
						hvacConfig.HVACRelay4 = devAndEms.HVACConfig.HVACRelay4;
						hvacConfig.HVACRelay5 = devAndEms.HVACConfig.HVACRelay5;
						hvacConfig.HVACRelay6 = devAndEms.HVACConfig.HVACRelay6;
						hvacConfig.HVACRelay7 = devAndEms.HVACConfig.HVACRelay7;
						var cachedHVACConfigs = SQLActions.query<SQLTables.KeyHVACConfig>("SELECT * FROM KeyHVACConfig WHERE HVACConfigID = ?", hvacConfig.HVACConfigID).ToArray();
						if (cachedHVACConfigs.Length > 0) {
							SQLActions.update(hvacConfig);
						} else {
							SQLActions.insert(hvacConfig);
						}
						device.HVACConfig = devAndEms.HVACConfig.HVACConfigID;

						device.LastUpdate = DateTime.Now;

						device.Opto = devAndEms.Opto;

						// Walks the seven fixed profile slots, with i = 6 falling to default for
						// Profile7. A slot whose ProfileID is 0 is treated as empty and not
						// cached, yet the device still records 0 for it below.
						for (int i = 0; i < 7; i++) {
							Profile profile;
							switch (i) {
							case 0:
								profile = devAndEms.Profile1;
								break;
							case 1:
								profile = devAndEms.Profile2;
								break;
							case 2:
								profile = devAndEms.Profile3;
								break;
							case 3:
								profile = devAndEms.Profile4;
								break;
							case 4:
								profile = devAndEms.Profile5;
								break;
							case 5:
								profile = devAndEms.Profile6;
								break;
							default:
								profile = devAndEms.Profile7;
								break;
							}
							if (profile.ProfileID != 0) {
								var kProfile = new SQLTables.KeyProfile();

								kProfile.HeatCoolFanSetting = profile.HeatCoolFanSetting;
								kProfile.OptionBits = profile.OptionBits;
								kProfile.OptionBits3 = profile.OptionBits3;
								kProfile.OptionBits4 = profile.OptionBits4;
								kProfile.ProfileID = profile.ProfileID;
								kProfile.ProfileName = profile.ProfileName;
								kProfile.RoomID1 = profile.RoomID1;
								kProfile.RoomID2 = profile.RoomID2;

								kProfile.SetbackLimitMax = profile.SetbackLimitMax;
								kProfile.SetbackLimitMin = profile.SetbackLimitMin;

								kProfile.UserSetPointLimitMax = profile.UserSetPointLimitMax;
								kProfile.UserSetPointLimitMin = profile.UserSetPointLimitMin;

								kProfile.FSBVacationTempMax = profile.FSBVacationTempMax;
								kProfile.FSBVacationTempMin = profile.FSBVacationTempMin;
								kProfile.UserSetPoint = profile.UserSetPoint;
								kProfile.UserSetPointSleep = profile.UserSetPointSleep;
								kProfile.UIDisplayTemp = profile.UIDisplayTemp;
								kProfile.UserSetPointHeat = profile.UserSetPointHeat;
								kProfile.UserSetPointCool = profile.UserSetPointCool;

								var cachedProfiles = SQLActions.query<SQLTables.KeyProfile>("SELECT * FROM KeyProfile WHERE ProfileID = ?", kProfile.ProfileID).ToArray();
								if (cachedProfiles.Length > 0) {
									SQLActions.update(kProfile);
								} else {
									SQLActions.insert(kProfile);
								}
							}
						}
						device.Profile1 = devAndEms.Profile1.ProfileID;
						device.Profile2 = devAndEms.Profile2.ProfileID;
						device.Profile3 = devAndEms.Profile3.ProfileID;
						device.Profile4 = devAndEms.Profile4.ProfileID;
						device.Profile5 = devAndEms.Profile5.ProfileID;
						device.Profile6 = devAndEms.Profile6.ProfileID;
						device.Profile7 = devAndEms.Profile7.ProfileID;
						device.Temperature = devAndEms.Temperature;
						device.ThermostatMode = devAndEms.ThermostatMode;
						device.UserSetPoint = devAndEms.UserSetPoint;
						device.Room = devAndEms.Room;

						var cachedDevice = CrossSQL.SQLActions.query<SQLTables.KeyRoomDeviceData>("SELECT * FROM KeyRoomDeviceData WHERE SESInfoID = ? AND DeviceID = ?", device.SESInfoID, device.DeviceID).ToArray();
						if (cachedDevice.Length > 0) {
							device.PKey = cachedDevice[0].PKey;
							SQLActions.update(device);
						} else {
							SQLActions.insert(device);
						}

						// When this row is the thermostat being viewed, it is re-read from the
						// cache so CurrentThermostat holds the stored row, including its PKey.
						if (device.DeviceID == DeviceHandler.CurrentThermostat.DeviceID && device.SESInfoID == DeviceHandler.CurrentThermostat.SESInfoID) {
							var cached = SQLActions
								.query<SQLTables.KeyRoomDeviceData>("SELECT * FROM KeyRoomDeviceData WHERE SESInfoID = ? AND DeviceID = ?", 
																 device.SESInfoID, device.DeviceID)
								.ToArray();
							if (cached.Length > 0) {
								DeviceHandler.CurrentThermostat = cached [0];
							}
						}
					}

					// Overwritten for each device, so the value from the last device decides. With
					// no devices it stays false and the view is not changed.
					shouldUpdateDisplay = !DeviceHandler.shouldDisplayEsenseView();
				}
			}

			// Navigation happens once, after all cache writes have finished.
			if (shouldUpdateDisplay) {
				Initializer.uiEsenseHandler.goToThermostatView();
			}
		}
	}
}
