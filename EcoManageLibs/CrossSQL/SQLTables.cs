/*
 * Declares the sqlite-net row classes of the local database, one table per class. Columns come
 * from the public properties, including inherited ones, so each subclass of AutoPKey or
 * KeyRoomAnyDeviceData repeats the base columns in its own table. Most rows are tied to a room by
 * the pair SESInfoID and RoomID. Some tables carry their own primary key instead of the
 * auto-increment PKey.
 */
using System;
using SQLite;

// The tables of the local database, created and emptied by EcoManageLibs.Initializer.
namespace CrossSQL.SQLTables
{
	public class AutoPKey
	{
		/// <summary>
		/// sqlite-net assigns the key on insert. A row that has not been inserted still has PKey 0,
		/// which RoomHandler.keepRooms relies on to choose between insert and update.
		/// </summary>
		[PrimaryKey, AutoIncrement]
		public int PKey { get; set; }
	}

	/// <summary>
	/// Columns shared by thermostat rows and switch or outlet rows, so either kind can be found by
	/// room.
	/// </summary>
	public class KeyRoomAnyDeviceData : AutoPKey
	{
		/// <summary>
		/// Together with RoomID, this identifies the room the row belongs to.
		/// </summary>
		public int SESInfoID { get; set; }
		public int RoomID { get; set; }
		public int DeviceID { get; set; }
		public string Room { get; set; }
		public bool HoldState { get; set; }
	}

	// A thermostat of a room.
	public class KeyRoomDeviceData : KeyRoomAnyDeviceData
	{
		public string MacAddress { get; set; }
		public int Calibration { get; set; }
		public int CurrentlyActiveProfileType { get; set; }
		public int RH { get; set; }
		public int Flags2 { get; set; }
		public int RelayMap { get; set; }
		public int Opto { get; set; }
		public int Temperature { get; set; }
		public int ThermostatMode { get; set; }
		public int UserSetPoint { get; set; }
		public int HVACConfig { get; set; }
		/// <summary>
		/// Seven profile columns, Profile1 to Profile7, are kept as plain integers.
		/// </summary>
		public int Profile1 { get; set; }
		public int Profile2 { get; set; }
		public int Profile3 { get; set; }
		public int Profile4 { get; set; }
		public int Profile5 { get; set; }
		public int Profile6 { get; set; }
		public int Profile7 { get; set; }
		public DateTime DateTime { get; set; }
		public DateTime LastUpdate { get; set; }
	}

	// A switch or outlet (DeviceType "...switch..." or "...guard...") of a room.
	public class KeyRoomEcoDeviceData : KeyRoomAnyDeviceData
	{
		/// <summary>
		/// Unlike thermostat rows, these rows also carry the PropertyID of their home.
		/// </summary>
		public int PropertyID { get; set; }
		public string DeviceType { get; set; }
		public string MacAddress { get; set; }
		public string PanID { get; set; }
		/// <summary>
		/// LCMInfoID, OccupiedTime and UnoccupiedTime are the only long columns here; every other
		/// numeric column is an int.
		/// </summary>
		public long LCMInfoID { get; set; }
		public int RelayStatus { get; set; }
		public int InstantVolts { get; set; }
		/// <summary>
		/// Values that end in Outlet0 and Outlet1 come in pairs, one column for each of the
		/// device's two outlets.
		/// </summary>
		public int InstantAmpsOutlet0 { get; set; }
		public int InstantAmpsOutlet1 { get; set; }
		public int CurrentOutlet0 { get; set; }
		public int CurrentOutlet1 { get; set; }
		public int Invalid { get; set; }
		public int LCMLiveDataID { get; set; }
		public int LightLevel { get; set; }
		public int Occupied { get; set; }
		public int OffPeakWattSecondsOutlet0 { get; set; }
		public int OffPeakWattSecondsOutlet1 { get; set; }
		public int MidPeakWattSecondsOutlet0 { get; set; }
		public int MidPeakWattSecondsOutlet1 { get; set; }
		public int OnPeakWattSecondsOutlet0 { get; set; }
		public int OnPeakWattSecondsOutlet1 { get; set; }
		public int PowerOutlet0 { get; set; }
		public int PowerOutlet1 { get; set; }
		public int PowerFactorOutlet0 { get; set; }
		public int PowerFactorOutlet1 { get; set; }
		public int RelayStateOutlet0 { get; set; }
		public int RelayStateOutlet1 { get; set; }
		public int Voltage { get; set; }
		public long OccupiedTime { get; set; }
		public long UnoccupiedTime { get; set; }
		public DateTime DateTime { get; set; }
		public DateTime LCMLiveDateTime { get; set; }
		public DateTime LastUpdate { get; set; }
	}

	// A room the key has access to; PermissionName holds the server's permission names, comma separated.
	public class KeyRoomPropertyData : AutoPKey
	{
		/// <summary>
		/// keepRooms matches server rooms to rows by SESInfoID and RoomID only; the other columns
		/// are rewritten on every refresh.
		/// </summary>
		public int SESInfoID { get; set; }
		public int RoomID { get; set; }
		public int PropertyID { get; set; }
		public string PropertyName { get; set; }
		public string RoomName { get; set; }
		/// <summary>
		/// QRCodeViewHandler splits this on commas and looks for "Master", ignoring case and
		/// spaces.
		/// </summary>
		public string PermissionName { get; set; }
	}

	public class KeyHVACConfig
	{
		/// <summary>
		/// The id comes with the data rather than from sqlite-net, and there can be only one row
		/// per HVACConfigID.
		/// </summary>
		[PrimaryKey]
		public int HVACConfigID { get; set; }
		public string HVACConfigName { get; set; }
		public string HVACRelay1 { get; set; }
		public string HVACRelay2 { get; set; }
		public string HVACRelay3 { get; set; }
		public string HVACRelay4 { get; set; }
		public string HVACRelay5 { get; set; }
		public string HVACRelay6 { get; set; }
		public string HVACRelay7 { get; set; }
	}

	public class KeyProfile
	{
		/// <summary>
		/// Keyed by the given ProfileID, so a profile id has at most one row.
		/// </summary>
		[PrimaryKey]
		public int ProfileID { get; set; }
		public string ProfileName { get; set; }
		public int HeatCoolFanSetting { get; set; }
		public int OptionBits { get; set; }
		public int OptionBits3 { get; set; }
		public int OptionBits4 { get; set; }
		public int RoomID1 { get; set; }
		public int RoomID2 { get; set; }
		public int SetbackLimitMax { get; set; }
		public int SetbackLimitMin { get; set; }
		public int UserSetPointLimitMax { get; set; }
		public int UserSetPointLimitMin { get; set; }
		public int FSBVacationTempMax { get; set; }
		public int FSBVacationTempMin { get; set; }
		public int UserSetPoint { get; set; }
		public int UserSetPointSleep { get; set; }
		public int UIDisplayTemp { get; set; }
		public int UserSetPointHeat { get; set; }
		public int UserSetPointCool { get; set; }
	}

	/// <summary>
	/// Each setting is paired with a bool column of the same name plus _override.
	/// </summary>
	public class ShadowProfiles : AutoPKey
	{
		/// <summary>
		/// Slot, SESInfoID, RoomID and PropertyID are the only columns that have no _override
		/// partner.
		/// </summary>
		public int Slot { get; set; }
		public int SESInfoID { get; set; }
		public int RoomID { get; set; }
		public int PropertyID { get; set; }
		public int UserSetPoint { get; set; }
		public bool UserSetPoint_override { get; set; }
		public int UserSetPointSleep { get; set; }
		public bool UserSetPointSleep_override { get; set; }
		public int UserSetPointHeat { get; set; }
		public bool UserSetPointHeat_override { get; set; }
		public int UserSetPointCool { get; set; }
		public bool UserSetPointCool_override { get; set; }
		public int UIDisplayTemp { get; set; }
		public bool UIDisplayTemp_override { get; set; }
		public int HeatCoolFanSetting { get; set; }
		public bool HeatCoolFanSetting_override { get; set; }
		public int RecoveryTimeLimit { get; set; }
		public bool RecoveryTimeLimit_override { get; set; }
		public int SetbackLimit { get; set; }
		public bool SetbackLimit_override { get; set; }
		public int SetbackLimitMin { get; set; }
		public bool SetbackLimitMin_override { get; set; }
		public int SetbackLimitMax { get; set; }
		public bool SetbackLimitMax_override { get; set; }
		public int DeepSetbackLimit { get; set; }
		public bool DeepSetbackLimit_override { get; set; }
		public int DeepSetbackRecoveryTimeLimit { get; set; }
		public bool DeepSetbackRecoveryTimeLimit_override { get; set; }
		public int DeepSetbackRecoveryTimeStep { get; set; }
		public bool DeepSetbackRecoveryTimeStep_override { get; set; }
		public int FSBVacationTempMin { get; set; }
		public bool FSBVacationTempMin_override { get; set; }
		public int FSBVacationTempMax { get; set; }
		public bool FSBVacationTempMax_override { get; set; }
		public int OptionBits2 { get; set; }
		public bool OptionBits2_override { get; set; }
		public int OptionBits5 { get; set; }
		public bool OptionBits5_override { get; set; }
		public int RoomID3 { get; set; }
		public bool RoomID3_override { get; set; }
		public int UnOccDelayDaytime { get; set; }
		public bool UnOccDelayDaytime_override { get; set; }
		public int UnOccDelay1stNight { get; set; }
		public bool UnOccDelay1stNight_override { get; set; }
		public int UnOccDelay2ndNight { get; set; }
		public bool UnOccDelay2ndNight_override { get; set; }
	}

	public class MobilePropertyData
	{
		/// <summary>
		/// One row per PropertyID, because the property id is the primary key.
		/// </summary>
		[PrimaryKey]
		public int PropertyID { get; set; }
		public bool HasSmartWater { get; set; }
		public string MobileAppType { get; set; }
	}

	/// <summary>
	/// UsersForKey, GeofenceData, WifiLocationData and LastGeoStatus declare no columns of their
	/// own, so each of these tables holds only the inherited PKey.
	/// </summary>
	public class UsersForKey : AutoPKey
	{
	}

	public class GeofenceData : AutoPKey
	{
	}

	public class WifiLocationData : AutoPKey
	{
	}

	public class LastGeoStatus : AutoPKey
	{
	}

	// A room's home location; Radius in metres.
	public class RoomLocationData : AutoPKey
	{
		public int SESInfoID { get; set; }
		public int RoomID { get; set; }
		/// <summary>
		/// Stored as doubles, which keeps full coordinate precision.
		/// </summary>
		public double Latitude { get; set; }
		public double Longitude { get; set; }
		public int Radius { get; set; }
	}

	public class RoomLocationAddress : AutoPKey
	{
		/// <summary>
		/// Holds only the room pair on top of PKey.
		/// </summary>
		public int SESInfoID { get; set; }
		public int RoomID { get; set; }
	}

	public class KeyHashStore : AutoPKey
	{
		public string KeyHash { get; set; }
	}

	public class KeyChainBackup
	{
		/// <summary>
		/// The string key is the primary key, so each ValueKey holds one Value.
		/// </summary>
		[PrimaryKey]
		public string ValueKey { get; set; }
		public string Value { get; set; }
	}

	public enum DeviceGroupType
	{
		/// <summary>
		/// The numbers are given explicitly, so the stored values stay the same if the members are
		/// reordered; sqlite-net stores enums as integers by default.
		/// </summary>
		Switch = 0,
		Outlet = 1
	}

	public class DeviceGroup
	{
		/// <summary>
		/// Groups get their own auto-increment key, which DeviceGroupDevice.GroupID refers to.
		/// </summary>
		[PrimaryKey, AutoIncrement]
		public int GroupID { get; set; }
		public string GroupName { get; set; }
		public int SESInfoID { get; set; }
		public int RoomID { get; set; }
		public DeviceGroupType Type { get; set; }
	}

	// DeviceID is the PKey of a KeyRoomEcoDeviceData row.
	public class DeviceGroupDevice : AutoPKey
	{
		/// <summary>
		/// Each row links one device to one group. Nothing here stops the same pair from being
		/// stored twice or a device from being in several groups.
		/// </summary>
		public int GroupID { get; set; }
		public int DeviceID { get; set; }
	}

	// PKey is the device row's PKey.
	public class ThermostatNameOverride
	{
		/// <summary>
		/// The key is set to the device row's PKey rather than generated, so each device has at
		/// most one override name.
		/// </summary>
		[PrimaryKey]
		public int PKey { get; set; }
		public string Name { get; set; }
	}

	public class SwitchNameOverride
	{
		/// <summary>
		/// Keyed like ThermostatNameOverride, but for switch devices.
		/// </summary>
		[PrimaryKey]
		public int PKey { get; set; }
		public string Name { get; set; }
	}

	public class OutletNameOverride
	{
		/// <summary>
		/// Keyed like ThermostatNameOverride, but for outlet devices.
		/// </summary>
		[PrimaryKey]
		public int PKey { get; set; }
		public string Name { get; set; }
	}
}
