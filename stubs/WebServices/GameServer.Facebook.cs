// Stand-in for the Facebook side of the game's PHP web services (fbregister, setusername) and for the parts
// of the Facebook Graph the scripts call (/me, /<id>/friends, /<id>/og.likes, profile pictures), part of the
// in-process GameServer. Not the real servers.
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;
using UnityEngine;

namespace WebServices
{
    public class FacebookUser
    {
        public string id, name, token;
        public List<FacebookUser> friends = new List<FacebookUser>();
        /// <summary>The objects (page URLs) this user has liked through og.likes.</summary>
        public List<string> likes = new List<string>();
    }

    public partial class GameServer
    {
        public readonly List<FacebookUser> FacebookUsers = new List<FacebookUser>();

        public FacebookUser AddFacebookUser(string id, string name, string token)
        {
            var user = new FacebookUser { id = id, name = name, token = token };
            FacebookUsers.Add(user);
            return user;
        }

        // The Graph, for the user whose access token is sent: GET /me, GET /<id>/friends, POST /<id>/og.likes (object).
        WebReply Graph(WebRequest request)
        {
            FacebookUser user = FacebookUsers.Find(u => u.token == request.Field("access_token"));
            if (user == null) return WebReply.Fail("400 Bad Request");
            string[] parts = request.path.Trim('/').Split('/');
            if (parts.Length == 1 && parts[0] == "me") return WebReply.Text(GraphUser(user).ToJsonString(JsonOptions));
            if (parts.Length != 2 || parts[0] != user.id) return WebReply.Fail("404 Not Found");
            if (parts[1] == "friends" && request.method == "GET")
                return Json(new JsonObject { ["data"] = new JsonArray(user.friends.Select(f => (JsonNode)GraphUser(f)).ToArray()) });
            if (parts[1] == "og.likes" && request.method == "POST")
            {
                string page = request.Field("object");
                if (string.IsNullOrEmpty(page) || user.likes.Contains(page)) return WebReply.Fail("400 Bad Request");
                user.likes.Add(page);
                return Json(new JsonObject { ["id"] = user.id + "_" + user.likes.Count });
            }
            return WebReply.Fail("404 Not Found");
        }

        static JsonObject GraphUser(FacebookUser user)
        {
            var picture = new JsonObject { ["url"] = "http://profile.fbcdn.example/" + user.id + ".jpg", ["is_silhouette"] = false };
            return new JsonObject { ["name"] = user.name, ["id"] = user.id, ["picture"] = new JsonObject { ["data"] = picture } };
        }

        // Profile pictures on the CDN: /<id>.jpg of a known user, a blank 50x50 texture.
        WebReply Picture(WebRequest request)
        {
            string file = request.path.Trim('/');
            bool known = file.EndsWith(".jpg") && FacebookUsers.Any(u => u.id + ".jpg" == file);
            return known ? new WebReply { bytes = new byte[64], texture = new Texture2D(50, 50) } : WebReply.Fail("404 Not Found");
        }

        // fbregister.php: fbtoken. {"status":"OK","response":{"userId":N,"user":"new"|"old","userName":..}};
        // the first sign-in makes an account, which stays "new" until setusername.php has named it.
        WebReply FacebookRegister(WebRequest request)
        {
            string token = request.Field("fbtoken");
            FacebookUser user = string.IsNullOrEmpty(token) ? null : FacebookUsers.Find(u => u.token == token);
            if (user == null) return Json(new JsonObject { ["status"] = "ERROR", ["response"] = "invalid Facebook token" });
            Account account = Accounts.Find(a => a.facebookId == user.id) ?? AddAccount(null, null);
            account.facebookId = user.id;
            account.fullName = user.name;
            return Json(new JsonObject
            {
                ["status"] = "OK",
                ["response"] = new JsonObject { ["userId"] = account.id, ["user"] = account.name == null ? "new" : "old", ["userName"] = account.name ?? "" },
            });
        }

        // setusername.php: userId, userName. {"status":"OK","response":"1"} saved, "2" the name is taken.
        WebReply SetUserName(WebRequest request)
        {
            Account account = FindAccount(Int(request.Field("userId")));
            string name = request.Field("userName");
            if (account == null) return Json(new JsonObject { ["status"] = "ERROR", ["response"] = "user not found" });
            if (string.IsNullOrWhiteSpace(name)) return Json(new JsonObject { ["status"] = "ERROR", ["response"] = "userName is required" });
            Account owner = FindAccount(name);
            if (owner != null && owner != account) return Json(new JsonObject { ["status"] = "OK", ["response"] = "2" });
            account.name = name;
            return Json(new JsonObject { ["status"] = "OK", ["response"] = "1" });
        }
    }
}
