// Stand-in of the EcoSmart cloud API: the MobileRoomKey/* endpoints (the room-key API of the phone app).
// A key hash gets rooms by a room's pairing token or master key; every other call needs a known key hash
// that holds the room it names (else 401 Unauthorized). Commands change the simulated devices.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace Server
{
    public partial class CloudServer
    {
        static readonly string[] ShadowFields = { "RecoveryTimeLimit", "SetbackLimit", "DeepSetbackRecoveryTimeLimit", "DeepSetbackLimit",
            "SetbackLimitMin", "SetbackLimitMax", "OptionBits2", "DeepSetbackRecoveryTimeStep", "FSBVacationTempMin", "FSBVacationTempMax",
            "OptionBits5", "RoomID3", "UnOccDelayDaytime", "UnOccDelay1stNight", "UnOccDelay2ndNight", "HeatCoolFanSetting", "UserSetPoint",
            "UserSetPointSleep", "UIDisplayTemp", "UserSetPointHeat", "UserSetPointCool" };

        static readonly Dictionary<string, int> ModeBits = new Dictionary<string, int> { ["OFF"] = 0, ["HEAT"] = 0x10, ["COOL"] = 0x20, ["AUTO"] = 0x30 };

        void AddMobileRoomKeyRoutes()
        {
            routes["MobileRoomKey/createWithToken"] = CreateWithToken;
            routes["MobileRoomKey/createWithKey"] = CreateWithKey;
            routes["MobileRoomKey/checkVerification"] = p => new JsonObject { ["success"] = (bool)Key(p)["Verified"] };
            routes["MobileRoomKey/getRoomsForKey"] = GetRoomsForKey;
            routes["MobileRoomKey/getDeviceAndEMS"] = GetDeviceAndEMS;
            routes["MobileRoomKey/commandWithArg"] = CommandWithArg;
            routes["MobileRoomKey/commandQueue"] = CommandQueue;
            routes["MobileRoomKey/commandStreamData"] = CommandStreamData;
            routes["MobileRoomKey/updateHoldState"] = UpdateHoldState;
            routes["MobileRoomKey/readProfilesForRoom"] = ReadProfilesForRoom;
            routes["MobileRoomKey/createProfilesForRoom"] = CreateProfilesForRoom;
            routes["MobileRoomKey/updateGeofenceStatus"] = p => { Relation(Key(p), p)["GeofenceStatus"] = Text(p, "Status"); return Ok(); };
            routes["MobileRoomKey/getAddressForProperty"] = GetAddressForProperty;
            routes["MobileRoomKey/getUsersForKey"] = GetUsersForKey;
            routes["MobileRoomKey/updateUser"] = UpdateUser;
            routes["MobileRoomKey/promoteOrDemote"] = PromoteOrDemote;
            routes["MobileRoomKey/deleteUser"] = DeleteUser;
            routes["MobileRoomKey/getMobilePropertyData"] = GetMobilePropertyData;
            routes["MobileRoomKey/updateUserAnalyticData"] = UpdateUserAnalyticData;
            routes["MobileRoomKey/setAWSEndpointAttributes"] = SetAWSEndpointAttributes;
        }

        // --- keys and rooms ---

        JsonObject Key(Dictionary<string, string> p)
        {
            JsonObject key = Rows("MobileRoomKeys").FirstOrDefault(k => (string)k["KeyHash"] == Text(p, "KeyHash"));
            return key ?? throw Unauthorized();
        }

        IEnumerable<JsonObject> Relations(JsonObject key)
        {
            return Rows("MobileRoomKeyRooms").Where(r => (int)r["MobileRoomKeyID"] == (int)key["MobileRoomKeyID"]);
        }

        static bool SameRoom(JsonObject a, JsonObject b)
        {
            return (int)a["SESInfoID"] == (int)b["SESInfoID"] && (int)a["RoomID"] == (int)b["RoomID"];
        }

        // The key's relation to the room named by SESInfoID and RoomID.
        JsonObject Relation(JsonObject key, Dictionary<string, string> p)
        {
            JsonObject relation = Relations(key).FirstOrDefault(r => (int)r["SESInfoID"] == Number(p, "SESInfoID") && (int)r["RoomID"] == Number(p, "RoomID"));
            return relation ?? throw Unauthorized();
        }

        JsonObject Room(JsonObject sesAndRoom)
        {
            return Rows("Rooms").FirstOrDefault(r => SameRoom(r, sesAndRoom));
        }

        // The room named by SESInfoID and RoomID, if the caller's key holds it.
        JsonObject HeldRoom(Dictionary<string, string> p)
        {
            return Room(Relation(Key(p), p));
        }

        JsonObject PropertyOf(JsonObject room)
        {
            return Rows("Properties").First(property => (int)property["ID"] == (int)room["PropertyID"]);
        }

        IEnumerable<JsonObject> DevicesIn(string table, JsonObject room)
        {
            return Rows(table).Where(d => (int)d["PropertyID"] == (int)room["PropertyID"] && (int)d["RoomID"] == (int)room["RoomID"]);
        }

        // --- pairing ---

        JsonObject CreateWithToken(Dictionary<string, string> p)
        {
            JsonObject room = Rows("Rooms").FirstOrDefault(r => string.Equals((string)r["Token"], Text(p, "Token"), StringComparison.OrdinalIgnoreCase));
            if (room == null)
                throw Unauthorized();
            return Pair(p, room, Rows("MobileRoomKeyRooms").Any(r => SameRoom(r, room)) ? "User" : "Master");
        }

        // The room's master key, or the key hash of a phone that holds the room as master (sharing by QR).
        JsonObject CreateWithKey(Dictionary<string, string> p)
        {
            JsonObject room = Rows("Rooms").FirstOrDefault(r => (int)r["SESInfoID"] == Number(p, "SESInfoID") && (int)r["RoomID"] == Number(p, "RoomID"));
            string masterKey = Text(p, "MasterKey");
            if (room != null && masterKey == (string)room["MasterKey"])
                return Pair(p, room, "Master");
            JsonObject sharer = Rows("MobileRoomKeys").FirstOrDefault(k => (string)k["KeyHash"] == masterKey);
            if (room == null || sharer == null || !Relations(sharer).Any(r => SameRoom(r, room) && (string)r["Permission"] == "Master"))
                throw Unauthorized();
            return Pair(p, room, "User");
        }

        JsonObject Pair(Dictionary<string, string> p, JsonObject room, string permission)
        {
            string keyHash = Text(p, "KeyHash");
            if (string.IsNullOrEmpty(keyHash))
                throw Unauthorized();
            JsonObject key = Rows("MobileRoomKeys").FirstOrDefault(k => (string)k["KeyHash"] == keyHash) ?? Insert("MobileRoomKeys", new JsonObject
            {
                ["MobileRoomKeyID"] = NextID("MobileRoomKeys", "MobileRoomKeyID", 1), ["KeyHash"] = keyHash, ["Name"] = "", ["Email"] = "",
                ["DeviceAgent"] = "", ["Verified"] = false, ["EmailNotifications"] = true, ["PushNotifications"] = true
            });
            UpdateProfile(key, p);
            JsonObject relation = Relations(key).FirstOrDefault(r => SameRoom(r, room)) ?? Insert("MobileRoomKeyRooms", new JsonObject
            {
                ["MobileRoomKeyID"] = key["MobileRoomKeyID"].DeepClone(), ["SESInfoID"] = room["SESInfoID"].DeepClone(),
                ["RoomID"] = room["RoomID"].DeepClone(), ["Permission"] = permission, ["GeofenceStatus"] = "Unknown"
            });
            return new JsonObject
            {
                ["success"] = true, ["SESInfoID"] = room["SESInfoID"].DeepClone(), ["RoomID"] = room["RoomID"].DeepClone(),
                ["Permissions"] = new JsonArray((string)relation["Permission"])
            };
        }

        // Name, DeviceAgent and Email of a key; a new e-mail address (or an unverified one) gets a new verification link.
        void UpdateProfile(JsonObject key, Dictionary<string, string> p)
        {
            foreach (string field in new[] { "Name", "DeviceAgent" })
                if (Text(p, field) != null)
                    key[field] = Text(p, field);
            string email = Text(p, "Email");
            if (email == null)
                return;
            if (email != (string)key["Email"])
                key["Verified"] = false;
            key["Email"] = email;
            if (!(bool)key["Verified"])
                MailVerification(key);
        }

        JsonObject GetRoomsForKey(Dictionary<string, string> p)
        {
            return Ok(new JsonArray(Relations(Key(p)).Select(relation =>
            {
                JsonObject room = Room(relation);
                return new JsonObject
                {
                    ["SESInfoID"] = room["SESInfoID"].DeepClone(), ["RoomID"] = room["RoomID"].DeepClone(), ["PropertyID"] = room["PropertyID"].DeepClone(),
                    ["RoomName"] = room["RoomName"].DeepClone(), ["PropertyName"] = PropertyOf(room)["PropertyName"].DeepClone(),
                    ["PermissionName"] = new JsonArray((string)relation["Permission"])
                };
            }).ToArray<JsonNode>()));
        }

        // --- devices and commands ---

        // For tests: uses (reads or changes) the row of a thermostat or eco device under the state's lock.
        public T Device<T>(int deviceID, Func<JsonObject, T> use)
        {
            lock (state)
                return use(Rows("Thermostats").Concat(Rows("EcoDevices")).First(d => (int)d["DeviceID"] == deviceID));
        }

        JsonObject GetDeviceAndEMS(Dictionary<string, string> p)
        {
            JsonObject room = HeldRoom(p);
            int deviceID = Number(p, "DeviceID");
            Func<JsonObject, bool> picked = d => deviceID == 0 || (int)d["DeviceID"] == deviceID;
            JsonObject reply = Ok(Copies(DevicesIn("Thermostats", room).Where(picked)));
            reply["ecoData"] = Copies(DevicesIn("EcoDevices", room).Where(picked));
            return reply;
        }

        JsonObject CommandWithArg(Dictionary<string, string> p)
        {
            JsonObject room = HeldRoom(p);
            JsonObject device = DevicesIn("Thermostats", room).Concat(DevicesIn("EcoDevices", room)).FirstOrDefault(d => (int)d["DeviceID"] == Number(p, "TargetID"));
            if (device == null)
                throw new ApiError(404, "Unknown device " + Text(p, "TargetID"));
            return QueueCommand(device, Text(p, "Command"), Text(p, "ArgumentIndex"), "MobileRoomKey.commandWithArg");
        }

        // What the device does with a command; false if it can't.
        bool Apply(JsonObject device, string command, string[] args)
        {
            bool thermostat = device.ContainsKey("ThermostatMode");
            if (thermostat == (command == "LCMState"))
                return false;
            int mode = thermostat ? (int)device["ThermostatMode"] : 0;
            switch (command)
            {
                case "USP":
                    device["UserSetPoint"] = int.Parse(args[0]);
                    break;
                case "Mode":
                    if (!ModeBits.TryGetValue(args[0].ToUpper(), out int bits))
                        return false;
                    device["ThermostatMode"] = (mode & ~0x30) | bits;
                    break;
                case "Fan":
                    // the fan bits are the speed's index in Auto, then the speeds of the fan relays (as the app counts them)
                    string[] relays = Enumerable.Range(1, 7).Select(i => ((string)device["HVACConfig"]["HVACRelay" + i] ?? "").ToLower()).ToArray();
                    int fans = relays.Count(r => r.Contains("fan"));
                    List<string> speeds = new List<string> { "AUTO" };
                    speeds.AddRange(fans == 1 ? new[] { "HIGH" } : fans == 2 ? new[] { "LOW", "HIGH" } : fans == 3 ? new[] { "LOW", "MED", "HIGH" } : new string[0]);
                    if (!speeds.Contains(args[0].ToUpper()))
                        return false;
                    device["ThermostatMode"] = (mode & ~0x03) | speeds.IndexOf(args[0].ToUpper());
                    break;
                case "SwitchProfile":
                    JsonNode profile = device["Profile" + args[0]];
                    if (profile == null || (int)profile["ProfileID"] == 0)
                        return false;
                    device["CurrentlyActiveProfileType"] = int.Parse(args[0]);
                    device["UserSetPoint"] = (int)profile["UserSetPoint"];
                    device["ThermostatMode"] = (mode & ~0x30) | ((int)profile["HeatCoolFanSetting"] & 0x30);
                    if (args[0] == "1") // asking for the first (home) profile occupies the room
                        device["Flags2"] = (int)device["Flags2"] | 0x40;
                    break;
                case "LCMState":
                    int outlet = int.Parse(args[0]);
                    int relayStatus = (int)device["RelayStatus"];
                    device["RelayStatus"] = args[1] != "0" ? relayStatus | (1 << outlet) : relayStatus & ~(1 << outlet);
                    device["LCMLiveData"]["RelayStateOutlet" + outlet] = args[1] != "0" ? 1 : 0;
                    break;
                default:
                    return false;
            }
            Report(device);
            if (thermostat)
                Drive(device);
            return true;
        }

        // The thermostat's relays: heat below the setpoint in a heating mode, cool above it in a cooling mode.
        static void Drive(JsonObject thermostat)
        {
            int mode = (int)thermostat["ThermostatMode"];
            float temperature = (int)thermostat["Temperature"] / 61f + (int)thermostat["DeviceCalibration"]["Calibration"];
            int setPoint = (int)thermostat["UserSetPoint"];
            int relayMap = 0;
            for (int i = 1; i <= 7; i++)
            {
                string relay = ((string)thermostat["HVACConfig"]["HVACRelay" + i] ?? "").ToLower();
                if ((relay == "heat" && (mode & 0x10) > 0 && temperature < setPoint) || (relay == "cool" && (mode & 0x20) > 0 && temperature > setPoint))
                    relayMap |= 1 << (i - 1);
            }
            thermostat["RelayMap"] = relayMap;
        }

        JsonObject CommandQueue(Dictionary<string, string> p)
        {
            if (!Relations(Key(p)).Any(r => (int)r["SESInfoID"] == Number(p, "SESInfoID")))
                throw Unauthorized();
            return Ok(Copies(Rows("CommandQueue").Where(c => (int)c["CommandQueueID"] == Number(p, "CommandQueueID"))));
        }

        // Live data of an eco device (its relays, voltage and currents now).
        JsonObject CommandStreamData(Dictionary<string, string> p)
        {
            JsonObject device = DevicesIn("EcoDevices", HeldRoom(p)).FirstOrDefault(d => string.Equals((string)d["ZigAddress"], Text(p, "TargetID"), StringComparison.OrdinalIgnoreCase));
            if (device == null)
                throw new ApiError(404, "Unknown device " + Text(p, "TargetID"));
            return StreamLiveData(device);
        }

        JsonObject UpdateHoldState(Dictionary<string, string> p)
        {
            foreach (JsonObject thermostat in DevicesIn("Thermostats", HeldRoom(p)))
                thermostat["HoldState"] = Flag(p, "HoldState");
            return Ok();
        }

        // --- shadow profiles (per room and slot; first read from the room's thermostat profiles) ---

        List<JsonObject> ShadowProfiles(JsonObject room)
        {
            List<JsonObject> rows = Rows("ShadowProfiles").Where(r => SameRoom(r, room)).ToList();
            JsonObject thermostat = DevicesIn("Thermostats", room).FirstOrDefault();
            for (int slot = 1; rows.Count == 0 && thermostat != null && slot <= 7; slot++)
            {
                JsonNode profile = thermostat["Profile" + slot];
                if (profile == null || (int)profile["ProfileID"] == 0)
                    continue;
                JsonObject row = new JsonObject { ["SESInfoID"] = room["SESInfoID"].DeepClone(), ["RoomID"] = room["RoomID"].DeepClone(), ["PropertyID"] = room["PropertyID"].DeepClone(), ["Slot"] = slot };
                foreach (string field in ShadowFields)
                {
                    row[field] = profile[field]?.DeepClone() ?? 0;
                    row[field + "_override"] = false;
                }
                Insert("ShadowProfiles", row);
            }
            return Rows("ShadowProfiles").Where(r => SameRoom(r, room)).ToList();
        }

        JsonObject ReadProfilesForRoom(Dictionary<string, string> p)
        {
            JsonObject room = HeldRoom(p);
            JsonObject reply = Ok(Copies(ShadowProfiles(room)));
            foreach (string field in new[] { "SESInfoID", "PropertyID", "RoomID" })
                reply[field] = room[field].DeepClone();
            return reply;
        }

        // One slot; a value whose _override is true replaces that value in the thermostats' profile of the slot.
        JsonObject CreateProfilesForRoom(Dictionary<string, string> p)
        {
            JsonObject room = HeldRoom(p);
            int slot = Number(p, "Slot");
            JsonObject row = ShadowProfiles(room).FirstOrDefault(r => (int)r["Slot"] == slot) ?? Insert("ShadowProfiles", new JsonObject
                { ["SESInfoID"] = room["SESInfoID"].DeepClone(), ["RoomID"] = room["RoomID"].DeepClone(), ["PropertyID"] = room["PropertyID"].DeepClone(), ["Slot"] = slot });
            foreach (string field in ShadowFields)
            {
                if (Text(p, field) != null || row[field] == null)
                    row[field] = Number(p, field);
                if (Text(p, field + "_override") != null || row[field + "_override"] == null)
                    row[field + "_override"] = Flag(p, field + "_override");
                foreach (JsonObject thermostat in DevicesIn("Thermostats", room))
                    if ((bool)row[field + "_override"] && thermostat["Profile" + slot]?[field] != null)
                        thermostat["Profile" + slot][field] = (int)row[field];
            }
            return Ok();
        }

        // The geofence status the phone with this key hash last sent for the room (null when it does not hold the room).
        public string GeofenceStatus(string keyHash, int sesInfoID, int roomID)
        {
            lock (state)
                return Rows("MobileRoomKeys").Where(k => (string)k["KeyHash"] == keyHash).SelectMany(Relations)
                    .Where(r => (int)r["SESInfoID"] == sesInfoID && (int)r["RoomID"] == roomID).Select(r => (string)r["GeofenceStatus"]).FirstOrDefault();
        }

        JsonObject GetAddressForProperty(Dictionary<string, string> p)
        {
            JsonObject property = PropertyOf(HeldRoom(p));
            JsonObject reply = Ok();
            foreach (string field in new[] { "Address", "City", "State", "Country", "Lat", "Lon" })
                reply[field] = property[field].DeepClone();
            return reply;
        }

        // --- users of the caller's rooms ---

        JsonObject GetUsersForKey(Dictionary<string, string> p)
        {
            JsonObject key = Key(p);
            List<JsonObject> mine = Relations(key).ToList();
            List<JsonNode> users = new List<JsonNode>();
            foreach (JsonObject other in Rows("MobileRoomKeys").Where(k => k != key))
            {
                JsonObject[] shared = Relations(other).Where(r => mine.Any(m => SameRoom(m, r))).ToArray();
                if (shared.Length > 0)
                    users.Add(new JsonObject
                    {
                        ["MobileRoomKeyID"] = other["MobileRoomKeyID"].DeepClone(), ["Name"] = other["Name"].DeepClone(), ["Email"] = other["Email"].DeepClone(),
                        ["DeviceAgent"] = other["DeviceAgent"].DeepClone(),
                        ["UserRelations"] = new JsonArray(shared.Select(r => new JsonObject { ["SESInfoID"] = r["SESInfoID"].DeepClone(), ["RoomID"] = r["RoomID"].DeepClone() }).ToArray<JsonNode>())
                    });
            }
            return Ok(new JsonArray(users.ToArray()));
        }

        // Deleted=true: removes a key (0 = the caller's own; another's needs the caller to be master) from the room.
        // Else: the caller's own name, e-mail and notification settings.
        JsonObject UpdateUser(Dictionary<string, string> p)
        {
            JsonObject key = Key(p);
            int target = Number(p, "MobileRoomKeyID");
            bool self = target == 0 || target == (int)key["MobileRoomKeyID"];
            if (Flag(p, "Deleted"))
            {
                JsonObject own = Relation(key, p);
                if (!self && (string)own["Permission"] != "Master")
                    throw Unauthorized();
                Delete("MobileRoomKeyRooms", r => SameRoom(r, own) && (int)r["MobileRoomKeyID"] == (self ? (int)key["MobileRoomKeyID"] : target));
            }
            else
            {
                if (!self)
                    throw Unauthorized();
                foreach (string field in new[] { "EmailNotifications", "PushNotifications" })
                    if (Text(p, field) != null)
                        key[field] = Flag(p, field);
                UpdateProfile(key, p);
            }
            return Ok(new JsonObject
            {
                ["Name"] = key["Name"].DeepClone(), ["Email"] = key["Email"].DeepClone(),
                ["EmailNotifications"] = key["EmailNotifications"].DeepClone(), ["PushNotifications"] = key["PushNotifications"].DeepClone()
            });
        }

        JsonObject PromoteOrDemote(Dictionary<string, string> p)
        {
            JsonObject own = Relation(Key(p), p);
            if (Flag(p, "Demote"))
            {
                own["Permission"] = "User";
                return Ok();
            }
            JsonObject other = Rows("MobileRoomKeyRooms").FirstOrDefault(r => SameRoom(r, own) && (int)r["MobileRoomKeyID"] == Number(p, "MobileRoomKeyID"));
            if (!Flag(p, "Promote") || (string)own["Permission"] != "Master" || other == null)
                throw Unauthorized();
            other["Permission"] = "Master";
            return Ok();
        }

        JsonObject DeleteUser(Dictionary<string, string> p)
        {
            JsonObject key = Key(p);
            Delete("MobileRoomKeyRooms", r => (int)r["MobileRoomKeyID"] == (int)key["MobileRoomKeyID"]);
            Delete("MobileRoomKeys", k => k == key);
            return Ok();
        }

        // --- property data and the phone's preferences ---

        JsonObject GetMobilePropertyData(Dictionary<string, string> p)
        {
            JsonObject room = Relations(Key(p)).Select(Room).FirstOrDefault(r => (int)r["PropertyID"] == Number(p, "PropertyID"));
            if (room == null)
                throw Unauthorized();
            JsonObject property = PropertyOf(room);
            return Ok(new JsonObject
            {
                ["PropertyID"] = property["ID"].DeepClone(), ["HasSmartWater"] = property["HasSmartWater"].DeepClone(), ["MobileAppType"] = property["MobileAppType"].DeepClone()
            });
        }

        JsonObject UpdateUserAnalyticData(Dictionary<string, string> p)
        {
            JsonObject key = Key(p);
            key["HasLargePets"] = Flag(p, "HasLargePets");
            key["WillControlSmartWater"] = Flag(p, "WillControlSmartWater");
            key["ComfortLevel"] = Number(p, "ComfortLevel");
            return Ok();
        }

        JsonObject SetAWSEndpointAttributes(Dictionary<string, string> p)
        {
            JsonObject key = Key(p);
            key["Platform"] = (Text(p, "Platform") ?? "").Trim('"');
            key["PushToken"] = Text(p, "Token");
            return Ok();
        }
    }
}
