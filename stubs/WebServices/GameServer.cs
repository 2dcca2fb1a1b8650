// Stand-in for the game's PHP web services (accounts, login, captcha, profile columns, version checks,
// tracking, asset bundles), in process: it keeps its state in memory, checks what it is sent, and answers in
// the formats the scripts parse. Requests reach it through the stand-in engine's WWW once Install() has
// registered it. Not the real servers.
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Text.Encodings.Web;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using UnityEngine;

namespace WebServices
{
    public class Account
    {
        public int id;
        public string name, password, email, fullName, facebookId;
        /// <summary>The profile columns PlayerStatistics reads and writes ("name" is the account name).</summary>
        public Dictionary<string, string> profile = new Dictionary<string, string>(GameServer.NewProfile);
        public List<CustomMap> maps = new List<CustomMap>();
    }

    public partial class GameServer
    {
        public readonly List<Account> Accounts = new List<Account>();
        /// <summary>Every request received, for the host to read.</summary>
        public readonly List<WebRequest> Requests = new List<WebRequest>();
        /// <summary>tracking.php events received: "action" or "action:user_id".</summary>
        public readonly List<string> Tracked = new List<string>();
        /// <summary>The version versioncheck.php accepts (the game sends FPSCoordinator.m_currentNetVersion).</summary>
        public string LatestVersion = ".01";

        /// <summary>The profile of a new account, as datarequest.php reports it.</summary>
        public static readonly Dictionary<string, string> NewProfile = new Dictionary<string, string>
        {
            { "total_pp", "0" }, { "total_pc", "0" }, { "Kills", "0" }, { "Deaths", "0" }, { "current_level", "1" },
            { "motto", "" }, { "paintball_color", "EB920E" },
            { "CostumeType", "Costume 0" }, { "HelmetType", "Helmet 0" }, { "MaskType", "Mask 0" },
        };
        static readonly string[] CountColumns = { "total_pp", "total_pc", "Kills", "Deaths", "current_level" };

        readonly Dictionary<string, string> m_captchas = new Dictionary<string, string>();
        readonly System.Random m_random = new System.Random();

        /// <summary>Creates a server and points the engine's WWW at it.</summary>
        public static GameServer Install()
        {
            var server = new GameServer();
            EngineHost.Web = server.Handle;
            return server;
        }

        public Account AddAccount(string name, string password, string email = "")
        {
            var account = new Account { id = Accounts.Count + 1, name = name, password = password, email = email };
            Accounts.Add(account);
            return account;
        }

        public Account FindAccount(string name) { return string.IsNullOrEmpty(name) ? null : Accounts.Find(a => a.name == name); }

        Account FindAccount(int? id) { return Accounts.Find(a => a.id == id); }

        /// <summary>The code drawn for a captcha token (what a person reads off the image), or null.</summary>
        public string CaptchaCode(string token) { string code; return token != null && m_captchas.TryGetValue(token, out code) ? code : null; }

        public WebReply Handle(WebRequest request)
        {
            Requests.Add(request);
            if (request.host == "graph.facebook.com") return Graph(request);
            if (request.host.EndsWith(".fbcdn.example")) return Picture(request);
            string[] parts = request.path.Split('/');
            string file = parts[parts.Length - 1], dir = parts.Length > 1 ? parts[parts.Length - 2] : "";
            if (dir == "captchaimg" && file.EndsWith(".png")) return CaptchaImage(file.Substring(0, file.Length - 4));
            switch (file)
            {
                case "versioncheck.php": return WebReply.Text(request.Field("version") == LatestVersion ? "true" : "false");
                case "Login.php": return Login(request);
                case "getid.php": return GetId(request);
                case "getcaptcharandom.php": return WebReply.Text(NewCaptcha());
                case "register.php": return Register(request);
                case "resetpwd.php": return ResetPassword(request);
                case "changepwd.php": return ChangePassword(request);
                case "datarequest.php": return DataRequest(request);
                case "datasend.php": return DataSend(request);
                case "view_map_name.php": return MapNames(request);
                case "view_map.php": return ViewMaps(request);
                case "post_map.php": return PostMap(request);
                case "delete_map.php": return DeleteMap(request);
                case "fbregister.php": return FacebookRegister(request);
                case "setusername.php": return SetUserName(request);
                case "tracking.php": return Tracking(request);
                case "versionapi": return VersionApi(request);
                case "Streamed-Levels.unity3d": return Bundle(null, 64 * 1024);
                case "webvideo1.unity3d": return Bundle(new MovieTexture { name = "webvideo1" }, 48 * 1024);
                case "factoryarea.unity3d": return Bundle(null, 96 * 1024);
                case "marea1.unity3d": return Bundle(null, 128 * 1024);
                case "customMap.unity3d": return Bundle(null, 64 * 1024);
            }
            return WebReply.Fail("404 Not Found");
        }

        // The PHP pages report a refusal as "ERROR : <message>"; the callers cut the message at Substring(8).
        static WebReply Error(string message) { return WebReply.Text("ERROR : " + message); }

        static int? Int(string text) { int value; return int.TryParse(text, out value) ? value : (int?)null; }

        static readonly JsonSerializerOptions JsonOptions = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
        static WebReply Json(JsonNode node) { return WebReply.Text(node.ToJsonString(JsonOptions)); }

        // Login.php: name and password (query or form); the reply names what was wrong, or says Success.
        WebReply Login(WebRequest request)
        {
            Account account = FindAccount(request.Field("name"));
            if (account == null || account.password == null) return WebReply.Text("Incorrect Username");
            if (account.password != request.Field("password")) return WebReply.Text("Incorrect Password");
            return WebReply.Text("Success");
        }

        // getid.php: the account's id as text.
        WebReply GetId(WebRequest request)
        {
            Account account = FindAccount(request.Field("name"));
            return account == null ? Error("User not found") : WebReply.Text(account.id.ToString());
        }

        string NewCaptcha()
        {
            string token;
            do token = m_random.Next(0x10000000, int.MaxValue).ToString("x8"); while (m_captchas.ContainsKey(token));
            const string alphabet = "abcdefghkmnopqrstuvwxyz";
            m_captchas[token] = new string(Enumerable.Range(0, 6).Select(_ => alphabet[m_random.Next(alphabet.Length)]).ToArray());
            return token;
        }

        WebReply CaptchaImage(string token)
        {
            return m_captchas.ContainsKey(token) ? new WebReply { bytes = new byte[2048], texture = new Texture2D(240, 80) } : WebReply.Fail("404 Not Found");
        }

        // A token answers one attempt, right or wrong (the callers draw a new captcha after a failure).
        bool SolveCaptcha(WebRequest request)
        {
            string token = request.Field("random") ?? "", code = CaptchaCode(token);
            m_captchas.Remove(token);
            return code != null && string.Equals(code, request.Field("captchatext")?.Trim(), System.StringComparison.OrdinalIgnoreCase);
        }

        // register.php: username, pwd, email, name (full name), captchatext, random.
        WebReply Register(WebRequest request)
        {
            string[] fields = { "username", "pwd", "email", "name", "captchatext", "random" };
            if (fields.Any(f => string.IsNullOrWhiteSpace(request.Field(f)))) return Error("All fields are required");
            if (!SolveCaptcha(request)) return Error("The captcha text is wrong");
            string name = request.Field("username"), email = request.Field("email");
            if (!Regex.IsMatch(email, @"^[^@\s]+@[^@\s]+\.[^@\s]+$")) return Error("The email address is not valid");
            if (FindAccount(name) != null) return Error("The username " + name + " is already taken");
            if (Accounts.Any(a => a.email == email)) return Error("The email " + email + " is already registered");
            Account account = AddAccount(name, request.Field("pwd"), email);
            account.fullName = request.Field("name");
            return WebReply.Text("Registration successful: welcome " + account.name);
        }

        // resetpwd.php: email, captchatext, random. The new password replaces the old one (and would be mailed).
        WebReply ResetPassword(WebRequest request)
        {
            if (!SolveCaptcha(request)) return Error("The captcha text is wrong");
            string email = request.Field("email");
            Account account = string.IsNullOrEmpty(email) ? null : Accounts.Find(a => a.email == email);
            if (account == null) return Error("No account is registered with that email");
            account.password = m_random.Next(0x10000000, int.MaxValue).ToString("x8");
            return WebReply.Text("A new password has been sent to " + email);
        }

        // changepwd.php: currpwd, newpwd, userid.
        WebReply ChangePassword(WebRequest request)
        {
            Account account = FindAccount(Int(request.Field("userid")));
            if (account == null || account.password == null) return Error("User not found");
            if (account.password != request.Field("currpwd")) return Error("The current password is wrong");
            if (string.IsNullOrWhiteSpace(request.Field("newpwd"))) return Error("The new password is empty");
            account.password = request.Field("newpwd");
            return WebReply.Text("Password changed for " + account.name);
        }

        // datarequest.php: playerID, columnName; the column's raw value as text.
        WebReply DataRequest(WebRequest request)
        {
            Account account = FindAccount(Int(request.Field("playerID")));
            if (account == null) return Error("User not found");
            string column = request.Field("columnName"), value;
            if (column == "name") return WebReply.Text(account.name ?? "");
            return column != null && account.profile.TryGetValue(column, out value) ? WebReply.Text(value) : Error("Unknown column " + column);
        }

        // datasend.php: playerID, columnName, value; counts are whole numbers, the colour RRGGBB, outfits "Type N".
        WebReply DataSend(WebRequest request)
        {
            Account account = FindAccount(Int(request.Field("playerID")));
            if (account == null) return Error("User not found");
            string column = request.Field("columnName"), value = request.Field("value");
            if (column == null || !account.profile.ContainsKey(column)) return Error("Unknown column " + column);
            if (value == null) return Error("No value");
            if (CountColumns.Contains(column) && !(Int(value) >= 0)) return Error(column + " must be a whole number");
            if (column == "paintball_color" && !Regex.IsMatch(value, "^[0-9A-Fa-f]{6}$")) return Error("The colour must be RRGGBB");
            if (column.EndsWith("Type") && !Regex.IsMatch(value, "^" + column.Replace("Type", "") + " [0-9]+$")) return Error("Bad " + column);
            account.profile[column] = column == "paintball_color" ? value.ToUpperInvariant() : value;
            return WebReply.Text("Updated " + column + " of player " + account.id);
        }

        // tracking.php: token, action (loginUser also sends user_id); recorded, answered OK.
        WebReply Tracking(WebRequest request)
        {
            string action = request.Field("action"), user = request.Field("user_id");
            if (string.IsNullOrEmpty(request.Field("token")) || string.IsNullOrEmpty(action)) return Error("token and action are required");
            Tracked.Add(user == null ? action : action + ":" + user);
            return WebReply.Text("OK");
        }

        // versionapi: the app's version status as JSON; key, device and app are required.
        WebReply VersionApi(WebRequest request)
        {
            string key = request.Field("key"), device = request.Field("device"), app = request.Field("app");
            if (string.IsNullOrEmpty(key) || string.IsNullOrEmpty(device) || string.IsNullOrEmpty(app))
                return Json(new JsonObject { ["status"] = "error", ["message"] = "key, device and app are required" });
            return Json(new JsonObject { ["status"] = "ok", ["app"] = app, ["device"] = device, ["version"] = LatestVersion });
        }

        // An asset bundle: blank data of the given size around its assets (art and scenes are not shipped).
        static WebReply Bundle(UnityEngine.Object mainAsset, int size)
        {
            return new WebReply { bytes = new byte[size], assetBundle = new AssetBundle(mainAsset) };
        }
    }
}
