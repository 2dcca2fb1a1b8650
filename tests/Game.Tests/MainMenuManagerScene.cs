// Test helper: the older menu scene that MainMenuManager finds by name and path, with the NGUI components it
// reads, as the level "LoginMenu" (so the game's own reload builds it again). The FPSCoordinator persists from
// before the level, as it does in the game.
using System.Linq;
using System.Reflection;
using UnityEngine;
using WebServices;

public class MainMenuManagerScene
{
    /// <summary>
    /// The fake web server installed by Build, which the tests use to add accounts and read
    /// requests.
    /// </summary>
    public GameServer server;
    /// <summary>
    /// Root of the "MainMenu with NGUI" tree. Every path given to At, Go, Field and Label is
    /// resolved under it.
    /// </summary>
    public GameObject root;
    public MainMenuManager manager;

    /// <summary>
    /// BuildLevel calls this and Go only for their effect, so it relies on MenuScene.At to provide
    /// the object and component at the path.
    /// </summary>
    public T At<T>(string path) where T : Component { return MenuScene.At<T>(root, path); }
    public GameObject Go(string path) { return At<Transform>(path).gameObject; }

    /// <summary>Forgets the profile singleton of an earlier test; the level is loaded, Start runs on the next frame.</summary>
    public static MainMenuManagerScene Build()
    {
        // If PlayerStatistics renames m_instance, GetField returns null and this line throws.
        typeof(PlayerStatistics).GetField("m_instance", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
        var scene = new MainMenuManagerScene { server = GameServer.Install() };
        // Makes a "Loader" resource available before the level is built.
        EngineHost.Resources["Loader"] = EngineHost.Prefab("Loader");
        // Created before LoadLevel, so it lives outside the level's objects. The PhotonView is
        // added with the object, before the coordinator component.
        new GameObject("FPSCoordinator", typeof(PhotonView)).AddComponent<FPSCoordinator>();
        new GameObject("GameManager").AddComponent<GameManagerScript>();
        // The builder must be registered before LoadLevel names "LoginMenu". The single Frame then
        // lets the load run.
        EngineHost.RegisterLevel("LoginMenu", scene.BuildLevel);
        Application.LoadLevel("LoginMenu");
        EngineHost.Frame();
        return scene;
    }

    /// <summary>
    /// Creates the camera, analytics setup, level list and NGUI tree first. The manager is added
    /// afterwards, so the objects it finds by name and path already exist.
    /// </summary>
    void BuildLevel()
    {
        var camera = new GameObject("Main Camera").AddComponent<Camera>();
        camera.tag = "MainCamera";
        new GameObject("GameAnalytics").AddComponent<GameAnalyticsSetup>();
        // "factoryDAY" shows as "Scotla Field". The tests expect that display name both in the map
        // list and as a room's RoomLevelName. "Custom Map" is the entry that brings up the custom
        // map controls.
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
        // The map list starts on the first level's display name.
        At<UIPopupList>("MainMenuPanel/RoomPanel/Maplist").selection = "Scotla Field";
        At<UIPopupList>("MainMenuPanel/RoomPanel/CustomMapList");
        At<UIPopupList>("MainMenuPanel/RoomPanel/GameTypeList");
        At<UIFilledSprite>("MainMenuPanel/TopLeftAnchor/ProgressBar_Foreground");
        At<UIFilledSprite>("LoadingPanel/LoaderProgress");
        At<UISprite>("LoadingPanel/ImageFile");
        // Starts clear. The Facebook test expects it to turn white after that login.
        At<UISprite>("EuropeCheckmark").color = Color.clear;
        At<UISprite>("backGroundSprite").gameObject.AddComponent<TweenColor>();
        At<UIInput>("LoginMenuPanel/UsernameInput");
        At<UIInput>("LoginMenuPanel/PassInput");
        At<UIInput>("UsernamePopup/UserNameInput");
        foreach (string input in new[] { "UsernameRegisterInput", "PassRegisterInput", "EmailIDInput", "FullNameInput", "CaptchaTextInput" })
            At<UIInput>("LoginMenuPanel/RegisterPanel/CenterAnchor/" + input);
        At<UITexture>("LoginMenuPanel/RegisterPanel/CenterAnchor/CaptchaTexture");
        At<UILabel>("LoginMenuPanel/RegisterPanel/RegisterPopupPanel/Label");
        foreach (string tab in new[] { "Rooms", "Character", "Controls" })
        { At<UISprite>("MainMenuPanel/Tabs/" + tab + "BtnBG"); At<UILabel>("MainMenuPanel/Tabs/" + tab + "BtnLabel"); }
        At<UISlicedSprite>("MainMenuPanel/CharacterCustomPanel/ColorPickSprite");
        At<UIGrid>("MainMenuPanel/ColorPickerPanel/ColorPickerGrid");
        foreach (string part in new[] { "Costume", "Helmet", "Mask" }) At<MeshRenderer>("MainMenuPanel/CharacterCustomPanel/Player/" + part);
        At<UISlicedSprite>("InputPopup/Ok/Background");
        At<UILabel>("InputPopup/Ok/Label");
        At<BoxCollider>("InputPopup/Ok");

        var go = new GameObject("MainMenuManager");
        go.AddComponent<AudioSource>();
        manager = go.AddComponent<MainMenuManager>();
        // The top-level panels that the manager switches between.
        manager.allPanels = new[] { Go("MainMenuPanel"), Go("LoginMenuPanel"), Go("QuitButtonPannel"), Go("LoadingPanel") };
        manager.scaleObject = Go("ScaleObject").transform;
        // The colour picker test expects one swatch for each colour, in this order.
        manager.paintballColors = new[] { Color.red, Color.green, Color.blue };
        manager.paintballObject = EngineHost.Prefab("PaintBall", ball => MenuScene.At<UISlicedSprite>(ball, "Sprite"));
        // Entries come in pairs: a private field name, then the path of the object assigned to it.
        // The loop below steps by two.
        var fields = new[] { "m_registerPanel", "LoginMenuPanel/RegisterPanel", "gameFinishedPopupPanel", "GameFinishedPopup",
            "inputPopupPanel", "InputPopup", "usernameInputPopupPanel", "UsernamePopup", "costumeObject", "MainMenuPanel/CharacterCustomPanel/Player/Costume",
            "helmetObject", "MainMenuPanel/CharacterCustomPanel/Player/Helmet", "maskObject", "MainMenuPanel/CharacterCustomPanel/Player/Mask" };
        for (int i = 0; i < fields.Length; i += 2) SetField(fields[i], Go(fields[i + 1]));
        SetField("customMapElements", new[] { Go("MainMenuPanel/RoomPanel/CustomMapElement") });
        // Fields are named in lowercase, such as costumeMaterials, and each gets four materials
        // numbered 0 to 3.
        foreach (string part in new[] { "Costume", "Helmet", "Mask" })   // materials named "Helmet 2", ...
            SetField(part.ToLower() + "Materials", new[] { 0, 1, 2, 3 }.Select(i => new Material((Shader)null) { name = part + " " + i }).ToArray());
        // Wired to the manager so that Submit on these inputs sends OnSubmitMotto and
        // OnSubmitPassword, the same as the UI does.
        At<UIInput>("MainMenuPanel/TopLeftAnchor/MottoInput").eventReceiver = go;
        At<UIInput>("MainMenuPanel/TopLeftAnchor/MottoInput").functionName = "OnSubmitMotto";
        // Starts invisible, so the Facebook test can detect the "in use" warning by its alpha
        // rising above zero.
        At<UILabel>("UsernamePopup/UsernameInUse").alpha = 0f;
        At<UIInput>("LoginMenuPanel/PassInput").eventReceiver = go;
        At<UIInput>("LoginMenuPanel/PassInput").functionName = "OnSubmitPassword";
    }

    /// <summary>
    /// Throws if MainMenuManager has no private instance field with that name, because GetField
    /// then returns null.
    /// </summary>
    void SetField(string name, object value) { typeof(MainMenuManager).GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(manager, value); }

    public UIInput Field(string path) { return At<UIInput>(path); }
    public string Label(string path) { return At<UILabel>(path).text; }
}
