/*
 * Runs the main menu scene: it finds and caches its NGUI widgets, shows the login, room or level
 * panel, and checks the build version with a web server. Username and password login, demo login
 * and Facebook login each end in BattleModeClick. BattleModeClick shows the room panel, fills the
 * player's level display from PlayerStatistics and connects to Photon. Creating or joining a room
 * broadcasts a Messenger event, or calls PhotonNetwork.JoinRoom, directly. In the web player it
 * first downloads the level's asset bundle through AssetBundleManager. Shared fields such as
 * loader, fbLogin, cacheDownloadStarted, newRoomSettings and myCustomMapList carry state between
 * the coroutines and the per-frame updates.
 */
using UnityEngine;
using System;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using UniShare;

/// <summary>
/// Start must run before any click handler, because every cached panel, label and input below is
/// null until Start's lookups fill it.
/// </summary>
public class MainMenuManager : MonoBehaviour {

    public GameObject white_Sprite;
    private MenuHelper MenuHelper;
    /// <summary>
    /// Scene-assigned panel roots that MainMenuSetup, CheckVersion and ShowQuitPanel hide all at
    /// once. Index 0 must contain "RoomPanel/Loader", and index 1 is the parent for the spinner
    /// that StartLoader creates.
    /// </summary>
    public GameObject[] allPanels;
    private GameObject loginMenuPanel;
    private GameObject roomMenuPanel;
    private GameObject controlMenuPanel;
    private GameObject mainMenuPanel;
    private GameObject characterMenuPanel;
    private GameObject optionsMenuPanel;
    private GameObject loadingPanel;
    private GameObject quitButtonPanel;
    private GameObject quitLabelPanel;
    private UISprite backGroundSprite;
    private GameObject battleLabel;
    private GameObject sportLabel;
    private UILabel qualityLabel;
    private UILabel antiAliasingLabel;
    private UILabel playerNameLabel;
    private UILabel timeLabel;
    private AudioSource introMusic;
    /// <summary>
    /// Once true, Update lowers the intro volume by 0.06 per second, so a full volume of 1.0
    /// reaches silence in about 16.7 seconds; nothing in this class sets it back to false.
    /// </summary>
    private bool fadeMusic;
    private GameObject sportModeWarning;
    private GameObject versionFailedPanel;
    private UIInput usernameInput;
    private UIInput passwordInput;
    private GameObject usernameWarning;
    private GameObject passwordWarning;
    private UIPopupList levelInput;
    // CUSTOM MAP
    private UIPopupList mapNameInput;
    //CUSTOM MAP
    [SerializeField]
    private Material[] costumeMaterials;
    [SerializeField]
    private GameObject costumeObject;
    [SerializeField]
    private Material[] helmetMaterials;
    [SerializeField]
    private GameObject helmetObject;
    [SerializeField]
    private Material[] maskMaterials;
    [SerializeField]
    private GameObject maskObject;
    private UILabel playersLabel;
    private UILabel scoreLabel;
    private UIPopupList gameTypeList;
    /// <summary>
    /// Net version copied from FPSCoordinator in Start and posted by CheckVersion.
    /// </summary>
    private string version;
    public AudioClip loginFailClip;
    public AudioClip loginSuccessClip;
    public Transform backgroundAnimation;
    public Transform scaleObject;
    public Color[] paintballColors;
    private Color selectedColor;
    public GameObject paintballObject;
    private GameObject colorPickerPanel;
    private UIFilledSprite userLevelBar;
    private UILabel userLevelText;
    private GameObject lastActivePanel;
    private GameObject loadingStatus;
    private GameObject loadingFilledSprite;
    private UILabel notificationLabel;
    private GameObject loadingImage;
    private WWW bundleWWW;
    /// <summary>
    /// Set by LoadCurrentLevel when a bundle must be downloaded, and cleared by MainMenuSetup and
    /// CancelDownloading. While it is true, Update mirrors the download progress, and
    /// LoadCurrentLevel joins a room only if it is still true.
    /// </summary>
    private bool cacheDownloadStarted = false;
    /// <summary>
    /// Room settings built by FakeRoomClick and kept so that LoadCurrentLevel can create the room
    /// once the bundle has downloaded; CancelDownloading nulls it so no room follows.
    /// </summary>
    private CreateNewRoomSettings newRoomSettings;
    private UILabel versionLabel;
    private GameAnalyticsSetup gameAnalyticsScript;
    private GameObject mainMenu;

    // CUSTOM MAP
    [SerializeField]
    GameObject[] customMapElements;
    /// <summary>
    /// Filled by the callback passed to CustomMapEditor.GetMapNames, then copied into the custom
    /// map popup list.
    /// </summary>
    private System.Collections.ArrayList myCustomMapList;
    // CUSTOM MAP

    private bool checkPingOnce;

    [SerializeField]
    GameObject gameFinishedPopupPanel;

    [SerializeField]
    GameObject inputPopupPanel;

    [SerializeField]
    GameObject usernameInputPopupPanel;

    /// <summary>
    /// Captcha key returned by the server in DownloadCaptcha; RegisterUser posts it back with the
    /// typed captcha text.
    /// </summary>
    private string m_randomParam = string.Empty;

    enum Server
    {
        America,
        Europe,
        Asia,
        Backup
    }

    /// <summary>
    /// Only Europe is ever assigned in this class, so the Europe-only branches in BattleModeClick
    /// and OnDisconnectedFromPhoton are the ones that run.
    /// </summary>
    Server selectedServer = Server.Europe;

    /// <summary>
    /// Remaining login tries. LoginFailed lowers it on each rejected username or password, and
    /// LoginClick and OnSubmitPassword stop sending requests at zero.
    /// </summary>
    int loginAttempts = 10;
    [SerializeField]
    private string appID = "YOUR_FACEBOOK_APP_ID";

    [SerializeField]
    TextAsset FBjavascriptfile;
    private string acessToken;
    /// <summary>
    /// True while the session came from Facebook; OpenPanel reads it to also log out through the
    /// page script.
    /// </summary>
    private bool fbLogin;

    private UILabel[] pingLabels = new UILabel[3];
    private UILabel[] noOfPlayers = new UILabel[3];
    GameObject loaderGO;
    private string unique_user_id;
    public UILabel logOutButton;


    // Register User HTTP ...
    [SerializeField]
    GameObject m_registerPanel;
    private string versionResult;
    /// <summary>
    /// Spinner instance made by StartLoader and removed by DestroyLoader; at most one exists
    /// because StartLoader checks for an existing clone first.
    /// </summary>
    private GameObject loader = null;

    //Player ID
    private string userID;
    private bool colorsCreated = false;
    /// <summary>
    /// Room defaults and the values the plus and minus handlers step. maxPlayers stays within 4 to
    /// 16, scoreLimit within 100 to 500 in steps of 50, and timeLimitInput (seconds) within 240 to
    /// 960 in steps of 120.
    /// </summary>
    int respawnWait;
    int maxPlayers = 8;
    int scoreLimit = 100;
    int timeLimitInput = 480;
    float timeLimit = 480;
    string pickedLevel = "Free 4 All";

    bool onlyOnce;
    UIGrid serverGrid;
    GameObject serverGridGO;

    // CUSTOM MAP
    string m_MapName = string.Empty;
    // CUSTOM MAP

    List<GameObject> createdRooms = new List<GameObject>();
    List<GameObject> fakeRooms = new List<GameObject>();

    public GameObject roomLine;
    public GameObject fakeRoomLine;
    public RoomInfo[] lastRoomList;

    /// <summary>
    /// Numeric user id from LoginFB, kept for GoToServerMenuPanel when a new Facebook user must
    /// pick a name.
    /// </summary>
    int registeredUserId;

    private static Dictionary<string, int> fb;

    void Start ()
	{
        // GameObject.Find returns only active objects, so these lookups must all run before
        // MainMenuSetup deactivates the panels further down.
        mainMenu = GameObject.Find("MainMenu with NGUI");

        loginMenuPanel = GameObject.Find("LoginMenuPanel");
        roomMenuPanel = GameObject.Find("RoomPanel");
        controlMenuPanel = GameObject.Find("ControlPanel");
        mainMenuPanel = GameObject.Find("MainMenuPanel");
		// Transform.Find searches by path under the main menu panel and also reaches inactive
		// children, unlike GameObject.Find.
		logOutButton = mainMenuPanel.transform.Find("TopRightAnchor/LogOut/Label").GetComponent<UILabel>();
        loadingPanel = GameObject.Find("LoadingPanel");
        backGroundSprite = GameObject.Find("backGroundSprite").GetComponent<UISprite>();
        battleLabel = GameObject.Find("Battle Mode Label");
        sportLabel = GameObject.Find("Sport Mode Label");
        serverGridGO = GameObject.Find("ServerGrid");
        characterMenuPanel = GameObject.Find("CharacterCustomPanel");
        optionsMenuPanel = GameObject.Find("OptionsMenuPanel");
        quitButtonPanel = GameObject.Find("QuitButtonPannel");
        quitLabelPanel = GameObject.Find("QuitLabelPanel");
        serverGrid = GameObject.Find("ServerGrid").GetComponent<UIGrid>();
        scoreLabel = GameObject.Find("ScoreLabel").GetComponent<UILabel>();
        playersLabel = GameObject.Find("PlayerLabel").GetComponent<UILabel>();
        qualityLabel = GameObject.Find("QualityLabel").GetComponent<UILabel>();
        antiAliasingLabel = GameObject.Find("AALabel").GetComponent<UILabel>();
        levelInput = GameObject.Find("Maplist").GetComponent<UIPopupList>();
        mapNameInput = GameObject.Find("CustomMapList").GetComponent<UIPopupList>();
        MenuHelper = GameObject.Find("MenuHelper").GetComponent<MenuHelper>();
        gameTypeList = GameObject.Find("GameTypeList").GetComponent<UIPopupList>();
        playerNameLabel = GameObject.Find("Player Name").GetComponent<UILabel>();
        timeLabel = GameObject.Find("TimeLabel").GetComponent<UILabel>();
        sportModeWarning = GameObject.Find("SportModeWarning");
        versionFailedPanel = GameObject.Find("VersionFailedPanel");
        usernameInput = GameObject.Find("UsernameInput").GetComponent<UIInput>();
        passwordInput = GameObject.Find("PassInput").GetComponent<UIInput>();
        usernameWarning = GameObject.Find("UsernameIncorrect");
        passwordWarning = GameObject.Find("PasswordIncorrect");
        introMusic = GetComponent<AudioSource>();
        version = FPSCoordinator.instance.m_currentNetVersion;
        colorPickerPanel = GameObject.Find("ColorPickerPanel");
        notificationLabel = GameObject.Find("NotificationLabel").GetComponent<UILabel>();
        versionLabel = GameObject.Find("LoginMenuPanel").transform.FindChild("TopRightAnchor").transform.FindChild("VersionLabel").GetComponent<UILabel>();
        versionLabel.text = "Version: " + GameObject.Find("FPSCoordinator").GetComponent<FPSCoordinator>().m_currentNetVersion + "\n09 Jun 2014\n06 : 30 : 12";

		loadingFilledSprite = GameObject.Find("LoaderProgress");
        loadingStatus = GameObject.Find("DownloadLabel");
        loadingImage = GameObject.Find("ImageFile");
        userLevelBar = GameObject.Find("ProgressBar_Foreground").GetComponent<UIFilledSprite>();
        userLevelText = GameObject.Find("ProgressBar_Label").GetComponent<UILabel>();
        // The room-list loader sits inside the first entry of allPanels; BattleModeClick hides it
        // and FakeRoomClick shows it.
        loaderGO = allPanels[0].transform.Find("RoomPanel/Loader").gameObject;
        // When the scene holds more than one FPSCoordinator, this keeps whichever one the array
        // lists first and destroys the game objects of the rest.
        FPSCoordinator[] otherObeservers = FindObjectsOfType(typeof(FPSCoordinator)) as FPSCoordinator[];
        if (otherObeservers.Length > 1)
        {
            for (int i = 1; i < otherObeservers.Length; i++)
            {
                Destroy(otherObeservers[i].gameObject);
            }
        }
        GameObject fpsCoordinator = GameObject.Find("FPSCoordinator");
        // Removes the coordinator's AudioListener so that object adds no listener in this scene.
        Destroy(fpsCoordinator.GetComponent<AudioListener>());

        // Runs after every lookup above, because it deactivates all panels and later code reaches
        // them only through the cached fields.
        MainMenuSetup();		

        checkPingOnce = true;


        Screen.showCursor = true;
        Screen.lockCursor = false;

        gameFinishedPopupPanel.SetActive(false);
        inputPopupPanel.SetActive(false);
        usernameInputPopupPanel.SetActive(false);
        userID = string.Empty;

        gameAnalyticsScript = GameObject.Find("GameAnalytics").GetComponent<GameAnalyticsSetup>();

        fbLogin = false;

        // PlayerPrefs returns an empty string for a missing key, so the device identifier is
        // stored once and then reused; TryDemoClick prefixes it with "dm:" for analytics.
        unique_user_id = PlayerPrefs.GetString("UUID");
        if (unique_user_id.Equals(string.Empty))
        {
            unique_user_id = UnityEngine.SystemInfo.deviceUniqueIdentifier;
            PlayerPrefs.SetString("UUID", unique_user_id);
        }
        // Photon settings are fixed to the Europe cloud here, which matches selectedServer and the
        // address BattleModeClick connects to.
        PhotonNetwork.PhotonServerSettings.AppID = "YOUR_PHOTON_APP_ID";
        PhotonNetwork.PhotonServerSettings.ServerAddress = "app-eu.exitgamescloud.com";
        selectedServer = Server.Europe;

        // A Kongregate session skips the login panel and goes straight in through the demo path.
        if (KongregateScript.isKongrenateLogin)
        {
            gameAnalyticsScript.SetLoginPlatformEvent("Kongregate");
            TryDemoClick();
        }
    }

    /// <summary>
    /// Handles the result of a platform authorization. The loader is removed either way, and only a
    /// success starts the server-side Facebook login with the plugin's token.
    /// </summary>
    void oauthCallback(PlatformType pType, bool success)
    {
        DestroyLoader();
        if (success)
        {
            Debug.Log("success");
            fbLogin = true;
            StartCoroutine(LoginFB(Facebook.instance.GetToken()));
        }
    }

    // CUSTOM MAP
    public void OnMapChange()
    {
        // Three cases. Custom map selected by a registered user shows the custom map widgets.
        // Custom map selected by a demo account hides them and shows a register hint for six
        // seconds. Any other level hides them.
        if (levelInput.selection.Contains("Custom Map") && !PlayerStatistics.instance.demoAccount)
        {
            foreach (GameObject go in customMapElements)
            {
                NGUITools.SetActive(go, true);
            }
        }
        else if (levelInput.selection.Contains("Custom Map"))
        {
            foreach (GameObject go in customMapElements)
            {
                NGUITools.SetActive(go, false);
            }
            notificationLabel.text = "Register To Use Custom Maps";
            // DisableNotification cancels its own repeat, so this clears the hint once after 6
            // seconds and the 100-second period never comes into play.
            InvokeRepeating("DisableNotification", 6f, 100f);
        }
        else
        {
            foreach (GameObject go in customMapElements)
            {
                NGUITools.SetActive(go, false);
            }
        }
    }
    // CUSTOM MAP
	
	
	// Update is called once per frame
	void Update ()
    {
        // Scales by frame time so the fade rate is the same at any frame rate; the volume is
        // clamped by AudioSource and cannot go below zero.
        if (fadeMusic)
            introMusic.volume -= 0.06f * Time.deltaTime;

        if (cacheDownloadStarted)
        {
            // Progress runs from 0 to 1 and feeds both the fill bar and the label; for example,
            // 0.456 gives a half-filled bar and "45.6 %".
            loadingFilledSprite.gameObject.GetComponent<UIFilledSprite>().fillAmount = AssetBundleManager.www.progress;
            loadingStatus.gameObject.GetComponent<UILabel>().text = (AssetBundleManager.www.progress * 100).ToString("F1") + " %";
        }

        // Tab moves keyboard focus from the username field to the password field. The first test
        // is only a null check on the cached login panel, not whether it is showing.
        if (loginMenuPanel && Input.GetKeyDown(KeyCode.Tab) && usernameInput.isSelected)
        {
            Debug.Log("HELLO GOTCHA");
            usernameInput.isSelected = false;
            passwordInput.isSelected = true;
        }
    }

    /// <summary>
    /// Resets the menu to a known state. It loads stats, rebuilds the level list, places the
    /// background, hides every panel and starts the version check. It then opens the panel named by
    /// FPSCoordinator.instance.menuLabelName.
    /// </summary>
    public void MainMenuSetup()
    {
        PlayerStatistics.Init();

        // The list is cleared first so that a repeated call does not duplicate the levels from
        // MenuHelper.
        levelInput.items.Clear();
        foreach (MenuHelper.Level level in MenuHelper.levels)
        {
            levelInput.items.Add(level.nametoDisplay);
        }

        // Distance at which a plane one unit tall exactly fills the camera's vertical field of
        // view: z = 0.5 / tan(fov / 2). With a 60 degree field of view, tan 30° ≈ 0.577, so z ≈
        // 0.866.
        scaleObject.localPosition = new Vector3(0f, 0f, (0.5f / (Mathf.Tan(Camera.main.fieldOfView / 2 * Mathf.Deg2Rad))));

        scaleObject.localEulerAngles = new Vector3(-90f, 0f, 0f);

        loadingFilledSprite.gameObject.GetComponent<UIFilledSprite>().fillAmount = 0f;

        cacheDownloadStarted = false;
        foreach (GameObject panel in allPanels)
        {
            NGUITools.SetActive(panel, false);
        }
        // CheckVersion yields on its request, so this method finishes first; a "false" reply later
        // hides whatever panel the switch below opened.
        StartCoroutine(CheckVersion());

        // With the remember flag set, the stored username and the "Pasword" key are restored into
        // the login fields.
        if (PlayerPrefs.GetString("LoginRemember") == "true")
        {
            usernameInput.text = PlayerPrefs.GetString("Username");
            passwordInput.text = PlayerPrefs.GetString("Pasword");
        }

        // "MainMenu" only runs the background delay, "LevelMenu" goes back to the room list after
        // reloading custom maps, and any other value shows the login panel; the quit button
        // appears only outside the web player and editor.
        switch (FPSCoordinator.instance.menuLabelName)
        {
            case "MainMenu":
                StartCoroutine(DelayLoad());
                break;

            case "LevelMenu":
                StartCoroutine(DelayLevelMenu());
                break;

            default:
                NGUITools.SetActive(loginMenuPanel, true);
                m_registerPanel.SetActive(false);
                if (!Application.isWebPlayer && !Application.isEditor)
                {
                    NGUITools.SetActive(quitButtonPanel, true);
                }
                break;
        }


        NGUITools.SetActive(versionFailedPanel, false);
        backGroundSprite.GetComponent<TweenColor>().enabled = true;
    }

    /// <summary>
    /// Pauses the background colour tween for 1.5 seconds, then hides both mode hover labels and
    /// resumes the tween.
    /// </summary>
    private IEnumerator DelayLoad()
    {
        backGroundSprite.GetComponent<TweenColor>().enabled = false;
        yield return new WaitForSeconds(1.5f);
        NGUITools.SetActive(battleLabel, false);
        NGUITools.SetActive(sportLabel, false);
        backGroundSprite.GetComponent<TweenColor>().enabled = true;
    }

    /// <summary>
    /// Used when returning to the room menu. The cursor stays locked while the custom map names
    /// load and for 8 seconds after the room panel appears.
    /// </summary>
    private IEnumerator DelayLevelMenu()
    {
        Screen.lockCursor = true;
        // CUSTO MAP
        yield return StartCoroutine(CustomMapEditor.GetMapNames(value => {
            this.myCustomMapList = value;
        }));
        // A list with entries selects the first map; an empty list adds a single placeholder entry
        // so the popup never shows a blank selection.
        if (myCustomMapList.Count > 0)
        {
            for (int i = 0; i < myCustomMapList.Count; i++)
            {
                mapNameInput.items.Add((string)myCustomMapList[i]);
            }
            mapNameInput.selection = (string)myCustomMapList[0];
        }
        else
        {
            mapNameInput.items.Add("NO MAP CREATED");
            mapNameInput.selection = "NO MAP CREATED";
        }
        // CUSTO MAP
        BattleModeClick();
        notificationLabel.text = string.Empty;
        yield return StartCoroutine(UnlockCursorAfterYield(8));
    }

    /// <summary>
    /// The parameter hides the class field of the same name, so only the seconds passed in are
    /// used.
    /// </summary>
    IEnumerator UnlockCursorAfterYield(float timeLimit)
    {
        yield return new WaitForSeconds(timeLimit);
        Screen.lockCursor = false;
    }

    /// <summary>
    /// Posts the build version to the version-check script. Only an exact reply of "false" shows
    /// the failure panel and hides every other panel. A network error or any other reply leaves the
    /// menu as it is.
    /// </summary>
    IEnumerator CheckVersion()
    {
        Debug.Log("Checking Version");
        WWWForm form = new WWWForm();
        form.AddField("version", version);

        Hashtable postHeader = new Hashtable();
        // Asks for an uncompressed reply, so the text compared below arrives unencoded.
        postHeader.Add("Accept-Encoding", "identity");
        postHeader.Add("Accept-Language", "en-US,en;q=0.8");

        string url = "http://arena-site.example/versioncheck.php";

        WWW w = new WWW(url, form.data, postHeader);

        yield return w;

        if (w.error == null)
        {
            string versionResult = w.text;
            if (versionResult == "false")
            {
                NGUITools.SetActive(versionFailedPanel, true);
                foreach (GameObject panel in allPanels)
                {
                    NGUITools.SetActive(panel, false);
                }
            }
        }
    }


    /// <summary>
    /// Opens the download page from the version-failed panel.
    /// </summary>
    void VersionFailedClick()
    {
        Application.OpenURL("http://www.arena-site.example/download");
    }

    void BattleModeMouseOver()
    {
        NGUITools.SetActive(battleLabel, true);
    }

    void BattleModeHoverMouseOut()
    {
        NGUITools.SetActive(battleLabel, false);
    }

    void OpenFieldEditor()
    {
        Application.LoadLevel("fieldeditor");
    }

    /// <summary>
    /// BattleMode Click
    /// </summary>
    void BattleModeClick()
    {
        // Shared end point of every login path. It switches to the room panel and fills the
        // player's name, motto and level bar. It then connects to Photon, so the stats must
        // already be loaded by the caller.
        loaderGO.SetActive(false);
        if (selectedServer == Server.Europe)
        {
            NGUITools.SetActive(loginMenuPanel, false);
            NGUITools.SetActive(quitButtonPanel, false);
            NGUITools.SetActive(mainMenuPanel, true);
            NGUITools.SetActive(roomMenuPanel, true);
            NGUITools.SetActive(optionsMenuPanel, false);
            NGUITools.SetActive(controlMenuPanel, false);
            NGUITools.SetActive(characterMenuPanel, false);
            playerNameLabel.text = PhotonNetwork.player.name;
            fadeMusic = true;
            // A demo account has no session to end, so the same button reads "Back"; a Kongregate
            // login hides the button's parent altogether.
            if (PlayerStatistics.instance.demoAccount)
            {
                logOutButton.text = "Back";
            }
            else
            {
                logOutButton.text = "LogOut";
            }
            if (KongregateScript.isKongrenateLogin)
            {
                logOutButton.transform.parent.gameObject.SetActive(false);
            }
            RoomPanelClick();
        }

        // Demo players get fixed placeholder stats instead of values from PlayerStatistics.
        if (PlayerStatistics.instance.demoAccount)
        {
            GameObject.Find("MottoLabel").GetComponent<UILabel>().text = "Enter Motto Here";
            GameObject.Find("PlayerLevelLabel").GetComponent<UILabel>().text = "Level : 0 - DEMO PLAYER";
            userLevelBar.fillAmount = 0f;
            userLevelText.text = "0 %";
        }
        else
        {
            GameObject.Find("MottoLabel").GetComponent<UILabel>().text = PlayerStatistics.instance.motto;
            GameObject.Find("PlayerLevelLabel").GetComponent<UILabel>().text = "Level : " + PlayerStatistics.instance.level + " - " + PlayerStatistics.instance.levelTag;
            userLevelBar.fillAmount = PlayerStatistics.instance.currentLevelPercentage;
            // The percentage is cut to a whole number, not rounded: 0.738 shows a bar 73.8% full
            // and the text "73 %".
            userLevelText.text = string.Empty + (int)(PlayerStatistics.instance.currentLevelPercentage * 100) + " %";
        }

        // Connects with the current net version as the game version, so only clients sharing that
        // version share rooms.
        PhotonNetwork.Connect("app-eu.exitgamescloud.com", 5055, "YOUR_PHOTON_APP_ID", FPSCoordinator.instance.m_currentNetVersion);
    }

    /// <summary>
    /// Plays the server warning tween backward with ease-out.
    /// </summary>
    void ServerTweenFinish()
    {
        TweenColor warning = GameObject.Find("SelectServerWarning").GetComponent<TweenColor>();
        warning.method = UITweener.Method.EaseOut;
        warning.Play(false);
    }

    //=====================================================================================
    //Sport Mode 

    void SportModeMouseOver()
    {
        NGUITools.SetActive(sportLabel, true);
    }

    void SportModeMouseOut()
    {
        NGUITools.SetActive(sportLabel, false);
    }

    void SportModeClick()
    {
        // Sport mode only flashes a warning; it never leaves the menu.
        StartCoroutine(PlayFadeInOutAnim(sportModeWarning));
    }

    void SportTweenFinish()
    {
    }

    //======================================================================================    


    #region Photon Messages

    void OnDisconnectedFromPhoton()
    {
        // Reconnects whenever Photon reports a disconnect and the selected server is Europe, which
        // is the only value ever set.
        if (selectedServer == Server.Europe)
        {
            PhotonNetwork.Connect("app-eu.exitgamescloud.com", 5055, "YOUR_PHOTON_APP_ID", FPSCoordinator.instance.m_currentNetVersion);
        }
    }

    /// <summary>
    /// Switches PlayerStatistics to a demo session, tags analytics with the stored device id, and
    /// enters the room menu. Kongregate logins already sent their own platform event in Start, so
    /// the demo event is skipped for them.
    /// </summary>
    public void TryDemoClick()
    {
        PlayerStatistics.instance.DemoLogin();
        gameAnalyticsScript.SetUserCustomID("dm:" + unique_user_id);
        if (!KongregateScript.isKongrenateLogin)
        {
            gameAnalyticsScript.SetLoginPlatformEvent("Demo");
        }
        BattleModeClick();
        StartCoroutine(TrackTryDemo());
    }
    #endregion

    #region RegisterPart

    /// <summary>
    /// Shows the register form with a spinner while the captcha downloads, and sends a tracking hit
    /// in parallel.
    /// </summary>
    void RegisterClick()
    {
        Debug.Log("in register");
        m_registerPanel.SetActive(true);
        StartLoader();
        StartCoroutine(DownloadCaptcha());
        StartCoroutine(TrackRegister());
    }
    /// <summary>
    /// Two requests in sequence. The first returns a random key, which is stored in m_randomParam.
    /// The second fetches the captcha image named by that key. The key is posted back with the
    /// answer so the server can match the two.
    /// </summary>
    private IEnumerator DownloadCaptcha()
    {
        WWW www = new WWW("http://arena-site.example/webplayer/getcaptcharandom.php");
        yield return www;
        if (www.error == null)
        {
            m_randomParam = www.text;
            WWW image = new WWW("http://arena-site.example/captchaimg/" + m_randomParam + ".png");
            Debug.Log("http://image.captchas.net/?client=YOUR_CAPTCHA_CLIENT&alphabet=abcdefghkmnopqrstuvwxyz&color=000088&random=" + m_randomParam);
            yield return image;
            // The spinner is removed before the texture check, so a missing image still clears it.
            DestroyLoader();
            if (image.texture != null)
            {
                Debug.Log("FOUND IMAGE");
                UITexture tex = m_registerPanel.transform.Find("CenterAnchor/CaptchaTexture").GetComponent<UITexture>();
                if (tex != null)
                {
                    tex.mainTexture = image.texture;
                }
                else
                {
                    Debug.Log("IMAGE NOT FOUND");
                }
            }
        }
    }

    /// <summary>
    /// Checks the fields in order: username, password, email, full name, captcha. The first empty
    /// one shows the same "All fields are required" popup and stops. Only when all five are filled
    /// does the registration request start.
    /// </summary>
    void SubmitClick()
    {
        string username = m_registerPanel.transform.Find("CenterAnchor/UsernameRegisterInput").GetComponent<UIInput>().value;
        if (username != string.Empty)
        {
            string password = m_registerPanel.transform.Find("CenterAnchor/PassRegisterInput").GetComponent<UIInput>().value;
            if (password != string.Empty)
            {
                string email = m_registerPanel.transform.Find("CenterAnchor/EmailIDInput").GetComponent<UIInput>().value;
                if (email != string.Empty)
                {
                    string fullname = m_registerPanel.transform.Find("CenterAnchor/FullNameInput").GetComponent<UIInput>().value;
                    if (fullname != string.Empty)
                    {
                        string captcha = m_registerPanel.transform.Find("CenterAnchor/CaptchaTextInput").GetComponent<UIInput>().value;
                        if (captcha != string.Empty)
                        {
                            StartCoroutine(RegisterUser(username, password, email, fullname, captcha, m_randomParam));
                        }
                        else
                        {
                            ShowRegisterPopupError("All fields are required!!");
                            Debug.Log("Captcha not entered");
                        }
                    }
                    else
                    {
                        ShowRegisterPopupError("All fields are required!!");
                        Debug.Log("FullName not entered");
                    }
                }
                else
                {
                    ShowRegisterPopupError("All fields are required!!");
                    Debug.Log("Email not entered");
                }
            }
            else
            {
                ShowRegisterPopupError("All fields are required!!");
                Debug.Log("Password not entered");
            }
        }
        else
        {
            ShowRegisterPopupError("All fields are required!!");
            Debug.Log("Username not entered");
        }
    }

    /// <summary>
    /// Posts the form together with the captcha key from DownloadCaptcha, and shows the server's
    /// reply in the register popup.
    /// </summary>
    private IEnumerator RegisterUser(string pb_username, string pb_password, string pb_email, string pb_fullname, string pb_captcha, string randomParam)
    {
        WWWForm form = new WWWForm();

        Debug.Log(pb_username);
        form.AddField("username", pb_username);
        form.AddField("pwd", pb_password);
        Debug.Log(pb_email);
        form.AddField("email", pb_email);
        Debug.Log(pb_fullname);
        form.AddField("name", pb_fullname);
        Debug.Log(pb_captcha);
        form.AddField("captchatext", pb_captcha);
        Debug.Log(randomParam);
        form.AddField("random", randomParam);

        WWW www = new WWW("http://arena-site.example/webplayer/register.php", form.data);

        yield return www;
        Debug.Log(www.text);
        // A network error shows "Register Failed". A reply containing "ERROR" loses its first
        // eight characters, so "ERROR : Taken" shows "Taken". Any other reply is shown as it came.
        ShowRegisterPopupError(www.error != null ? "Register Failed" : www.text.Contains("ERROR") ? www.text.Substring(8) : www.text);
    }

    /// <summary>
    /// Reuses one popup for validation and server messages; ClosePopup hides it again.
    /// </summary>
    void ShowRegisterPopupError(string text)
    {
        GameObject errorPopup = m_registerPanel.transform.Find("RegisterPopupPanel").gameObject;
        errorPopup.SetActive(true);
        errorPopup.transform.Find("Label").GetComponent<UILabel>().text = text;
    }

    #endregion


    /// <summary>
    /// Desktop players and the editor open the reset page in the browser, and the web player opens
    /// it through page script; other platforms do nothing.
    /// </summary>
    void ForgotPasswordClick()
    {
        if (Application.platform == RuntimePlatform.WindowsPlayer || Application.platform == RuntimePlatform.OSXPlayer || Application.isEditor)
        {
            Application.OpenURL("http://www.arena-site.example/my-account?view=reset");
        }
        else if (Application.isWebPlayer)
        {
            Application.ExternalEval("window.open('http://www.arena-site.example/my-account?view=reset', 'Forgot Password')");
        }
    }

    /// <summary>
    /// Sends the typed password while tries remain; at exactly zero it shows the limit message
    /// instead.
    /// </summary>
    public void LoginClick()
    {
        if (loginAttempts > 0)
        {
            StartCoroutine(LoginCheck(passwordInput.value));
        }
        else if (loginAttempts == 0)
        {
            passwordWarning.GetComponent<UILabel>().text = "Maximum login attempts reached";
            StartCoroutine(PlayFadeInOutAnim(passwordWarning));
        }
    }

    /// <summary>
    /// Same gate as LoginClick, but uses the string the input submitted, for an Enter press in the
    /// password field.
    /// </summary>
    public void OnSubmitPassword(string password)
    {
        if (loginAttempts > 0)
        {
            StartCoroutine(LoginCheck(password));
        }
        else if (loginAttempts == 0)
        {
            passwordWarning.GetComponent<UILabel>().text = "Maximum login attempts reached";
            StartCoroutine(PlayFadeInOutAnim(passwordWarning));
        }
    }

    /// <summary>
    /// Posts the name and password and reads the reply as plain text. The three substring checks
    /// are independent, so a reply containing several markers runs each matching branch.
    /// </summary>
    IEnumerator LoginCheck(string password)
    {
        StartLoader();
        WWWForm form = new WWWForm();
        form.AddField("name", usernameInput.value);
        form.AddField("password", password);
        string url = "http://arena-site.example/webplayer/Login.php";
        Debug.Log("link hit" + " : " + usernameInput.value);
        WWW w = new WWW(url, form);

        yield return w;

        // A transport error only reports a connection problem and uses up no login try.
        if (w.error != null)
        {
			DestroyLoader();
            usernameWarning.GetComponent<UILabel>().text = "Problem connecting...";
            StartCoroutine(PlayFadeInOutAnim(usernameWarning));
        }
        else
        {
            string userResult = w.text;
            if (userResult.Contains("Username"))
            {
				DestroyLoader();
                LoginFailed(true);
            }
            if (userResult.Contains("Password"))
            {
				DestroyLoader();
                LoginFailed(false);
            }
            if (userResult.Contains("Success"))
            {
                StartCoroutine(LoginSuccess());
            }
        }

    }

    /// <summary>
    /// The clone-name check keeps a second spinner from stacking while one is already showing; the
    /// new one is centered and scaled to one under allPanels[1].
    /// </summary>
    void StartLoader()
    {
        if (!GameObject.Find("Loader(Clone)"))
        {
            loader = (GameObject)Instantiate(Resources.Load("Loader"));
            loader.transform.parent = allPanels[1].transform;
            loader.transform.localPosition = Vector3.zero;
            loader.transform.localScale = Vector3.one;
        }
    }

    /// <summary>
    /// Unity's null test also treats an already destroyed loader as missing, so repeated calls are
    /// harmless.
    /// </summary>
    void DestroyLoader()
    {
        if (loader)
            Destroy(loader);
    }


    public void ShowLoginPanel()
    {
        m_registerPanel.SetActive(false);
    }


    void ShowStartPanel()
    {
        m_registerPanel.SetActive(false);
    }

    /// <summary>
    /// Runs after the password check succeeds. It fetches the numeric user id, loads the player's
    /// stats, colour and custom maps, then enters the room menu.
    /// </summary>
    IEnumerator LoginSuccess()
    {

        NGUITools.PlaySound(loginSuccessClip);
        WWWForm form = new WWWForm();
        form.AddField("name", usernameInput.text);

        Hashtable postHeader = new Hashtable();

        postHeader.Add("Accept-Language", "en-US,en;q=0.8");

        string url = "http://arena-site.example/webplayer/getid.php";

        WWW w = new WWW(url, form.data, postHeader);

        yield return w;

        userID = w.text;
        int id;
        // A reply that is not an integer counts as a failed fetch just like a transport error, and
        // the login stops here with the loader removed.
        if (w.error != null || !int.TryParse(userID, out id))
        {
            DestroyLoader();
            usernameWarning.GetComponent<UILabel>().text = "Problem connecting...";
            StartCoroutine(PlayFadeInOutAnim(usernameWarning));
            yield break;
        }

        gameAnalyticsScript.SetUserCustomID("pb:" + id);
        gameAnalyticsScript.SetLoginPlatformEvent("PB");

        // One assignment sets both the Photon player name and the on-screen name label.
        playerNameLabel.text = PhotonNetwork.playerName = usernameInput.text;

        PlayerPrefs.SetString("LoginRemember", "false");
        if (PlayerPrefs.GetString("LoginRemember") == "false")
        {
            PlayerPrefs.SetString("LoginRemember", "true");
            PlayerPrefs.SetString("Username", usernameInput.text);
            PlayerPrefs.SetString("Pasword", string.Empty);
        }

        // Waits for the stats to load, because demoAccount and the level values read below come
        // from them.
        yield return StartCoroutine(PlayerStatistics.instance.LoggedIn(id));
        // CUSTOM MAP
        if (!PlayerStatistics.instance.demoAccount)
        {
            yield return StartCoroutine(CustomMapEditor.GetMapNames(value => {
                this.myCustomMapList = value;
            }));
            // CUSTOM MAP
            if (myCustomMapList.Count > 0)
            {
                for (int i = 0; i < myCustomMapList.Count; i++)
                {
                    mapNameInput.items.Add((string)myCustomMapList[i]);
                }
                mapNameInput.selection = (string)myCustomMapList[0];
            }
            else
            {
                mapNameInput.items.Add("NO MAP CREATED");
                mapNameInput.selection = "NO MAP CREATED";
            }
            notificationLabel.text = string.Empty;
        }

        DestroyLoader();
        // The colour is applied only after LoggedIn has filled the stats.
        PlayerStatistics.instance.SetColor();

        BattleModeClick();

        // TrackLogin reads usernameInput.text, so the fields are cleared only after it finishes.
        yield return StartCoroutine(TrackLogin());

        usernameInput.text = string.Empty;
		passwordInput.text = string.Empty;
    }

    /// <summary>
    /// The message shows the count before it is lowered: with 10 left it reads "Attempts left: 10"
    /// and the field then holds 9. Only the rejected field is cleared.
    /// </summary>
    void LoginFailed(bool user)
    {
        NGUITools.PlaySound(loginFailClip);

        if (user == true)
        {
            usernameWarning.GetComponent<UILabel>().text = "Username incorrect. Attempts left: " + loginAttempts.ToString();
            StartCoroutine(PlayFadeInOutAnim(usernameWarning));
            loginAttempts--;
            usernameInput.text = string.Empty;
        }
        else if (user == false)
        {
            passwordWarning.GetComponent<UILabel>().text = "Password incorrect. Attempts left: " + loginAttempts.ToString();
            StartCoroutine(PlayFadeInOutAnim(passwordWarning));
            loginAttempts--;
            passwordInput.text = string.Empty;
        }
        else
            return;
    }


    /// <summary>
    /// Fades the object in over 0.5 seconds, waits one second from the start, then fades it out
    /// over 0.5 seconds.
    /// </summary>
    private IEnumerator PlayFadeInOutAnim(GameObject go)
    {
        TweenAlpha.Begin(go, 0.5f, 1.0f);

        yield return new WaitForSeconds(1f);
        TweenAlpha.Begin(go, 0.5f, 0.0f);
    }

    /// <summary>
    /// Opens the character tab. It paints the colour swatch and reapplies the stored costume,
    /// helmet and mask, then marks the Character tab as selected and the other two as plain.
    /// </summary>
    void CharacterPanelClick()
    {
        NGUITools.SetActive(roomMenuPanel, false);
        NGUITools.SetActive(controlMenuPanel, false);
        NGUITools.SetActive(optionsMenuPanel, false);
        NGUITools.SetActive(colorPickerPanel, false);
        NGUITools.SetActive(characterMenuPanel, true);
        GameObject.Find("ColorPickSprite").GetComponent<UISlicedSprite>().color = PlayerStatistics.instance.paintballColor;
        // Each call goes through OnCharacterCustomize, which also sends the value to the server
        // for registered users.
        OnCustomeChange(PlayerStatistics.instance.CostumeType);
        OnCustomeChange(PlayerStatistics.instance.HelmetType);
        OnCustomeChange(PlayerStatistics.instance.MaskType);

        // Tab widgets are looked up on each click, and GameObject.Find only finds active objects,
        // so each recolour is skipped while its tab is hidden.
        if (GameObject.Find("CharacterBtnBG"))
        {
            GameObject.Find("CharacterBtnBG").GetComponent<UISprite>().color = new Color(0f, 0f, 0f, 0.3764706f);
            GameObject.Find("CharacterBtnLabel").GetComponent<UILabel>().color = new Color(0.47058824f, 1f, 0.47058824f, 1f);
        }
        if (GameObject.Find("ControlsBtnBG"))
        {
            GameObject.Find("ControlsBtnBG").GetComponent<UISprite>().color = new Color(1f, 1f, 1f, 0f);
            GameObject.Find("ControlsBtnLabel").GetComponent<UILabel>().color = new Color(1f, 1f, 1f);
        }
        if (GameObject.Find("RoomsBtnBG"))
        {
            GameObject.Find("RoomsBtnBG").GetComponent<UISprite>().color = new Color(1f, 1f, 1f, 0f);
            GameObject.Find("RoomsBtnLabel").GetComponent<UILabel>().color = new Color(1f, 1f, 1f);
        }
    }

    /// <summary>
    /// Opens the room list and shows the custom map widgets when the level selection mentions
    /// "Custom Map", then highlights the Rooms tab.
    /// </summary>
    void RoomPanelClick()
    {
        NGUITools.SetActive(characterMenuPanel, false);
        NGUITools.SetActive(optionsMenuPanel, false);
        NGUITools.SetActive(colorPickerPanel, false);
        NGUITools.SetActive(controlMenuPanel, false);
        NGUITools.SetActive(roomMenuPanel, true);
        // CUSTOM MAP
        if (levelInput.selection.Contains("Custom Map"))
        {
            foreach (GameObject go in customMapElements)
            {
                NGUITools.SetActive(go, true);
            }
        }
        else
        {
            foreach (GameObject go in customMapElements)
            {
                NGUITools.SetActive(go, false);
            }
        }
        // CUSTOM MAP
        if (GameObject.Find("RoomsBtnBG"))
        {
            GameObject.Find("RoomsBtnBG").GetComponent<UISprite>().color = new Color(0f, 0f, 0f, 0.3764706f);
            GameObject.Find("RoomsBtnLabel").GetComponent<UILabel>().color = new Color(0.47058824f, 1f, 0.47058824f, 1f);
        }
        if (GameObject.Find("ControlsBtnBG"))
        {
            GameObject.Find("ControlsBtnBG").GetComponent<UISprite>().color = new Color(1f, 1f, 1f, 0f);
            GameObject.Find("ControlsBtnLabel").GetComponent<UILabel>().color = new Color(1f, 1f, 1f);
        }
        if (GameObject.Find("CharacterBtnBG"))
        {
            GameObject.Find("CharacterBtnBG").GetComponent<UISprite>().color = new Color(1f, 1f, 1f, 0f);
            GameObject.Find("CharacterBtnLabel").GetComponent<UILabel>().color = new Color(1f, 1f, 1f);
        }
    }

    /// <summary>
    /// Same pattern as RoomPanelClick, but opens the controls panel and highlights the Controls
    /// tab.
    /// </summary>
    void ControlPanelClick()
    {
        NGUITools.SetActive(characterMenuPanel, false);
        NGUITools.SetActive(optionsMenuPanel, false);
        NGUITools.SetActive(colorPickerPanel, false);
        NGUITools.SetActive(roomMenuPanel, false);
        NGUITools.SetActive(controlMenuPanel, true);
        // CUSTOM MAP
        if (levelInput.selection.Contains("Custom Map"))
        {
            foreach (GameObject go in customMapElements)
            {
                NGUITools.SetActive(go, true);
            }
        }
        else
        {
            foreach (GameObject go in customMapElements)
            {
                NGUITools.SetActive(go, false);
            }
        }
        // CUSTOM MAP
        if (GameObject.Find("ControlsBtnBG"))
        {
            GameObject.Find("ControlsBtnBG").GetComponent<UISprite>().color = new Color(0f, 0f, 0f, 0.3764706f);
            GameObject.Find("ControlsBtnLabel").GetComponent<UILabel>().color = new Color(0.47058824f, 1f, 0.47058824f, 1f);
        }
        if (GameObject.Find("RoomsBtnBG"))
        {
            GameObject.Find("RoomsBtnBG").GetComponent<UISprite>().color = new Color(1f, 1f, 1f, 0f);
            GameObject.Find("RoomsBtnLabel").GetComponent<UILabel>().color = new Color(1f, 1f, 1f);
        }
        if (GameObject.Find("CharacterBtnBG"))
        {
            GameObject.Find("CharacterBtnBG").GetComponent<UISprite>().color = new Color(1f, 1f, 1f, 0f);
            GameObject.Find("CharacterBtnLabel").GetComponent<UILabel>().color = new Color(1f, 1f, 1f);
        }
    }

    /// <summary>
    /// Options has no tab highlight, so the tab colours are left as they were.
    /// </summary>
    void OptionsClick()
    {
        NGUITools.SetActive(optionsMenuPanel, true);
        NGUITools.SetActive(roomMenuPanel, false);
        NGUITools.SetActive(controlMenuPanel, false);
        NGUITools.SetActive(characterMenuPanel, false);
        NGUITools.SetActive(colorPickerPanel, false);
    }


    /// <summary>
    /// Clears the player session and restores the login layout. Reloading the current level then
    /// rebuilds the whole scene, so Start runs again.
    /// </summary>
    void LogOutClick()
    {
        PlayerStatistics.instance.LoggedOut();
        NGUITools.SetActive(loginMenuPanel, true);
        NGUITools.SetActive(mainMenuPanel, false);
        NGUITools.SetActive(colorPickerPanel, false);
        if (!Application.isWebPlayer && !Application.isEditor)
        {
            NGUITools.SetActive(quitButtonPanel, true);
        }
        PlayerStatistics.instance.LoggedOut();
        Application.LoadLevel(Application.loadedLevel);

    }

    /// <summary>
    /// Hides the login and main panels, then reopens login for "LoginMenu" or "BasicLoginPanel";
    /// any other name leaves both hidden.
    /// </summary>
    void OpenPanel(string panelName)
    {
        NGUITools.SetActive(loginMenuPanel, false);
        
        NGUITools.SetActive(mainMenuPanel, false);
        NGUITools.SetActive(colorPickerPanel, false);
        if (panelName == "LoginMenu")
        {
            NGUITools.SetActive(loginMenuPanel, true);
            // For registered users the remember flag is switched off, so MainMenuSetup no longer
            // fills the login fields after logout.
            if (!PlayerStatistics.instance.demoAccount)
            {
                PlayerPrefs.SetString("LoginRemember", "false");
            }
            PlayerStatistics.instance.LoggedOut();

            // A Facebook session also asks the page script to log out, and closes any spinner and
            // the register form.
            if (!fbLogin)
            {
                NGUITools.SetActive(loginMenuPanel, true);
            }
            else
            {
                fbLogin = false;
                Debug.Log("Logout");
                Application.ExternalCall("logout");
                NGUITools.SetActive(loginMenuPanel, true);
                DestroyLoader();
                m_registerPanel.SetActive(false);
            }
        }
        else if (panelName == "BasicLoginPanel")
        {
            NGUITools.SetActive(loginMenuPanel, true);
            m_registerPanel.SetActive(false);
        }
    }

    /// <summary>
    /// The first opening fills the grid with one paintball per entry in paintballColors and lays
    /// them out. Later openings only show the panel, because colorsCreated stops a second fill.
    /// </summary>
    void CreateColors()
    {
        if (!colorPickerPanel.active && !colorsCreated)
        {
            colorsCreated = true;
            NGUITools.SetActive(colorPickerPanel, true);
            GameObject colorPickerGrid = GameObject.Find("ColorPickerGrid");
            foreach (Color color in paintballColors)
            {
                GameObject paintBall = (GameObject)Instantiate(paintballObject, colorPickerGrid.transform.position, Quaternion.identity);
                paintBall.transform.parent = colorPickerGrid.transform;
                paintBall.transform.localScale = new Vector3(0.8f, 0.8f, 0.8f);
                paintBall.GetComponentInChildren<UISlicedSprite>().color = color;

            }

            colorPickerGrid.GetComponent<UIGrid>().Reposition();
        }
        else if (colorsCreated)
        {
            NGUITools.SetActive(colorPickerPanel, true);
        }
    }

    /// <summary>
    /// Applies a picked colour to the player stats, sends it to the server, updates the swatch and
    /// closes the picker.
    /// </summary>
    public void SetColour(Color color)
    {
        selectedColor = color;
        PlayerStatistics.instance.paintballColor = selectedColor;
        SaveColor(color);
        GameObject.Find("ColorPickSprite").GetComponent<UISlicedSprite>().color = color;
        NGUITools.SetActive(colorPickerPanel, false);
    }


    /// <summary>
    /// Colours travel to the server as hex text produced by PlayerStatistics.RGBToHex.
    /// </summary>
    public void SaveColor(Color color)
    {
        string colorHex = PlayerStatistics.instance.RGBToHex(color);
        // SAVE TO SERVER
            StartCoroutine(PlayerStatistics.instance.SendData("paintball_color", colorHex, false));
        // SAVE TO SERVER
    }


    /// <summary>
    /// Applies one customization and stores it as "type index", such as "Helmet 2", in
    /// PlayerStatistics. The index picks the material from the matching array. Demo accounts see
    /// the change but nothing is sent. A type matching none of the three words does nothing.
    /// </summary>
    public void OnCharacterCustomize(string type, int index)
    {
        string typeAndIndex = type + " " + index;
        if (type.Contains("Costume"))
        {
                costumeObject.gameObject.renderer.material = costumeMaterials[index];
                PlayerStatistics.instance.CostumeType = typeAndIndex;
                // SAVE TO SERVER
                if(!PlayerStatistics.instance.demoAccount)
                    StartCoroutine(PlayerStatistics.instance.SendData("CostumeType", typeAndIndex, false));
                // SAVE TO SERVER
        }
        else if (type.Contains("Helmet"))
        {
            helmetObject.gameObject.renderer.material = helmetMaterials[index];
                PlayerStatistics.instance.HelmetType = typeAndIndex;
                // SAVE TO SERVER
                if(!PlayerStatistics.instance.demoAccount)
                    StartCoroutine(PlayerStatistics.instance.SendData("HelmetType", typeAndIndex, false));
                // SAVE TO SERVER
        }
            else if (type.Contains("Mask"))
            {
                maskObject.gameObject.renderer.material = maskMaterials[index];
                PlayerStatistics.instance.MaskType = typeAndIndex;
                // SAVE TO SERVER
                if(!PlayerStatistics.instance.demoAccount)
                    StartCoroutine(PlayerStatistics.instance.SendData("MaskType", typeAndIndex, false));
                // SAVE TO SERVER
            }
    }

    /// <summary>
    /// Turns a stored "type index" string back into its parts. The type comes from the first
    /// matching word. The index comes from the first digit found when testing 0, 1, 2 and 3 in that
    /// order, so "Helmet 2" gives Helmet and 2, and a string without those digits gives index 0.
    /// </summary>
    void OnCustomeChange(string name)
    {
        string type = string.Empty;
        int index = 0;
        if (name.Contains("Costume"))
        {
            type = "Costume";
        }
        else if (name.Contains("Helmet"))
        {
            type = "Helmet";
        }
        else if (name.Contains("Mask"))
        {
            type = "Mask";
        }
        if (name.Contains("0"))
        {
            index = 0;
        }
        else if (name.Contains("1"))
        {
            index = 1;
        }
        else if (name.Contains("2"))
        {
            index = 2;
        }
        else if (name.Contains("3"))
        {
            index = 3;
        }
        OnCharacterCustomize(type, index);
    }

    /// <summary>
    /// Motto edits are sent only for registered users; demo mottos stay local.
    /// </summary>
    public void OnSubmitMotto(string motto)
    {
        if (!PlayerStatistics.instance.demoAccount)
        {
            StartCoroutine(PlayerStatistics.instance.SendData("motto", motto, true));
        }
    }

    /// <summary>
    /// Both quality steps pass false, so settings that are costly to change, such as anti-aliasing,
    /// are not applied at once.
    /// </summary>
    void QualityPlusClick()
    {
        QualitySettings.IncreaseLevel(false);
    }

    void QualityMinusClick()
    {
        QualitySettings.DecreaseLevel(false);
    }

    /// <summary>
    /// Steps anti-aliasing 0, 2, 4, 8 and stops at 8; any other current value is left alone.
    /// </summary>
    void AAPlusClick()
    {
        switch (QualitySettings.antiAliasing)
        {
            case 0:
                QualitySettings.antiAliasing = 2;
                break;

            case 2:
                QualitySettings.antiAliasing = 4;
                break;

            case 4:
                QualitySettings.antiAliasing = 8;
                break;

            case 8:
                break;
        }
    }

    /// <summary>
    /// Steps down 8, 4, 2, 0 and stops at 0.
    /// </summary>
    void AAMinusClick()
    {
        switch (QualitySettings.antiAliasing)
        {
            case 0:
                break;

            case 2:
                QualitySettings.antiAliasing = 0;
                break;

            case 4:
                QualitySettings.antiAliasing = 2;
                break;

            case 8:
                QualitySettings.antiAliasing = 4;
                break;
        }
    }

    void OnSensitivityChange(float val)
    {
    }

    /// <summary>
    /// Lowers the player count no further than 4; at the limit it returns before touching the
    /// label.
    /// </summary>
    void PlayersMinusClick()
    {
        if (maxPlayers > 4)
        {
            maxPlayers--;
        }
        else
        {
            return;
        }
        UpdatePlayersLabel();
    }

    /// <summary>
    /// Raises the player count no further than 16.
    /// </summary>
    void PlayersPlusClick()
    {

        if (maxPlayers < 16)
        {
            maxPlayers++;
        }
        else
        {
            return;
        }
        UpdatePlayersLabel();
    }

    /// <summary>
    /// Steps down by 50 while above 100, so 150 goes to 100 and 100 stays. The label is refreshed
    /// either way.
    /// </summary>
    void ScoreMinusClick()
    {
        if (scoreLimit > 100)
        {
            scoreLimit -= 50;
        }
        UpdateScoreLabel();
    }

    /// <summary>
    /// Steps up by 50 while below 500, so 450 reaches the 500 cap.
    /// </summary>
    void ScorePlusClick()
    {
        if (scoreLimit < 500)
        {
            scoreLimit += 50;
        }
        UpdateScoreLabel();
    }

    /// <summary>
    /// Steps down two minutes at a time while above 240 seconds, so 360 becomes 240 and then stays.
    /// </summary>
    void TimeMinusClick()
    {
        if (timeLimitInput > 240)
        {
            timeLimitInput -= 120;
        }
        UpdateTimeLabel();
    }

    /// <summary>
    /// Steps up while below 960 seconds, so 840 becomes the 960 cap.
    /// </summary>
    void TimePlusClick()
    {
        if (timeLimitInput < 960)
        {
            timeLimitInput += 120;
        }
        UpdateTimeLabel();
    }

    void UpdatePlayersLabel()
    {
        playersLabel.text = maxPlayers.ToString();
    }

    void UpdateScoreLabel()
    {
        scoreLabel.text = scoreLimit.ToString();
    }

    /// <summary>
    /// Shows whole minutes only. The time starts at 480 and moves in steps of 120, so it is always
    /// a multiple of 60; 600 shows "10:00".
    /// </summary>
    void UpdateTimeLabel()
    {
        int minutes = timeLimitInput / 60;
        timeLabel.text = minutes.ToString() + ":00";
    }

    /// <summary>
    /// Accepts the map name only when it is neither empty nor the placeholder text; the popup stays
    /// open.
    /// </summary>
    void PressedOk()
    {
        string customFieldName = inputPopupPanel.transform.Find("Input").GetComponent<UIInput>().value;
        if (customFieldName != string.Empty && customFieldName != "Enter Map Name")
        {
            m_MapName = customFieldName;
            Debug.Log(m_MapName);
        }
    }

    void PressedCancel()
    {
        inputPopupPanel.SetActive(false);
    }

    /// <summary>
    /// Creates a room for the chosen level. The settings use 8 players, a 3-second respawn, and the
    /// current score and time limits. The web player first loads or downloads the level bundle, and
    /// other builds broadcast the create event at once.
    /// </summary>
    void FakeRoomClick(string levelName)
    {
        timeLimit = timeLimitInput;

		// One object serves two readers: the broadcast below, and LoadCurrentLevel after a
		// download through newRoomSettings.
		CreateNewRoomSettings info = newRoomSettings = new CreateNewRoomSettings();
		info.m_maxPlayers = 8;
		info.m_scoreLimit = scoreLimit;
		info.m_respawnWait = 3;
		info.m_levelName = levelName;
		info.m_timeLimit = timeLimit;

        loaderGO.SetActive(true);
        notificationLabel.text = string.Empty;
        if (Application.isWebPlayer)
        {
            loaderGO.SetActive(false);
            // A bundle already in the cache loads without the download panel; otherwise the
            // download panel and progress bar are shown.
            if (AssetBundleManager.CheckBundleCacheStatus(GetCurrentLevelURL(levelName)))
            {
                Debug.Log("Already Downloaded Load From Memory");
                StartCoroutine(LoadCurrentLevel(GetCurrentLevelURL(levelName), false, false, string.Empty));
            }
            else
            {
                Debug.Log("Never Downloaded Download Now");
                StartCoroutine(LoadCurrentLevel(GetCurrentLevelURL(levelName), true, false, string.Empty));
            }
        }
        else
        {
            Messenger.Broadcast("CreatAndJoinEmptyRoom", info,levelName);
        }
    }

    void DisableNotification()
    {
        notificationLabel.text = string.Empty;
        CancelInvoke("DisableNotification");
    }

    /// <summary>
    /// The array holds the room name at index 0 and the level name at index 1. The player's colour
    /// is set on the Photon player before the join.
    /// </summary>
    void JoinButtonClick(string[] roomAndLevel)
    {
        Debug.Log(PlayerStatistics.instance.paintballColor);
        Debug.Log("Level to Load " + roomAndLevel[1]);
        PlayerManager.SetPlayerColour(PhotonNetwork.player, PlayerStatistics.instance.RGBToHex(PlayerStatistics.instance.paintballColor));
        if (Application.isWebPlayer)
        {
            // Tells the ready room which level to load once the join completes.
            ReadyRoomScript.newLevelToLoad = roomAndLevel[1];
            if (AssetBundleManager.CheckBundleCacheStatus(GetCurrentLevelURL(roomAndLevel[1])))
            {
                Debug.Log("Already Downloaded Load From Memory");
                StartCoroutine(LoadCurrentLevel(GetCurrentLevelURL(roomAndLevel[1]), false, true, roomAndLevel[0]));
            }
            else
            {
                Debug.Log("Never Downloaded Download Now");
                StartCoroutine(LoadCurrentLevel(GetCurrentLevelURL(roomAndLevel[1]), true, true, roomAndLevel[0]));
            }
        }
        else
        {
            Messenger.Broadcast("JoinRoom", roomAndLevel[0]);
        }
    }

    /// <summary>
    /// Unloads a bundle with the same URL that is already loaded so it can be fetched again. It
    /// then waits for the download and either creates the pending room or joins the named one.
    /// </summary>
    IEnumerator LoadCurrentLevel(string url, bool redownload, bool joinClick, string serverName)
    {
        if (redownload)
        {
            NGUITools.SetActive(loadingPanel, true);
            NGUITools.SetActive(mainMenuPanel, false);
            cacheDownloadStarted = true;
        }
        if (AssetBundleManager.CheckBundleLoadStatus(url))
        {
            Debug.Log("Already Loaded Unload it");
            AssetBundleManager.Unload(url, 1, true);
        }
        yield return StartCoroutine(AssetBundleManager.downloadAssetBundle(url, 2));
        // Creates a room only for a create request that still has settings; CancelDownloading
        // nulls them so a cancelled create does nothing.
        if (!joinClick && newRoomSettings != null)
        {
            Messenger.Broadcast("CreatAndJoinEmptyRoom", newRoomSettings, newRoomSettings.m_levelName);
        }
        // A join goes ahead when no download was needed, or when the download was never cancelled.
        // A cancel resets cacheDownloadStarted, so a cancelled download joins nothing.
        if (joinClick && (cacheDownloadStarted || !redownload))
        {
            // GameManagerScript.OnJoinedRoom loads the ready room, or the level of a match in progress.
            PhotonNetwork.JoinRoom(serverName);
        }
    }

    void CancelDownloading()
    {
        NGUITools.SetActive(loadingPanel, false);
        NGUITools.SetActive(mainMenuPanel, true);
        NGUITools.SetActive(characterMenuPanel, false);
        NGUITools.SetActive(optionsMenuPanel, false);
        NGUITools.SetActive(controlMenuPanel, false);
        StopCoroutine("LoadCurrentLevel");
        // LoadCurrentLevel was started from an IEnumerator, so stopping it by name does not stop
        // it; disposing the bundle's WWW ends the download.
        AssetBundleManager.www.Dispose();
        // Stops Update from reading the disposed download's progress.
        cacheDownloadStarted = false;
        newRoomSettings = null;   // no room follows a cancelled download
    }

    /// <summary>
    /// Picks the bundle URL by substring and also sets the loading screen image as a side effect.
    /// The checks are case sensitive and run in order: factory names first, then military, then
    /// custom map names. Anything else falls back to the custom map bundle.
    /// </summary>
    string GetCurrentLevelURL(string levelName)
    {
        if (levelName.Contains("factory") || levelName.Contains("Factory"))
        {
            Debug.Log("Factory Bundle");
            loadingImage.gameObject.GetComponent<UISprite>().spriteName = "factory";
            return "http://downloads.arena-site.example/unity3d/factoryarea.unity3d";
        }
        else if (levelName.Contains("marea") || levelName.Contains("Millitary"))
        {
            Debug.Log("Military Bundle");
            loadingImage.gameObject.GetComponent<UISprite>().spriteName = "military";
            return "http://downloads.arena-site.example/unity3d/marea1.unity3d";
        }
        else if (levelName.Contains("CustomMap") || levelName.Contains("fieldloader") || levelName.Contains("Custom Map") || levelName.Contains("Field"))
        {
            Debug.Log("Getting Custom Map Bundle from Normal");
            loadingImage.gameObject.GetComponent<UISprite>().spriteName = "military";
            return "http://downloads.arena-site.example/unity3d/customMap.unity3d";
        }
        Debug.Log("Getting Custom Map Bundle from Else");
        loadingImage.gameObject.GetComponent<UISprite>().spriteName = "military";
        return "http://downloads.arena-site.example/unity3d/customMap.unity3d";
    }

    /// <summary>
    /// Refreshes the quality name and the anti-aliasing text, such as "4X", only while the options
    /// panel is open in the main menu.
    /// </summary>
    void FixedUpdate()
    {
        if (mainMenuPanel.active && optionsMenuPanel.active)
        {
            qualityLabel.text = QualitySettings.names[QualitySettings.GetQualityLevel()].ToString();
            antiAliasingLabel.text = QualitySettings.antiAliasing + "X";
        }
    }

    /// <summary>
    /// While a popup's text field has focus, its OK button stays enabled only for text that is
    /// neither empty nor the field's placeholder. Otherwise the button is greyed and its collider
    /// turned off so it cannot be clicked. Without focus the last state is kept.
    /// </summary>
    void LateUpdate()
    {
        if (inputPopupPanel.activeInHierarchy)
        {
            if (inputPopupPanel.transform.Find("Input").GetComponent<UIInput>().isSelected)
            {
                if (inputPopupPanel.transform.Find("Input").GetComponent<UIInput>().value != string.Empty && inputPopupPanel.transform.Find("Input").GetComponent<UIInput>().value != "Enter Map Name")
                {
                    inputPopupPanel.transform.Find("Ok/Background").GetComponent<UISlicedSprite>().color = Color.white;
                    inputPopupPanel.transform.Find("Ok/Label").GetComponent<UILabel>().color = Color.white;
                    inputPopupPanel.transform.Find("Ok").GetComponent<BoxCollider>().enabled = true;
                }
                else
                {
                    inputPopupPanel.transform.Find("Ok/Background").GetComponent<UISlicedSprite>().color = new Color(0.5f, 0.5f, 0.5f);
                    inputPopupPanel.transform.Find("Ok/Label").GetComponent<UILabel>().color = new Color(0.5f, 0.5f, 0.5f);
                    inputPopupPanel.transform.Find("Ok").GetComponent<BoxCollider>().enabled = false;
                }
            }
        }
        if (usernameInputPopupPanel.activeInHierarchy)
        {
            if (usernameInputPopupPanel.transform.Find("UserNameInput").GetComponent<UIInput>().isSelected)
            {
                if (usernameInputPopupPanel.transform.Find("UserNameInput").GetComponent<UIInput>().value != string.Empty && usernameInputPopupPanel.transform.Find("UserNameInput").GetComponent<UIInput>().value != "Username")
                {
                    usernameInputPopupPanel.transform.Find("Ok/Background").GetComponent<UISlicedSprite>().color = Color.white;
                    usernameInputPopupPanel.transform.Find("Ok/Label").GetComponent<UILabel>().color = Color.white;
                    usernameInputPopupPanel.transform.Find("Ok").GetComponent<BoxCollider>().enabled = true;
                }
                else
                {
                    usernameInputPopupPanel.transform.Find("Ok/Background").GetComponent<UISlicedSprite>().color = new Color(0.5f, 0.5f, 0.5f);
                    usernameInputPopupPanel.transform.Find("Ok/Label").GetComponent<UILabel>().color = new Color(0.5f, 0.5f, 0.5f);
                    usernameInputPopupPanel.transform.Find("Ok").GetComponent<BoxCollider>().enabled = false;
                }
            }
        }
    }
    #region QuitPart
    void QuitApplication()
    {
        Application.Quit();
    }

    /// <summary>
    /// Leaves the quit prompt and returns to the login panel, clearing any session.
    /// </summary>
    void QuitButtonCancel()
    {
        NGUITools.SetActive(quitLabelPanel, false);
        if (!Application.isWebPlayer && !Application.isEditor)
        {
            NGUITools.SetActive(quitButtonPanel, true);
        }
        NGUITools.SetActive(loginMenuPanel, true);
        PlayerStatistics.instance.LoggedOut();
    }

    /// <summary>
    /// Hides every registered panel so only the quit prompt shows.
    /// </summary>
    void ShowQuitPanel()
    {
        foreach (GameObject panel in allPanels)
        {
            NGUITools.SetActive(panel, false);
        }
        NGUITools.SetActive(quitLabelPanel, true);
    }
    #endregion

    /// <summary>
    /// Sends a tracking hit and ignores the reply. The current username field text goes into the
    /// query, so this must run before LoginSuccess clears that field.
    /// </summary>
    private IEnumerator TrackLogin()
    {
        WWW www = new WWW("http://arena-site.example/webplayer/tracking.php?token=YOUR_TRACKING_TOKEN&action=loginUser&user_id=" + usernameInput.text);
        yield return www;
    }

    private IEnumerator TrackTryDemo()
    {
        WWW www = new WWW("http://arena-site.example/webplayer/tracking.php?token=YOUR_TRACKING_TOKEN&action=TryDemo");
        yield return www;
    }

    private IEnumerator TrackRegister()
    {
        WWW www = new WWW("http://arena-site.example/webplayer/tracking.php?token=YOUR_TRACKING_TOKEN&action=Register");
        yield return www;
    }

    /// <summary>
    /// The level name is added to the action name in the query.
    /// </summary>
    private IEnumerator TrackJoin(string levelName)
    {
        WWW www = new WWW("http://arena-site.example/webplayer/tracking.php?token=YOUR_TRACKING_TOKEN&action=JoinRoom_" + levelName);
        yield return www;
    }

    /// <summary>
    /// If the cached reference is missing or destroyed, the popup is found again by its object
    /// name, which works only while it is active.
    /// </summary>
    public void ShowGameFinishedPopup()
    {
        if(!gameFinishedPopupPanel)
        {
            gameFinishedPopupPanel = GameObject.Find("Popup");
        }
        gameFinishedPopupPanel.SetActive(true);
    }

    private void ShowInputPopup()
    {
        inputPopupPanel.SetActive(true);
    }

    /// <summary>
    /// Closes both the game-finished popup and the register error popup together.
    /// </summary>
    private void ClosePopup()
    {
        gameFinishedPopupPanel.SetActive(false);
        GameObject errorPopup = m_registerPanel.transform.Find("RegisterPopupPanel").gameObject;
        errorPopup.SetActive(false);
    }

    #region FBRELATED

    /// <summary>
    /// Starts Facebook login. An account already bound to the plugin logs in at once with the
    /// stored token. Otherwise the plugin is asked to authorize, and the spinner stays up until a
    /// later callback removes it.
    /// </summary>
    public void FBAuthorize()
    {
        Debug.Log("TwoTIMES");

        StartLoader();
        if (Facebook.instance.IsBinded)
        {
            fbLogin = true;
            DestroyLoader();
            StartCoroutine(LoginFB(Facebook.instance.GetToken()));
        }
        else
        {
            Facebook.instance.Authorize();
        }
    }

    /// <summary>
    /// Hands a fixed message to the page's postFeedOnMyWall function; OnPostFeedResponse and
    /// OnPostFeedFailed only log.
    /// </summary>
    public void FBShare()
    {
        Application.ExternalCall("postFeedOnMyWall", "I've scored 10 in Paintball game. Can you beat it??", string.Empty, "http://www.google.com");
    }

    public void FBLike()
    {
        Application.OpenURL("https://www.facebook.com/ExampleArenaPage");
    }

    /// <summary>
    /// Asks the page script to open an app request dialog; OnUIAppRequestResponse only logs how
    /// many people were invited.
    /// </summary>
    public void FBInvite()
    {
        StartLoader();
        var _message = "message";
        var _title = "Lets Play Paintball Game"; //Title of page and pop up

        Application.ExternalCall("uiAppRequest", _message, _title);
    }


    /// <summary>
    /// Exchanges the Facebook token for a game account. With status "OK" the user id is stored. A
    /// "new" user is then asked for a username, and an "old" user is logged in with the name in the
    /// reply. Any other status does nothing.
    /// </summary>
    IEnumerator LoginFB(string token)
    {
        NGUITools.PlaySound(loginSuccessClip);
        WWWForm form = new WWWForm();
        form.AddField("fbtoken", token);
        Hashtable postHeader = new Hashtable();

        postHeader.Add("Accept-Language", "en-US,en;q=0.8");

        string url = "http://downloads.arena-site.example/webplayer/fbregister.php";

        WWW w = new WWW(url, form.data, postHeader);

        yield return w;
        Debug.Log(w.text);
        //Processing UserID from result from fbregister.php
        LitJson.JsonData data = LitJson.JsonMapper.ToObject<LitJson.JsonData>(w.text);
        if (data["status"].ToString() == "OK")
        {
            int id = 0;
            if (data["response"]["userId"].ToString() != null)
            {
                userID = data["response"]["userId"].ToString();
                // Kept in registeredUserId so GoToServerMenuPanel can attach the chosen name to
                // this account.
                id = int.Parse(userID);
                registeredUserId = id;
                Debug.Log(id);
            }

            if (data["response"]["user"].ToString() == "new")
            {
                Debug.Log("new user");
                ShowUserNameInputPopup();

            }
            else if (data["response"]["user"].ToString() == "old")
            {
                string userName = string.Empty;
                if (data["response"]["userName"].ToString() != null)
                {
                    userName = data["response"]["userName"].ToString();
                }

                StartCoroutine(ShowSeverPanelFB(id, userName));
            }

        }
    }

    void ShowUserNameInputPopup()
    {
        usernameInputPopupPanel.SetActive(true);
    }

    /// <summary>
    /// Sends the name typed in the Facebook username popup together with the id kept from LoginFB.
    /// </summary>
    void GoToServerMenuPanel()
    {
        string usernameFb = usernameInputPopupPanel.transform.Find("UserNameInput").gameObject.GetComponent<UIInput>().value;
        Debug.Log("usernameFb");
        Debug.Log(usernameFb);
        Debug.Log(registeredUserId);
        StartCoroutine(SaveUserName(registeredUserId, usernameFb));
    }

    /// <summary>
    /// Saves the chosen username. With status "OK", a response of "2" flashes the name-in-use hint
    /// for about a second, and "1" closes the popup and finishes login. Any other reply leaves the
    /// popup open.
    /// </summary>
    IEnumerator SaveUserName(int useridFB, string usernameFB)
    {
        WWWForm form = new WWWForm();
        form.AddField("userId", useridFB);
        form.AddField("userName", usernameFB);

        Hashtable postHeader = new Hashtable();

        postHeader.Add("Accept-Language", "en-US,en;q=0.8");

        WWW www = new WWW("http://downloads.arena-site.example/webplayer/setusername.php", form.data, postHeader);
        yield return www;
        Debug.Log(www.text);
        LitJson.JsonData data = LitJson.JsonMapper.ToObject<LitJson.JsonData>(www.text);
        if (data["status"].ToString() == "OK")
        {
            if (data["response"].ToString() == "2")
            {
                Debug.Log("User Already Exists");
                TweenAlpha.Begin(usernameInputPopupPanel.transform.Find("UsernameInUse").gameObject, 1.0f, 1.0f);
                yield return new WaitForSeconds(1f);
                TweenAlpha.Begin(usernameInputPopupPanel.transform.Find("UsernameInUse").gameObject, 1.0f, 0.0f);
            }
            else if (data["response"].ToString() == "1")
            {
                usernameInputPopupPanel.SetActive(false);

                yield return StartCoroutine(ShowSeverPanelFB(useridFB, usernameFB));
            }
        }
    }

    /// <summary>
    /// Completes a Facebook login the way LoginSuccess does for passwords. It loads stats and
    /// colour, sets the player name, hides the login screens and marks the server checkmark. It
    /// then loads the custom maps and enters the room menu.
    /// </summary>
    IEnumerator ShowSeverPanelFB(int id, string userName)
    {
        yield return StartCoroutine(PlayerStatistics.instance.LoggedIn(id));
        PlayerStatistics.instance.SetColor();

        playerNameLabel.text = PhotonNetwork.playerName = userName;
        NGUITools.SetActive(loginMenuPanel, false);
        NGUITools.SetActive(battleLabel, false);
        NGUITools.SetActive(sportLabel, false);
        NGUITools.SetActive(quitButtonPanel, false);
        UILabel logOutButtonName = GameObject.Find("LogOutLabel").GetComponent<UILabel>();
        logOutButtonName.text = "Logout";
        // Only the checkmark for the selected server is coloured; in practice that is always
        // Europe.
        if (selectedServer == Server.America)
        {
            GameObject.Find("AmericaCheckmark").GetComponent<UISprite>().color = Color.white;
        }
        else if (selectedServer == Server.Europe)
        {
            GameObject.Find("EuropeCheckmark").GetComponent<UISprite>().color = Color.white;
        }
        else if (selectedServer == Server.Asia)
        {
            GameObject.Find("AsiaCheckmark").GetComponent<UISprite>().color = Color.white;
        }
        yield return StartCoroutine(CustomMapEditor.GetMapNames(value => {
            this.myCustomMapList = value;
        }));
        if (myCustomMapList.Count > 0)
        {
            for (int i = 0; i < myCustomMapList.Count; i++)
            {
                mapNameInput.items.Add((string)myCustomMapList[i]);
            }
            mapNameInput.selection = (string)myCustomMapList[0];
        }
        else
        {
            mapNameInput.items.Add("NO MAP CREATED");
            mapNameInput.selection = "NO MAP CREATED";
        }
        notificationLabel.text = string.Empty;
        BattleModeClick();
        Debug.Log("LogIn Complete " + id);
    }

    /// <summary>
    /// Gives the widget a new unlit transparent material before assigning the downloaded texture.
    /// </summary>
    IEnumerator DownloadAndShowPic(string url, UITexture objectToChange)
    {
        WWW www = new WWW(url);
        yield return www;
        Debug.Log("Downloaded");
        objectToChange.material = new Material(Shader.Find("Unlit/Transparent Colored"));
        objectToChange.mainTexture = www.texture;
    }

    public void PostToWall(string userId, string message)
    {
        StartCoroutine(Post(userId, message));
    }

    IEnumerator Post(string userId, string message)
    {
        WWW www = new WWW("http://www.facebook.com/dialog/send?app_id=" + appID + "&link=" + "http://www.nytimes.com/2011/06/15/arts/people-argue-just-to-win-scholars-assert.html" + "&redirect_uri=https://www.bancsabadell.com/cs/Satellite/SabAtl/");
        yield return www;
        Debug.Log(www.text);
    }

    /// <summary>
    /// Calls the page's GetConnectionStatus function; nothing comes back to this method.
    /// </summary>
    public void getFbToken()
    {
        Application.ExternalCall("GetConnectionStatus");
    }

    public void SetDetails(string response)
    {
        Debug.Log(response);
    }
	
	/// <summary>
	/// Parses the page's JSON reply and logs the length of its "to" array as the number of invited
	/// users.
	/// </summary>
	public void OnUIAppRequestResponse(string response)
    {
        Debug.Log("YEAH RESPONSE " + response);
        LitJson.JsonData data = LitJson.JsonMapper.ToObject<LitJson.JsonData>(response);
        Debug.Log(data["to"].Count);
        Debug.Log("Invitation Sent to " + data["to"].Count + " users");
	}

	public void FacebookAppRequestFailed(string response){
		Debug.Log ("Request Failed. " + response);
	}
	
	/// <summary>
	/// The page delivers the token here. It is stored, the spinner is removed, and the same server
	/// login as FBAuthorize's bound path starts.
	/// </summary>
	public void DefineToken(string fbtoken){
		Debug.Log ("GOT THE FB TOKEN");
		acessToken = fbtoken;
        DestroyLoader();
        fbLogin = true;
        StartCoroutine(LoginFB(acessToken));
	}
	
	/// <summary>
	/// Replaces userID with the id string reported by the page.
	/// </summary>
	public void GetIDAfterCheckingLoginStatus(string userid){
		Debug.Log ("GOT THE FB USER ID : " + userid);
		userID = userid;
	}

	/// <summary>
	/// Called when LOGIN FAILS
	/// </summary>
	
	public void OnLoginFailed(string response){
        DestroyLoader();
		Debug.Log ("inside Login Failed " + response);
	}

	/// <summary>
	/// To check any Access token of the facebook user
	/// </summary>
	
	public void OnFbGetLoginStatusconnected(string temptokenForFb){
		Debug.Log ("Inside OnFbGetLoginStatusconnected");
	}

	/// <summary>
	/// An app that is not yet authorized asks the page to log in with the listed permissions.
	/// </summary>
	public void OnFbGetLoginStatusnot_authorized(string response){
		Debug.Log ("Inside OnFbGetLoginStatusnot_authorized");
		Application.ExternalCall ("login", "email,publish_actions,publish_stream");
	}

	/// <summary>
	/// A user not logged in to Facebook gets the same login request with the same permissions.
	/// </summary>
	public void OnFbGetLoginStatusnotlogged(string tempResponse){
		Debug.Log ("Inside OnFbGetLoginStatusnotlogged");
		Application.ExternalCall ("login", "email,publish_actions,publish_stream");
	}

	public void OnPostFeedFailed(string errorPostFeedFailed){
		Debug.Log ("Post Feed Failed : " + errorPostFeedFailed);
	}

	public void OnPostFeedResponse(string response){
		Debug.Log (response);
		Debug.Log ("Post Feed Succesful");
	}

	/// <summary>
	/// On logout
	/// </summary>
	
	public void OnLogoutFailed(string response){
		Debug.Log ("Logout failed " + response);
	}
	

	public void OnLogoutResponse(string response){
		Debug.Log("Successfully Logged Out " + response);
	}
    #endregion
}
