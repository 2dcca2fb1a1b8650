// Stand-in for the game's PHP custom-map services (view_map_name, view_map, post_map, delete_map), part of
// the in-process GameServer: maps and their bunkers are kept per player id, in memory. Not the real servers.
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.Json.Nodes;
using UnityEngine;

namespace WebServices
{
    public class CustomMap
    {
        public string name;
        public List<Bunker> bunkers = new List<Bunker>();
    }

    /// <summary>A placed bunker as the editor sends it: prefab type, "x,y,z" position and rotation.</summary>
    public class Bunker
    {
        public string type, position, rotation;
    }

    public partial class GameServer
    {
        static WebReply MapRefusal(string message) { return Json(new JsonObject { ["success"] = false, ["message"] = message }); }

        // view_map_name.php?userid=: {"count":N,"data":["name",...]}.
        WebReply MapNames(WebRequest request)
        {
            Account account = FindAccount(Int(request.Field("userid")));
            if (account == null) return MapRefusal("user not found");
            return Json(new JsonObject { ["count"] = account.maps.Count, ["data"] = new JsonArray(account.maps.Select(m => (JsonNode)m.name).ToArray()) });
        }

        // view_map.php?userid=: {"data":[{"name":..,"bunkers":[{"type":..,"position":"x,y,z","rotation":"x,y,z"}]}]}.
        WebReply ViewMaps(WebRequest request)
        {
            Account account = FindAccount(Int(request.Field("userid")));
            if (account == null) return MapRefusal("user not found");
            var maps = account.maps.Select(m => (JsonNode)new JsonObject
            {
                ["name"] = m.name,
                ["bunkers"] = new JsonArray(m.bunkers.Select(b => (JsonNode)new JsonObject { ["type"] = b.type, ["position"] = b.position, ["rotation"] = b.rotation }).ToArray()),
            });
            return Json(new JsonObject { ["data"] = new JsonArray(maps.ToArray()) });
        }

        // post_map.php?name=&userid=&bunkers=[{"position":"x,y,z","rotation":"x,y,z","type":".."},...]:
        // {"success":true|false,"message":..}; a name the player already uses is refused with the text the editor checks.
        WebReply PostMap(WebRequest request)
        {
            Account account = FindAccount(Int(request.Field("userid")));
            string name = request.Field("name");
            if (account == null) return MapRefusal("user not found");
            if (string.IsNullOrWhiteSpace(name)) return MapRefusal("map name is required");
            if (account.maps.Any(m => m.name == name)) return MapRefusal("map name must be uniqe");
            List<Bunker> bunkers = ParseBunkers(request.Field("bunkers"));
            if (bunkers == null) return MapRefusal("bunkers must be a list of {position, rotation, type} with x,y,z numbers");
            account.maps.Add(new CustomMap { name = name, bunkers = bunkers });
            return Json(new JsonObject { ["success"] = true, ["message"] = "map " + name + " saved with " + bunkers.Count + " bunkers" });
        }

        static List<Bunker> ParseBunkers(string json)
        {
            try
            {
                var bunkers = JsonNode.Parse(json ?? "").AsArray().Select(n => new Bunker
                {
                    type = (string)n?["type"], position = (string)n?["position"], rotation = (string)n?["rotation"],
                }).ToList();
                return bunkers.Count > 0 && bunkers.All(b => !string.IsNullOrEmpty(b.type) && IsVector(b.position) && IsVector(b.rotation)) ? bunkers : null;
            }
            catch (System.Exception e) when (e is System.Text.Json.JsonException || e is System.InvalidOperationException || e is System.ArgumentException)
            {
                return null;
            }
        }

        static bool IsVector(string text)
        {
            float f;
            string[] parts = (text ?? "").Split(',');
            return parts.Length == 3 && parts.All(p => float.TryParse(p, NumberStyles.Float, CultureInfo.InvariantCulture, out f));
        }

        // delete_map.php?name=&userid=: {"success":..,"message":"deleted successfully" | why not}.
        WebReply DeleteMap(WebRequest request)
        {
            Account account = FindAccount(Int(request.Field("userid")));
            if (account == null) return MapRefusal("user not found");
            CustomMap map = account.maps.Find(m => m.name == request.Field("name"));
            if (map == null) return MapRefusal("map not found");
            account.maps.Remove(map);
            return Json(new JsonObject { ["success"] = true, ["message"] = "deleted successfully" });
        }
    }
}
