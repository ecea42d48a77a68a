// Stand-in of the EcoSmart cloud API: the SmartEnergy service of the installer/admin API (API key): rooms,
// devices and attached devices of a property (GET/POST/PUT/DELETE on real rows), the devices' state and
// commands, installer tasks, and the property's reports (performance, weather, coordinator, devices offline).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace Server
{
    public partial class CloudServer
    {
        static readonly string[] DeviceTables = { "Thermostats", "EcoDevices", "Devices" };

        void AddSmartEnergyRoutes()
        {
            routes["SmartEnergy/Room"] = p => ByMethod(p, GetRooms, InsertRoom, UpdateRoom, DeleteRoom);
            routes["SmartEnergy/SmartEnergyDevice"] = p => ByMethod(p, GetDevices, InsertDevice, UpdateDevice, DeleteDevice);
            routes["SmartEnergy/AttachedDevice"] = p => ByMethod(p, null, InsertAttached, UpdateAttached, DeleteAttached);
            routes["SmartEnergy/SmartEnergyDevice/getDeviceAndEMS"] = p => Ok(Copies(Query(Controlled(ApiProperty(p)), p, "DeviceID")));
            routes["SmartEnergy/CommandQueue/commandWithArg"] = InstallerCommand;
            routes["SmartEnergy/CommandQueue/commandStreamData"] = InstallerStreamData;
            routes["SmartEnergy/CommandQueue"] = p => { ApiUser(p); return Ok(Copies(Query(Rows("CommandQueue"), p, "CommandQueueID", "TargetID"))); };
            routes["SmartEnergy/InstallerTaskList"] = TaskLists;
            routes["SmartEnergy/InstallerTaskList/getTasksForProperty"] = TasksForProperty;
            routes["SmartEnergy/SmartEnergyDevice/getPerformance"] = Performance;
            routes["SmartEnergy/SmartEnergyDevice/getDevicesOffline"] = DevicesOffline;
            routes["SmartEnergy/Coordinator/getCoordinator"] = p => { ApiProperty(p); return Ok(Copies(Query(Rows("Coordinators"), p, "PropertyID"))); };
            routes["SmartEnergy/SiteSetting/getWeatherData"] = p =>
            {
                ApiProperty(p);
                return Ok(Copies(Query(Rows("Weather"), p, "PropertyID").OrderByDescending(w => (string)w["ObservationTime"]).Take(1)));
            };
        }

        static JsonObject ByMethod(Dictionary<string, string> p, params Func<Dictionary<string, string>, JsonObject>[] getPostPutDelete)
        {
            int at = Array.IndexOf(new[] { "GET", "POST", "PUT", "DELETE" }, Text(p, "method"));
            return at < 0 || getPostPutDelete[at] == null ? throw new ApiError(405, "Method Not Allowed") : getPostPutDelete[at](p);
        }

        // The property named by PropertyID, for a caller with an API key (else 401; 404 if there is no such property).
        JsonObject ApiProperty(Dictionary<string, string> p)
        {
            ApiUser(p);
            JsonObject property = Rows("Properties").FirstOrDefault(pr => (int)pr["ID"] == Number(p, "PropertyID"));
            return property ?? throw new ApiError(404, "Unknown property " + Text(p, "PropertyID"));
        }

        IEnumerable<JsonObject> DevicesOf(JsonObject property, params string[] tables)
        {
            return tables.SelectMany(Rows).Where(d => (int)d["PropertyID"] == (int)property["ID"]);
        }

        // The thermostats and eco devices (what reports and takes commands).
        IEnumerable<JsonObject> Controlled(JsonObject property)
        {
            return DevicesOf(property, "Thermostats", "EcoDevices");
        }

        JsonObject DeviceOf(JsonObject property, int deviceID)
        {
            return DevicesOf(property, DeviceTables).FirstOrDefault(d => (int)d["DeviceID"] == deviceID) ?? throw new ApiError(404, "Unknown device " + deviceID);
        }

        static void SetTexts(JsonObject row, Dictionary<string, string> p, params string[] columns)
        {
            foreach (string column in columns.Where(p.ContainsKey))
                row[column] = Text(p, column).Trim('"');
        }

        // --- rooms ---

        JsonObject GetRooms(Dictionary<string, string> p)
        {
            ApiProperty(p);
            return Ok(new JsonArray(Query(Rows("Rooms"), p, "PropertyID", "RoomID", "Disabled").Select(room => (JsonNode)Pick(room, "RoomID", "PropertyID", "RoomName",
                "Category", "Disabled", "ParentRoomID", "RoomComplete", "AxxessDoors", "AxxessSwitches")).ToArray()));
        }

        JsonObject InsertRoom(Dictionary<string, string> p)
        {
            JsonObject property = ApiProperty(p);
            int id = NextID("Rooms", "RoomID", 1);
            SetRoom(Insert("Rooms", new JsonObject { ["SESInfoID"] = property["SESInfoID"].DeepClone(), ["RoomID"] = id, ["PropertyID"] = property["ID"].DeepClone(), ["RoomName"] = "" }), p);
            return Inserted("RoomID", id);
        }

        JsonObject PropertyRoom(Dictionary<string, string> p)
        {
            JsonObject property = ApiProperty(p);
            return Rows("Rooms").FirstOrDefault(r => (int)r["PropertyID"] == (int)property["ID"] && (int)r["RoomID"] == Number(p, "RoomID"))
                ?? throw new ApiError(404, "Unknown room " + Text(p, "RoomID"));
        }

        JsonObject UpdateRoom(Dictionary<string, string> p)
        {
            SetRoom(PropertyRoom(p), p);
            return Ok();
        }

        static void SetRoom(JsonObject room, Dictionary<string, string> p)
        {
            SetTexts(room, p, "RoomName");
            if (p.ContainsKey("RoomComplete"))
                room["RoomComplete"] = Flag(p, "RoomComplete");
            foreach (string column in new[] { "AxxessDoors", "AxxessSwitches" }.Where(p.ContainsKey))
                room[column] = Number(p, column);
        }

        JsonObject DeleteRoom(Dictionary<string, string> p)
        {
            JsonObject room = PropertyRoom(p);
            Delete("Rooms", r => r == room);
            Delete("MobileRoomKeyRooms", r => SameRoom(r, room));
            return Ok();
        }

        // --- devices and attached devices ---

        JsonObject GetDevices(Dictionary<string, string> p)
        {
            bool attached = (Text(p, "relations") ?? "").Contains("AttachedDevice");
            return Ok(new JsonArray(Query(DevicesOf(ApiProperty(p), DeviceTables), p, "RoomID", "Disabled").Select(device =>
            {
                JsonObject row = Pick(device, "DeviceID", "PropertyID", "RoomID", "Room", "ZigAddress", "DeviceType", "Notes");
                row["MostRecentEMSInfoID"] = (device["EMSInfoID"] ?? device["LCMInfoID"])?.DeepClone() ?? 0;
                if (attached)
                    row["AttachedDevice"] = new JsonArray(Rows("AttachedDevices").Where(a => (int)a["ParentDeviceID"] == (int)device["DeviceID"])
                        .Select(a => (JsonNode)Pick(a, "AttachedDeviceID", "ParentDeviceID", "MACAddress", "DeviceType")).ToArray());
                return (JsonNode)row;
            }).ToArray()));
        }

        // A new device has not reported yet (so it shows offline until it does).
        JsonObject InsertDevice(Dictionary<string, string> p)
        {
            JsonObject property = ApiProperty(p);
            int id = DeviceTables.Select(table => NextID(table, "DeviceID", 1)).Max();
            JsonObject device = Insert("Devices", new JsonObject { ["DeviceID"] = id, ["PropertyID"] = property["ID"].DeepClone(), ["RoomID"] = Number(p, "RoomID"), ["Notes"] = "" });
            SetTexts(device, p, "ZigAddress", "DeviceType", "Room", "Notes", "DateInstalled");
            return Inserted("DeviceID", id);
        }

        JsonObject UpdateDevice(Dictionary<string, string> p)
        {
            SetTexts(DeviceOf(ApiProperty(p), Number(p, "DeviceID")), p, "ZigAddress", "DeviceType", "Room", "Notes");
            return Ok();
        }

        JsonObject DeleteDevice(Dictionary<string, string> p)
        {
            JsonObject device = DeviceOf(ApiProperty(p), Number(p, "DeviceID"));
            foreach (string table in DeviceTables)
                Delete(table, d => d == device);
            Delete("AttachedDevices", a => (int)a["ParentDeviceID"] == (int)device["DeviceID"]);
            return Ok();
        }

        JsonObject InsertAttached(Dictionary<string, string> p)
        {
            JsonObject parent = DeviceOf(ApiProperty(p), Number(p, "ParentDeviceID"));
            int id = NextID("AttachedDevices", "AttachedDeviceID", 1);
            JsonObject attached = Insert("AttachedDevices", new JsonObject { ["AttachedDeviceID"] = id, ["PropertyID"] = parent["PropertyID"].DeepClone(), ["ParentDeviceID"] = parent["DeviceID"].DeepClone() });
            SetTexts(attached, p, "MACAddress", "DeviceType");
            return Inserted("AttachedDeviceID", id);
        }

        JsonObject PropertyAttached(Dictionary<string, string> p)
        {
            JsonObject property = ApiProperty(p);
            return Rows("AttachedDevices").FirstOrDefault(a => (int)a["PropertyID"] == (int)property["ID"] && (int)a["AttachedDeviceID"] == Number(p, "AttachedDeviceID"))
                ?? throw new ApiError(404, "Unknown attached device " + Text(p, "AttachedDeviceID"));
        }

        JsonObject UpdateAttached(Dictionary<string, string> p)
        {
            JsonObject attached = PropertyAttached(p);
            if (p.ContainsKey("ParentDeviceID"))
                attached["ParentDeviceID"] = DeviceOf(ApiProperty(p), Number(p, "ParentDeviceID"))["DeviceID"].DeepClone();
            SetTexts(attached, p, "MACAddress", "DeviceType");
            return Ok();
        }

        JsonObject DeleteAttached(Dictionary<string, string> p)
        {
            JsonObject attached = PropertyAttached(p);
            Delete("AttachedDevices", a => a == attached);
            return Ok();
        }

        // --- commands (the same simulated devices as the room-key API) ---

        JsonObject InstallerCommand(Dictionary<string, string> p)
        {
            JsonObject device = Controlled(ApiProperty(p)).FirstOrDefault(d => (int)d["DeviceID"] == Number(p, "TargetID"))
                ?? throw new ApiError(404, "Unknown device " + Text(p, "TargetID"));
            return QueueCommand(device, Text(p, "Command"), Text(p, "ArgumentIndex"), "SmartEnergy.commandWithArg");
        }

        // Applies a command to a device and queues it (Processed, or Error if the device can't); the reply holds its queue id.
        JsonObject QueueCommand(JsonObject device, string command, string argumentIndex, string origin)
        {
            string[] args = JsonNode.Parse(argumentIndex ?? "[]").AsArray().Select(a => a.ToString()).ToArray();
            bool applied = Apply(device, command, args);
            int id = NextID("CommandQueue", "CommandQueueID", 1001);
            string now = Now();
            Insert("CommandQueue", new JsonObject
            {
                ["CommandQueueID"] = id, ["RetryID"] = 0, ["TargetID"] = device["DeviceID"].DeepClone(), ["PropertyID"] = device["PropertyID"].DeepClone(),
                ["Command"] = command, ["CommandOrigin"] = origin, ["SessionLogID"] = 0, ["Slow"] = 0, ["RemoteCommandQueueID"] = 0,
                ["Disposition"] = applied ? "Processed" : "Error",
                ["CommandQueueArgument"] = new JsonArray(args.Select((a, i) => new JsonObject { ["CommandQueueID"] = id, ["ArgumentIndex"] = i, ["ArgumentValue"] = a }).ToArray<JsonNode>()),
                ["CommandQueueEvent"] = new JsonArray(new JsonObject { ["CommandQueueID"] = id, ["EventType"] = "cqsent", ["EventDateTime"] = now },
                    new JsonObject { ["CommandQueueID"] = id, ["EventType"] = applied ? "cqack" : "cqerror", ["EventDateTime"] = now })
            });
            return Ok(new JsonArray(new JsonObject { ["CommandQueueID"] = id }));
        }

        // Live data of an eco device (by its MAC in TargetID): its relays, voltage and currents now.
        JsonObject InstallerStreamData(Dictionary<string, string> p)
        {
            JsonObject device = DevicesOf(ApiProperty(p), "EcoDevices").FirstOrDefault(d => string.Equals((string)d["ZigAddress"], Text(p, "TargetID"), StringComparison.OrdinalIgnoreCase))
                ?? throw new ApiError(404, "Unknown device " + Text(p, "TargetID"));
            return StreamLiveData(device);
        }

        static JsonObject StreamLiveData(JsonObject device)
        {
            JsonNode live = device["LCMLiveData"];
            int volts = (int)device["InstantVolts"];
            live["DateTime"] = Now();
            live["Voltage"] = volts;
            for (int outlet = 0; outlet < 2; outlet++)
            {
                int on = ((int)device["RelayStatus"] >> outlet) & 1;
                live["RelayStateOutlet" + outlet] = on;
                live["CurrentOutlet" + outlet] = on * (int)device["LoadAmpsOutlet" + outlet];
                live["PowerOutlet" + outlet] = volts * on * (int)device["LoadAmpsOutlet" + outlet] / 10000;
            }
            return Ok();
        }

        // --- installer tasks ---

        JsonObject TaskLists(Dictionary<string, string> p)
        {
            ApiUser(p);
            bool tasks = (Text(p, "relations") ?? "").Contains("InstallerTask");
            return Ok(new JsonArray(Query(Rows("InstallerTaskLists"), p, "RoomID", "PropertyID").Select(list =>
            {
                JsonObject row = (JsonObject)list.DeepClone();
                if (tasks)
                    row["InstallerTask"] = Copies(Rows("InstallerTasks").Where(t => (int)t["InstallerTaskListID"] == (int)list["InstallerTaskListID"]));
                return (JsonNode)row;
            }).ToArray()));
        }

        // Each task of the property's task lists, joined with its list.
        JsonObject TasksForProperty(Dictionary<string, string> p)
        {
            ApiProperty(p);
            return Ok(new JsonArray(Query(Rows("InstallerTaskLists"), p, "PropertyID").SelectMany(list => Rows("InstallerTasks")
                .Where(t => (int)t["InstallerTaskListID"] == (int)list["InstallerTaskListID"]).Select(task =>
                {
                    JsonObject row = (JsonObject)list.DeepClone();
                    foreach (var column in task)
                        row[column.Key] = column.Value?.DeepClone();
                    return (JsonNode)row;
                })).ToArray()));
        }

        // --- reports ---

        // The months (rows "yyyy-MM") from StartDate to EndDate: savings and retries added up, shares averaged.
        JsonObject Performance(Dictionary<string, string> p)
        {
            ApiProperty(p);
            DateTime start = DateTime.Parse(Text(p, "StartDate")), end = DateTime.Parse(Text(p, "EndDate"));
            List<JsonObject> months = Query(Rows("Performance"), p, "PropertyID").Where(m => DateTime.Parse((string)m["Month"] + "-01") >= start.AddDays(1 - start.Day)
                && DateTime.Parse((string)m["Month"] + "-01") <= end).ToList();
            JsonObject figures = new JsonObject { ["RoomsEstimated"] = months.Select(m => (int)m["RoomsEstimated"]).DefaultIfEmpty(0).Max() };
            foreach (string sum in new[] { "TotalSavings", "Retries" })
                figures[sum] = months.Sum(m => (double)m[sum]);
            foreach (string share in new[] { "TotalSavingsPercent", "CoolingRuntime", "HeatingRuntime", "OccupancyPercent" })
                figures[share] = months.Select(m => (double)m[share]).DefaultIfEmpty(0).Average();
            JsonObject reply = Ok(figures);
            reply["ModeConsumption"] = Copies(Query(Rows("ModeConsumption"), p, "PropertyID"));
            return reply;
        }

        // The property's devices that have not reported for ten minutes (or never).
        JsonObject DevicesOffline(Dictionary<string, string> p)
        {
            string since = DateTime.Now.AddMinutes(-10).ToString("yyyy-MM-dd HH:mm:ss");
            return Ok(new JsonArray(DevicesOf(ApiProperty(p), DeviceTables).Where(d => string.CompareOrdinal((string)d["DateTime"] ?? "", since) < 0).Select(d => (JsonNode)new JsonObject
            {
                ["DeviceID"] = d["DeviceID"].DeepClone(), ["DeviceName"] = d["Room"]?.DeepClone(), ["DeviceType"] = d["DeviceType"]?.DeepClone(), ["Online"] = 0,
                ["Room"] = Rows("Rooms").FirstOrDefault(r => (int)r["PropertyID"] == (int)d["PropertyID"] && (int)r["RoomID"] == (int)d["RoomID"])?["RoomName"]?.DeepClone() // its room's name (null if none)
            }).ToArray()));
        }
    }
}
