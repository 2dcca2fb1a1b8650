// Test helper: the objects of the start menu scene that LoginMenuHUD, MainMenuHUD, HUDScript and
// GameManagerScript find by name and path, with the components they read, joined as the scene joins
// them (Awake and Start run when the scene is switched on).
using System;
using System.Linq;
using UnityEngine;
using WebServices;

public class MenuScene
{
    /// <summary>
    /// An already-installed GameServer is reused, so accounts added before Build stay visible to
    /// the menus.
    /// </summary>
    public GameServer server;
    /// <summary>
    /// root is the MainMenu object; anchor is its Camera/Anchor child, where every panel path
    /// starts.
    /// </summary>
    public GameObject root, anchor;
    public HUDScript hud;
    public LoginMenuHUD login;
    public MainMenuHUD mainMenu;

    /// <summary>A component at a path under a root, making the objects on the way.</summary>
    public static T At<T>(GameObject root, string path) where T : Component
    {
        Transform t = root.transform;
        foreach (string part in path.Split('/'))
        {
            Transform next = t.Find(part);
            if (next == null)
            {
                next = new GameObject(part).transform;
                next.parent = t;
            }
            t = next;
        }
        return t.GetComponent<T>() ?? t.gameObject.AddComponent<T>();
    }

    /// <summary>
    /// Paths here start at the anchor, so "LoginMenuPanel" ends up under MainMenu/Camera/Anchor.
    /// </summary>
    public T At<T>(string path) where T : Component { return At<T>(anchor, path); }

    /// <summary>The persistent coordinator and game manager, then the start menu level loaded with its objects.</summary>
    public static MenuScene Build(Action<MenuScene> beforeStart = null)
    {
        var scene = new MenuScene { server = (GameServer)EngineHost.Web?.Target ?? GameServer.Install() };
        // The coordinator and the game manager are made only once, so a later Build keeps the ones
        // already there.
        if (GameObject.Find("FPSCoordinator") == null)
        {
            new GameObject("FPSCoordinator", typeof(PhotonView)).AddComponent<FPSCoordinator>();
            new GameObject("GameManager").AddComponent<GameManagerScript>();
        }
        // Dropping an earlier StartMenuScene registration makes the level come from this call's
        // BuildLevel and its beforeStart.
        EngineHost.Levels.RemoveAll(l => l.Key == "StartMenuScene");
        EngineHost.RegisterLevel("StartMenuScene", () => scene.BuildLevel(beforeStart));
        Application.LoadLevel("StartMenuScene");
        // One frame is run so the loaded level is in place when the scene is returned.
        EngineHost.Frame();
        return scene;
    }

    void BuildLevel(Action<MenuScene> beforeStart)
    {
        MenuScene scene = this;
        // Tagged MainCamera so that Camera.main finds it.
        var camera = new GameObject("Main Camera").AddComponent<Camera>();
        camera.tag = "MainCamera";
        new GameObject("GameAnalytics").AddComponent<GameAnalyticsSetup>();
        // Two levels are offered to the menu, each with a display name.
        new GameObject("MenuHelper").AddComponent<MenuHelper>().levels = new[]
        {
            new MenuHelper.Level { name = "field1", nametoDisplay = "Scotla Field" },
            new MenuHelper.Level { name = "factory1", nametoDisplay = "Factory Area" },
        };
        // These levels are registered so the menus can load them.
        foreach (string level in new[] { "ReadyRoom", "fieldeditor", "field1", "Custom Map 1" }) EngineHost.RegisterLevel(level);

        scene.root = new GameObject("MainMenu");
        // Kept inactive while the hierarchy is built, so no menu script wakes before its fields
        // and children exist.
        scene.root.SetActive(false);
        scene.anchor = At<Transform>(scene.root, "Camera/Anchor").gameObject;
        scene.root.transform.Find("Camera").gameObject.AddComponent<Camera>();
        // The login panel's error labels, then the inputs of the guest name, login, register and
        // forgot-password screens.
        foreach (string label in new[] { "PasswordIncorrect", "UsernameIncorrect" })
            scene.At<UILabel>("LoginMenuPanel/BottomLeftAnchor/BasicLogin_Screen/BG_SpriteWithLabels/" + label);
        foreach (string input in new[] { "CenterAnchor/PlayerName_PopUP/Input", "BottomLeftAnchor/BasicLogin_Screen/Name_Input/UsernameInput",
            "BottomLeftAnchor/BasicLogin_Screen/Pass_Input/PassInput", "CenterAnchor/RegisterScreen/Username/UsernameInput",
            "CenterAnchor/RegisterScreen/Password/PasswordInput", "CenterAnchor/RegisterScreen/ConfirmPass/ConfirmPassInput",
            "CenterAnchor/RegisterScreen/EmaildID/EmailIDInput", "CenterAnchor/RegisterScreen/FullName/FullNameInput",
            "CenterAnchor/RegisterScreen/Captcha/CaptchaTextInput", "CenterAnchor/ForgotPassPanel/Email/EmailIDInput",
            "CenterAnchor/ForgotPassPanel/Captcha/CaptchaTextInput" })
            scene.At<UIInput>("LoginMenuPanel/" + input);
        // The guest name OK button sends OnGuestNamePopUP_OK to the login panel.
        UIButtonMessage ok = scene.At<UIButtonMessage>("LoginMenuPanel/CenterAnchor/PlayerName_PopUP/OK");
        ok.gameObject.AddComponent<UIButton>();
        ok.target = scene.anchor.transform.Find("LoginMenuPanel").gameObject;
        ok.functionName = "OnGuestNamePopUP_OK";
        scene.At<UITexture>("LoginMenuPanel/CenterAnchor/RegisterScreen/Captcha/CaptchaTexture");
        scene.At<UITexture>("LoginMenuPanel/CenterAnchor/ForgotPassPanel/Captcha/CaptchaTexture");
        scene.At<UILabel>("LoginMenuPanel/CenterAnchor/PopupPanel/Label");
        scene.At<UIButtonMessage>("LoginMenuPanel/CenterAnchor/PopupPanel/OK");
        scene.At<Transform>("LoginMenuPanel/TopRightAnchor/BackBtn");

        // Shared prefix for the room panel's paths.
        const string rooms = "MainMenuPanel/CenterAnchor/Screens/RoomPanel/";
        foreach (string label in new[] { "TopRightAnchor/Back_Button/Label", "TopLeftPanels/PlayerProgressInfo/Player_Name",
            "TopLeftPanels/PlayerProgressInfo/PlayerLevelLabel", "CenterAnchor/ScreenButtons/Rooms/RoomsBtnLabel",
            "CenterAnchor/ScreenButtons/Character/CharacterBtnLabel", "CenterAnchor/ScreenButtons/Controls/ControlsBtnLabel",
            "CenterAnchor/Screens/RoomPanel/LeftAnchor/LeftMenu/UserInputs/PlayersInput/MaxPlayerLabel",
            "CenterAnchor/Screens/RoomPanel/LeftAnchor/LeftMenu/UserInputs/ScoreInput/ScoreLabel",
            "CenterAnchor/Screens/RoomPanel/LeftAnchor/LeftMenu/UserInputs/TimeInput/TimeLabel",
            "CenterAnchor/Screens/RoomPanel/LeftAnchor/LeftMenu/Labels/NotificationLabel",
            "CenterAnchor/Screens/OptionsMenuScreen/QualityLabel", "CenterAnchor/Screens/OptionsMenuScreen/AALabel" })
            scene.At<UILabel>("MainMenuPanel/" + label);
        foreach (string button in new[] { "Rooms/RoomsBtnBG", "Character/CharacterBtnBG", "Controls/ControlsBtnBG" })
            scene.At<UISprite>("MainMenuPanel/CenterAnchor/ScreenButtons/" + button);
        scene.At<UIInput>("MainMenuPanel/TopLeftPanels/PlayerProgressInfo/MottoInput");
        scene.At<UIInput>(rooms + "CenterAnchor/ServerName_PopUP/Input");
        scene.At<UIPopupList>(rooms + "LeftAnchor/LeftMenu/Level/MapList");
        scene.At<UIPopupList>(rooms + "LeftAnchor/LeftMenu/MapName/CustomMapList");
        scene.At<Transform>(rooms + "LeftAnchor/LeftMenu/Buttons/Add New Map");
        foreach (string panel in new[] { "ChangePassPanel", "ErrorPopupPanel", "ColorPickerPanel", "ControlScreen", "OptionsMenuScreen/ChangePassBtn" })
            scene.At<Transform>("MainMenuPanel/CenterAnchor/Screens/" + panel);
        scene.At<UISlicedSprite>("MainMenuPanel/CenterAnchor/Screens/CharacterCustomScreen/BottomLeftPanel/ColorPickButton/ColorPickSprite");
        foreach (string input in new[] { "OldPassInput", "NewPassInput", "ConfirmNewPassInput" }) scene.At<UIInput>("MainMenuPanel/CenterAnchor/Screens/ChangePassPanel/" + input);
        scene.At<UILabel>("MainMenuPanel/CenterAnchor/Screens/ErrorPopupPanel/Label");
        scene.At<UIButtonMessage>("MainMenuPanel/CenterAnchor/Screens/ErrorPopupPanel/OK");
        scene.At<UIGrid>("MainMenuPanel/CenterAnchor/Screens/ColorPickerPanel/ColorPickerGrid");
        scene.At<UIGrid>(rooms + "RightMenu/ServerList/SubPanel/ServerGrid");
        scene.At<Transform>(rooms + "RightMenu/FilledSprite (rightmenu)/Room_Blocker");
        scene.At<UIFilledSprite>("LoadingPanel/LoaderProgress");
        scene.At<UILabel>("LoadingPanel/DownloadLabel");
        scene.At<UISprite>("LoadingPanel/ImageFile");
        scene.At<UILabel>("ServerErrorPanel/Error_Label");
        foreach (string panel in new[] { "LoaderPanel", "VersionFailedPanel", "BackGroundPanel/ScaleObject" }) scene.At<Transform>(panel);

        scene.login = scene.At<LoginMenuHUD>("LoginMenuPanel");
        // Two short clips of 4410 samples at 44100 Hz, 0.1 s each; the first is named login, the
        // second fail.
        scene.login.logInSounds = new[] { AudioClip.Create("login", 4410, 1, 44100, false, false), AudioClip.Create("fail", 4410, 1, 44100, false, false) };
        scene.mainMenu = scene.At<MainMenuHUD>("MainMenuPanel");
        // The paintball prefab carries a sliced sprite on a Sprite child.
        scene.mainMenu.paintballObject = EngineHost.Prefab("Paintball", b => At<UISlicedSprite>(b, "Sprite"));
        scene.mainMenu.paintballColors = new[] { Color.red, Color.green, Color.blue };
        // These fields are non-public, so they are set by reflection: costumeObject,
        // costumeMaterials and likewise for helmet and mask, each with four materials named after
        // the part, e.g. helmet0 to helmet3.
        foreach (string part in new[] { "costume", "helmet", "mask" })
        {
            Set(scene.mainMenu, part + "Object", new GameObject(part, typeof(MeshRenderer)));
            Set(scene.mainMenu, part + "Materials", Enumerable.Range(0, 4).Select(i => new Material((Shader)null) { name = part + i }).ToArray());
        }
        // The room browser sits on the main menu panel; its line prefabs carry the labels and join
        // buttons it fills.
        var browser = scene.anchor.transform.Find("MainMenuPanel").gameObject.AddComponent<MainMenuServerSetup>();
        browser.newRoomLinePrefab = EngineHost.Prefab("RoomLine", line =>
        {
            foreach (string label in new[] { "MapNameLabel", "MaxPlayersLabel", "LevelRangeLabel" }) At<UILabel>(line, label);
            At<JoinButton>(line, "Join Button");
        });
        browser.newFakeRoomLinePrefab = EngineHost.Prefab("FakeRoomLine", line =>
        {
            foreach (string label in new[] { "MapNameLabel", "MaxPlayersLabel", "LevelRangeLabel" }) At<UILabel>(line, label);
            // The fake line's button calls FakeRoomClick.
            At<UIButtonMessage>(line, "JoinButton").functionName = "FakeRoomClick";
        });
        // The menu screens, found under Screens, in this order.
        scene.mainMenu.mainMenuScreens = new[] { "ControlScreen", "CharacterCustomScreen", "RoomPanel", "OptionsMenuScreen" }
            .Select(s => scene.anchor.transform.Find("MainMenuPanel/CenterAnchor/Screens/" + s).gameObject).ToList();
        scene.hud = scene.root.AddComponent<HUDScript>();
        // The HUD's panels, found by name under the anchor, in this order.
        scene.hud.panels = new[] { "LoginMenuPanel", "MainMenuPanel", "BackGroundPanel", "LoaderPanel", "LoadingPanel", "VersionFailedPanel", "ServerErrorPanel" }
            .Select(p => scene.anchor.transform.Find(p).gameObject).ToList();
        // beforeStart can adjust the objects while everything is still inactive.
        if (beforeStart != null) beforeStart(scene);
        scene.root.SetActive(true);
    }

    /// <summary>
    /// Runs the given number of engine frames.
    /// </summary>
    public void Frames(int count) { for (int i = 0; i < count; i++) EngineHost.Frame(); }

    static void Set(object target, string field, object value)
    {
        // GetField returns null for a name that is not a non-public instance field, and the call
        // then throws.
        target.GetType().GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).SetValue(target, value);
    }

    /// <summary>Logs in through the login panel with a name and password.</summary>
    public MenuScene LogIn(string name, string password)
    {
        // Three frames let the login panel start before its inputs are filled.
        Frames(3);
        Input("BottomLeftAnchor/BasicLogin_Screen/Name_Input/UsernameInput").value = name;
        Input("BottomLeftAnchor/BasicLogin_Screen/Pass_Input/PassInput").value = password;
        // The click goes to the login panel's handler, and 40 frames run so whatever it starts can
        // finish before the caller checks the result.
        login.SendMessage("OnLogIn_Click");
        Frames(40);
        return this;
    }

    public GameObject Go(string path) { return anchor.transform.Find(path).gameObject; }

    public string Text(string path) { return anchor.transform.Find(path).GetComponent<UILabel>().text; }
    /// <summary>
    /// Paths here are relative to LoginMenuPanel, unlike Go and Text, which start at the anchor.
    /// </summary>
    public UIInput Input(string path) { return anchor.transform.Find("LoginMenuPanel/" + path).GetComponent<UIInput>(); }
}
