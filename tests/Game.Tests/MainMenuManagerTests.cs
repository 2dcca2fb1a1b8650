/*
 * Tests the older menu manager. xUnit builds a fresh MainMenuManagerScene for each test, and
 * Dispose clears the profile singleton, the coordinator and the downloaded factory bundle
 * afterwards. Helpers send the manager the same messages its buttons send, then run frames so the
 * coroutines and fake web replies finish. The assertions read labels, panel activity, the fake
 * server's accounts and requests, PlayerStatistics, the GA queue and PhotonNetwork.
 */
using System;
using System.Linq;
using UnityEngine;
using WebServices;
using Xunit;

// The login paths and menu jobs of the older all-in-one menu (MainMenuManager), driven as the UI and the page drive them.
public class MainMenuManagerTests : Scene, IDisposable
{
    /// <summary>
    /// Paths of the login name and password inputs.
    /// </summary>
    const string User = "LoginMenuPanel/UsernameInput", Pass = "LoginMenuPanel/PassInput";
    readonly MainMenuManagerScene s;

    /// <summary>
    /// Build has already run one frame, so most tests run a couple more before clicking to let the
    /// manager's Start finish.
    /// </summary>
    public MainMenuManagerTests() { s = MainMenuManagerScene.Build(); }

    /// <summary>
    /// These statics and the bundle outlive the scene, so a later test would otherwise find the old
    /// profile, coordinator or a bundle already loaded.
    /// </summary>
    public void Dispose()
    {
        typeof(PlayerStatistics).GetField("m_instance", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic).SetValue(null, null);
        FPSCoordinator.instance = null;
        AssetBundleManager.Unload(Factory, 2, true);
    }

    /// <summary>
    /// The web-player tests expect the factory levels to be fetched from this bundle URL.
    /// </summary>
    const string Factory = "http://downloads.arena-site.example/unity3d/factoryarea.unity3d", Tabs = "MainMenuPanel/Tabs/";
    /// <summary>
    /// Background colours of the highlighted tab and of the other tabs.
    /// </summary>
    static readonly Color Highlight = new Color(0f, 0f, 0f, 0.3764706f), Plain = new Color(1f, 1f, 1f, 0f);

    /// <summary>
    /// Sends the messages back to back with no frames in between, so steppers and toggles are
    /// checked synchronously.
    /// </summary>
    void Click(string function, int times = 1) { for (int i = 0; i < times; i++) s.manager.SendMessage(function); }
    /// <summary>
    /// Frames before the click let Start finish; frames after it let the guest login complete.
    /// </summary>
    void TryDemo() { Frames(2); Click("TryDemoClick"); Frames(2); }
    Account LogInAnn() { Account ann = s.server.AddAccount("ann", "secret"); Frames(2); LogIn("ann", "secret"); return ann; }
    bool[] Screens() { return new[] { "RoomPanel", "CharacterCustomPanel", "ControlPanel", "OptionsMenuPanel" }.Select(p => s.Go("MainMenuPanel/" + p).activeSelf).ToArray(); }
    Color[] TabColours() { return new[] { "Rooms", "Character", "Controls" }.Select(t => s.At<UISprite>(Tabs + t + "BtnBG").color).ToArray(); }

    /// <summary>
    /// Sixty frames give the chain of login, profile and map requests time to finish.
    /// </summary>
    void LogIn(string name, string password)
    {
        s.Field(User).value = name;
        s.Field(Pass).value = password;
        s.manager.SendMessage("LoginClick");
        Frames(60);
    }

    string[] Events() { return GA_Queue.Items.Select(i => (string)i.Parameters["event_id"]).ToArray(); }

    [Theory]
    [InlineData(".01", true)]
    [InlineData(".02", false)]
    public void VersionCheckShowsTheVersionFailedPanelForAnOldVersion(string latest, bool loginOpen)
    {
        // ".01" matches the game's version and keeps the login open. ".02" is newer and shows the
        // failed panel instead.
        s.server.LatestVersion = latest;
        Frames(10);
        Assert.Equal(loginOpen, s.Go("LoginMenuPanel").activeSelf);
        Assert.Equal(!loginOpen, s.Go("VersionFailedPanel").activeSelf);
    }

    [Fact]
    public void LoginWithNameAndPasswordLoadsTheProfileAndMapsThenOpensTheRooms()
    {
        // "cy" is added first, so Ann's account is expected to get id 2, which the "pb:2" and
        // playerID assertions rely on.
        s.server.AddAccount("cy", "x");
        Account ann = s.server.AddAccount("ann", "secret");
        ann.profile["total_pp"] = "800";
        ann.profile["motto"] = "Splat";
        ann.maps.Add(new CustomMap { name = "Yard" });
        Frames(2);

        LogIn("ann", "wrong");
        Assert.Equal("Password incorrect. Attempts left: 10", s.Label("LoginMenuPanel/PasswordIncorrect"));
        s.Field(User).value = "nobody";
        s.Field(Pass).value = "secret";
        // Submit on the password input goes through OnSubmitPassword and behaves like LoginClick.
        s.Field(Pass).Submit();
        Frames(60);
        Assert.Equal("Username incorrect. Attempts left: 9", s.Label("LoginMenuPanel/UsernameIncorrect"));

        s.Field(User).value = "ann";
        // Only the name changes. The password input still holds "secret" from the previous
        // attempt.
        s.Field(Pass).Submit();
        Frames(60);
        Assert.Equal("pb:2", GA.SettingsGA.CustomUserID);
        Assert.Equal("LogInPlatform:PB", Events().Last());
        Assert.Equal(new object[] { 2, "ann", "Splat", 3 }, new object[] { PlayerStatistics.instance.playerID, PlayerStatistics.instance.playerName, PlayerStatistics.instance.motto, PlayerStatistics.instance.level });
        // The custom map list selects Ann's only map.
        Assert.Equal("Yard", s.At<UIPopupList>("MainMenuPanel/RoomPanel/CustomMapList").selection);
        Assert.False(s.Go("LoginMenuPanel").activeSelf);
        Assert.True(s.Go("MainMenuPanel/RoomPanel").activeInHierarchy);
        // Four labels are followed by Photon's player name. 800 points are expected to give "Level
        // : 3 - Beginner".
        Assert.Equal(new[] { "LogOut", "Splat", "Level : 3 - Beginner", "ann", "ann" }, new[] { "MainMenuPanel/TopRightAnchor/LogOut/Label",
            "MainMenuPanel/TopLeftAnchor/MottoLabel", "MainMenuPanel/TopLeftAnchor/PlayerLevelLabel", "MainMenuPanel/TopLeftAnchor/Player Name" }.Select(s.Label).Append(PhotonNetwork.playerName));
        Assert.Empty(EngineHost.Exceptions);
    }

    [Fact]
    public void SuccessfulLoginIsRememberedAndFillsTheInputsOnTheNextOpening()
    {
        s.server.AddAccount("ann lee", "se&cret");
        Frames(2);
        // A failed login leaves the typed name in its input.
        LogIn("ann lee", "wrong");
        Assert.Equal("ann lee", s.Field(User).value);
        LogIn("ann lee", "se&cret");
        Assert.Equal(new[] { "ann lee", "", "true" }, new[] { "Username", "Pasword", "LoginRemember" }.Select(k => PlayerPrefs.GetString(k)));
        // A successful login clears the name input, even though PlayerPrefs remembers it.
        Assert.Equal("", s.Field(User).value);
        Assert.DoesNotContain(s.server.Requests, r => r.url.Contains("cret"));

        s.manager.SendMessage("LogOutClick");
        Frames(2);
        // Logging out refills the inputs from the remembered name and leaves the password empty.
        Assert.Equal(new[] { "ann lee", "" }, new[] { s.Field(User).value, s.Field(Pass).value });
        Assert.True(s.Go("LoginMenuPanel").activeSelf);
    }

    [Fact]
    public void RegisterDownloadsACaptchaAndCreatesTheAccount()
    {
        Frames(2);
        s.manager.SendMessage("RegisterClick");
        Frames(10);
        const string form = "LoginMenuPanel/RegisterPanel/CenterAnchor/";
        Assert.True(s.Go("LoginMenuPanel/RegisterPanel").activeSelf);
        // The downloaded captcha image is expected to be 240 pixels wide.
        Assert.Equal(240, s.At<UITexture>(form + "CaptchaTexture").mainTexture.width);

        // The captcha answer comes from the manager's current m_randomParam, which is read after
        // the image has loaded.
        string[] values = { "cy", "pw", "cy@example.com", "Cy Young", s.server.CaptchaCode(Get<string>(s.manager, "m_randomParam")) };
        string[] inputs = { "UsernameRegisterInput", "PassRegisterInput", "EmailIDInput", "FullNameInput", "CaptchaTextInput" };
        for (int i = 0; i < inputs.Length; i++) s.Field(form + inputs[i]).value = values[i];
        s.manager.SendMessage("SubmitClick");
        Frames(10);
        Account cy = s.server.FindAccount("cy");
        Assert.Equal(new[] { "pw", "cy@example.com", "Cy Young" }, new[] { cy.password, cy.email, cy.fullName });
        Assert.Contains("Registration successful: welcome cy", EngineHost.Logs);
        Assert.Equal("Registration successful: welcome cy", s.Label("LoginMenuPanel/RegisterPanel/RegisterPopupPanel/Label"));
    }

    [Fact]
    public void ForgotPasswordOpensTheResetPageFromTheWebPlayer()
    {
        // On the web player, the forgotten password opens a page through an external eval call
        // rather than an in-game form.
        EngineHost.Platform = RuntimePlatform.WindowsWebPlayer;
        Frames(2);
        s.manager.SendMessage("ForgotPasswordClick");
        Assert.Equal("eval:window.open('http://www.arena-site.example/my-account?view=reset', 'Forgot Password')", EngineHost.ExternalCalls.Single());
    }

    [Fact]
    public void TryDemoLogsInAGuestWithTheDefaultLookAndOpensTheRooms()
    {
        Frames(2);
        s.manager.SendMessage("TryDemoClick");
        Frames(2);
        PlayerStatistics stats = PlayerStatistics.instance;
        Assert.StartsWith("Guest", PhotonNetwork.player.name);
        Assert.Equal(PhotonNetwork.player.name, s.Label("MainMenuPanel/TopLeftAnchor/Player Name"));
        Assert.True(stats.demoAccount);
        Assert.Equal("EB920E", stats.RGBToHex(stats.paintballColor));
        Assert.Equal(new[] { "Costume 0", "Helmet 0", "Mask 0" }, new[] { stats.CostumeType, stats.HelmetType, stats.MaskType });
        // The guest's analytics id is "dm:" followed by the UUID kept in PlayerPrefs.
        Assert.Equal("dm:" + PlayerPrefs.GetString("UUID"), GA.SettingsGA.CustomUserID);
        Assert.Equal("LogInPlatform:Demo", Events().Last());
        Assert.True(s.Go("MainMenuPanel/RoomPanel").activeInHierarchy);
        // A guest sees "Back" in place of "LogOut" and a demo level label of 0.
        Assert.Equal(new[] { "Back", "Level : 0 - DEMO PLAYER" }, new[] { "MainMenuPanel/TopRightAnchor/LogOut/Label", "MainMenuPanel/TopLeftAnchor/PlayerLevelLabel" }.Select(s.Label));
    }

    [Fact]
    public void FacebookLoginThroughThePageNamesANewUserLoadsTheProfileAndSharesInvitesAndLikes()
    {
        s.server.AddAccount("ann", "secret");
        s.server.AddFacebookUser("42", "Ann Fb", "token-42");
        Frames(2);
        // The page reports the Facebook id first, then the token. The token lookup finds no game
        // account, so the manager asks for a name.
        s.manager.SendMessage("GetIDAfterCheckingLoginStatus", "42");
        Assert.Equal("42", Get<string>(s.manager, "userID"));
        s.manager.SendMessage("DefineToken", "token-42");
        Frames(10);
        Assert.True(s.Go("UsernamePopup").activeSelf);

        // "ann" is already an account name, so the popup stays open and the in-use warning
        // appears.
        s.Field("UsernamePopup/UserNameInput").value = "ann";
        s.manager.SendMessage("GoToServerMenuPanel");
        Frames(30);
        Assert.True(s.Go("UsernamePopup").activeSelf);
        Assert.True(s.At<UILabel>("UsernamePopup/UsernameInUse").alpha > 0f);

        s.Field("UsernamePopup/UserNameInput").value = "annie";
        s.manager.SendMessage("GoToServerMenuPanel");
        Frames(60);
        Assert.False(s.Go("UsernamePopup").activeSelf);
        // The new account is expected to get id 2, after Ann's.
        Assert.Equal(new object[] { 2, "annie", "annie", "annie" }, new object[] { PlayerStatistics.instance.playerID, PlayerStatistics.instance.playerName,
            PhotonNetwork.playerName, s.Label("MainMenuPanel/TopLeftAnchor/Player Name") });
        Assert.False(s.Go("LoginMenuPanel").activeSelf);
        Assert.True(s.Go("MainMenuPanel/RoomPanel").activeInHierarchy);
        Assert.Equal(Color.white, s.At<UISprite>("EuropeCheckmark").color);
        // The new account has no maps, so the list shows the placeholder entry.
        Assert.Equal("NO MAP CREATED", s.At<UIPopupList>("MainMenuPanel/RoomPanel/CustomMapList").selection);

        PlayerStatistics.instance.LoggedOut();
        // The same token after logging out finds the now-linked account and logs straight in,
        // without the name popup.
        s.manager.SendMessage("DefineToken", "token-42");
        Frames(60);
        Assert.Equal("annie", PlayerStatistics.instance.playerName);
        Assert.False(s.Go("UsernamePopup").activeSelf);

        EngineHost.ExternalCalls.Clear();
        foreach (string click in new[] { "FBShare", "FBLike", "FBInvite" }) s.manager.SendMessage(click);
        // Share and Invite go through external page calls, while Like opens the page's URL.
        Assert.Equal(new[] { "postFeedOnMyWall(I've scored 10 in Paintball game. Can you beat it??,,http://www.google.com)", "uiAppRequest(message,Lets Play Paintball Game)" }, EngineHost.ExternalCalls);
        Assert.Equal("https://www.facebook.com/ExampleArenaPage", EngineHost.OpenedURLs.Single());
        // The invite reply lists two ids under "to", which gives the logged count of 2.
        s.manager.SendMessage("OnUIAppRequestResponse", "{\"request\":\"1\",\"to\":[\"43\",\"44\"]}");
        s.manager.SendMessage("FacebookAppRequestFailed", "denied");
        s.manager.SendMessage("OnPostFeedResponse", "{\"id\":\"9\"}");
        s.manager.SendMessage("OnPostFeedFailed", "offline");
        Assert.Equal(new[] { "Invitation Sent to 2 users", "Request Failed. denied", "Post Feed Succesful", "Post Feed Failed : offline" },
            EngineHost.Logs.Where(l => l.StartsWith("Invit") || l.StartsWith("Request") || l.StartsWith("Post Feed")));
        Assert.Empty(EngineHost.Exceptions);
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void ShowcaseRoomCreatesTheBotRoomAndLoadsItsLevel(bool webPlayer)
    {
        if (webPlayer) EngineHost.Platform = RuntimePlatform.WindowsWebPlayer;
        EngineHost.RegisterLevel("factoryDAY");
        TryDemo();
        s.manager.SendMessage("FakeRoomClick", "factoryDAY");
        Frames(20);
        // The showcase room has four bots and is already in a match. Its RoomLevelName holds the
        // display name, while the scene loaded is the level itself.
        Assert.Equal(new object[] { 4, (int)NetRoomState.InMatch, "Scotla Field", "factoryDAY" }, new object[] { PhotonNetwork.room.customProperties["BotCount"],
            PhotonNetwork.room.customProperties["GameState"], PhotonNetwork.room.customProperties["RoomLevelName"], Application.loadedLevelName });
    }

    [Theory]
    [InlineData(NetRoomState.GameStartCountdown, "ReadyRoom")]
    [InlineData(NetRoomState.InMatch, "factory2_DAY")]
    [InlineData(NetRoomState.GameStartCountdown, "LoginMenu", true)]
    public void WebPlayerJoinOfAListedRoomJoinsItAfterTheDownload(NetRoomState state, string level, bool cancel = false)
    {
        EngineHost.Platform = RuntimePlatform.WindowsWebPlayer;
        EngineHost.RegisterLevel("ReadyRoom");
        EngineHost.RegisterLevel("factory2_DAY");
        // Creates a listed room "plant" whose LevelName and GameState are visible in the lobby,
        // with up to 8 players.
        PhotonCloud.CreateRoom("plant", new ExitGames.Client.Photon.Hashtable { { "LevelName", "factory2_DAY" }, { "GameState", (int)state } }, new[] { "LevelName", "GameState" }, 8, "Oz");
        TryDemo();
        s.manager.SendMessage("JoinButtonClick", new[] { "plant", "factory2_DAY" });
        Frames(2);
        if (cancel) Click("CancelDownloading");
        Frames(28);
        // A room in countdown sends the player to ReadyRoom, while one in a match loads its level
        // directly. A cancel leaves no room and the menu level still loaded.
        Assert.Equal(new object[] { cancel ? null : "plant", level }, new object[] { PhotonNetwork.room?.name, Application.loadedLevelName });
        // The assertion expects factory2_DAY to be fetched from the same Factory bundle URL,
        // exactly once, even when the download is cancelled.
        Assert.Single(s.server.Requests, r => r.url == Factory);
    }

    [Fact]
    public void RegisterLoginAndTryDemoAreTracked()
    {
        s.server.AddAccount("ann", "secret");
        Frames(2);
        s.manager.SendMessage("RegisterClick");
        LogIn("ann", "secret");
        s.manager.SendMessage("TryDemoClick");
        Frames(5);
        // The server records tracking calls in order, including the user name for a login.
        Assert.Equal(new[] { "Register", "loginUser:ann", "TryDemo" }, s.server.Tracked);
    }

    [Fact]
    public void TabsShowOneScreenAndHighlightTheirButton()
    {
        TryDemo();
        Assert.Equal(new[] { true, false, false, false }, Screens());
        Assert.Equal(new[] { Highlight, Plain, Plain }, TabColours());
        Click("CharacterPanelClick");
        Assert.Equal(new[] { false, true, false, false }, Screens());
        Assert.Equal(new[] { Plain, Highlight, Plain }, TabColours());
        Assert.Equal(new Color(0.47058824f, 1f, 0.47058824f, 1f), s.At<UILabel>(Tabs + "CharacterBtnLabel").color);
        Click("ControlPanelClick");
        Assert.Equal(new[] { false, false, true, false }, Screens());
        Assert.Equal(new[] { Plain, Plain, Highlight }, TabColours());
        // Options shows its own screen but leaves the Controls tab highlighted.
        Click("OptionsClick");
        Assert.Equal(new[] { false, false, false, true }, Screens());
        Assert.Equal(new[] { Plain, Plain, Highlight }, TabColours());
        Click("RoomPanelClick");
        Assert.Equal(new[] { true, false, false, false }, Screens());

        // OpenPanel with "BasicLoginPanel" returns to the login and hides the main menu.
        s.manager.SendMessage("OpenPanel", "BasicLoginPanel");
        Assert.Equal(new[] { true, false }, new[] { s.Go("LoginMenuPanel").activeSelf, s.Go("MainMenuPanel").activeSelf });
        Click("RegisterClick");
        Click("ShowStartPanel");
        Assert.False(s.Go("LoginMenuPanel/RegisterPanel").activeSelf);
        s.manager.SendMessage("OpenPanel", "LoginMenu");
        Assert.Equal(new[] { true, false }, new[] { s.Go("LoginMenuPanel").activeSelf, s.Go("MainMenuPanel").activeSelf });
        // Opening "LoginMenu" also clears the demo flag set by TryDemo.
        Assert.False(PlayerStatistics.instance.demoAccount);
        Assert.Empty(EngineHost.Exceptions);
    }

    [Fact]
    public void ColourPickerBuildsItsSwatchesOnceAndSavesTheChosenColour()
    {
        Account ann = LogInAnn();
        Click("CharacterPanelClick");
        Click("CreateColors");
        Transform grid = s.At<UIGrid>("MainMenuPanel/ColorPickerPanel/ColorPickerGrid").transform;
        Assert.True(grid.gameObject.activeInHierarchy);
        Assert.Equal(new[] { Color.red, Color.green, Color.blue }, grid.Cast<Transform>().Select(b => b.GetComponentInChildren<UISlicedSprite>().color));
        s.manager.SendMessage("SetColour", Color.blue);
        // A second CreateColors does not add swatches again, so the grid keeps three.
        Click("CreateColors");
        Assert.Equal(3, grid.childCount);
        Frames(10);
        Assert.Equal(Color.blue, PlayerStatistics.instance.paintballColor);
        Assert.Equal(Color.blue, s.At<UISlicedSprite>("MainMenuPanel/CharacterCustomPanel/ColorPickSprite").color);
        // The chosen colour is saved to the profile as hex.
        Assert.Equal("0000FF", ann.profile["paintball_color"]);
        Assert.Empty(EngineHost.Exceptions);
    }

    [Fact]
    public void OutfitChoiceDressesThePreviewAndIsSavedForARegisteredPlayer()
    {
        Account ann = LogInAnn();
        s.manager.SendMessage("OnCustomeChange", "Helmet 2");
        // The message form takes one "Part N" string, while the direct call takes the part and
        // number. Both are expected to dress the preview and save the choice.
        s.manager.OnCharacterCustomize("Mask", 3);
        Frames(10);
        const string player = "MainMenuPanel/CharacterCustomPanel/Player/";
        Assert.Equal(new[] { "Helmet 2", "Mask 3" }, new[] { "Helmet", "Mask" }.Select(p => s.Go(player + p).renderer.material.name));
        Assert.Equal(new[] { "Helmet 2", "Mask 3" }, new[] { PlayerStatistics.instance.HelmetType, PlayerStatistics.instance.MaskType });
        Assert.Equal(new[] { "Helmet 2", "Mask 3" }, new[] { ann.profile["HelmetType"], ann.profile["MaskType"] });
    }

    [Fact]
    public void SubmittedMottoIsSavedAndReloadedForARegisteredPlayer()
    {
        Account ann = LogInAnn();
        s.Field("MainMenuPanel/TopLeftAnchor/MottoInput").value = "Paint first";
        s.Field("MainMenuPanel/TopLeftAnchor/MottoInput").Submit();
        Frames(10);
        Assert.Equal("Paint first", ann.profile["motto"]);
        Assert.Equal("Paint first", PlayerStatistics.instance.motto);
    }

    [Fact]
    public void OptionsStepQualityAndAntiAliasingWithinTheirBoundsAndShowThem()
    {
        TryDemo();
        Click("OptionsClick");
        // Three quality steps up end on level 5, "Fantastic", and four anti-aliasing steps end on
        // 8X.
        Click("QualityPlusClick", 3);
        Click("AAPlusClick", 4);
        Frames(2);
        Assert.Equal(new object[] { 5, 8, "Fantastic", "8X" }, new object[] { QualitySettings.GetQualityLevel(), QualitySettings.antiAliasing,
            s.Label("MainMenuPanel/OptionsMenuPanel/QualityLabel"), s.Label("MainMenuPanel/OptionsMenuPanel/AALabel") });
        // Seven steps down from 5 stop at 0, "Fastest", so the extra two are absorbed. Two
        // anti-aliasing steps down from 8X land on 2X.
        Click("QualityMinusClick", 7);
        Click("AAMinusClick", 2);
        Frames(2);
        Assert.Equal(new object[] { 0, 2, "Fastest", "2X" }, new object[] { QualitySettings.GetQualityLevel(), QualitySettings.antiAliasing,
            s.Label("MainMenuPanel/OptionsMenuPanel/QualityLabel"), s.Label("MainMenuPanel/OptionsMenuPanel/AALabel") });
    }

    [Fact]
    public void LogOutClearsTheProfileAndReturnsToTheLogin()
    {
        LogInAnn();
        Click("LogOutClick");
        Frames(2);
        Assert.True(s.Go("LoginMenuPanel").activeSelf);
        Assert.False(s.Go("MainMenuPanel").activeSelf);
        Assert.Equal(new object[] { 0, "", "", false }, new object[] { PlayerStatistics.instance.playerID, PlayerStatistics.instance.playerName, PlayerStatistics.instance.motto, PlayerStatistics.instance.demoAccount });
        Assert.Equal(PeerState.JoinedLobby, PhotonNetwork.connectionStateDetailed);   // LogOutClick does not disconnect
        Assert.Empty(EngineHost.Exceptions);
    }

    [Fact]
    public void QuitPanelAndPopupsOpenAndClose()
    {
        Frames(2);
        Click("ShowQuitPanel");
        // The quit panel hides both the login panel and the quit button while its label shows.
        // Cancel restores them.
        Assert.Equal(new[] { false, false, true }, new[] { "LoginMenuPanel", "QuitButtonPannel", "QuitLabelPanel" }.Select(p => s.Go(p).activeSelf));
        Click("QuitButtonCancel");
        Assert.Equal(new[] { true, true, false }, new[] { "LoginMenuPanel", "QuitButtonPannel", "QuitLabelPanel" }.Select(p => s.Go(p).activeSelf));
        Click("QuitApplication");
        Assert.True(EngineHost.QuitRequested);

        Click("ShowGameFinishedPopup");
        Assert.True(s.Go("GameFinishedPopup").activeSelf);
        Click("ClosePopup");
        Assert.False(s.Go("GameFinishedPopup").activeSelf);

        Click("ShowInputPopup");
        s.Field("InputPopup/Input").isSelected = true;
        Frames(1);
        // While the selected input is empty, the OK collider is disabled. Typing a name enables it
        // again.
        Assert.False(s.At<BoxCollider>("InputPopup/Ok").enabled);
        s.Field("InputPopup/Input").value = "Yard";
        Frames(1);
        Assert.True(s.At<BoxCollider>("InputPopup/Ok").enabled);
        Click("PressedOk");
        // OK stores the typed text as the map name.
        Assert.Equal("Yard", Get<string>(s.manager, "m_MapName"));
        Click("PressedCancel");
        s.Field("InputPopup/Input").isSelected = false;
        Assert.False(s.Go("InputPopup").activeSelf);
        Assert.Empty(EngineHost.Exceptions);
    }

    [Fact]
    public void RoomSettingSteppersStayWithinTheirBoundsAndShowTheValue()
    {
        Frames(2);
        Click("PlayersPlusClick", 10);
        Click("ScorePlusClick", 10);
        Click("TimePlusClick", 5);
        // Extra clicks stop at the upper bounds: 16 players, a score of 500 and 16:00 of time.
        Assert.Equal(new[] { "16", "500", "16:00" }, new[] { "PlayerLabel", "ScoreLabel", "TimeLabel" }.Select(l => s.Label("MainMenuPanel/RoomPanel/" + l)));
        Click("PlayersMinusClick", 20);
        Click("ScoreMinusClick", 10);
        Click("TimeMinusClick", 10);
        // Extra clicks stop at the lower bounds: 4 players, a score of 100 and 4:00 of time.
        Assert.Equal(new[] { "4", "100", "4:00" }, new[] { "PlayerLabel", "ScoreLabel", "TimeLabel" }.Select(l => s.Label("MainMenuPanel/RoomPanel/" + l)));
    }

    [Fact]
    public void CustomMapsAreForRegisteredPlayersWhoCanOpenTheFieldEditor()
    {
        TryDemo();
        UIPopupList maps = s.At<UIPopupList>("MainMenuPanel/RoomPanel/Maplist");
        maps.eventReceiver = s.manager.gameObject;
        maps.functionName = "OnMapChange";
        // For a guest, choosing "Custom Map" keeps the custom controls hidden and shows a notice,
        // which has cleared by the time 400 frames have run.
        maps.selection = "Custom Map";
        Assert.False(s.Go("MainMenuPanel/RoomPanel/CustomMapElement").activeSelf);
        Assert.Equal("Register To Use Custom Maps", s.Label("MainMenuPanel/RoomPanel/NotificationLabel"));
        Frames(400);
        Assert.Equal("", s.Label("MainMenuPanel/RoomPanel/NotificationLabel"));

        s.manager.SendMessage("OpenPanel", "LoginMenu");
        s.server.AddAccount("ann", "secret").maps.Add(new CustomMap { name = "Yard" });
        LogIn("ann", "secret");
        maps.selection = "Scotla Field";
        Assert.False(s.Go("MainMenuPanel/RoomPanel/CustomMapElement").activeSelf);
        maps.selection = "Custom Map";
        // For a registered player, "Custom Map" shows the custom map controls, and picking the
        // field level hides them again.
        Assert.True(s.Go("MainMenuPanel/RoomPanel/CustomMapElement").activeSelf);
        Assert.Equal("Yard", s.At<UIPopupList>("MainMenuPanel/RoomPanel/CustomMapList").selection);

        EngineHost.RegisterLevel("fieldeditor");
        Click("OpenFieldEditor");
        Frames(1);
        Assert.Equal("fieldeditor", Application.loadedLevelName);
        Assert.Empty(EngineHost.Exceptions);
    }

    [Fact]
    public void WebPlayerDownloadsALevelBundleWithProgressOnceAndCanCancel()
    {
        EngineHost.Platform = RuntimePlatform.WindowsWebPlayer;
        TryDemo();
        s.manager.SendMessage("FakeRoomClick", "factoryDAY");
        Assert.Equal(new[] { true, false }, new[] { s.Go("LoadingPanel").activeSelf, s.Go("MainMenuPanel").activeSelf });
        // The loading picture is chosen from the level being fetched.
        Assert.Equal("factory", s.At<UISprite>("LoadingPanel/ImageFile").spriteName);
        Frames(2);
        // Two frames into the download, progress is one sixth: a fill of 1/6 and a label of "16.7
        // %", rounded to one decimal.
        Assert.Equal(new object[] { 1f / 6, "16.7 %" }, new object[] { s.At<UIFilledSprite>("LoadingPanel/LoaderProgress").fillAmount, s.Label("LoadingPanel/DownloadLabel") });

        Click("CancelDownloading");
        Assert.Equal(new[] { false, true }, new[] { s.Go("LoadingPanel").activeSelf, s.Go("MainMenuPanel").activeSelf });
        Frames(10);
        Assert.Null(PhotonNetwork.room);
        Assert.False(AssetBundleManager.CheckBundleLoadStatus(Factory));   // the cancel stopped the download
        s.manager.SendMessage("FakeRoomClick", "factoryDAY");   // a new click downloads it again, then makes the room
        Frames(10);
        Assert.Equal("Scotla Field", PhotonNetwork.room?.customProperties["RoomLevelName"]);
        // The cancelled download and the repeated click each requested the bundle, which makes two
        // requests.
        Assert.Equal(2, s.server.Requests.Count(r => r.url == Factory));
        Assert.True(AssetBundleManager.CheckBundleLoadStatus(Factory));
        Assert.Empty(EngineHost.Exceptions);
    }
}
