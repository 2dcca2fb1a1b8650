// Stand-in for the game's PHP web services (login, version API, asset bundles), in process: it keeps
// accounts in memory, checks what it is sent, and answers in the formats the scripts parse. Requests
// reach it through the stand-in engine's WWW once Install() has registered it. Not the real servers.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace WebServices
{
    public class Account
    {
        public int id;
        public string name, password, email;
    }

    public class FacebookUser
    {
        public string id, name, token;
        public List<FacebookUser> friends = new List<FacebookUser>();
    }

    public class GameServer
    {
        public readonly List<Account> Accounts = new List<Account>();
        public readonly List<FacebookUser> FacebookUsers = new List<FacebookUser>();
        /// <summary>Every request received, for the host to read.</summary>
        public readonly List<WebRequest> Requests = new List<WebRequest>();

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

        public Account FindAccount(string name) { return Accounts.Find(a => a.name == name); }

        public FacebookUser AddFacebookUser(string id, string name, string token)
        {
            var user = new FacebookUser { id = id, name = name, token = token };
            FacebookUsers.Add(user);
            return user;
        }

        public WebReply Handle(WebRequest request)
        {
            Requests.Add(request);
            if (request.host == "graph.facebook.com") return Graph(request);
            if (request.host.EndsWith(".fbcdn.example")) return new WebReply { bytes = new byte[64], texture = new Texture2D(50, 50) };
            string path = request.path;
            string file = path.Substring(path.LastIndexOf('/') + 1);
            switch (file)
            {
                case "Login.php": return Login(request);
                case "versionapi": return VersionApi(request);
                case "Streamed-Levels.unity3d": return Bundle(null, 64 * 1024);
                case "webvideo1.unity3d": return Bundle(new MovieTexture { name = "webvideo1" }, 48 * 1024);
            }
            return WebReply.Fail("404 Not Found");
        }

        // Login.php: name and password (query or form); the reply names what was wrong, or says Success.
        WebReply Login(WebRequest request)
        {
            Account account = FindAccount(request.Field("name"));
            if (account == null) return WebReply.Text("Incorrect Username");
            if (account.password != request.Field("password")) return WebReply.Text("Incorrect Password");
            return WebReply.Text("Success");
        }

        // versionapi: the app's version status as JSON; key, device and app are required.
        WebReply VersionApi(WebRequest request)
        {
            string key = request.Field("key"), device = request.Field("device"), app = request.Field("app");
            if (string.IsNullOrEmpty(key) || string.IsNullOrEmpty(device) || string.IsNullOrEmpty(app))
                return WebReply.Text("{\"status\":\"error\",\"message\":\"key, device and app are required\"}");
            return WebReply.Text("{\"status\":\"ok\",\"app\":\"" + app + "\",\"device\":\"" + device + "\",\"version\":\"" + LatestVersion + "\"}");
        }

        public string LatestVersion = "1.0";

        // The Facebook Graph: /me and /<id>/friends for the user whose access token is sent.
        WebReply Graph(WebRequest request)
        {
            FacebookUser user = FacebookUsers.Find(u => u.token == request.Field("access_token"));
            if (user == null) return WebReply.Fail("400 Bad Request");
            string[] parts = request.path.Trim('/').Split('/');
            if (parts.Length == 1 && parts[0] == "me") return WebReply.Text(GraphUser(user));
            if (parts.Length == 2 && parts[1] == "friends" && parts[0] == user.id)
                return WebReply.Text("{\"data\":[" + string.Join(",", user.friends.ConvertAll(GraphUser)) + "]}");
            return WebReply.Fail("404 Not Found");
        }

        static string GraphUser(FacebookUser user)
        {
            return "{\"name\":\"" + user.name + "\",\"id\":\"" + user.id + "\",\"picture\":{\"data\":{\"url\":\"http://profile.fbcdn.example/" + user.id + ".jpg\"}}}";
        }

        // An asset bundle: blank data of the given size around its assets (art is not shipped).
        static WebReply Bundle(UnityEngine.Object mainAsset, int size)
        {
            return new WebReply { bytes = new byte[size], assetBundle = new AssetBundle(mainAsset) };
        }
    }
}
