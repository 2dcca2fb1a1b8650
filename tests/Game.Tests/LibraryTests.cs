/*
 * Builds small UI, menu, analytics, social, messaging and inventory scenes by hand and checks the
 * behaviour of each script in them. Child and MainCamera are shared builders, and KillFeed is also
 * used outside this class. Scripts whose set-up has to be done before their start-up code runs are
 * added to inactive objects and activated afterwards. Time passes through EngineHost.Frame and
 * Frames, and calls to the hosting page, log lines and opened links are read back from EngineHost.
 * The Kongregate test restores the script's static login fields in a finally block so later tests
 * do not see them.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using WebServices;
using Xunit;

public class LibraryTests : Scene
{
    static GameObject Child(GameObject parent, string name)
    {
        var go = new GameObject(name);
        go.transform.parent = parent.transform;
        return go;
    }

    /// <summary>
    /// Tagging the camera MainCamera is what lets scripts find it as the main camera.
    /// </summary>
    static Camera MainCamera()
    {
        var camera = Make<Camera>("Camera");
        camera.tag = "MainCamera";
        return camera;
    }

    // The statistics panel of the PlayerUI: limits, the labels holder and the line prefab.
    internal static GameStatisticsHandler KillFeed()
    {
        var ui = new GameObject("PlayerUI");
        Child(ui, "Camera").AddComponent<Camera>();
        var panel = Child(ui, "StatisticsPanel");
        panel.tag = "StatisticsPanel";
        var limits = Child(panel, "Panel_Limits");
        // Both limits sit at y -100, which is where a new line appears. DeadEnd at -30 is the
        // height past which lines are removed.
        Child(limits, "LowerLimit").transform.localPosition = new Vector3(0, -100, 0);
        Child(limits, "UpperLimit").transform.localPosition = new Vector3(0, -100, 0);
        Child(limits, "DeadEnd").transform.localPosition = new Vector3(0, -30, 0);
        Child(panel, "GameStatistics_Labels");
        var feed = panel.AddComponent<GameStatisticsHandler>();
        // The prefab line carries three labels in order, sender, message and target, which the
        // asserts read back in that order.
        feed.statisticsLine_Prefab = EngineHost.Prefab("GameStatisticsLine", line =>
        {
            line.AddComponent<GameStatisticsLineScript>();
            foreach (string label in new[] { "Sender_Label", "Message_Label", "Target_Label" }) Child(line, label).AddComponent<UILabel>();
        });
        return feed;
    }

    [Fact]
    public void KillFeedAddsLinesAtTheBottomMovesOldOnesUpAndRemovesThem()
    {
        GameStatisticsHandler feed = KillFeed();
        // One frame lets the handler start up before the first line is added.
        EngineHost.Frame();
        Call(feed, "UpdateGameStatistics", "Ann", "killed", "Bob");
        Frames(10);
        GameObject first = feed.statisticsLine_List.Single();
        Assert.Equal(new[] { "Ann", "killed", "Bob" }, first.GetComponentsInChildren<UILabel>().Select(l => l.text));
        Assert.Equal(-100f, first.transform.position.y, 3);

        Call(feed, "UpdateGameStatistics", "Bob", "killed", "Ann");
        Frames(10);
        // Each new line pushes the older ones up by 25, so the first line moves from -100 to -75.
        Assert.Equal(-75f, first.transform.position.y, 3);
        Assert.Equal(2, feed.statisticsLine_List.Count);

        Call(feed, "UpdateGameStatistics", "Cy", "joined", "");
        Frames(10);
        Call(feed, "UpdateGameStatistics", "Di", "joined", "");
        Frames(10);
        // Two more lines would lift the first line to -25, past the DeadEnd at -30, so it has been
        // destroyed. A destroyed engine object converts to false.
        Assert.False(first);

        // With 60 frames taken as a second, twelve seconds pass with no new lines, and every
        // remaining line expires.
        Frames(12 * 60);
        Assert.Empty(feed.statisticsLine_List);
        Call(feed, "UpdateGameStatistics", "Ann", "splatted", "Bob");
        Call(feed, "UpdateGameStatistics", "Cy", "splatted", "Di");
        Frames(10);
        // Lines added in the same frame still keep their order of arrival.
        Assert.Equal(new[] { "Ann splatted Bob", "Cy splatted Di" }, feed.statisticsLine_List.Select(l => string.Join(" ", l.GetComponentsInChildren<UILabel>().Select(t => t.text))));
    }

    [Fact]
    public void NotificationListFadesInAndOutFiveSecondsAfterTheLastMessage()
    {
        var panel = new GameObject("Notifications");
        var list = Child(panel, "Text List").AddComponent<UITextList>();
        list.gameObject.AddComponent<UILabel>();
        // The list starts hidden, and the input shows it when a message arrives.
        list.gameObject.SetActive(false);
        var input = Child(panel, "Input").AddComponent<GameStatisticsInput>();
        EngineHost.Frame();

        Call(input, "UpdateGameStatistics", "Ann joined");
        Frames(60);
        Assert.True(list.gameObject.activeSelf);
        Assert.Equal(1f, list.GetComponent<UILabel>().alpha);
        Call(input, "UpdateGameStatistics", "Bob joined");
        Frames(4 * 60);
        Assert.Equal(new[] { "Ann joined", "Bob joined" }, list.lines);
        Assert.True(list.gameObject.activeSelf);
        // The second message came 240 frames, or 4 seconds, before this point, and the list was
        // still shown. Two more seconds take it past five seconds, so it is hidden.
        Frames(2 * 60);
        Assert.False(list.gameObject.activeSelf);
    }

    HUDScript Menu()
    {
        MainCamera().fieldOfView = 60f;
        var menu = new GameObject("MainMenu");
        // The menu stays inactive until the panel list is filled, so the HUDScript start-up code
        // sees all five panels.
        menu.SetActive(false);
        var hud = menu.AddComponent<HUDScript>();
        hud.panels = new[] { "LoginMenuPanel", "MainMenuPanel", "BackGroundPanel", "LoadingPanel", "QuitButtonPannel" }
            .Select(n => Child(menu, n)).ToList();
        // ScaleObject hangs under the background panel, whose local z is checked against the
        // camera's 60-degree field of view.
        Child(hud.panels[2], "ScaleObject");
        menu.SetActive(true);
        EngineHost.Frame();
        return hud;
    }

    [Fact]
    public void MenuSceneShowsLoginOrMainMenuWithTheBackground()
    {
        HUDScript hud = Menu();
        // A player who is not logged in sees the login panel and the background.
        Assert.Equal(new[] { true, false, true, false, false }, hud.panels.Select(p => p.activeSelf));
        Assert.Equal(0.866f, hud.backGroundPanel.transform.Find("ScaleObject").localPosition.z, 3);

        NewGame();
        HUDScript.PlayerLoggedIn = true;
        // PlayerLoggedIn is static, so it is reset in finally even if building the menu throws,
        // keeping other tests unaffected.
        try { hud = Menu(); }
        finally { HUDScript.PlayerLoggedIn = false; }
        Assert.Equal(new[] { false, true, true, false, false }, hud.panels.Select(p => p.activeSelf));
    }

    [Fact]
    public void MenuNavigationShowsTheNextPanelAndHidesItsOwn()
    {
        var rooms = new GameObject("RoomPanel");
        var options = new GameObject("OptionsPanel");
        options.SetActive(false);
        var button = Child(rooms, "OptionsButton").AddComponent<MenuNavigation>();
        button.nextMenuPanel = options;
        EngineHost.Frame();
        // OnClick shows the target panel and hides the panel that holds the button.
        button.SendMessage("OnClick");
        Assert.True(options.activeSelf);
        Assert.False(rooms.activeSelf);
    }

    [Fact]
    public void AnalyticsSendsPlatformKeysUserAndDesignEvents()
    {
        var go = new GameObject("GameAnalytics");
        // Production mode and the key file have to be in place before the component's start-up
        // code runs, so the object is activated only after both are set.
        go.SetActive(false);
        var ga = go.AddComponent<GameAnalyticsSetup>();
        ga.production_Mode = true;
        // The file has three lines separated by CRLF, and only the first two become the game key
        // and the secret key.
        Set(ga, "ga_ProductionFile", new TextAsset("game-key\r\nsecret-key\r\ndata-key"));
        go.SetActive(true);
        Call(ga, "SetUserCustomID", "pb:7");
        Call(ga, "SetLoginPlatformEvent", "PB");
        Call(ga, "SetGameModeEvent", "FreeForAll");
        Call(ga, "SetDesignNewEvent", "Shot");

        // The events are queued in call order, starting with the machine platform event.
        Assert.Equal(new[] { "MachinePlatform:LinuxPC", "LogInPlatform:PB", "GameMode:FreeForAll", "Shot" },
            GA_Queue.Items.Select(i => (string)i.Parameters["event_id"]));
        Assert.Equal("pb:7", GA_Queue.Items.Last().UserID);
        Assert.InRange((float)GA_Queue.Items.Last().Parameters["value"], 0f, 99f);
        Assert.Equal(new[] { "game-key", "secret-key" }, new[] { GA.SettingsGA.GameKey, GA.SettingsGA.SecretKey });
        // Start-up stores a non-empty device identifier under UUID.
        Assert.NotEqual("", PlayerPrefs.GetString("UUID"));
    }

    [Fact]
    public void NewUserEventQueuesOnlyTheFieldsGiven()
    {
        new GA_User().NewUser(GA_User.Gender.Female, 0, 0);
        var item = GA_Queue.Items.Single();
        Assert.Equal(GA_Submit.CategoryType.GA_User, item.Type);
        Assert.Equal('F', item.Parameters[GA_ServerFieldTypes.Fields[GA_ServerFieldTypes.FieldType.Gender]]);
        Assert.Equal("0", item.Parameters[GA_ServerFieldTypes.Fields[GA_ServerFieldTypes.FieldType.Friend_Count]]);
        // Gender Female with 0 and 0 queues exactly two parameters: the gender as the char 'F' and
        // the friend count as the string "0".
        Assert.Equal(2, item.Parameters.Count);

        new GA_User().NewUser(GA_User.Gender.Unknown, 0, null);
        // Unknown gender with a null count queues nothing new and records one warning.
        Assert.Single(GA_Queue.Items);
        Assert.Single(GA.Warnings);
    }

    [Fact]
    public void FacebookGlueInjectsItsScriptAnswersThePageAndListsFriends()
    {
        GameServer server = GameServer.Install();
        var me = server.AddFacebookUser("42", "Ann", "token-42");
        me.friends.Add(server.AddFacebookUser("43", "Bob", "token-43"));   // signed in through the page only, not UniShare

        var grid = Make<UIGrid>("FriendsGrid");
        var wrapper = Make<FacebookWrapper>("Facebook");
        // The %applicationID% placeholder in the script file is replaced with appID, and the
        // script is injected into the page through an eval call.
        Set(wrapper, "FBjavascriptfile", new TextAsset("FB.init({appId:'%applicationID%'});"));
        Set(wrapper, "fb_grid", grid.gameObject);
        Set(wrapper, "fb_gridChild", EngineHost.Prefab("Friend", f => { Child(f, "Name").AddComponent<UILabel>(); Child(f, "FbPicture").AddComponent<UITexture>(); }));
        wrapper.appID = "1234";
        EngineHost.Frame();
        Assert.Equal("eval:FB.init({appId:'1234'});", EngineHost.ExternalCalls.Single());

        wrapper.SendMessage("DefineToken", "token-42");
        wrapper.SendMessage("OnFbGetLoginStatusnot_authorized", "");
        // The app request response lists two recipients, and the log is expected to contain "2".
        wrapper.SendMessage("OnUIAppRequestResponse", "{\"request\":\"1\",\"to\":[\"43\",\"44\"]}");
        wrapper.SendMessage("OnPostFeedResponse", "{\"id\":\"9\"}");
        // The not_authorized login status makes the wrapper ask the page for an ID and then start
        // a login with three permissions.
        Assert.Equal(new[] { "GetId()", "login(email,publish_actions,publish_stream)" }, EngineHost.ExternalCalls.Skip(1));
        Assert.Contains("2", EngineHost.Logs);
        Assert.Contains("Post Feed Succesful", EngineHost.Logs);

        wrapper.SendMessage("GetIDAfterCheckingLoginStatus", "42");
        Frames(5);
        // Once the ID comes back, the grid fills with one child per friend, showing the name and a
        // 50-pixel-wide picture.
        Transform friend = grid.transform.GetChild(0);
        Assert.Equal("Bob", friend.Find("Name").GetComponent<UILabel>().text);
        Assert.Equal(50, friend.Find("FbPicture").GetComponent<UITexture>().mainTexture.width);
    }

    [Fact]
    public void FacebookScriptReadsTheSignedInUser()
    {
        GameServer.Install().AddFacebookUser("42", "Ann", "token-42");
        Make<FacebookScript>().accessToken = "token-42";
        Frames(3);
        // The script fetches the signed-in user's profile with the access token and logs the JSON
        // answer, starting with the name and the id.
        Assert.Contains(EngineHost.Logs, l => l.StartsWith("{\"name\":\"Ann\",\"id\":\"42\""));
    }

    [Fact]
    public void EventTrackerCountsItsEventUntilTheMessengerIsCleaned()
    {
        // Constructing the tracker registers it with EventManager under its event name, as the
        // Assert.Same below shows.
        var tracker = new EventTracker("Boom");
        var helper = Make<MessengerHelper>();
        Messenger.Broadcast("Boom");
        Assert.Same(tracker, EventManager.GetTracker("Boom"));
        Assert.Equal(1, Get<int>(tracker, "m_triggerCount"));

        // Disabling the helper cleans the messenger, so the second broadcast no longer reaches the
        // tracker and the count stays at 1.
        helper.enabled = false;
        Messenger.Broadcast("Boom");
        Assert.Equal(1, Get<int>(tracker, "m_triggerCount"));
        // The registry is static, so the tracker is removed to keep it out of later tests.
        EventManager.UnRegisterTracker(tracker);
    }

    [Fact]
    public void DecalManagerEmitsASplatWherePaintLands()
    {
        var emitter = Make<ParticleEmitter>("Splats");
        emitter.gameObject.AddComponent<DecalManager>();
        // The broadcast carries the hit position and the surface normal, and one particle appears
        // at the position.
        Messenger.Broadcast("PaintBallManager:CreatePaintBall", new Vector3(1, 2, 3), Vector3.up);
        Assert.Equal(new Vector3(1, 2, 3), emitter.particles.Single().position);
    }

    [Fact]
    public void InventoryExampleEquipsItemsWithRandomQualityAndLevel()
    {
        var db = Make<InvDatabase>("Items");
        db.items.Add(new InvBaseItem { id16 = 1, name = "Sword", slot = InvBaseItem.Slot.Weapon, minItemLevel = 5, maxItemLevel = 9 });
        db.items.Add(new InvBaseItem { id16 = 2, name = "Boots", slot = InvBaseItem.Slot.Boots, minItemLevel = 1, maxItemLevel = 2 });
        var hero = new GameObject("Hero");
        // The item IDs have to be set before EquipItems starts, so the hero is activated only
        // afterwards.
        hero.SetActive(false);
        var equip = hero.AddComponent<EquipItems>();
        equip.itemIDs = new[] { 1, 2 };
        hero.SetActive(true);
        EngineHost.Frame();

        InvGameItem[] items = hero.GetComponent<InvEquipment>().equippedItems.Where(i => i != null).ToArray();
        Assert.Equal(new[] { "Sword", "Boots" }, items.Select(i => i.baseItem.name));
        Assert.InRange(items[0].itemLevel, 5, 9);
        Assert.All(items, i => Assert.InRange((int)i.quality, 0, 11));
        // EquipItems removes itself after equipping, so the destroyed component converts to false.
        Assert.False(equip);

        var random = Make<EquipRandomItem>("Random");
        random.equipment = hero.GetComponent<InvEquipment>();
        // Only the sword remains in the database, so the random pick can only be the sword.
        db.items.RemoveAt(1);
        random.SendMessage("OnClick");
        Assert.Equal("Sword", random.equipment.equippedItems.First(i => i != null).baseItem.name);
    }

    [Fact]
    public void DistanceCheckerLogsWhatItsRayHits()
    {
        MainCamera();
        // A mouse at the centre of the screen sends the ray straight ahead from the main camera,
        // onto the wall 10 units away.
        Input.mousePosition = new Vector3(Screen.width / 2f, Screen.height / 2f, 0);
        Make<vp_FPController>("FPSPlayer");
        Make<BoxCollider>("Wall").transform.position = new Vector3(0, 0, 10);
        Make<DistanceChecker>("Checker");
        Frames(2);
        Assert.Contains("We hit it", EngineHost.Logs);
        EngineHost.Logs.Clear();
        Input.mousePosition = Vector3.zero; // the ray follows the mouse to a corner, past the wall
        Frames(2);
        Assert.DoesNotContain("We hit it", EngineHost.Logs);
    }
}

public class KongregateTests : Scene
{
    [Fact]
    public void KongregatePageTellsTheGameItsUser()
    {
        // The script only talks to the page when it runs in the web player.
        EngineHost.Platform = RuntimePlatform.WindowsWebPlayer;
        var go = new GameObject("Kongregate");
        go.SetActive(false);
        go.AddComponent<KongregateScript>().kongregate_Txt = new TextAsset("function getQueryStringParameterByName(name, url) {}");
        go.SetActive(true);
        Frames(2);
        // At start-up the script asks the page to send its URL back to the Kongregate object
        // through SetMyURL.
        Assert.Contains(EngineHost.ExternalCalls, c => c.Contains("SendMessage(\"Kongregate\",\"SetMyURL\",document.location.href)"));

        // The page answers as its script would: the URL, then each query parameter asked for.
        string url = "http://www.kongregate.com/games/dev/paintball?kongregate_user_id=77&kongregate_username=ann";
        try
        {
            go.SendMessage("SetMyURL", url);
            Assert.Equal("getQueryStringParameterByName(kongregate_user_id," + url + ")", EngineHost.ExternalCalls.Last());
            // A user ID of "0" means no one is logged in.
            go.SendMessage("SetKongregateUserID", "0");
            Assert.Equal(KongregateScript.Kongregate.notLoggedIn, KongregateScript.kongregateStatus);
            go.SendMessage("SetKongregateUserID", "77");
            // A real user ID leads to a second query, this time for the user name.
            Assert.Equal("getQueryStringParameterByName(kongregate_username," + url + ")", EngineHost.ExternalCalls.Last());
            go.SendMessage("SetKongregateUserName", "ann");

            Assert.True(KongregateScript.isKongrenateLogin);
            Assert.Equal(KongregateScript.Kongregate.loggedIn, KongregateScript.kongregateStatus);
            Assert.Equal(new[] { "77", "ann" }, new[] { KongregateScript.kongregateUserID, KongregateScript.kongregateUserName });
        }
        finally
        {
            // Restores the static login fields, even when an assert fails, so later tests start
            // logged out.
            KongregateScript.isKongrenateLogin = false;
            KongregateScript.kongregateUserID = KongregateScript.kongregateUserName = null;
        }
    }
}
