using System.Linq;
using UnityEngine;
using WebServices;
using Xunit;
using Hashtable = ExitGames.Client.Photon.Hashtable;

public class MenuTests : Scene
{
    const string Screens = "MainMenuPanel/CenterAnchor/Screens/";
    const string Rooms = Screens + "RoomPanel/";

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
        MenuScene scene = Ann(a => { a.profile["motto"] = "Splat"; a.profile["total_pp"] = "1300"; });
        Assert.Equal("MOTTO : Splat", scene.Go("MainMenuPanel/TopLeftPanels/PlayerProgressInfo/MottoInput").GetComponent<UIInput>().value);
        Assert.Equal("LEVEL : Trigger Happy [ 4 ] ", scene.Text("MainMenuPanel/TopLeftPanels/PlayerProgressInfo/PlayerLevelLabel"));
        Assert.Equal("NO MAP CREATED", scene.Go(Rooms + "LeftAnchor/LeftMenu/MapName/CustomMapList").GetComponent<UIPopupList>().selection);

        NewGame();
        scene = Ann(a => a.maps.Add(new CustomMap { name = "Yard" }));
        Assert.Equal("Yard", scene.Go(Rooms + "LeftAnchor/LeftMenu/MapName/CustomMapList").GetComponent<UIPopupList>().selection);
    }

    [Fact]
    public void TabsShowOneScreenAndHighlightItsButton()
    {
        MenuScene scene = Ann();
        scene.mainMenu.OnCharacterPanel_Click();
        Assert.Equal(new[] { false, true, false }, new[] { "RoomPanel", "CharacterCustomScreen", "ControlScreen" }.Select(s => scene.Go(Screens + s).activeSelf));
        Assert.Equal(new Color(0.4705882f, 1f, 0.4705882f, 1f), scene.Go("MainMenuPanel/CenterAnchor/ScreenButtons/Character/CharacterBtnLabel").GetComponent<UILabel>().color);
        scene.mainMenu.OnControlsPanel_Click();
        Assert.True(scene.Go(Screens + "ControlScreen").activeSelf && !scene.Go(Screens + "CharacterCustomScreen").activeSelf);
        scene.mainMenu.OnRoomPanel_Click();
        Assert.True(scene.Go(Screens + "RoomPanel").activeSelf && !scene.Go(Screens + "ControlScreen").activeSelf);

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
        void Fill(string old, string a, string b)
        {
            string[] values = { old, a, b };
            string[] inputs = { "OldPassInput", "NewPassInput", "ConfirmNewPassInput" };
            for (int i = 0; i < 3; i++) scene.Go(Screens + "ChangePassPanel/" + inputs[i]).GetComponent<UIInput>().value = values[i];
            scene.mainMenu.SendMessage("ChangePassSubmitClick");
            scene.Frames(5);
        }
        scene.mainMenu.SendMessage("ChangePass");
        Fill("secret", " ", "new");
        Assert.Equal("All fields are required!!", Popup());
        Fill("secret", "new1", "new2");
        Assert.Equal("Passwords do not match!!", Popup());
        Fill("wrong", "new1", "new1");
        Assert.Equal("The current password is wrong", Popup());
        Fill("secret", "new1", "new1");
        Assert.Equal("Successfully Changed The Password !!!", Popup());
        Assert.Equal("new1", scene.server.FindAccount("ann").password);
        Assert.False(scene.Go(Screens + "ChangePassPanel").activeSelf);
    }

    [Fact]
    public void PaintColourIsPickedFromTheSwatchesAndSaved()
    {
        MenuScene scene = Ann();
        scene.mainMenu.SendMessage("CreateColors");
        scene.mainMenu.SendMessage("CreateColors");
        Transform grid = scene.Go(Screens + "ColorPickerPanel/ColorPickerGrid").transform;
        Assert.Equal(3, grid.childCount);
        Assert.Equal(Color.green, grid.GetChild(1).GetComponentInChildren<UISlicedSprite>().color);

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
        scene.mainMenu.On_OptionsButtonClick();
        Assert.True(scene.Go(Screens + "OptionsMenuScreen/ChangePassBtn").activeSelf);
        foreach (string click in new[] { "QualityPlusClick", "QualityPlusClick", "QualityPlusClick", "AAPlusClick", "AAPlusClick" }) scene.mainMenu.SendMessage(click);
        Assert.Equal("Fantastic", scene.Text(Screens + "OptionsMenuScreen/QualityLabel"));
        Assert.Equal("4X", scene.Text(Screens + "OptionsMenuScreen/AALabel"));
        foreach (string click in new[] { "QualityMinusClick", "AAMinusClick", "AAMinusClick", "AAMinusClick" }) scene.mainMenu.SendMessage(click);
        Assert.Equal("Beautiful", scene.Text(Screens + "OptionsMenuScreen/QualityLabel"));
        Assert.Equal("0X", scene.Text(Screens + "OptionsMenuScreen/AALabel"));
        scene.mainMenu.SendMessage("CloseOptionsPanel");
        scene.Frames(10);
        Assert.False(scene.Go(Screens + "OptionsMenuScreen").activeSelf);

        PlayerStatistics.instance.demoAccount = true;
        scene.mainMenu.On_OptionsButtonClick();
        Assert.False(scene.Go(Screens + "OptionsMenuScreen/ChangePassBtn").activeSelf);
    }

    [Fact]
    public void LogOutDisconnectsClearsTheProfileAndCredentials()
    {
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

    static Hashtable Props(string level, string display, NetRoomState state)
    {
        return new Hashtable { { "LevelName", level }, { "RoomLevelName", display }, { "GameState", (int)state } };
    }
    static readonly string[] Lobby = { "LevelName", "GameState", "RoomLevelName", "BotCount" };

    [Fact]
    public void RoomBrowserListsOpenRoomsAndTheShowcaseRooms()
    {
        PhotonCloud.CreateRoom("over", Props("field2_Night", "Yukon Field", NetRoomState.GameOver), Lobby, 8, "Cy");
        MenuScene scene = Ann();
        Transform grid = scene.Go(Rooms + "RightMenu/ServerList/SubPanel/ServerGrid").transform;
        GameObject blocker = scene.Go(Rooms + "RightMenu/FilledSprite (rightmenu)/Room_Blocker");
        Assert.Equal(3, grid.childCount);
        Assert.False(blocker.activeSelf);
        PhotonNetwork.Disconnect();
        scene.Frames(1);
        Assert.True(blocker.activeSelf && grid.Cast<Transform>().All(l => !l.gameObject.activeSelf));
        PhotonNetwork.ConnectUsingSettings("1");
        scene.Frames(2);
        Assert.False(blocker.activeSelf);
        Assert.Equal(new[] { "Scotla Field", "Yukon Field", "Kansas Field" }, grid.Cast<Transform>().Select(l => l.Find("MapNameLabel").GetComponent<UILabel>().text));

        Room bots = PhotonCloud.CreateRoom("bots", Props("Custom Map 1", "Scotla Field", NetRoomState.InMatch), Lobby, 8, "Di", "Ed");
        bots.customProperties["BotCount"] = 3;
        Room sunset = PhotonCloud.CreateRoom("sunset", Props("field1_Sunset", "Kansas Field", NetRoomState.GameStartCountdown), Lobby, 8, "Fay");
        scene.Frames(3);
        string[] Lines()
        {
            return grid.Cast<Transform>().Where(l => l.GetComponentInChildren<JoinButton>() != null)
                .Select(l => string.Join("|", new[] { "MapNameLabel", "MaxPlayersLabel", "LevelRangeLabel" }.Select(n => l.Find(n).GetComponent<UILabel>().text))).ToArray();
        }
        Assert.Equal(new[] { "Scotla Field|5/8|Day", "Kansas Field|1/8|Sunset" }, Lines());

        PhotonCloud.RemovePlayer(Get<System.Collections.Generic.List<PhotonPlayer>>(sunset, "players")[0]);
        scene.Frames(3);
        Assert.Equal(new[] { "Scotla Field|5/8|Day" }, Lines());
    }
}
