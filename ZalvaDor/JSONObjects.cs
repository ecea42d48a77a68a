/*
 * Holds the JSON reply and push-notification payload shapes; none of its members carry behaviour
 * beyond property getters. Reply wrappers such as Rooms or GetDeviceAndEMS derive from RootObject
 * for the success flag, and TotalCountObject or AffectedRowsObject add a count beside a typed data
 * member, usually an array of one of the structs here. Most string properties keep a private
 * backing field and turn a null into an empty string on read, so callers can format or compare
 * them without null checks. MobileAppType falls back to "Default" instead, and
 * CreateWithToken.Permissions strips null entries on read. Array properties get no such fallback
 * and can still be null. Push-notification types pair a Type string from PushNotificationJSONBase
 * with a typed Data payload built on PushNotificationSESNRoom.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace ZalvaDor.JSONObjects
{
        /// <summary>
        /// Abstract root of the reply wrappers, so only concrete reply types such as GetCoordinator
        /// or SuccessOnly can be created. Plain records such as DeviceAndEMS, CommandQueueResponse
        /// and the push-notification classes do not derive from it.
        /// </summary>
        public abstract class RootObject
        {
            /// <summary>
            /// A bool defaults to false, so a reply object whose success was never set reads as a
            /// failure rather than a success.
            /// </summary>
            public bool success { get; set; }
        }

        /// <summary>
        /// Base for list replies that carry a count beside their data array. Nothing here checks
        /// totalCount against the length of that array, so code that needs both should read both.
        /// </summary>
        public abstract class TotalCountObject : RootObject
        {
            public int totalCount { get; set; }
        }

        /// <summary>
        /// Base for write replies, such as the insert results further down, that report how many
        /// rows changed. The sample under AttachedDeviceInserts shows affectedRows 1 beside a
        /// one-element data array.
        /// </summary>
        public abstract class AffectedRowsObject : RootObject
        {
            public int affectedRows { get; set; }
        }

        /// <summary>
        /// A struct, so reading DeviceAndEMS.DeviceCalibration or EcoDevice.DeviceCalibration hands
        /// back a copy. Changing that copy does not change the owner until it is assigned back.
        /// </summary>
        public struct DeviceCalibration
        {
            public int DeviceID { get; set; }
            public int Calibration { get; set; }

            /// <summary>
            /// Stays null until set; the property below maps that null to an empty string. The
            /// Device sample shows CalibrationDateTime arriving as null, which reads here as "".
            /// </summary>
            private string calibrationDateTime;

            /// <summary>
            /// The date and time stay text and are never parsed here, so callers that compare or
            /// sort by time must convert them first.
            /// </summary>
            public string CalibrationDateTime { get { return calibrationDateTime ?? ""; } set { calibrationDateTime = value; } }
        }
        
        /// <summary>
        /// A class that combines a device record, seven profile slots, an HVAC configuration, a
        /// calibration and the latest instant readings in one object. GetDeviceAndEMS and
        /// AllDevices return arrays of it.
        /// </summary>
        public class DeviceAndEMS
        {
            /// <summary>
            /// These backing fields are null until set; every public string property below turns a
            /// null into "".
            /// </summary>
            private string panId;
            private string zigAddress;
            private string dateTime;
            private string deviceType;
            private string room;
            
            /// <summary>
            /// The PAN identifier is a string here, while Coordinator.PAN is an int, so matching a
            /// device to its coordinator needs a conversion.
            /// </summary>
            public string PanID { get { return panId ?? ""; } set { panId = value; } }
            public int RoomID { get; set; }
            public int PropertyID { get; set; }
            public string ZigAddress { get { return zigAddress ?? ""; } set { zigAddress = value; } }
            public string DeviceType { get { return deviceType ?? ""; } set { deviceType = value; } }
            public string Room { get { return room ?? ""; } set { room = value; } }

            /// <summary>
            /// The seven profile slots are Profile structs, so a getter returns a copy and a line
            /// such as x.Profile1.UserSetPoint = 5 does not compile. Copy the slot to a local,
            /// change it, then assign it back. A slot that was never set holds all zero numbers and
            /// an empty ProfileName.
            /// </summary>
            public Profile Profile1 { get; set; }
            public Profile Profile2 { get; set; }
            public Profile Profile3 { get; set; }
            public Profile Profile4 { get; set; }
            public Profile Profile5 { get; set; }
            public Profile Profile6 { get; set; }
            public Profile Profile7 { get; set; }

            /// <summary>
            /// Also a struct, so the copy-then-assign rule of the profile slots applies here too.
            /// </summary>
            public HVACConfigs HVACConfig { get; set; }
            public DeviceCalibration DeviceCalibration { get; set; }
            
            /// <summary>
            /// A long, matching Device.MostRecentEMSInfoID, so identifiers above the int range fit
            /// in both.
            /// </summary>
            public long EMSInfoID { get; set; }
            public int DeviceID { get; set; }
            /// <summary>
            /// A property named DateTime hides the System.DateTime type inside this class. Code
            /// written here that means the type must name it as System.DateTime. The same holds in
            /// EGS, LCMLiveData and EcoDevice.
            /// </summary>
            public string DateTime { get { return dateTime ?? ""; } set { dateTime = value; } }
            
            //EMSInstant stuffs
            public int Invalid { get; set; }
            /// <summary>
            /// The instant readings that follow are plain ints with no null form, so a reading that
            /// was never set and a genuine zero both read as 0.
            /// </summary>
            public int CurrentlyActiveProfileType { get; set; }
            public int FirmwareVersion { get; set; }
            public int UserSetPoint { get; set; }
            public int Temperature { get; set; }
            public int RH { get; set; }
            public int ThermostatMode { get; set; }
            public int Flags2 { get; set; }
            public int Opto { get; set; }
            public int Channel { get; set; }
            public int RelayMap { get; set; }
            public bool HoldState { get; set; }
            //Instantstuffs done
        }

        /*{
            "GetProfileList": [
                {
                      "ProfileID": 1,
                      "UserSetPointLimitMax": 15555,
                      "UserSetPointLimitMin": 1555,
                      "SetbackLimitMax": 255,
                      "SetbackLimitMin": 25,
                      "RoomID1": 1,
                      "RoomID2": 2,
                      "OptionBits": 5, 
                      "OptionBits3": 5, 
                      "OptionBits4": 5,
                      "HeatCoolFanSetting": 4, 
                      "FSBVacationTempMax": 5, 
                      "FSBVacationTempMin": 6, 
                      "UserSetPoint": 7, 
                      "UserSetPointSleep": 0, 
                      "UIDisplayTemp": 0, 
                      "UserSetPointHeat": 0, 
                      "UserSetPointCool": 7
                }
            ],
            "success": true
        }*/       

        public struct Profile
        {
            /// <summary>
            /// Unlike most structs here, Profile exposes its numbers as public fields. Only
            /// ProfileName is a property with a null-to-empty getter.
            /// </summary>
            private string profileName;
            /// <summary>
            /// The sample above shows the key names these fields match, from ProfileID through
            /// UserSetPointCool.
            /// </summary>
            public int ProfileID;
            public int UserSetPointLimitMin;
            public int UserSetPointLimitMax;
            public int SetbackLimitMax;
            public int SetbackLimitMin;
            public int RoomID1;
            public int RoomID2;
            public int OptionBits;
            public int OptionBits3;
            public int OptionBits4;
            public int HeatCoolFanSetting;
            public int FSBVacationTempMin;
            public int FSBVacationTempMax;
            public int UserSetPoint;
            public int UserSetPointSleep;
            public int UIDisplayTemp;
            public int UserSetPointHeat;
            public int UserSetPointCool;

            public string ProfileName { get { return profileName ?? ""; } set { profileName = value; } }
        }

        /// <summary>
        /// Holds a configuration ID and name plus seven relay slots, each named by a string such as
        /// the one shown in the sample below. Every relay property reads "" when its field is null.
        /// </summary>
        public struct HVACConfigs
        {
            private string hvacConfigName;
            private string hvacRelay1;
            private string hvacRelay2;
            private string hvacRelay3;
            private string hvacRelay4;
            private string hvacRelay5;
            private string hvacRelay6;
            private string hvacRelay7;

            /*"HVACConfig": 
            {
                "HVACConfigID": 1,
                "HVACConfigName": "LCM",
                "HVACRelay1": "CompressorHeat",
                "HVACRelay2": "StageTwoHeat",
                "HVACRelay3": "StageThreeHeat",
                "HVACRelay4": "CompressorCool",
                "HVACRelay5": "StagetTwoCool",
                "HVACRelay6": "FanProgController",
                "HVACRelay7": "OneStageStgController"
            }*/

            public int HVACConfigID;

            /// <summary>
            /// The configuration name and all seven relay names read "" when unset, so an empty
            /// relay slot can be tested with a plain string comparison.
            /// </summary>
            public string HVACConfigName { get { return hvacConfigName ?? ""; } set { hvacConfigName = value; } }
            public string HVACRelay1 { get { return hvacRelay1 ?? ""; } set { hvacRelay1 = value; } }
            public string HVACRelay2 { get { return hvacRelay2 ?? ""; } set { hvacRelay2 = value; } }
            public string HVACRelay3 { get { return hvacRelay3 ?? ""; } set { hvacRelay3 = value; } }
            public string HVACRelay4 { get { return hvacRelay4 ?? ""; } set { hvacRelay4 = value; } }
            public string HVACRelay5 { get { return hvacRelay5 ?? ""; } set { hvacRelay5 = value; } }
            public string HVACRelay6 { get { return hvacRelay6 ?? ""; } set { hvacRelay6 = value; } }
            public string HVACRelay7 { get { return hvacRelay7 ?? ""; } set { hvacRelay7 = value; } }
        }

        /// <summary>
        /// The ID is a public field and the name a null-safe property. The sample also shows a
        /// HasSmartWater key that has no member here; MobilePropertyDataData carries that key.
        /// </summary>
        public struct Property
        {
            /* 
            "data": {
                "ID": 10161,
                "HasSmartWater": false
            },
            "success": true
            */

            private string propertyName;

            /// <summary>
            /// Stays 0 when never set, so 0 cannot be told apart from an ID that was sent as 0.
            /// </summary>
            public int ID;

            /// <summary>
            /// Reads "" when no name has been set.
            /// </summary>
            public string PropertyName { get { return propertyName ?? ""; } set { propertyName = value; } }
        }

        /// <summary>
        /// Has the same shape as GetAllNTSEChildrenSV below. Having two types lets callers tell the
        /// two replies apart by type while the JSON stays the same.
        /// </summary>
        public class GetAllNTSEChildren : TotalCountObject
        {
            public Property[] data { get; set; }
        }

        /// <summary>
        /// Same members as GetAllNTSEChildren, so changes to one reply shape usually need to be
        /// mirrored in the other.
        /// </summary>
        public class GetAllNTSEChildrenSV : TotalCountObject
        {
            public Property[] data { get; set; }
        }

        /// <summary>
        /// A device row with its room, address, type and notes. The sample shows Room arriving as
        /// null, which the getter turns into "". The sample's Calibration and CalibrationDateTime
        /// keys have no member here.
        /// </summary>
        public struct Device
        {
            /*
            "DeviceID": 2524,
            "PropertyID": 2,
            "RoomID": 4,
            "Room": null,
            "ZigAddress": "0x0007813700030000",
            "DeviceType": "LCM1000",
            "Notes": "",
            "MostRecentEMSInfoID": 0,
            "Calibration": null,
            "CalibrationDateTime": null
            */

            private string room;
            /// <summary>
            /// Backing fields for the null-safe string properties below.
            /// </summary>
            private string zigAddress;
            private string deviceType;
            private string notes;

            public int DeviceID;
            public int PropertyID;
            public int RoomID;
            /// <summary>
            /// A long, matching DeviceAndEMS.EMSInfoID, so the two can be compared directly.
            /// </summary>
            public long MostRecentEMSInfoID;
            
            public string Room { get { return room ?? ""; } set { room = value; } }
            /// <summary>
            /// ZigAddress stays text here, with the sample showing a hex form.
            /// InventoryItem.ZigAddress is a long, so comparing the two needs a conversion.
            /// </summary>
            public string ZigAddress { get { return zigAddress ?? ""; } set { zigAddress = value; } }
            public string DeviceType { get { return deviceType ?? ""; } set { deviceType = value; } }
            public string Notes { get { return notes ?? ""; } set { notes = value; } }
        }

        /// <summary>
        /// List reply for Device rows, with a totalCount beside the array.
        /// </summary>
        public class SmartEnergyDevice : TotalCountObject
        {
            public Device[] data { get; set; }
        }

        /// <summary>
        /// Derives from RootObject alone, so this reply carries success and data but no count.
        /// </summary>
        public class GetDeviceAndEMS : RootObject
        {
            public DeviceAndEMS[] data { get; set; }
        }
        
        /// <summary>
        /// One argument of a queued command. CommandQueueID ties it to its command and
        /// ArgumentIndex gives its position. Only a real null becomes "" on read; a text value such
        /// as "&lt;NULL&gt;" in the sample is returned exactly as sent.
        /// </summary>
        public struct CQArgument
        {
            public long CommandQueueID;
            public int ArgumentIndex;

            private string argumentValue;

            public string ArgumentValue { get { return argumentValue ?? ""; } set { argumentValue = value; } }
        }

        /// <summary>
        /// One event in a command's life, tied to the command by CommandQueueID. The sample shows
        /// two events for one command, each with a type string and a time string.
        /// </summary>
        public struct CQEvent
        {
            public long CommandQueueID;

            private string eventType;
            private string eventDateTime;

            public string EventType { get { return eventType ?? ""; } set { eventType = value; } }
            public string EventDateTime { get { return eventDateTime ?? ""; } set { eventDateTime = value; } }
        }
            
        /// <summary>
        /// A class with the command fields. CommandQueue derives from it to add argument and event
        /// arrays, and the reply wrappers below carry arrays of it.
        /// </summary>
        public class CommandQueueResponse
        {
            public long CommandQueueID { get; set; }
            public int RetryID { get; set; }
            public int TargetID { get; set; }
            public int PropertyID { get; set; }
            public int RemoteCommandQueueID { get; set; }

            private string command;
            private string commandOrigin;

            /// <summary>
            /// Both command strings read "" when unset. The sample under CommandQueue shows the
            /// kind of text they carry.
            /// </summary>
            public string Command { get { return command ?? ""; } set { command = value; } }
            public string CommandOrigin { get { return commandOrigin ?? ""; } set { commandOrigin = value; } }
            public int SessionLogID { get; set; }
            public int Slow { get; set; }

            private string disposition;

            /// <summary>
            /// Reads "" when no disposition was set; the sample shows a word such as "processed"
            /// here.
            /// </summary>
            public string Disposition { get { return disposition ?? ""; } set { disposition = value; } }
        }

        /// <summary>
        /// Write reply whose data is an array of command records, paired with affectedRows.
        /// </summary>
        public class CommandResponse : AffectedRowsObject
        {
            public CommandQueueResponse[] data { get; set; }
        }
        
        /// <summary>
        /// Same array as CommandResponse, but paired with totalCount instead of affectedRows.
        /// </summary>
        public class CommandResponseTotalCount : TotalCountObject
        {
            public CommandQueueResponse[] data { get; set; }
        }
        
        /// <summary>
        /// Write reply whose data is a single string rather than an array.
        /// </summary>
        public class CommandResponseString : AffectedRowsObject
        {
            /// <summary>
            /// The private field differs from the public property name only by letter case. C# is
            /// case-sensitive, so both names are legal, but a rename must keep them distinct.
            /// </summary>
            private string Data;

            /// <summary>
            /// Returns "" when the field is null, so the reply text can be used without a null
            /// check.
            /// </summary>
            public string data { get { return Data ?? ""; } set { Data = value; } }
        }

        /// <summary>
        /// Same shape as CommandResponseString, with the same case-only difference between the
        /// field and the property.
        /// </summary>
        public class CommandResponses : AffectedRowsObject
        {
            private string Data;

            public string data { get { return Data ?? ""; } set { Data = value; } }
        }
        
        /// <summary>
        /// Wraps a single EGS record, as TSEGS below does, under success.
        /// </summary>
        public class ServerInfo : RootObject
        {
            public EGS data { get; set; }
        }

        /// <summary>
        /// A server record that mixes null-safe string properties with public int fields. The
        /// sample beside TSEGS shows nested keys, such as memory figures and interface addresses,
        /// that have no member here.
        /// </summary>
        public struct EGS
        {
            private string serverDNS;
            private string serverVPN;
            private string shortName;
            private string serverType;
            private string lastUpdateTime;
            private string updtime;
            private string dateTime;

            /// <summary>
            /// ID, Status and Firmware are plain fields that default to 0 when not set.
            /// </summary>
            public int ID;
            public string ServerDNS { get { return serverDNS ?? ""; } set { serverDNS = value; } }
            public string ServerVPN { get { return serverVPN ?? ""; } set { serverVPN = value; } }
            public string ShortName { get { return shortName ?? ""; } set { shortName = value; } }
            public string ServerType { get { return serverType ?? ""; } set { serverType = value; } }
            public string LastUpdateTime { get { return lastUpdateTime ?? ""; } set { lastUpdateTime = value; } }
            /// <summary>
            /// This property exposes the field named updtime under the name Uptime.
            /// </summary>
            public string Uptime { get { return updtime ?? ""; } set { updtime = value; } }
            /// <summary>
            /// Another DateTime property that hides System.DateTime inside this struct, like the
            /// one in DeviceAndEMS.
            /// </summary>
            public string DateTime { get { return dateTime ?? ""; } set { dateTime = value; } }
            public int Status;
            public int Firmware;
        }

        /// <summary>
        /// A write reply with no payload, only success and affectedRows.
        /// </summary>
        public class BlankData : AffectedRowsObject
        {

        }
        
        /// <summary>
        /// Inherits every command field from CommandQueueResponse and adds the nested argument and
        /// event arrays shown in the sample. Neither array has a null fallback, so check for null
        /// before iterating.
        /// </summary>
        public class CommandQueue : CommandQueueResponse
        {
            /// <summary>
            /// The arguments are ordered by their ArgumentIndex values, not necessarily by array
            /// position; sort by index if the order matters.
            /// </summary>
            public CQArgument[] CommandQueueArgument { get; set; }
            public CQEvent[] CommandQueueEvent { get; set; }

            /*"CommandQueue": [
                {
                    "PropertyID": 10156,
                    "CommandQueueID": 11213227,
                    "RetryID": 0,
                    "TargetID": 1967,
                    "Command": "clear_active_PCT",
                    "CommandOrigin": "MobileRoute.ClearActivePCT",
                    "SessionLogID": 5170214,
                    "Disposition": "processed",
                    "Slow": 0,
                    "RemoteCommandQueueID": 0,
                    "CommandQueueArgument": [
                        {
                            "CommandQueueID": 11213227,
                            "ArgumentIndex": 0,
                            "ArgumentValue": "<NULL>"
                        }
                    ],
                    "CommandQueueEvent": [
                        {
                            "CommandQueueID": 11213227,
                            "EventType": "cqsent",
                            "EventDateTime": "2015-09-14 13:56:15"
                        },
                        {
                            "CommandQueueID": 11213227,
                            "EventType": "cqack",
                            "EventDateTime": "2015-09-14 13:56:15"
                        }
                    ]
                }
            ],
            "success": true*/
        }

        /// <summary>
        /// List reply of full command records with their arguments and events, plus totalCount.
        /// </summary>
        public class CommandQueues : TotalCountObject
        {
            public CommandQueue[] data { get; set; }
        }
        
        /// <summary>
        /// Holds only a group name, which reads "" when unset.
        /// </summary>
        public struct UserGroup
        {
            private string groupName;

            public string GroupName { get { return groupName ?? ""; } set { groupName = value; } }
        }

        /// <summary>
        /// A user name and full name, both null-safe. Ticket and TActions hold arrays of these.
        /// </summary>
        public struct Userinfo
        {
            private string username;
            private string fullName;

            public string Username { get { return username ?? ""; } set { username = value; } }
            public string FullName { get { return fullName ?? ""; } set { fullName = value; } }
        }

        /// <summary>
        /// One action on a ticket: an action string, the acting user's ID, a note and a time
        /// string, plus an array of user details.
        /// </summary>
        public class TActions
        {
            public int ActionID { get; set; }

            private string action;

            public string Action { get { return action ?? ""; } set { action = value; } }
            public int UserID { get; set; }

            private string note;
            private string actionDateTime;

            public string Note { get { return note ?? ""; } set { note = value; } }
            public string ActionDateTime { get { return actionDateTime ?? ""; } set { actionDateTime = value; } }
            /// <summary>
            /// An array with no null fallback, unlike the strings above it.
            /// </summary>
            public Userinfo[] UserInfo { get; set; }
        }

        /// <summary>
        /// A subscription ID with its user groups.
        /// </summary>
        public class TSubscriptions
        {
            public int ID { get; set; }
            public UserGroup[] UserGroups { get; set; }
        }
        
        /// <summary>
        /// A ticket with opener and closer IDs and times. Opener and Closer are arrays of Userinfo,
        /// not single records.
        /// </summary>
        public class Ticket
        {
            public int TicketID { get; set; }
            public int Severity { get; set; }

            private string scopeName;

            public string ScopeName { get { return scopeName ?? ""; } set { scopeName = value; } }
            public int OpenerID { get; set; }

            private string openDateTime;

            public string OpenDateTime { get { return openDateTime ?? ""; } set { openDateTime = value; } }
            public int CloserID { get; set; }

            private string closeDateTime;
            private string summary;

            /// <summary>
            /// CloseDateTime reads "" until a close time is set, so an empty value can mark a
            /// ticket that has not been closed.
            /// </summary>
            public string CloseDateTime { get { return closeDateTime ?? ""; } set { closeDateTime = value; } }
            public string Summary { get { return summary ?? ""; } set { summary = value; } }
            public TSubscriptions[] TicketSubscriptions { get; set; }
            public Userinfo[] Opener { get; set; }
            public Userinfo[] Closer { get; set; }
            /// <summary>
            /// The actions, subscriptions, opener and closer arrays have no null fallback; check
            /// each one before iterating.
            /// </summary>
            public TActions[] TicketActions { get; set; }
        }
        

        /// <summary>
        /// List reply of tickets with totalCount.
        /// </summary>
        public class Tickets : TotalCountObject
        {
            public Ticket[] data { get; set; }
        }

        /*{
            "data": {
                "Confidence": 0,
                "Performance": 0,
                "TotalSavings": 0,
                "TotalSavingsPercent": 0,
                "CoolingRuntime": 0.036656893,
                "HeatingRuntime": 0.024770979,
                "OccupancyPercent": 0.40990743,
                "RoomsEstimated": 5,
                "Retries": 27
            },
            "ModeConsumption": [
                {
                    "HVACID": 1,
                    "DrivingHeatLow_W": 44,
                    "DrivingHeatLow_Btu": 150,
                    "DrivingHeatMed_W": 47,
                    "DrivingHeatMed_Btu": 159,
                    "DrivingHeatHigh_W": 49,
                    "DrivingHeatHigh_Btu": 168,
                    "DrivingHeatRefresh_W": 17,
                    "DrivingHeatRefresh_Btu": 58,
                    "DrivingCoolLow_W": 35,
                    "DrivingCoolLow_Btu": 120,
                    "DrivingCoolMed_W": 0,
                    "DrivingCoolMed_Btu": 0,
                    "DrivingCoolHigh_W": 0,
                    "DrivingCoolHigh_Btu": 0,
                    "DrivingCoolRefresh_W": 12,
                    "DrivingCoolRefresh_Btu": 42,
                    "Auxiliary_W": 101,
                    "Auxiliary_Btu": 345,
                    "Fan_Motor_Low": 0,
                    "Fan_Motor_Med": 0,
                    "Fan_Motor_High": 0
                },
                {
                    "HVACID": 5,
                    "DrivingHeatLow_W": 659,
                    "DrivingHeatLow_Btu": 2250,
                    "DrivingHeatMed_W": 659,
                    "DrivingHeatMed_Btu": 2250,
                    "DrivingHeatHigh_W": 659,
                    "DrivingHeatHigh_Btu": 2250,
                    "DrivingHeatRefresh_W": 0,
                    "DrivingHeatRefresh_Btu": 0,
                    "DrivingCoolLow_W": 244,
                    "DrivingCoolLow_Btu": 835,
                    "DrivingCoolMed_W": 0,
                    "DrivingCoolMed_Btu": 0,
                    "DrivingCoolHigh_W": 0,
                    "DrivingCoolHigh_Btu": 0,
                    "DrivingCoolRefresh_W": 0,
                    "DrivingCoolRefresh_Btu": 0,
                    "Auxiliary_W": 0,
                    "Auxiliary_Btu": 0,
                    "Fan_Motor_Low": 0,
                    "Fan_Motor_Med": 0,
                    "Fan_Motor_High": 0
                }
            ],
            "success": true
        }*/

        public class GetPerformance : RootObject
        {
            /// <summary>
            /// A single Performance struct, not an array, sits beside an array of per-HVAC
            /// consumption rows, matching the sample above.
            /// </summary>
            public Performance data { get; set; }
            public MConsumption[] ModeConsumption { get; set; }
        }

        /// <summary>
        /// One consumption row per HVACID. Each mode has a _W and a _Btu value, and there are three
        /// fan motor figures, all stored as ints.
        /// </summary>
        public struct MConsumption
        {
            public int HVACID;
            public int DrivingHeatLow_W;
            public int DrivingHeatLow_Btu;
            public int DrivingHeatMed_W;
            public int DrivingHeatMed_Btu;
            public int DrivingHeatHigh_W;
            public int DrivingHeatHigh_Btu;
            public int DrivingHeatRefresh_W;
            public int DrivingHeatRefresh_Btu;
            public int DrivingCoolLow_W;
            public int DrivingCoolLow_Btu;
            public int DrivingCoolMed_W;
            public int DrivingCoolMed_Btu;
            public int DrivingCoolHigh_W;
            public int DrivingCoolHigh_Btu;
            public int DrivingCoolRefresh_W;
            public int DrivingCoolRefresh_Btu;
            public int Auxiliary_W;
            public int Auxiliary_Btu;
            public int Fan_Motor_Low;
            public int Fan_Motor_Med;
            public int Fan_Motor_High;
        }

        /// <summary>
        /// The ratio values stay as floats exactly as sent; nothing here scales them to
        /// percentages. The sample's fractions, such as 0.41 for OccupancyPercent, show the form
        /// they arrive in. The sample's Confidence and Performance keys have no member here.
        /// </summary>
        public struct Performance
        {
            public float TotalSavingsPercent;
            public float CoolingRuntime;
            public float HeatingRuntime;
            public float OccupancyPercent;
            public float TotalSavings;
            /// <summary>
            /// RoomsEstimated and Retries are whole counts, so they are ints rather than floats.
            /// </summary>
            public int RoomsEstimated;
            public int Retries;
        }

        /*{
            "data": [
                {
                    "TempF": 22,
                    "TempC": -5,
                    "RH": 38,
                    "WindSpeed": 13,
                    "DewpointF": -1,
                    "DewpointC": -17,
                    "HeatIndexF": 22,
                    "HeatIndexC": -5,
                    "WindChillF": 8,
                    "WindChillC": -13,
                    "WindDegrees": 290,
                    "WindGustSpeed": -999,
                    "WeatherCode": 113,
                    "Visibility": 10,
                    "Pressure": 1038,
                    "PrecipMM": 0,
                    "CloudCover": 0,
                    "WeatherDataID": 532479129,
                    "AirportID": "ICT",
                    "ObservationTime": "2015-12-03 16:50:00",
                    "WindDir": "WNW",
                    "Icon": "http://smart.wsicorp.com/cm/skin/images/icons/common/blank.gif",
                    "Weather": "Clear",
                    "StationName": "Wichita, Kansas",
                    "State": "Kansas",
                    "DataProvidedBy": "ADVANCED_WEATHER_2"
                }
            ],
            "success": true
        }*/
        
        public class GetWeatherData : RootObject
        {
            /// <summary>
            /// The observations come as an array, even though the sample holds just one.
            /// </summary>
            public WeatherData[] data { get; set; }
        }

        /// <summary>
        /// One weather observation. Fahrenheit and Celsius values are stored as separate ints
        /// exactly as sent, with no conversion here.
        /// </summary>
        public struct WeatherData
        {
            /// <summary>
            /// A plain int field; it stays 0 when not set.
            /// </summary>
            public int WeatherDataID;

            private string airportID;
            private string observationTime;
            private string windDir;
            private string icon;
            private string weather;
            private string stationName;
            private string state;
            private string dataProvidedBy;

            public int TempF;
            public int TempC;
            public int RH;
            public int WindSpeed;
            public int DewpointF;
            public int DewpointC;
            public int HeatIndexF;
            public int HeatIndexC;
            public int WindChillF;
            public int WindChillC;
            public int WindDegrees;
            public int WindGustSpeed;
            public int WeatherCode;
            public int Visibility;
            public int Pressure;
            public int PrecipMM;
            public int CloudCover;

            /// <summary>
            /// All eight text properties below read "" when unset.
            /// </summary>
            public string AirportID { get { return airportID ?? ""; } set { airportID = value; } }
            public string ObservationTime { get { return observationTime ?? ""; } set { observationTime = value; } }
            public string WindDir { get { return windDir ?? ""; } set { windDir = value; } }
            public string Icon { get { return icon ?? ""; } set { icon = value; } }
            public string Weather { get { return weather ?? ""; } set { weather = value; } }
            public string StationName { get { return stationName ?? ""; } set { stationName = value; } }
            public string State { get { return state ?? ""; } set { state = value; } }
            public string DataProvidedBy { get { return dataProvidedBy ?? ""; } set { dataProvidedBy = value; } }
        }

        /*{
            "data": [
                {
                    "CoordinatorID": 15014,
                    "MacAddress": "0007811320000019",
                    "PAN": 5035,
                    "Channel": 20,
                    "Online": 2
                }
            ],
            "success": true
        }
         */

        public class GetCoordinator : RootObject
        {
            /// <summary>
            /// Array of coordinator records under success, with no count.
            /// </summary>
            public Coordinator[] data { get; set; }
        }

        /// <summary>
        /// A coordinator record. The sample above has no IPInt, IPAddress or Location key, so if
        /// those stay unset they read as 0 and "" respectively.
        /// </summary>
        public struct Coordinator
        {

            private string ipAddress;
            private string macAddress;
            private string location;

            /// <summary>
            /// CoordinatorID, PAN, Channel and Online are public int fields; IPInt is a long.
            /// </summary>
            public int CoordinatorID;
            public long IPInt;
            public int PAN;
            public int Channel;
            public int Online;

            public string IPAddress { get { return ipAddress ?? ""; } set { ipAddress = value; } }
            public string MacAddress { get { return macAddress ?? ""; } set { macAddress = value; } }
            public string Location { get { return location ?? ""; } set { location = value; } }
        }

        /*{
            "data": [
                {
                    "DeviceID": 2324,
                    "DeviceName": null,
                    "DeviceType": "LCM1000",
                    "Room": null,
                    "Online": 0
                }
            ],
            "success": true
        }*/
        
        public class GetDevicesOffline : RootObject
        {
            /// <summary>
            /// Array of offline-device rows under success, with no count.
            /// </summary>
            public DeviceOffline[] data { get; set; }
        }

        /// <summary>
        /// The sample shows DeviceName and Room arriving as null; the getters turn both into "".
        /// </summary>
        public struct DeviceOffline
        {
            private string deviceName;
            private string deviceType;
            private string room;

            /// <summary>
            /// DeviceID and Online are plain fields that default to 0.
            /// </summary>
            public int DeviceID;
            public int Online;

            public string DeviceName { get { return deviceName ?? ""; } set { deviceName = value; } }
            public string DeviceType { get { return deviceType ?? ""; } set { deviceType = value; } }
            public string Room { get { return room ?? ""; } set { room = value; } }
        }

        /*
        {
            "ID": 15395,
            "ServerDNS": "172.16.2.135",
            "Status": 3,
            "Firmware": 81,
            "dateTime": "2016-04-22 13:30:32",
            "msgSvr": 1462040199,
            "ServerVPN": "10.4.140.140",
            "ServerType": "Production",
            "LastUpdateTime": "2016-04-22 13:07:39",
            "data": {
                "users": {
                    "total": 2.51,
                    "free": 5.35,
                    "shared": 0.05,
                    "buffer": 0.08,
                    "used": 7.44,
                    "abbrev": "GiB"
                },
                "ram": {
                    "total": 31.34,
                    "free": 16.73,
                    "shared": 0.13,
                    "buffer": 0.25,
                    "used": 14.7,
                    "abbrev": "GiB"
                },
                "hdd": {
                    "total": 183.43,
                    "free": 51.04,
                    "shared": 0,
                    "buffer": 0,
                    "used": 132.39,
                    "abbrev": "GiB"
                }
            },
            "utime": "15:17:48 up 17 days, 20:44,  7 users,  load average: 4.97, 4.71, 4.26",
            "ipaddrs": {
                "lo": "127.0.0.1/8",
                "eth0": "172.16.2.135/24",
                "tun0": "10.4.140.140/17"
            },
            "updtime": "2016-04-22 13:20:42",
            "disktimes": [
                ""
            ]
        }
         */

        public class TSEGS : RootObject {
            /// <summary>
            /// Same payload as ServerInfo: a single EGS record.
            /// </summary>
            public EGS data { get; set; }
        }

        /// <summary>
        /// Not abstract, so it can stand alone as a reply that carries only success.
        /// UpdateGeofenceSuccess, CheckVerification and HoldStateSuccess add nothing to it, while
        /// UpdateUser adds a data member.
        /// </summary>
        public class SuccessOnly : RootObject
        {

        }

        /// <summary>
        /// A room row with a parent room ID and a Disabled flag stored as an int. The name and
        /// category read "" when unset.
        /// </summary>
        public struct Room
        {
            public int RoomID { get; set; }
            public int PropertyID { get; set; }

            private string roomName;
            private string category;

            public string RoomName { get { return roomName ?? ""; } set { roomName = value; } }
            public string Category { get { return category ?? ""; } set { category = value; } }
            public int Disabled { get; set; }
            public int ParentRoomID { get; set; }
        }
        
        /// <summary>
        /// List reply of rooms with totalCount.
        /// </summary>
        public class Rooms : TotalCountObject
        {
            public Room[] data { get; set; }
        }

        /// <summary>
        /// Inventory row whose ZigAddress is a long, unlike the string ZigAddress on Device and
        /// RoomDevice.
        /// </summary>
        public struct InventoryItem
        {
            private string itemID;
            private string itemStatus;

            /// <summary>
            /// ItemID and ItemStatus read "" when unset; all other members are ints or a long.
            /// </summary>
            public string ItemID { get { return itemID ?? ""; } set { itemID = value; } }
            public long ZigAddress { get; set; }
            public int ItemProduct { get; set; }
            public int ItemShipment { get; set; }
            public string ItemStatus { get { return itemStatus ?? ""; } set { itemStatus = value; } }
            public int ItemLocation { get; set; }
            public int ItemOwner { get; set; }
            public int Refurbished { get; set; }
            public int LastPropertyID { get; set; }
            public int BatchID { get; set; }
        }
        
        /// <summary>
        /// List reply of inventory items with totalCount.
        /// </summary>
        public class InventoryItems : TotalCountObject
        {
            public InventoryItem[] data { get; set; }
        }
        
        /// <summary>
        /// A device attached to a parent device, with a MAC address string and a type string.
        /// </summary>
        public struct AttachedDevice
        {
            private string macAddress; 
            public int AttachedDeviceID { get; set; } 
            public int ParentDeviceID { get; set; } 
            /// <summary>
            /// Reads "" when unset.
            /// </summary>
            public string MACAddress { get { return macAddress ?? ""; } set { macAddress = value; } }
            
            private string deviceType; 
            public string DeviceType { get { return deviceType ?? ""; } set { deviceType = value; } }
        }
        
        /// <summary>
        /// A room's device row, the same fields as Device plus an array of attached devices.
        /// </summary>
        public struct RoomDevice
        {
            public int PropertyID { get; set; }
            public int DeviceID { get; set; }
            public int RoomID { get; set; }

            private string zigAddress;
            private string deviceType;
            private string room;
            private string notes;

            public string ZigAddress { get { return zigAddress ?? ""; } set { zigAddress = value; } }
            public string DeviceType { get { return deviceType ?? ""; } set { deviceType = value; } }
            public string Room { get { return room ?? ""; } set { room = value; } }
            public string Notes { get { return notes ?? ""; } set { notes = value; } }
            /// <summary>
            /// The array property has the same name as the AttachedDevice struct and has no null
            /// fallback.
            /// </summary>
            public AttachedDevice[] AttachedDevice { get; set; }
        }
        
        /// <summary>
        /// List reply of room devices with totalCount.
        /// </summary>
        public class RoomDevices : TotalCountObject
        {
            /*"TotalCount": 1275,
            "data": [
                {
                    "DeviceID": 1013,
                    "PropertyID": 1,
                    "RoomID": 2, 
                    "Room": null, 
                    "ZigAddress": "0x0007813700027995",
                    "DeviceType": "LCM1000",
                    "Notes": "",
                    "AttachedDevice": [{
                        "AttachedDeviceID":1479061119,
                        "ParentDeviceID":1071284997,
                        "MACAddress":10849282,
                        "DeviceType":"ECO_SURE_PLUG_US",
                    }]
                },*/

            public RoomDevice[] data { get; set; }
        }

        /// <summary>
        /// Unlike most structs here, its string members are auto-properties with no fallback, so
        /// StartDate, EndDate and Status can be null.
        /// </summary>
        public struct SiteVisit
        {
            public int SiteVisitID { get; set; }
            public int TripID { get; set; }
            public string StartDate { get; set; }
            public string EndDate { get; set; }
            public int PropertyID { get; set; }
            public string Status { get; set; }

            /*    "data": [
                    {
                        "SiteVisitID": 2324,
                        "TripID": 1,
                        "StartDate": "2010-01-01",
                        "EndDate": "2010-01-01",
                        "PropertyID": 1,
                        "Status": "closed"
                    }*/
        }

        /// <summary>
        /// List reply of site visits with totalCount.
        /// </summary>
        public class SiteVisits : TotalCountObject
        {
            public SiteVisit[] data { get; set; }
        }

        /// <summary>
        /// Carries the DeviceID returned for an inserted device.
        /// </summary>
        public struct SEDeviceInsert
        {
            public int DeviceID { get; set; }
        }

        /// <summary>
        /// Insert reply: affectedRows plus the new device IDs.
        /// </summary>
        public class SEDeviceInserts : AffectedRowsObject
        {
            public SEDeviceInsert[] data { get; set; }
        }

        /// <summary>
        /// Carries the AttachedDeviceID returned for an inserted attached device, as in the sample
        /// below.
        /// </summary>
        public struct AttachedDeviceInsert
        {
            public int AttachedDeviceID { get; set; }
        }

        /// <summary>
        /// Insert reply for attached devices, with affectedRows beside the new IDs.
        /// </summary>
        public class AttachedDeviceInserts : AffectedRowsObject
        {
            public AttachedDeviceInsert[] data { get; set; }

            //"affectedRows": 1,
            /*"data": [
                {
                    "AttachedDeviceID": 1071284997
                }
            ],
            "success": true*/
        }

        /// <summary>
        /// Carries the RoomID of a newly created room.
        /// </summary>
        public struct RoomInsert
        {
            public int RoomID { get; set; }
        }

        /// <summary>
        /// Insert reply for rooms; the sample shows affectedRows 1 with a single new RoomID.
        /// </summary>
        public class RoomInserts : AffectedRowsObject
        {
            /*{
                success: true,
                affectedRows: 1,
                data: [
                    {
                        RoomID: 10148
                    }
                ]
            }*/

            public RoomInsert[] data { get; set; }
        }

        /// <summary>
        /// Four int IDs linking a property to its parent and its billing and reseller groups.
        /// </summary>
        public struct PropertiesInGroup
        {
            public int ID { get; set; }
            public int ParentID { get; set; }
            public int BillingGroup { get; set; }
            public int ResellerGroup { get; set; }
        }

        /// <summary>
        /// List reply of group membership rows with totalCount.
        /// </summary>
        public class ConsolePropertiesInGroup : TotalCountObject
        {
            public PropertiesInGroup[] data { get; set; }
        }

        /// <summary>
        /// One installer task within a list, with a null-safe status and details.
        /// </summary>
        public struct InstallerTask
        {
            public int InstallerTaskID { get; set; }
            public int InstallerTaskListID { get; set; }
            public int InstallerTaskTypeID { get; set; }

            private string taskStatus;
            private string details;

            public string TaskStatus { get { return taskStatus ?? ""; } set { taskStatus = value; } }
            public string Details { get { return details ?? ""; } set { details = value; } }
        }

        /// <summary>
        /// A task list whose text members are auto-properties with no null fallback, nesting its
        /// tasks in the InstallerTask array.
        /// </summary>
        public struct InstallerTaskList
        {
            public int InstallerTaskListID { get; set; }
            public int RoomID { get; set; }
            public string Title { get; set; }
            public int CreateUser { get; set; }
            public int SignoffUser { get; set; }
            public string CreateStamp { get; set; }
            public string SignoffStamp { get; set; }
            public string CreateNotes { get; set; }
            public string SignoffNotes { get; set; }
            /// <summary>
            /// The array property shares its name with the InstallerTask struct and can be null.
            /// </summary>
            public InstallerTask[] InstallerTask { get; set; }
        }

        /// <summary>
        /// List reply of task lists with totalCount.
        /// </summary>
        public class InstallerTaskLists : TotalCountObject
        {
            public InstallerTaskList[] data { get; set; }
        }

        /// <summary>
        /// A task type ID with its description; the description can be null.
        /// </summary>
        public struct InstallerTaskType
        {
            public int InstallerTaskTypeID { get; set; }
            public string Description { get; set; }
        }

        /// <summary>
        /// List reply of task types with totalCount.
        /// </summary>
        public class InstallerTaskTypes : TotalCountObject
        {
            public InstallerTaskType[] data { get; set; }
        }

        /// <summary>
        /// A flat row that carries a task list's columns together with one task's columns, instead
        /// of nesting the tasks as InstallerTaskList does. None of its strings are null-safe.
        /// </summary>
        public struct InstallerTaskJoin
        {
            public int InstallerTaskListID { get; set; }
            public int RoomID { get; set; }
            public string Title { get; set; }
            public int CreateUser { get; set; }
            public int SignoffUser { get; set; }
            public string CreateStamp { get; set; }
            public string SignoffStamp { get; set; }
            public string CreateNotes { get; set; }
            public string SignoffNotes { get; set; }
            public int InstallerTaskID { get; set; }
            public int InstallerTaskTypeID { get; set; }
            public string TaskStatus { get; set; }
            public string Details { get; set; }
        }

        /// <summary>
        /// List reply of flat task rows with totalCount.
        /// </summary>
        public class InstallerTaskJoins : TotalCountObject
        {
            public InstallerTaskJoin[] data { get; set; }
        }

        /// <summary>
        /// A live reading with figures for outlet 0 and outlet 1. OccupiedTime and UnoccupiedTime
        /// are longs; the other figures are ints.
        /// </summary>
        public struct LCMLiveData
        {
            public int LCMLiveDataID { get; set; }
            public int DeviceID { get; set; }

            private string dateTime;

            /// <summary>
            /// Another DateTime property that hides System.DateTime inside this struct.
            /// </summary>
            public string DateTime { get { return dateTime ?? ""; } set { dateTime = value; } }
            public int Invalid { get; set; }
            public int LightLevel { get; set; }
            public int Occupied { get; set; }
            public int RelayStateOutlet0 { get; set; }
            public int RelayStateOutlet1 { get; set; }
            public long OccupiedTime { get; set; }
            public long UnoccupiedTime { get; set; }
            public int Voltage { get; set; }
            public int OffPeakWattSecondsOutlet0 { get; set; }
            public int MidPeakWattSecondsOutlet0 { get; set; }
            public int OnPeakWattSecondsOutlet0 { get; set; }
            public int CurrentOutlet0 { get; set; }
            public int PowerOutlet0 { get; set; }
            public int PowerFactorOutlet0 { get; set; }
            public int OffPeakWattSecondsOutlet1 { get; set; }
            public int MidPeakWattSecondsOutlet1 { get; set; }
            public int OnPeakWattSecondsOutlet1 { get; set; }
            public int CurrentOutlet1 { get; set; }
            public int PowerOutlet1 { get; set; }
            public int PowerFactorOutlet1 { get; set; }
        }
        
        /// <summary>
        /// A device record combining its identity, a calibration, instant volts and amps, and a
        /// nested LCMLiveData reading.
        /// </summary>
        public struct EcoDevice
        {
            public int DeviceID { get; set; }
            public int RoomID { get; set; }
            public int PropertyID { get; set; }

            private string room;
            public string Room { get { return room ?? ""; } set { room = value; } }
            private string panID;
            public string PanID { get { return panID ?? ""; } set { panID = value; } }
            private string zigAddress;
            public string ZigAddress { get { return zigAddress ?? ""; } set { zigAddress = value; } }
            private string deviceType;
            public string DeviceType { get { return deviceType ?? ""; } set { deviceType = value; } }

            //LCMInstant structures
            public DeviceCalibration DeviceCalibration { get; set; }
            /// <summary>
            /// A long, like the other info IDs here.
            /// </summary>
            public long LCMInfoID { get; set; }

            public int RelayStatus { get; set; }

            private string dateTime;

            /// <summary>
            /// Another property that hides System.DateTime inside this struct.
            /// </summary>
            public string DateTime { get { return dateTime ?? ""; } set { dateTime = value; } }
            public int InstantVolts { get; set; }
            public int InstantAmpsOutlet0 { get; set; }
            public int InstantAmpsOutlet1 { get; set; }

            /// <summary>
            /// A nested struct, so this getter returns a copy; change a local copy and assign it
            /// back.
            /// </summary>
            public LCMLiveData LCMLiveData { get; set; }
            public bool HoldState { get; set; }
        }

        /// <summary>
        /// List reply of EcoDevice records with totalCount.
        /// </summary>
        public class EcoDevices : TotalCountObject
        {
            public EcoDevice[] data { get; set; }
        }
        
        /// <summary>
        /// Carries two device arrays, data and ecoData, under one totalCount. Each array can be
        /// null on its own, so check both before iterating.
        /// </summary>
        public class AllDevices : TotalCountObject
        {
            public DeviceAndEMS[] data { get; set; }
            public EcoDevice[] ecoData { get; set; }
        }

        /// <summary>
        /// A room reachable through a key, with names and a permission list. PermissionName has no
        /// null filtering, unlike CreateWithToken.Permissions.
        /// </summary>
        public struct RoomForKey
        {
            public int SESInfoID { get; set; }
            public int RoomID { get; set; }
            public int PropertyID { get; set; }

            private string roomName;
            public string RoomName { get { return roomName ?? ""; } set { roomName = value; } }
            private string propertyName;
            public string PropertyName { get { return propertyName ?? ""; } set { propertyName = value; } }
            public string[] PermissionName { get; set; }
        }

        /// <summary>
        /// Reply to key creation: session and room IDs plus a permission list that is cleaned up
        /// when it is read.
        /// </summary>
        public class CreateWithToken : RootObject
        {
            public int SESInfoID { get; set; }
            public int RoomID { get; set; }

            private string[] permissions;
            /// <summary>
            /// Every read rebuilds the array without null entries and stores the result back, so
            /// later reads see the cleaned array. Because ToList and ToArray make new collections,
            /// an array passed to the setter is not changed itself. Each read still allocates a new
            /// list and array.
            /// </summary>
            public string[] Permissions { get {
                    if (permissions != null) {
                        int n = permissions.Length;
                        List<string> modList = permissions.ToList();
                        // Walks from the end so RemoveAt never shifts an entry that has not been
                        // visited yet. For ["a", null, "b", null], index 3 is removed, then index
                        // 2 is kept, then index 1 is removed, and the result is ["a", "b"].
                        for (int i = n - 1; i >= 0; --i) {
                            if (modList[i] == null) {
                                modList.RemoveAt(i);
                            }
                        }
                        permissions = modList.ToArray();
                        return permissions;
                    } else {
                        // A missing list becomes an empty array, so callers can loop without a
                        // null check.
                        permissions = new string[0];
                        return permissions;
                    }
                } set { permissions = value; } }
        }
        
        /// <summary>
        /// List reply of rooms reachable by key, with totalCount.
        /// </summary>
        public class RoomForKeys : TotalCountObject
        {
            public RoomForKey[] data { get; set; }
        }

        /// <summary>
        /// Adds nothing to SuccessOnly; the separate type only names the reply.
        /// </summary>
        public class UpdateGeofenceSuccess : SuccessOnly
        {

        }

        /// <summary>
        /// Links a session ID to a room ID.
        /// </summary>
        public struct UserRelation
        {
            public int SESInfoID { get; set; }
            public int RoomID { get; set; }
        }

        /// <summary>
        /// A key holder with a null-safe name, email and device agent, plus an array of
        /// session-and-room links.
        /// </summary>
        public struct UserForKey
        {
            public int MobileRoomKeyID { get; set; }

            private string name;
            public string Name { get { return name ?? ""; } set { name = value; } }
            private string email;
            public string Email { get { return email ?? ""; } set { email = value; } }
            private string deviceAgent;
            public string DeviceAgent { get { return deviceAgent ?? ""; } set { deviceAgent = value; } }
            public UserRelation[] UserRelations { get; set; }
        }

        /// <summary>
        /// List reply of key holders with totalCount.
        /// </summary>
        public class UsersForKey : TotalCountObject
        {
            public UserForKey[] data { get; set; }
        }
        
        /// <summary>
        /// A user's name, email and two notification flags. The flags default to false when unset.
        /// </summary>
        public struct MobileRoomKeyUserData
        {
            private string name;
            public string Name { get { return name ?? ""; } set { name = value; } }
            private string email;
            public string Email { get { return email ?? ""; } set { email = value; } }
            public bool EmailNotifications { get; set; }
            public bool PushNotifications { get; set; }
        }

        /// <summary>
        /// SuccessOnly plus the updated user's data.
        /// </summary>
        public class UpdateUser : SuccessOnly
        {
            public MobileRoomKeyUserData data { get; set; }
        }
        
        /// <summary>
        /// Adds nothing to SuccessOnly.
        /// </summary>
        public class CheckVerification : SuccessOnly
        {

        }
        
        /// <summary>
        /// A reply that carries a single message text, which reads "" when unset.
        /// </summary>
        public class MessageObject : RootObject
        {
            private string msg;
            public string message { get { return msg ?? ""; } set { msg = value; } }
        }

        /// <summary>
        /// Adds nothing to SuccessOnly.
        /// </summary>
        public class HoldStateSuccess : SuccessOnly
        {

        }

        /// <summary>
        /// Carries the generated key text, which reads "" when unset.
        /// </summary>
        public class CreateUserKey : RootObject
        {
            private string apiKey;
            public string APIKey { get { return apiKey ?? ""; } set { apiKey = value; } }
        }

        /// <summary>
        /// Holds 21 int settings, each paired with a bool property of the same name plus _override,
        /// and a Slot number. The int and its flag are separate values; nothing here links them.
        /// </summary>
        public struct ShadowProfileData
        {
            public int RecoveryTimeLimit { get; set; }
            public int SetbackLimit { get; set; }
            public int DeepSetbackRecoveryTimeLimit { get; set; }
            public int DeepSetbackLimit { get; set; }
            public int SetbackLimitMin { get; set; }
            public int SetbackLimitMax { get; set; }
            public int OptionBits2 { get; set; }
            public int DeepSetbackRecoveryTimeStep { get; set; }
            public int FSBVacationTempMin { get; set; }
            public int FSBVacationTempMax { get; set; }
            public int OptionBits5 { get; set; }
            public int RoomID3 { get; set; }
            public int UnOccDelayDaytime { get; set; }
            public int UnOccDelay1stNight { get; set; }
            public int UnOccDelay2ndNight { get; set; }
            public int HeatCoolFanSetting { get; set; }
            public int UserSetPoint { get; set; }
            public int UserSetPointSleep { get; set; }
            public int UIDisplayTemp { get; set; }
            public int UserSetPointHeat { get; set; }
            public int UserSetPointCool { get; set; }

            public bool RecoveryTimeLimit_override { get; set; }
            public bool SetbackLimit_override { get; set; }
            public bool DeepSetbackRecoveryTimeLimit_override { get; set; }
            public bool DeepSetbackLimit_override { get; set; }
            public bool SetbackLimitMin_override { get; set; }
            public bool SetbackLimitMax_override { get; set; }
            public bool OptionBits2_override { get; set; }
            public bool DeepSetbackRecoveryTimeStep_override { get; set; }
            public bool FSBVacationTempMin_override { get; set; }
            public bool FSBVacationTempMax_override { get; set; }
            public bool OptionBits5_override { get; set; }
            public bool RoomID3_override { get; set; }
            public bool UnOccDelayDaytime_override { get; set; }
            public bool UnOccDelay1stNight_override { get; set; }
            public bool UnOccDelay2ndNight_override { get; set; }
            public bool HeatCoolFanSetting_override { get; set; }
            public bool UserSetPoint_override { get; set; }
            public bool UserSetPointSleep_override { get; set; }
            public bool UIDisplayTemp_override { get; set; }
            public bool UserSetPointHeat_override { get; set; }
            public bool UserSetPointCool_override { get; set; }

            /// <summary>
            /// Matches the Slot carried by PushNotificationShadowProfileData.
            /// </summary>
            public int Slot { get; set; }
        }

        /// <summary>
        /// Wraps a session, property and room, plus the profile slots in data, with totalCount.
        /// </summary>
        public class ShadowProfileReadData : TotalCountObject
        {
            public int SESInfoID { get; set; }
            public int PropertyID { get; set; }
            public int RoomID { get; set; }
            /// <summary>
            /// A public field rather than a property, unlike the data members of the other
            /// wrappers; it has no null fallback.
            /// </summary>
            public ShadowProfileData[] data;
        }
        
        /// <summary>
        /// A property's postal fields, each reading "" when unset, plus latitude and longitude
        /// doubles that default to 0.
        /// </summary>
        public class PropertyAddress : RootObject
        {
            private string address;
            public string Address { get { return address ?? ""; } set { address = value; } }
            private string city;
            public string City { get { return city ?? ""; } set { city = value; } }
            private string state;
            public string State { get { return state ?? ""; } set { state = value; } }
            private string country;
            public string Country { get { return country ?? ""; } set { country = value; } }

            public double Lat { get; set; }
            public double Lon { get; set; }
        }

        /// <summary>
        /// The inner payload of MobilePropertyData, a plain class rather than a RootObject.
        /// </summary>
        public class MobilePropertyDataData
        {
            private string mobileAppType;

            public int PropertyID { get; set; }
            public bool HasSmartWater { get; set; }
            /// <summary>
            /// Falls back to "Default" instead of "" when unset, so callers always get a usable app
            /// type name.
            /// </summary>
            public string MobileAppType { get { return mobileAppType == null ? "Default" : mobileAppType; } set { mobileAppType = value; } }
        }

        /// <summary>
        /// Wraps MobilePropertyDataData under success; the data object itself can be null.
        /// </summary>
        public class MobilePropertyData : RootObject
        {
            public MobilePropertyDataData data { get; set; }
        }

        /// <summary>
        /// A push payload holding a single text that reads "" when unset.
        /// </summary>
        public class PushNotificationStringData {
            private string data;

            public string Data { get { return data ?? ""; } set { data = value; } }
        }

        /// <summary>
        /// Base for most push payloads, carrying the session and room IDs they share.
        /// </summary>
        public class PushNotificationSESNRoom
        {
            public int SESInfoID { get; set; }
            public int RoomID { get; set; }
        }

        /// <summary>
        /// Adds a device ID, a command and its argument, with both strings null-safe.
        /// </summary>
        public class PushNotificationDeviceCommandData : PushNotificationSESNRoom
        {
            public int DeviceID { get; set; }

            private string command;
            public string Command { get { return command ?? ""; } set { command = value; } }
            private string argument;
            public string Argument { get { return argument ?? ""; } set { argument = value; } }
        }

        /// <summary>
        /// Adds the new hold state; a bool that defaults to false.
        /// </summary>
        public class PushNotificationHoldStateData : PushNotificationSESNRoom
        {
            public bool HoldState { get; set; }
        }

        /// <summary>
        /// Adds the shadow profile slot number that the notification refers to.
        /// </summary>
        public class PushNotificationShadowProfileData : PushNotificationSESNRoom
        {
            public int Slot { get; set; }
        }

        /// <summary>
        /// Adds a new user's name and email. The fields are protected, so derived classes can read
        /// them directly and bypass the null-to-empty getters.
        /// </summary>
        public class PushNotificationNewUserData : PushNotificationSESNRoom
        {
            protected string name;
            public string Name { get { return name ?? ""; } set { name = value; } }
            protected string email;
            public string Email { get { return email ?? ""; } set { email = value; } }
        }

        /// <summary>
        /// Carries only the inherited session and room IDs.
        /// </summary>
        public class PushNotificationAccessRevokedData : PushNotificationSESNRoom
        {

        }

        /// <summary>
        /// Stands alone with just the Enabled flag, without the session and room base.
        /// </summary>
        public class PushNotificationGeolocationChangeData
        {
            public bool Enabled { get; set; }
        }

        /// <summary>
        /// Base of every push JSON envelope. Type reads "" when unset; the field is protected so
        /// derived classes can reach it.
        /// </summary>
        public class PushNotificationJSONBase
        {
            protected string type;
            public string Type { get { return type ?? ""; } set { type = value; } }
        }

        /// <summary>
        /// Envelope for a device command payload.
        /// </summary>
        public class PushNotificationDeviceCommandJSON : PushNotificationJSONBase
        {
            public PushNotificationDeviceCommandData Data { get; set; }
        }

        /// <summary>
        /// Envelope for a hold-state payload.
        /// </summary>
        public class PushNotificationHoldStateJSON : PushNotificationJSONBase
        {
            public PushNotificationHoldStateData Data { get; set; }
        }

        /// <summary>
        /// Envelope for a shadow-profile payload.
        /// </summary>
        public class PushNotificationShadowProfileJSON : PushNotificationJSONBase
        {
            public PushNotificationShadowProfileData Data { get; set; }
        }

        /// <summary>
        /// Envelope for a new-user payload.
        /// </summary>
        public class PushNotificationNewUserJSON : PushNotificationJSONBase
        {
            public PushNotificationNewUserData Data { get; set; }
        }

        /// <summary>
        /// Envelope for an access-revoked payload.
        /// </summary>
        public class PushNotificationAccessRevokedJSON : PushNotificationJSONBase
        {
            public PushNotificationAccessRevokedData Data { get; set; }
        }

        /// <summary>
        /// Uses the base session-and-room type directly as its payload, since it needs no extra
        /// members.
        /// </summary>
        public class PushNotificationMasterPromotionJSON : PushNotificationJSONBase
        {
            public PushNotificationSESNRoom Data { get; set; }
        }

        /// <summary>
        /// Envelope for a geolocation-change payload.
        /// </summary>
        public class PushNotificationGeolocationChangeJSON : PushNotificationJSONBase
        {
            public PushNotificationGeolocationChangeData Data { get; set; }
        }
}
