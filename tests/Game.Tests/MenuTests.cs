/*
 * Drives the start menu and room browser end to end. Each test builds a MenuScene whose server
 * holds accounts, usually logs one in, and works the menu by direct calls or by SendMessage with
 * handler names. It then checks widgets found by hierarchy path, PhotonNetwork state, saved
 * preferences and the server's account records. The shared path constants and the Ann helpers fix
 * where widgets sit and who is logged in, so a renamed node or changed label text breaks many
 * assertions at once. MenuTests covers the header, tabs, password, colour, outfit, options,
 * log-out and room list. RoomTests covers creating, joining and loading rooms, the web-player
 * download path and guest identity.
 */
using System.Linq;
using UnityEngine;
using WebServices;
using Xunit;
using Hashtable = ExitGames.Client.Photon.Hashtable;

public class MenuTests : Scene
{
    /// <summary>
    /// Hierarchy path prefixes that child names are appended to for scene.Go and scene.Text
    /// lookups; the trailing slash is needed because names are joined directly.
    /// </summary>
    const string Screens = "MainMenuPanel/CenterAnchor/Screens/";
    const string Rooms = Screens + "RoomPanel/";

    /// <summary>
    /// Builds a scene whose server has the account ann/secret and logs in as it. The optional
    /// callback edits the account before login, so the menu meets a profile or map list that
    /// already exists when the player arrives.
    /// </summary>
    static MenuScene Ann(System.Action<Account> profile = null)
    {
        return MenuScene.Build(s =>
        {
            Account ann = s.server.AddAccount("ann", "secret");
            if (profile != null) profile(ann);
        }).LogIn("ann", "secret");
    }

    [Fact]
    public void HeaderShowsNameMottoLevelAndMapsOrNoMap()
    {
        // Profile values are stored as strings. The test expects total_pp "1300" to show as level
        // 4 with the title Trigger Happy, and with no maps the map popup falls back to the
        // placeholder text.
        MenuScene scene = Ann(a => { a.profile["motto"] = "Splat"; a.profile["total_pp"] = "1300"; });
        Assert.Equal("MOTTO : Splat", scene.Go("MainMenuPanel/TopLeftPanels/PlayerProgressInfo/MottoInput").GetComponent<UIInput>().value);
        Assert.Equal("LEVEL : Trigger Happy [ 4 ] ", scene.Text("MainMenuPanel/TopLeftPanels/PlayerProgressInfo/PlayerLevelLabel"));
        Assert.Equal("NO MAP CREATED", scene.Go(Rooms + "LeftAnchor/LeftMenu/MapName/CustomMapList").GetComponent<UIPopupList>().selection);

        // A second scene follows NewGame; this time the account owns one map, which the popup
        // selects in place of the placeholder.
        NewGame();
        scene = Ann(a => a.maps.Add(new CustomMap { name = "Yard" }));
        Assert.Equal("Yard", scene.Go(Rooms + "LeftAnchor/LeftMenu/MapName/CustomMapList").GetComponent<UIPopupList>().selection);
    }

    [Fact]
    public void EachLoginShowsItsOwnHeaderAfterAGuestOrAnotherPlayer()
    {
        MenuScene scene = MenuScene.Build(s =>
        {
            Account zed = s.server.AddAccount("zed", "z");
            zed.profile["motto"] = "Splat";
            zed.profile["total_pp"] = "1300";
            zed.maps.Add(new CustomMap { name = "Yard" });
            s.server.AddAccount("yan", "y");
        });
        // Gathers the three header values. The map popup's items are joined with commas, so "Yard"
        // means exactly one entry, and the placeholder shows up as the sole item when the account
        // has none.
        string[] Header()
        {
            return new[] { scene.Go("MainMenuPanel/TopLeftPanels/PlayerProgressInfo/MottoInput").GetComponent<UIInput>().value,
                scene.Text("MainMenuPanel/TopLeftPanels/PlayerProgressInfo/PlayerLevelLabel"),
                string.Join(",", scene.Go(Rooms + "LeftAnchor/LeftMenu/MapName/CustomMapList").GetComponent<UIPopupList>().items) };
        }
        // Enters as a guest named Gus first and then logs out, so the checks below show whether
        // guest state leaks into a real login.
        scene.Frames(2);
        scene.login.SendMessage("OnTryDemo_Click");
        scene.Input("CenterAnchor/PlayerName_PopUP/Input").value = "Gus";
        scene.Go("LoginMenuPanel/CenterAnchor/PlayerName_PopUP/OK").SendMessage("OnClick");
        scene.Frames(10);
        scene.mainMenu.On_LogOutClick();
        scene.LogIn("zed", "z");
        Assert.Equal(new[] { "MOTTO : Splat", "LEVEL : Trigger Happy [ 4 ] ", "Yard" }, Header());
        scene.mainMenu.On_LogOutClick();
        scene.LogIn("yan", "y");
        // yan has no profile and no maps, so the header must fall back to an empty motto, level 1
        // and the placeholder instead of keeping zed's values.
        Assert.Equal(new[] { "", "LEVEL : Nobody [ 1 ] ", "NO MAP CREATED" }, Header());
    }

    [Fact]
    public void TabsShowOneScreenAndHighlightItsButton()
    {
        MenuScene scene = Ann();
        scene.mainMenu.OnCharacterPanel_Click();
        // Only the chosen screen is active; the other two are hidden.
        Assert.Equal(new[] { false, true, false }, new[] { "RoomPanel", "CharacterCustomScreen", "ControlScreen" }.Select(s => scene.Go(Screens + s).activeSelf));
        // The chosen tab's button label takes the highlight tint.
        Assert.Equal(new Color(0.4705882f, 1f, 0.4705882f, 1f), scene.Go("MainMenuPanel/CenterAnchor/ScreenButtons/Character/CharacterBtnLabel").GetComponent<UILabel>().color);
        scene.mainMenu.OnControlsPanel_Click();
        Assert.True(scene.Go(Screens + "ControlScreen").activeSelf && !scene.Go(Screens + "CharacterCustomScreen").activeSelf);
        scene.mainMenu.OnRoomPanel_Click();
        Assert.True(scene.Go(Screens + "RoomPanel").activeSelf && !scene.Go(Screens + "ControlScreen").activeSelf);

        // A ServerPanelHUD is placed under the anchor while the loading panel is up and the menu
        // is hidden. MoveBack must undo both and also hide the server panel itself.
        var serverPanel = new GameObject("ServerPanel").AddComponent<ServerPanelHUD>();
        serverPanel.transform.parent = scene.anchor.transform;
        scene.Go("LoadingPanel").SetActive(true);
        scene.mainMenu.gameObject.SetActive(false);
        scene.Frames(1);
        serverPanel.SendMessage("MoveBack");
        Assert.True(scene.mainMenu.gameObject.activeSelf && !scene.Go("LoadingPanel").activeSelf && !serverPanel.gameObject.activeSelf);
    }

    [Fact]
    public void ChangePasswordChecksTheFieldsThenAsksTheServer()
    {
        MenuScene scene = Ann();
        string Popup() { return scene.Text(Screens + "ErrorPopupPanel/Label"); }
        // Fills the old, new and confirm inputs in that order, submits, and waits five frames so a
        // server reply can reach the popup.
        void Fill(string old, string a, string b)
        {
            string[] values = { old, a, b };
            string[] inputs = { "OldPassInput", "NewPassInput", "ConfirmNewPassInput" };
            for (int i = 0; i < 3; i++) scene.Go(Screens + "ChangePassPanel/" + inputs[i]).GetComponent<UIInput>().value = values[i];
            scene.mainMenu.SendMessage("ChangePassSubmitClick");
            scene.Frames(5);
        }
        scene.mainMenu.SendMessage("ChangePass");
        // A single space counts as an empty field, and this check comes before the match check
        // even though "new" differs from " ".
        Fill("secret", " ", "new");
        Assert.Equal("All fields are required!!", Popup());
        Fill("secret", "new1", "new2");
        Assert.Equal("Passwords do not match!!", Popup());
        // Only with filled, matching fields does the current password reach the server, which
        // rejects the wrong one.
        Fill("wrong", "new1", "new1");
        Assert.Equal("The current password is wrong", Popup());
        Fill("secret", "new1", "new1");
        Assert.Equal("Successfully Changed The Password !!!", Popup());
        // On success the new password is written to the server account and the panel closes.
        Assert.Equal("new1", scene.server.FindAccount("ann").password);
        Assert.False(scene.Go(Screens + "ChangePassPanel").activeSelf);
    }

    [Fact]
    public void PaintColourIsPickedFromTheSwatchesAndSaved()
    {
        MenuScene scene = Ann();
        // The colours are built twice, yet the grid holds three swatches afterwards, so building
        // again must not add duplicates. The second swatch is green.
        scene.mainMenu.SendMessage("CreateColors");
        scene.mainMenu.SendMessage("CreateColors");
        Transform grid = scene.Go(Screens + "ColorPickerPanel/ColorPickerGrid").transform;
        Assert.Equal(3, grid.childCount);
        Assert.Equal(Color.green, grid.GetChild(1).GetComponentInChildren<UISlicedSprite>().color);

        // Choosing a colour updates PlayerStatistics, tints the picker button, saves the colour to
        // the profile as hex "00FF00" and closes the picker.
        scene.mainMenu.SetColour(Color.green);
        scene.Frames(3);
        Assert.Equal(Color.green, PlayerStatistics.instance.paintballColor);
        Assert.Equal(Color.green, scene.Go(Screens + "CharacterCustomScreen/BottomLeftPanel/ColorPickButton/ColorPickSprite").GetComponent<UISlicedSprite>().color);
        Assert.Equal("00FF00", scene.server.FindAccount("ann").profile["paintball_color"]);
        Assert.False(scene.Go(Screens + "ColorPickerPanel").activeSelf);
    }

    [Fact]
    public void OutfitChangesTheMaterialAndIsSavedForARegisteredPlayer()
    {
        MenuScene scene = Ann();
        // These are two routes to the same kind of change: a message with a display string, and a
        // call with a category and a number. The renderers named helmet and mask get the materials
        // helmet2 and mask3, while the profile keeps the display forms "Helmet 2" and "Mask 3".
        scene.mainMenu.SendMessage("OnCustomeChange", "Helmet 2");
        scene.mainMenu.OnCharacterCustomize("Mask", 3);
        scene.Frames(5);
        Assert.Equal("helmet2", GameObject.Find("helmet").renderer.material.name);
        Assert.Equal("mask3", GameObject.Find("mask").renderer.material.name);
        Assert.Equal(new[] { "Helmet 2", "Mask 3" }, new[] { "HelmetType", "MaskType" }.Select(c => scene.server.FindAccount("ann").profile[c]));
    }

    [Fact]
    public void OptionsStepQualityAndAntiAliasingAndHidePasswordForGuests()
    {
        MenuScene scene = Ann();
        // A registered player sees the change-password button.
        scene.mainMenu.On_OptionsButtonClick();
        Assert.True(scene.Go(Screens + "OptionsMenuScreen/ChangePassBtn").activeSelf);
        // Three quality steps up reach Fantastic and two anti-aliasing steps reach 4X. One step
        // back gives Beautiful, and three anti-aliasing steps down land on 0X.
        foreach (string click in new[] { "QualityPlusClick", "QualityPlusClick", "QualityPlusClick", "AAPlusClick", "AAPlusClick" }) scene.mainMenu.SendMessage(click);
        Assert.Equal("Fantastic", scene.Text(Screens + "OptionsMenuScreen/QualityLabel"));
        Assert.Equal("4X", scene.Text(Screens + "OptionsMenuScreen/AALabel"));
        foreach (string click in new[] { "QualityMinusClick", "AAMinusClick", "AAMinusClick", "AAMinusClick" }) scene.mainMenu.SendMessage(click);
        Assert.Equal("Beautiful", scene.Text(Screens + "OptionsMenuScreen/QualityLabel"));
        Assert.Equal("0X", scene.Text(Screens + "OptionsMenuScreen/AALabel"));
        scene.mainMenu.SendMessage("CloseOptionsPanel");
        scene.Frames(10);
        Assert.False(scene.Go(Screens + "OptionsMenuScreen").activeSelf);

        // Marking the player as a guest and reopening the options hides the change-password
        // button.
        PlayerStatistics.instance.demoAccount = true;
        scene.mainMenu.On_OptionsButtonClick();
        Assert.False(scene.Go(Screens + "OptionsMenuScreen/ChangePassBtn").activeSelf);
    }

    [Fact]
    public void LogOutDisconnectsClearsTheProfileAndCredentials()
    {
        // Log-out must drop the Photon connection, swap the main menu for the login panel, reset
        // playerID to 0 and empty the stored "Pasword" preference.
        MenuScene scene = Ann();
        scene.Frames(5);
        Assert.True(PhotonNetwork.connected);
        scene.mainMenu.On_LogOutClick();
        scene.Frames(2);
        Assert.False(PhotonNetwork.connected);
        Assert.True(scene.login.gameObject.activeSelf && !scene.mainMenu.gameObject.activeSelf);
        Assert.Equal(0, PlayerStatistics.instance.playerID);
        Assert.Equal("", PlayerPrefs.GetString("Pasword"));
    }

    /// <summary>
    /// Room properties as the menu reads them: the internal level name, the name shown in the list,
    /// and GameState stored as an int rather than the enum.
    /// </summary>
    static Hashtable Props(string level, string display, NetRoomState state)
    {
        return new Hashtable { { "LevelName", level }, { "RoomLevelName", display }, { "GameState", (int)state } };
    }
    /// <summary>
    /// Property names passed to CreateRoom as visible in the lobby. BotCount is among them, so the
    /// list can add bots to the player count.
    /// </summary>
    static readonly string[] Lobby = { "LevelName", "GameState", "RoomLevelName", "BotCount" };

    [Fact]
    public void RoomBrowserListsOpenRoomsAndTheShowcaseRooms()
    {
        // A room already in GameOver exists before login. The grid holds only the three showcase
        // lines, so finished rooms are not listed.
        PhotonCloud.CreateRoom("over", Props("field2_Night", "Yukon Field", NetRoomState.GameOver), Lobby, 8, "Cy");
        MenuScene scene = Ann();
        Transform grid = scene.Go(Rooms + "RightMenu/ServerList/SubPanel/ServerGrid").transform;
        GameObject blocker = scene.Go(Rooms + "RightMenu/FilledSprite (rightmenu)/Room_Blocker");
        Assert.Equal(3, grid.childCount);
        Assert.False(blocker.activeSelf);
        // While disconnected, the blocker covers the list and every line is hidden. Reconnecting
        // removes the blocker, and the showcase names come back in this order.
        PhotonNetwork.Disconnect();
        scene.Frames(1);
        Assert.True(blocker.activeSelf && grid.Cast<Transform>().All(l => !l.gameObject.activeSelf));
        PhotonNetwork.ConnectUsingSettings("1");
        scene.Frames(2);
        Assert.False(blocker.activeSelf);
        Assert.Equal(new[] { "Scotla Field", "Yukon Field", "Kansas Field" }, grid.Cast<Transform>().Select(l => l.Find("MapNameLabel").GetComponent<UILabel>().text));

        // bots has two players plus BotCount 3, which shows as 5/8; sunset has one player. The
        // third label follows the level: Custom Map 1 shows Day and field1_Sunset shows Sunset.
        Room bots = PhotonCloud.CreateRoom("bots", Props("Custom Map 1", "Scotla Field", NetRoomState.InMatch), Lobby, 8, "Di", "Ed");
        bots.customProperties["BotCount"] = 3;
        Room sunset = PhotonCloud.CreateRoom("sunset", Props("field1_Sunset", "Kansas Field", NetRoomState.GameStartCountdown), Lobby, 8, "Fay");
        scene.Frames(3);
        // Only lines carrying a JoinButton component count as real rooms. The showcase lines lack
        // it, since two entries are expected here and not five.
        string[] Lines()
        {
            return grid.Cast<Transform>().Where(l => l.GetComponentInChildren<JoinButton>() != null)
                .Select(l => string.Join("|", new[] { "MapNameLabel", "MaxPlayersLabel", "LevelRangeLabel" }.Select(n => l.Find(n).GetComponent<UILabel>().text))).ToArray();
        }
        Assert.Equal(new[] { "Scotla Field|5/8|Day", "Kansas Field|1/8|Sunset" }, Lines());

        // Removing sunset's only player makes it vanish from the list.
        PhotonCloud.RemovePlayer(Get<System.Collections.Generic.List<PhotonPlayer>>(sunset, "players")[0]);
        scene.Frames(3);
        Assert.Equal(new[] { "Scotla Field|5/8|Day" }, Lines());

        // Switching bots to GameOver after it was listed removes it as well, leaving no real
        // rooms.
        bots.customProperties["GameState"] = (int)NetRoomState.GameOver;
        scene.Frames(2);
        Assert.Empty(Lines());
        // A new countdown room on field2_Night appears as Night, and its JoinButton refers to that
        // room.
        PhotonCloud.CreateRoom("deck", Props("field2_Night", "Yukon Field", NetRoomState.GameStartCountdown), Lobby, 8, "Gil");
        scene.Frames(2);
        Assert.Equal(new[] { "Yukon Field|1/8|Night" }, Lines());
        Assert.Equal("deck", grid.GetComponentInChildren<JoinButton>().roomID.name);
    }
}

public class RoomTests : Scene
{
    /// <summary>
    /// Prefix of the room setup column that holds the map list, the user inputs, the buttons and
    /// the labels.
    /// </summary>
    const string Left = "MainMenuPanel/CenterAnchor/Screens/RoomPanel/LeftAnchor/LeftMenu/";
    static readonly string[] Lobby = { "LevelName", "GameState", "RoomLevelName", "BotCount" };

    static MenuScene Ann() { return MenuScene.Build(s => s.server.AddAccount("ann", "secret")).LogIn("ann", "secret"); }

    [Fact]
    public void NewRoomTakesTheSettingsAndOpensTheReadyRoom()
    {
        MenuScene scene = Ann();
        // The map is chosen by its display name; the room created below gets the level field1.
        scene.Go(Left + "Level/MapList").GetComponent<UIPopupList>().selection = "Scotla Field";
        foreach (string click in new[] { "On_IncreaseTimeLimit", "On_DecreaseMaxPlayers", "On_DecreaseScoreLimit", "On_IncreaseScoreLimit" }) scene.mainMenu.SendMessage(click);
        // Eleven decreases in all leave max players at 4. The time went up one step to 10:00, and
        // the score went down and back up to 150.
        for (int i = 0; i < 10; i++) scene.mainMenu.SendMessage("On_DecreaseMaxPlayers");
        Assert.Equal(new[] { "10:00", "4", "150" }, new[] { "TimeInput/TimeLabel", "PlayersInput/MaxPlayerLabel", "ScoreInput/ScoreLabel" }.Select(l => scene.Text(Left + "UserInputs/" + l)));

        scene.mainMenu.OnCreateNew_Room_Click();
        // The typed name becomes RoomLevelName, and 10:00 is stored as a TimeLimit of 600f
        // seconds.
        scene.Go("MainMenuPanel/CenterAnchor/Screens/RoomPanel/CenterAnchor/ServerName_PopUP/Input").GetComponent<UIInput>().value = "Ann's room";
        scene.mainMenu.OnCreateNewRoom_OkClick();
        scene.Frames(3);

        Room room = PhotonNetwork.room;
        Assert.Equal(new object[] { "field1", (int)NetRoomState.GameStartCountdown, 600f, "Ann's room", 4 },
            new object[] { room.customProperties["LevelName"], room.customProperties["GameState"], room.customProperties["TimeLimit"], room.customProperties["RoomLevelName"], room.maxPlayers });
        // A new room opens in the countdown state and sends its creator to ReadyRoom.
        Assert.Equal("ReadyRoom", Application.loadedLevelName);
    }

    [Fact]
    public void ShowcaseRoomCreatesABotMatchAndGoesStraightIn()
    {
        MenuScene scene = Ann();
        scene.Frames(3);
        // The first grid line is a showcase line, and its button child is named JoinButton.
        Transform line = scene.Go("MainMenuPanel/CenterAnchor/Screens/RoomPanel/RightMenu/ServerList/SubPanel/ServerGrid").transform.GetChild(0);
        line.Find("JoinButton").SendMessage("OnClick");
        scene.Frames(3);
        // Clicking it creates a room with four bots that is already in the match and loads the map
        // directly, skipping ReadyRoom.
        Assert.Equal(new object[] { 4, (int)NetRoomState.InMatch, "Scotla Field" },
            new object[] { PhotonNetwork.room.customProperties["BotCount"], PhotonNetwork.room.customProperties["GameState"], PhotonNetwork.room.customProperties["RoomLevelName"] });
        Assert.Equal("Custom Map 1", Application.loadedLevelName);
    }

    [Fact]
    public void JoiningAListedRoomGoesToTheReadyRoomOrTheMatchOrShowsTheError()
    {
        var props = new ExitGames.Client.Photon.Hashtable { { "LevelName", "field1" }, { "RoomLevelName", "Scotla Field" }, { "GameState", (int)NetRoomState.GameStartCountdown } };
        PhotonCloud.CreateRoom("waiting", props, Lobby, 8, "Bob");
        MenuScene scene = Ann();
        Transform grid = scene.Go("MainMenuPanel/CenterAnchor/Screens/RoomPanel/RightMenu/ServerList/SubPanel/ServerGrid").transform;
        // Single picks the one line that has a "Join Button" child, the real room. For the
        // showcase lines Find returns null, which Unity's bool conversion treats as false.
        grid.Cast<Transform>().Single(l => l.Find("Join Button")).Find("Join Button").SendMessage("OnClick");
        scene.Frames(3);
        Assert.Equal("waiting", PhotonNetwork.room.name);
        // Joining also sets the local player's Colour property.
        Assert.Equal("EB920E", PhotonNetwork.player.customProperties["Colour"]);
        Assert.Equal("ReadyRoom", Application.loadedLevelName);

        NewGame();
        // With the same room in InMatch, joining skips ReadyRoom and loads the scene named by the
        // room's LevelName.
        props["GameState"] = (int)NetRoomState.InMatch;
        PhotonCloud.CreateRoom("playing", props, Lobby, 8, "Bob");
        scene = Ann();
        scene.Go("MainMenuPanel/CenterAnchor/Screens/RoomPanel/RightMenu/ServerList/SubPanel/ServerGrid/RoomLine(Clone)/Join Button").SendMessage("OnClick");
        scene.Frames(3);
        Assert.Equal("field1", Application.loadedLevelName);

        NewGame();
        props["GameState"] = (int)NetRoomState.GameStartCountdown;
        // maxPlayers 1 with Bob already inside makes the join fail. The menu then shows the error
        // panel and stays in StartMenuScene.
        PhotonCloud.CreateRoom("full", props, Lobby, 1, "Bob");
        scene = Ann();
        scene.Go("MainMenuPanel/CenterAnchor/Screens/RoomPanel/RightMenu/ServerList/SubPanel/ServerGrid/RoomLine(Clone)/Join Button").SendMessage("OnClick");
        scene.Frames(3);
        Assert.Equal("Ooops!! Could not connect to the Game!!", scene.Text("ServerErrorPanel/Error_Label"));
        Assert.True(scene.Go("ServerErrorPanel").activeSelf);
        Assert.Equal("StartMenuScene", Application.loadedLevelName);
    }

    [Fact]
    public void CustomMapsNeedARegisteredPlayerWhoCanOpenTheEditor()
    {
        MenuScene scene = Ann();
        // Choosing Custom Map and firing the change handler shows the map-name field and the Add
        // New Map button to a registered player. Adding a map then loads fieldeditor.
        scene.Go(Left + "Level/MapList").GetComponent<UIPopupList>().selection = "Custom Map";
        scene.mainMenu.OnLevelInput_Change();
        Assert.True(scene.Go(Left + "MapName").activeSelf && scene.Go(Left + "Buttons/Add New Map").activeSelf);
        scene.mainMenu.OnAddNewCustomMap();
        scene.Frames(1);
        Assert.Equal("fieldeditor", Application.loadedLevelName);

        NewGame();
        // No login here: the scene is built bare, the guest flag is set and the main menu is
        // activated by hand. The same selection then shows the notification label and hides both
        // map controls.
        scene = MenuScene.Build();
        scene.Frames(3);
        PlayerStatistics.instance.demoAccount = true;
        scene.mainMenu.gameObject.SetActive(true);
        scene.Go(Left + "Level/MapList").GetComponent<UIPopupList>().selection = "Custom Map";
        scene.mainMenu.OnLevelInput_Change();
        Assert.True(scene.Go(Left + "Labels/NotificationLabel").activeSelf);
        Assert.False(scene.Go(Left + "MapName").activeSelf || scene.Go(Left + "Buttons/Add New Map").activeSelf);
    }

    [Fact]
    public void WebPlayerDownloadsTheLevelBundleOnceWithProgressThenCreatesTheRoom()
    {
        // The platform is set before the scene is built, so the menu takes the web-player path.
        EngineHost.Platform = RuntimePlatform.WindowsWebPlayer;
        MenuScene scene = Ann();
        scene.Go(Left + "Level/MapList").GetComponent<UIPopupList>().selection = "Factory Area";
        // StartRoom is private and is called through the helper with "Factory". Two frames later
        // the loading panel shows the factory image and a fill between 0.01 and 0.99, so progress
        // is reported partway through the download.
        Call(scene.mainMenu, "StartRoom", "Factory");
        scene.Frames(2);
        Assert.True(scene.Go("LoadingPanel").activeSelf);
        Assert.Equal("factory", scene.Go("LoadingPanel/ImageFile").GetComponent<UISprite>().spriteName);
        Assert.InRange(scene.Go("LoadingPanel/LoaderProgress").GetComponent<UIFilledSprite>().fillAmount, 0.01f, 0.99f);
        scene.Frames(10);
        Assert.Equal("factory1", PhotonNetwork.room.customProperties["LevelName"]);

        // The menu is loaded again and the same level started. The server log must hold only one
        // request for factoryarea.unity3d, so the downloaded bundle is reused.
        PhotonNetwork.LeaveRoom();
        Application.LoadLevel("StartMenuScene");
        scene.Frames(5);
        scene.Go(Left + "Level/MapList").GetComponent<UIPopupList>().selection = "Factory Area";
        Call(scene.mainMenu, "StartRoom", "Factory");
        scene.Frames(5);
        Assert.Single(scene.server.Requests, r => r.url.EndsWith("factoryarea.unity3d"));
    }

    [Fact]
    public void AfterABotRoomTheWebPlayerStillJoinsAndCreatesRooms()
    {
        // A showcase join, a real join and a room creation run in one session on the web player.
        // Each must still reach its scene after the one before it.
        EngineHost.Platform = RuntimePlatform.WindowsWebPlayer;
        PhotonCloud.CreateRoom("waiting", new Hashtable { { "LevelName", "field1" }, { "RoomLevelName", "Scotla Field" }, { "GameState", (int)NetRoomState.GameStartCountdown } }, Lobby, 8, "Bob");
        MenuScene scene = Ann();
        Transform Grid() { return scene.Go("MainMenuPanel/CenterAnchor/Screens/RoomPanel/RightMenu/ServerList/SubPanel/ServerGrid").transform; }
        void BackToMenu() { PhotonNetwork.LeaveRoom(); Application.LoadLevel("StartMenuScene"); scene.Frames(5); }
        Grid().Find("FakeRoomLine(Clone)/JoinButton").SendMessage("OnClick");
        scene.Frames(15);
        Assert.Equal("Custom Map 1", Application.loadedLevelName);
        BackToMenu();
        Grid().Find("RoomLine(Clone)/Join Button").SendMessage("OnClick");
        scene.Frames(15);
        Assert.Equal(new[] { "waiting", "ReadyRoom" }, new[] { PhotonNetwork.room.name, Application.loadedLevelName });
        BackToMenu();
        // StartRoom gets "Deck" while the list selects Scotla Field. The check is only that a
        // countdown room opens and ReadyRoom loads.
        scene.Go(Left + "Level/MapList").GetComponent<UIPopupList>().selection = "Scotla Field";
        Call(scene.mainMenu, "StartRoom", "Deck");
        scene.Frames(15);
        Assert.Equal(new object[] { (int)NetRoomState.GameStartCountdown, "ReadyRoom" }, new object[] { PhotonNetwork.room.customProperties["GameState"], Application.loadedLevelName });
    }

    [Fact]
    public void GuestIdIsKeptAndFTogglesFullScreen()
    {
        // Building a bare scene creates a guest id and stores it under "UUID". Asking
        // GameManagerScript to set the id again must keep the same value.
        MenuScene.Build().Frames(2);
        string id = GameManagerScript.demo_unique_user_id;
        Assert.Equal(id, PlayerPrefs.GetString("UUID"));
        Call(GameObject.Find("GameManager").GetComponent<GameManagerScript>(), "SetDemoUserUniqueID");
        Assert.Equal(id, GameManagerScript.demo_unique_user_id);

        // F held for one frame turns full screen on; after a release, pressing F again turns it
        // off.
        Input.SetKey(KeyCode.F, true);
        EngineHost.Frame();
        Assert.True(Screen.fullScreen);
        Input.SetKey(KeyCode.F, false);
        EngineHost.Frame();
        Input.SetKey(KeyCode.F, true);
        EngineHost.Frame();
        Assert.False(Screen.fullScreen);
    }
}
