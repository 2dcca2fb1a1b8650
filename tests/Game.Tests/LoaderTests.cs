/*
 * Checks the start-up scripts: the preloader that downloads a level bundle and then opens
 * LoginMenu, the web player intro, the version and login checks, the download link and the
 * persistent cache holder. Server answers come from GameServer.Install or a reply set directly on
 * EngineHost.Web. Results are read from the loaded level name, the cache, PlayerPrefs, the logs
 * and the GUI double.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using WebServices;
using Xunit;

public class LoaderTests : Scene
{
    GUIText Preloader()
    {
        EngineHost.RegisterLevel("LoginMenu");
        var text = Make<GUIText>("Preloader");
        // The manager writes its progress into the GUIText it is given.
        text.gameObject.AddComponent<AssetLoadManager>().gText = text;
        return text;
    }

    [Fact]
    public void PreloaderShowsBundleProgressThenLoadsLoginMenu()
    {
        GameServer.Install();
        GUIText text = Preloader();
        var shown = new List<string>();
        // Runs at most 20 frames and stops once LoginMenu is loaded, recording the text only while
        // the preloader object still exists.
        for (int i = 0; i < 20 && Application.loadedLevelName != "LoginMenu"; i++) { EngineHost.Frame(); if (text) shown.Add(text.text); }

        Assert.Equal("LoginMenu", Application.loadedLevelName);
        Assert.Contains(" 0.5", shown);
        Assert.True(Caching.IsVersionCached("https://downloads.example/bundles/Streamed-Levels.unity3d", 1));
        // Loading LoginMenu destroys the preloader, so its text converts to false.
        Assert.False(text);
    }

    [Fact]
    public void PreloaderLogsAFailedDownloadAndStillLoadsLoginMenu()
    {
        EngineHost.Web = request => WebReply.Fail("404 Not Found");
        Preloader();
        Frames(5);

        Assert.Equal("LoginMenu", Application.loadedLevelName);
        // A failed download is logged with the server's error text, and the game still moves on to
        // LoginMenu.
        Assert.Contains("WWW download had an error:404 Not Found", EngineHost.Logs);
    }

    [Fact]
    public void WebPlayerIntroCleansCacheOnceShowsDemoImageThenPlaysLoopedVideo()
    {
        GameServer.Install();
        EngineHost.Platform = RuntimePlatform.WindowsWebPlayer;
        // The bundle is cached first, so the intro has a cache to clear.
        WWW cached = WWW.LoadFromCacheOrDownload("https://downloads.example/bundles/Streamed-Levels.unity3d", 1);
        Frames(5);
        // The static movie texture is cleared through reflection, so no movie from an earlier test
        // is reused.
        typeof(StartingVideoManager).GetField("m_movieTexture", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic).SetValue(null, null);

        var screen = Make<MeshRenderer>("Intro");
        var demo = new Texture[] { new Texture2D(4, 4), new Texture2D(8, 8) };
        screen.gameObject.AddComponent<StartingVideoManager>().demoImages = demo;
        EngineHost.Frame();

        Assert.False(Caching.IsVersionCached(cached.url, 1));
        // The cache is cleaned and DataAlreadyCached is set to 1, which marks the cleaning as
        // done.
        Assert.Equal(1, PlayerPrefs.GetInt("DataAlreadyCached"));
        Assert.Contains(screen.material.mainTexture, demo);

        // After the demo image, the screen switches to a looping movie that uses point filtering.
        Frames(5);
        var movie = Assert.IsType<MovieTexture>(screen.material.mainTexture);
        Assert.True(movie.loop && movie.isPlaying);
        Assert.Equal(FilterMode.Point, movie.filterMode);
    }

    [Fact]
    public void VersionApiStatusIsLogged()
    {
        GameServer.Install();
        Make<jsonParser>();
        // The parser requests the version API and logs the status field from its answer.
        Frames(3);
        Assert.Contains("ok", EngineHost.Logs);
        EngineHost.Web = r => WebReply.Text("{\"code\":200,\"live\":true,\"status\":\"up\"}"); // numbers and booleans before the status
        Make<jsonParser>();
        Frames(3);
        Assert.Contains("up", EngineHost.Logs);
    }

    [Fact]
    public void DebugLoginWindowShowsTheServersAnswer()
    {
        GameServer server = GameServer.Install();
        server.AddAccount("alice", "secret");
        Make<phpConnect>();
        EngineHost.Frame();

        GUI.Type(0, "alice");
        GUI.Type(1, "wrong");
        GUI.Click("Login");
        Frames(3);
        Assert.Contains("Label: Incorrect Password", GUI.Shown);
        // The password field shows one asterisk per character, so "wrong" appears as five.
        Assert.Contains("PasswordField: *****", GUI.Shown);
        // The login form is sent as a POST.
        Assert.Equal("POST", server.Requests.Last().method);

        GUI.Type(1, "secret");
        GUI.Click("Login");
        Frames(3);
        Assert.Contains("Label: Success", GUI.Shown);
    }

    [Fact]
    public void VersionFailedButtonOpensTheDownloadPage()
    {
        Make<VersionFailedPanelHUD>().SendMessage("VersionFailedClick");
        Assert.Equal(new[] { "http://www.game-downloads.example/download" }, EngineHost.OpenedURLs);
    }

    [Fact]
    public void CacheManagerIsOnePersistentObjectFoundOnEachAccess()
    {
        EngineHost.RegisterLevel("Next");
        CacheManager first = CacheManager.instance;
        Application.LoadLevel("Next");
        EngineHost.Frame();

        Assert.Same(first, CacheManager.instance);
        // Both accesses return the same object, and it survives the level load without a second
        // CacheManager appearing.
        Assert.Single(Object.FindObjectsOfType(typeof(CacheManager)));
        Assert.Equal("CacheManager", first.name);
    }
}
