// Stand-in of the EcoSmart cloud API: the Central service (installer log-in by API key, also Console's, the installer's properties).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace Server
{
    public partial class CloudServer
    {
        void AddCentralRoutes()
        {
            routes["Central/ApiKey/createUserKey"] = CreateUserKey;
            routes["Console/ApiKey/createUserKey"] = CreateUserKey;
            routes["Central/Groups/getAllNTSEChildren"] = GetAllNTSEChildren;
        }

        // The installer whose API key the call carries (else 401).
        JsonObject ApiUser(Dictionary<string, string> p)
        {
            JsonObject apiKey = Rows("ApiKeys").FirstOrDefault(k => (string)k["APIKey"] == Text(p, "APIKey"));
            return apiKey == null ? throw Unauthorized() : Rows("Users").First(u => (string)u["Username"] == (string)apiKey["Username"]);
        }

        JsonObject CreateUserKey(Dictionary<string, string> p)
        {
            JsonObject user = Rows("Users").FirstOrDefault(u => (string)u["Username"] == Text(p, "Username") && (string)u["Password"] == Text(p, "Password"));
            if (user == null)
                throw new ApiError(401, "Unauthorized: Invalid username or password");
            string apiKey = Guid.NewGuid().ToString("N");
            Insert("ApiKeys", new JsonObject { ["APIKey"] = apiKey, ["Username"] = user["Username"].DeepClone() });
            return new JsonObject { ["success"] = true, ["APIKey"] = apiKey };
        }

        JsonObject GetAllNTSEChildren(Dictionary<string, string> p)
        {
            ApiUser(p);
            return Ok(new JsonArray(Rows("Properties").Select(property => new JsonObject
                { ["ID"] = property["ID"].DeepClone(), ["PropertyName"] = property["PropertyName"].DeepClone() }).ToArray<JsonNode>()));
        }
    }
}
