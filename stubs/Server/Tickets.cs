// Stand-in of the EcoSmart cloud API: the rest of the installer/admin API (API key): Central's tickets and
// ticket actions and the property's server (TSEGS); EthoApi's inventory and property group; AlratiaApi's site visits.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace Server
{
    public partial class CloudServer
    {
        void AddTicketRoutes()
        {
            routes["Central/Tickets"] = p => ByMethod(p, GetTickets, OpenTicket, null, null);
            routes["Central/Tickets/closeTicket"] = CloseTicket;
            routes["Central/TicketActions"] = p => ByMethod(p, null, AddNote, null, null);
            routes["Central/TSEGS/getTSEGS"] = p =>
            {
                JsonObject property = ApiProperty(p);
                return Ok(Rows("TSEGS").FirstOrDefault(s => (int)s["ID"] == (int)property["SESInfoID"])?.DeepClone() ?? throw new ApiError(404, "No server for property " + property["ID"]));
            };
            routes["EthoApi/SelroniaApi/getInventoryForProperty"] = Inventory;
            routes["EthoApi/SelroniaApi/getPropertyGroup"] = PropertyGroup;
            routes["AlratiaApi/SelroniaApi/getSiteVisits"] = SiteVisits;
        }

        // --- tickets ---

        JsonArray UserInfo(JsonNode userID)
        {
            return new JsonArray(Rows("Users").Where(u => (int?)u["UserID"] == (int)userID).Select(u => (JsonNode)Pick(u, "Username", "FullName")).ToArray());
        }

        // The tickets of a property (and device), each with its opener, closer, actions and subscribed groups.
        JsonObject GetTickets(Dictionary<string, string> p)
        {
            ApiProperty(p);
            return Ok(new JsonArray(Query(Rows("Tickets"), p, "PropertyID", "DeviceID").Select(ticket =>
            {
                JsonObject row = Pick(ticket, "TicketID", "Severity", "ScopeName", "OpenerID", "OpenDateTime", "CloserID", "CloseDateTime", "Summary");
                row["Opener"] = UserInfo(ticket["OpenerID"]);
                row["Closer"] = UserInfo(ticket["CloserID"]);
                row["TicketActions"] = new JsonArray(Rows("TicketActions").Where(a => (int)a["TicketID"] == (int)ticket["TicketID"]).Select(action =>
                {
                    JsonObject actionRow = Pick(action, "ActionID", "Action", "UserID", "Note", "ActionDateTime");
                    actionRow["UserInfo"] = UserInfo(action["UserID"]);
                    return (JsonNode)actionRow;
                }).ToArray());
                row["TicketSubscriptions"] = new JsonArray(ticket["Subscriptions"].AsArray().Select(id => (JsonNode)new JsonObject
                {
                    ["ID"] = id.DeepClone(), ["UserGroups"] = new JsonArray(Rows("UserGroups").Where(g => (int)g["ID"] == (int)id).Select(g => (JsonNode)Pick(g, "GroupName")).ToArray())
                }).ToArray());
                return (JsonNode)row;
            }).ToArray()));
        }

        JsonObject OpenTicket(Dictionary<string, string> p)
        {
            JsonObject property = ApiProperty(p);
            if (Number(p, "DeviceID") != 0)
                DeviceOf(property, Number(p, "DeviceID"));
            int id = NextID("Tickets", "TicketID", 1);
            JsonObject ticket = Insert("Tickets", new JsonObject
            {
                ["TicketID"] = id, ["PropertyID"] = property["ID"].DeepClone(), ["DeviceID"] = Number(p, "DeviceID"), ["Severity"] = Number(p, "Severity"),
                ["ScopeName"] = Number(p, "DeviceID") != 0 ? "Device" : "Property", ["OpenerID"] = ApiUser(p)["UserID"].DeepClone(), ["OpenDateTime"] = Now(),
                ["CloserID"] = 0, ["CloseDateTime"] = "", ["Summary"] = Text(p, "Summary") ?? "", ["Subscriptions"] = JsonNode.Parse(Text(p, "Subscriptions") ?? "[]")
            });
            AddAction(ticket, "Open", p);
            return Inserted("TicketID", id);
        }

        JsonObject PropertyTicket(Dictionary<string, string> p)
        {
            JsonObject property = ApiProperty(p);
            return Rows("Tickets").FirstOrDefault(t => (int)t["TicketID"] == Number(p, "TicketID") && (int)t["PropertyID"] == (int)property["ID"])
                ?? throw new ApiError(404, "Unknown ticket " + Text(p, "TicketID"));
        }

        int AddAction(JsonObject ticket, string action, Dictionary<string, string> p)
        {
            int id = NextID("TicketActions", "ActionID", 1);
            Insert("TicketActions", new JsonObject
            {
                ["ActionID"] = id, ["TicketID"] = ticket["TicketID"].DeepClone(), ["Action"] = action, ["UserID"] = ApiUser(p)["UserID"].DeepClone(),
                ["Note"] = Text(p, "Note") ?? "", ["ActionDateTime"] = Now()
            });
            return id;
        }

        JsonObject AddNote(Dictionary<string, string> p)
        {
            return Inserted("ActionID", AddAction(PropertyTicket(p), "Note", p));
        }

        JsonObject CloseTicket(Dictionary<string, string> p)
        {
            JsonObject ticket = PropertyTicket(p);
            ticket["CloserID"] = ApiUser(p)["UserID"].DeepClone();
            ticket["CloseDateTime"] = Now();
            AddAction(ticket, "Close", p);
            return Ok();
        }

        // --- EthoApi and AlratiaApi ---

        // The inventory last placed at a property; PropertyID is one ID or a JSON array of them.
        JsonObject Inventory(Dictionary<string, string> p)
        {
            string ids = Text(p, "PropertyID") ?? "";
            List<int> properties = (ids.StartsWith("[") ? JsonNode.Parse(ids).AsArray().Select(id => id.ToString()) : new[] { ids })
                .Select(id => (int)ApiProperty(new Dictionary<string, string>(p) { ["PropertyID"] = id })["ID"]).ToList();
            return Ok(Copies(Rows("Inventory").Where(item => properties.Contains((int)item["LastPropertyID"]))));
        }

        // The properties in the same group as the property.
        JsonObject PropertyGroup(Dictionary<string, string> p)
        {
            JsonObject property = ApiProperty(p);
            JsonObject own = Rows("PropertyGroups").FirstOrDefault(g => (int)g["ID"] == (int)property["ID"]);
            return Ok(Copies(Rows("PropertyGroups").Where(g => own != null && (int)g["ParentID"] == (int)own["ParentID"])));
        }

        // The properties where the caller has a site visit that is not closed.
        JsonObject SiteVisits(Dictionary<string, string> p)
        {
            JsonObject user = ApiUser(p);
            List<int> visited = Rows("SiteVisits").Where(v => (string)v["Username"] == (string)user["Username"] && (string)v["Status"] != "closed").Select(v => (int)v["PropertyID"]).ToList();
            return Ok(new JsonArray(Rows("Properties").Where(property => visited.Contains((int)property["ID"]))
                .Select(property => (JsonNode)Pick(property, "ID", "PropertyName")).ToArray()));
        }
    }
}
