// Test helper: the older menu scene that MainMenuManager finds by name and path, with the NGUI components it
// reads, as the level "LoginMenu" (so the game's own reload builds it again). The FPSCoordinator persists from
// before the level, as it does in the game.
using System.Reflection;
using UnityEngine;
using WebServices;

public class MainMenuManagerScene
{
    public GameServer server;
    public GameObject root;
    public MainMenuManager manager;

    public T At<T>(string path) where T : Component { return MenuScene.At<T>(root, path); }
    public GameObject Go(string path) { return At<Transform>(path).gameObject; }

    /// <summary>Forgets the profile singleton of an earlier test; the level is loaded, Start runs on the next frame.</summary>
    public static MainMenuManagerScene Build()
    {
        typeof(PlayerStatistics).GetField("m_instance", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
        var scene = new MainMenuManagerScene { server = GameServer.Install() };
        EngineHost.Resources["Loader"] = EngineHost.Prefab("Loader");
        new GameObject("FPSCoordinator", typeof(PhotonView)).AddComponent<FPSCoordinator>();
        EngineHost.RegisterLevel("LoginMenu", scene.BuildLevel);
        Application.LoadLevel("LoginMenu");
        EngineHost.Frame();
        return scene;
    }

    void BuildLevel()
    {
        var camera = new GameObject("Main Camera").AddComponent<Camera>();
        camera.tag = "MainCamera";
        new GameObject("GameAnalytics").AddComponent<GameAnalyticsSetup>();
        new GameObject("MenuHelper").AddComponent<MenuHelper>().levels = new[]
        {
            new MenuHelper.Level { name = "factoryDAY", nametoDisplay = "Scotla Field" },
            new MenuHelper.Level { name = "Custom Map 1", nametoDisplay = "Custom Map" },
        };
        root = new GameObject("MainMenu with NGUI");
        foreach (string label in new[] { "MainMenuPanel/TopRightAnchor/LogOut/Label", "MainMenuPanel/TopLeftAnchor/Player Name",
            "MainMenuPanel/TopLeftAnchor/MottoLabel", "MainMenuPanel/TopLeftAnchor/PlayerLevelLabel", "MainMenuPanel/TopLeftAnchor/ProgressBar_Label",
            "MainMenuPanel/RoomPanel/NotificationLabel", "MainMenuPanel/RoomPanel/ScoreLabel", "MainMenuPanel/RoomPanel/PlayerLabel",
            "MainMenuPanel/RoomPanel/TimeLabel", "MainMenuPanel/OptionsMenuPanel/QualityLabel", "MainMenuPanel/OptionsMenuPanel/AALabel",
            "LoginMenuPanel/TopRightAnchor/VersionLabel", "LoginMenuPanel/UsernameIncorrect", "LoginMenuPanel/PasswordIncorrect",
            "LoadingPanel/DownloadLabel", "LogOutLabel", "UsernamePopup/UsernameInUse" })
            At<UILabel>(label);
        foreach (string panel in new[] { "MainMenuPanel/RoomPanel/Loader", "MainMenuPanel/RoomPanel/CustomMapElement", "MainMenuPanel/ControlPanel",
            "MainMenuPanel/CharacterCustomPanel", "MainMenuPanel/ColorPickerPanel", "MainMenuPanel/Battle Mode Label",
            "MainMenuPanel/Sport Mode Label", "MainMenuPanel/SportModeWarning", "QuitButtonPannel", "QuitLabelPanel", "VersionFailedPanel",
            "GameFinishedPopup", "InputPopup/Input" })
            Go(panel);
        At<UIGrid>("MainMenuPanel/RoomPanel/ServerGrid");
        At<UIPopupList>("MainMenuPanel/RoomPanel/Maplist").selection = "Scotla Field";
        At<UIPopupList>("MainMenuPanel/RoomPanel/CustomMapList");
        At<UIPopupList>("MainMenuPanel/RoomPanel/GameTypeList");
        At<UIFilledSprite>("MainMenuPanel/TopLeftAnchor/ProgressBar_Foreground");
        At<UIFilledSprite>("LoadingPanel/LoaderProgress");
        At<UISprite>("LoadingPanel/ImageFile");
        At<UISprite>("EuropeCheckmark").color = Color.clear;
        At<UISprite>("backGroundSprite").gameObject.AddComponent<TweenColor>();
        At<UIInput>("LoginMenuPanel/UsernameInput");
        At<UIInput>("LoginMenuPanel/PassInput");
        At<UIInput>("UsernamePopup/UserNameInput");
        foreach (string input in new[] { "UsernameRegisterInput", "PassRegisterInput", "EmailIDInput", "FullNameInput", "CaptchaTextInput" })
            At<UIInput>("LoginMenuPanel/RegisterPanel/CenterAnchor/" + input);
        At<UITexture>("LoginMenuPanel/RegisterPanel/CenterAnchor/CaptchaTexture");
        At<UILabel>("LoginMenuPanel/RegisterPanel/RegisterPopupPanel/Label");

        var go = new GameObject("MainMenuManager");
        go.AddComponent<AudioSource>();
        manager = go.AddComponent<MainMenuManager>();
        manager.allPanels = new[] { Go("MainMenuPanel"), Go("LoginMenuPanel"), Go("QuitButtonPannel"), Go("LoadingPanel") };
        manager.scaleObject = Go("ScaleObject").transform;
        var fields = new[] { "m_registerPanel", "LoginMenuPanel/RegisterPanel", "gameFinishedPopupPanel", "GameFinishedPopup",
            "inputPopupPanel", "InputPopup", "usernameInputPopupPanel", "UsernamePopup" };
        for (int i = 0; i < fields.Length; i += 2)
            typeof(MainMenuManager).GetField(fields[i], BindingFlags.Instance | BindingFlags.NonPublic).SetValue(manager, Go(fields[i + 1]));
        typeof(MainMenuManager).GetField("customMapElements", BindingFlags.Instance | BindingFlags.NonPublic)
            .SetValue(manager, new[] { Go("MainMenuPanel/RoomPanel/CustomMapElement") });
        At<UILabel>("UsernamePopup/UsernameInUse").alpha = 0f;
        At<UIInput>("LoginMenuPanel/PassInput").eventReceiver = go;
        At<UIInput>("LoginMenuPanel/PassInput").functionName = "OnSubmitPassword";
    }

    public UIInput Field(string path) { return At<UIInput>(path); }
    public string Label(string path) { return At<UILabel>(path).text; }
}
