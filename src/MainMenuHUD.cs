/*
 * Drives the main menu screen of a networked paintball game built on NGUI widgets and Photon.
 * Awake resolves every widget and screen by its hierarchy path. OnEnable, Start and
 * PrepareServerScreen then fill in the player's name, level and custom-map list and open the rooms
 * screen. The rooms section keeps player, score and time limits within fixed ranges and passes
 * them to GameManagerScript as CreateNewRoomSettings to create or join a room. Other regions
 * switch tabs, post a password change over HTTP, apply paintball colour and costume choices
 * through PlayerStatistics, and change quality and anti-aliasing settings.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MainMenuHUD : MonoBehaviour
{
    // change this value when bundles are updated so bundles download can be triggered and also avoid CORS isssue on web. 
    public static int BundleVersion = 6;

    /// <summary>
    /// Filled from outside this class. SetUpPlayerDetails copies it into the custom-map popup; null
    /// and empty are treated the same and show a placeholder entry instead.
    /// </summary>
    public static List<string> customMapsList;

    [HideInInspector]
    public bool startingNewRoom;
	/// <summary>
	/// Each entry is matched by its exact name (ControlScreen, CharacterCustomScreen, RoomPanel,
	/// OptionsMenuScreen) in InitializeVariables. The panel-switching methods use all four
	/// resulting fields directly.
	/// </summary>
	public List<GameObject> mainMenuScreens;
    private GameAnalyticsSetup gameAnalyticsScript;

    private GameObject controlsMenu_Screen;
    private GameObject characterMenu_Screen;

    private GameObject roomsMenu_Screen;
    private GameObject optionsMenu_Screen;
    private GameObject logInPanel;
	
    private GameObject controlsMenu_Button;
    private GameObject characterMenu_Button;
    private GameObject roomsMenu_Button;

    private MenuHelper MenuHelper;
	
	private GameObject loaderPanel;
    private GameObject loadingPanel;

    private UILabel playerNameLabel;
    private UILabel playerLevelInfo;
	private UIInput playerMotoInput;

    private GameObject serverName_InputPopUP;
    private GameObject addNewCustomMap_Button;
	

    #region ROOMS MENU
    private NetGameType m_gameType;
	private GameManagerScript gameManagerScript;
	
	private UILabel maxPlayers_Label;
	private UILabel scoreLimit_Label;
	private UILabel timeLimit_Label;
	
    /// <summary>
    /// Stepped by one within 4..16 by the increase and decrease handlers.
    /// </summary>
    private int maxPlayers = 8;
    /// <summary>
    /// Stepped by 50 within 100..500, for example 100 → 150 → … → 500.
    /// </summary>
    private int scoreLimit = 100;
	private int levelName = 8;
	/// <summary>
	/// Held in seconds and stepped by 120 within 240..960. Starting at 480 it can only reach
	/// multiples of 120, so dividing by 60 for the label always gives whole minutes.
	/// </summary>
	private int timeLimit = 480;
	
	private UIPopupList levelInputList;
	private UIPopupList customMapInputList;
    private UILabel customMapNotificationLabel;
	#endregion
    private GameObject logOutButton;
   
    private GameObject loadingImage;

    private bool cacheDownloadStarted;	
	
	/// <summary>
	/// Runs before OnEnable, and OnEnable reads logOutButton and roomsMenu_Screen, so every lookup
	/// must happen here rather than in Start.
	/// </summary>
	private void Awake()
    {	
		InitializeVariables();
	}
	
    void InitializeVariables()
	{
		cacheDownloadStarted = false;
		
        // GameObject.Find only returns active objects, so these scene objects must be active when
        // the menu wakes.
        gameManagerScript = GameObject.Find("GameManager").GetComponent<GameManagerScript>();
        gameAnalyticsScript = GameObject.Find("GameAnalytics").GetComponent<GameAnalyticsSetup>();
        logInPanel = transform.root.GetComponent<HUDScript>().loginMenuPanel;

        // The loader and loading panels are siblings of this menu under the same parent, not
        // children of it.
        loaderPanel = transform.parent.FindChild("LoaderPanel").gameObject;
        loadingPanel = transform.parent.FindChild("LoadingPanel").gameObject;
        loadingImage = loadingPanel.transform.FindChild("ImageFile").gameObject;

        controlsMenu_Button = transform.Find("CenterAnchor/ScreenButtons/Controls").gameObject;
        characterMenu_Button = transform.Find("CenterAnchor/ScreenButtons/Character").gameObject;
        roomsMenu_Button = transform.Find("CenterAnchor/ScreenButtons/Rooms").gameObject;

        playerNameLabel = transform.Find("TopLeftPanels/PlayerProgressInfo/Player_Name").GetComponent<UILabel>();
        playerLevelInfo = transform.Find("TopLeftPanels/PlayerProgressInfo/PlayerLevelLabel").GetComponent<UILabel>();
        playerMotoInput = transform.Find("TopLeftPanels/PlayerProgressInfo/MottoInput").GetComponent<UIInput>();

        serverName_InputPopUP = transform.Find("CenterAnchor/Screens/RoomPanel/CenterAnchor/ServerName_PopUP").gameObject;
		
        #region ROOMS SCREEN COMPONENTS
		maxPlayers_Label = transform.Find("CenterAnchor/Screens/RoomPanel/LeftAnchor/LeftMenu/UserInputs/PlayersInput/MaxPlayerLabel").GetComponent<UILabel>();
		scoreLimit_Label = transform.Find("CenterAnchor/Screens/RoomPanel/LeftAnchor/LeftMenu/UserInputs/ScoreInput/ScoreLabel").GetComponent<UILabel>();
		timeLimit_Label = transform.Find("CenterAnchor/Screens/RoomPanel/LeftAnchor/LeftMenu/UserInputs/TimeInput/TimeLabel").GetComponent<UILabel>();
		
		levelInputList = transform.Find("CenterAnchor/Screens/RoomPanel/LeftAnchor/LeftMenu/Level/MapList").GetComponent<UIPopupList>();
        customMapInputList = transform.Find("CenterAnchor/Screens/RoomPanel/LeftAnchor/LeftMenu/MapName/CustomMapList").GetComponent<UIPopupList>();

        customMapNotificationLabel = transform.Find("CenterAnchor/Screens/RoomPanel/LeftAnchor/LeftMenu/Labels/NotificationLabel").GetComponent<UILabel>();
 
        addNewCustomMap_Button = transform.Find("CenterAnchor/Screens/RoomPanel/LeftAnchor/LeftMenu/Buttons/Add New Map").gameObject;
        // Hidden by default. OnLevelInput_Change shows it only when a custom map is chosen by a
        // non-demo player.
        addNewCustomMap_Button.SetActive(false);
        #endregion
		
        logOutButton = transform.Find("TopRightAnchor/Back_Button").gameObject;
        // The logout button is hidden when the player signed in through the external platform
        // login flag.
        if(KongregateScript.isKongrenateLogin ==true)
        {
            logOutButton.gameObject.SetActive(false);;
        }

        MenuHelper = GameObject.Find("MenuHelper").GetComponent<MenuHelper>();

        // These fields are declared in later regions but must be assigned here with the rest.
        changePasswordGO = transform.Find("CenterAnchor/Screens/ChangePassPanel").gameObject;
        changePasswordErrorPopupGO = transform.Find("CenterAnchor/Screens/ErrorPopupPanel").gameObject;

        colorPickerPanel = transform.Find("CenterAnchor/Screens/ColorPickerPanel").gameObject;
		
        // Unmatched names are still deactivated; they just get no field.
        foreach (GameObject screen in mainMenuScreens)
        {
            if (screen.name.Equals("ControlScreen"))
                controlsMenu_Screen = screen;
            else if (screen.name.Equals("CharacterCustomScreen"))
            {
                characterMenu_Screen = screen;

                // The swatch showing the current paintball colour lives inside the character
                // screen.
                colorPickSprite = characterMenu_Screen.transform.Find("BottomLeftPanel/ColorPickButton/ColorPickSprite").gameObject;
            }
            else if (screen.name.Equals("RoomPanel"))
                roomsMenu_Screen = screen;
            else if (screen.name.Equals("OptionsMenuScreen"))
            {
                optionsMenu_Screen = screen;

                qualityLabel = optionsMenu_Screen.transform.Find("QualityLabel").gameObject.GetComponent<UILabel>();
                antiAliasingLabel = optionsMenu_Screen.transform.Find("AALabel").gameObject.GetComponent<UILabel>();
            }

            // Every listed screen starts hidden; OnEnable and the tab handlers decide which one is
            // shown.
            screen.gameObject.SetActive(false);
        }
    }
	
	
	// Use this for initialization
	void Start ()
    {       
        // Demo accounts get only the network name. Their stats, motto and custom maps are skipped,
        // so the map popup keeps whatever it held before.
        if (!PlayerStatistics.instance.demoAccount)
        {
            SetUpPlayerDetails();
        }
        else
        {
            playerNameLabel.text = PhotonNetwork.player.name;
        }
       
	}

    /// <summary>
    /// Copies PlayerStatistics and the static map list into the labels and popup.
    /// PrepareServerScreen calls it again through Start after each login.
    /// </summary>
    void SetUpPlayerDetails()
    {
        playerNameLabel.text = PhotonNetwork.player.name;

        if (PlayerStatistics.instance.motto != string.Empty)
        {
            // The prefix is written into the input value itself, so the field shows, for example,
            // "MOTTO : have fun".
            playerMotoInput.value = "MOTTO : " + PlayerStatistics.instance.motto;
        }
        else
        {
            playerMotoInput.value = string.Empty;
        }

        // For example, tag Rookie at level 3 gives "LEVEL : Rookie [ 3 ] ".
        playerLevelInfo.text = "LEVEL : " + PlayerStatistics.instance.levelTag + " [ " + PlayerStatistics.instance.level + " ] ";

        //START : FILL ALL THE DYNAMIC CUSTOM MAPS HERE TO  BE LOADED
        customMapInputList.items.Clear();
        // The list is cleared first, so repeated calls replace the entries instead of adding
        // duplicates.
        if (customMapsList != null && customMapsList.Count > 0)
        {
            foreach (string mapName in customMapsList)
            {
                customMapInputList.items.Add(mapName);
            }
            // Selects the first custom map by default; with no maps the placeholder entry is shown.
            customMapInputList.selection = customMapsList[0];
        }
        else
        {
            // This placeholder is both the only item and the selection, so StartRoom would copy it
            // as the custom map name.
            customMapInputList.items.Add("NO MAP CREATED");
            customMapInputList.selection = "NO MAP CREATED";
        }
        
        //END : FILL ALL THE DYNAMIC CUSTOM MAPS HERE TO  BE LOADED
    }
    /// <summary>
    /// Runs each time the menu is activated. It resets the logout label for the account type and
    /// hides every screen, then reopens the rooms screen only when HUDScript reports a login.
    /// </summary>
    void OnEnable()
    {
        if (KongregateScript.isKongrenateLogin == true)
        {
            logOutButton.gameObject.SetActive(false);
        }

        if (!PlayerStatistics.instance.demoAccount)
        {
            logOutButton.transform.FindChild("Label").GetComponent<UILabel>().text = "Logout";
            Debug.Log("Not a Demo Account");
        }
        else
        {
            logOutButton.transform.FindChild("Label").GetComponent<UILabel>().text = "Back";
            Debug.Log("Demo Account ");
        }

        foreach (GameObject screen in mainMenuScreens)
        {
            screen.gameObject.SetActive(false);
        }

        if (HUDScript.PlayerLoggedIn)
        {
            roomsMenu_Screen.SetActive(true);
        }
    }

    /// <summary>
    /// The logout button is looked up again if it is still null, in case this runs before Awake on
    /// an inactive object. DemoLogin runs before SetActive(true), so an OnEnable triggered by the
    /// activation already sees a demo account and labels the button Back.
    /// </summary>
    internal void Player_Demo_LogIN()
    {
        if(!logOutButton)
            logOutButton = transform.Find("TopRightAnchor/Back_Button").gameObject;
        
        PlayerStatistics.instance.DemoLogin();
        
        logOutButton.transform.FindChild("Label").GetComponent<UILabel>().text = "Back";

        gameObject.SetActive(true);
        PrepareServerScreen();

        // Analytics user IDs for guests are tagged with a "dm:" prefix ahead of the demo ID.
        gameAnalyticsScript.SetUserCustomID("dm:" + GameManagerScript.demo_unique_user_id);
        if (KongregateScript.isKongrenateLogin == true)
        {
            gameAnalyticsScript.SetLoginPlatformEvent("Kongregate");
        }
        else
        {
            gameAnalyticsScript.SetLoginPlatformEvent("Guest");
        }
    }

    //NOTE: Demo code to create and join room with a predefined settings
    public void FakeRoomClick(string levelName)
    {
        // The scene to load is the raw argument. The display name comes from the first of the
        // digits 1, 2 or 3 found in it; with none of them, newLevelName keeps its previous value.
        ReadyRoomScript.newLevelToLoad = levelName;

        if (levelName.Contains("1"))
        {
            ReadyRoomScript.newLevelName = "Scotla Field";
        }
        else if (levelName.Contains("2"))
        {
            ReadyRoomScript.newLevelName = "Yukon Field";
        }
        else if (levelName.Contains("3"))
        {
            ReadyRoomScript.newLevelName = "Kansas Field";
        }

        CreateNewRoomSettings newRoomSettings = new CreateNewRoomSettings();
        // Player cap and respawn wait are fixed here. Score and time come from the current
        // rooms-menu values.
        newRoomSettings.m_maxPlayers = 8;
        newRoomSettings.m_scoreLimit = scoreLimit;
        newRoomSettings.m_respawnWait = 3;
        newRoomSettings.m_levelName = levelName;
        newRoomSettings.m_gameType = NetGameType.FreeForAll;
        newRoomSettings.m_timeLimit = timeLimit;

        // The loader overlay is shown on every platform except the web player.
        if (!Application.isWebPlayer)
        {
            loaderPanel.gameObject.SetActive(true);
        }

        gameManagerScript.CreateAndJoinEmptyRoom(newRoomSettings);
    }

    /// <summary>
    /// Refreshes the quality and anti-aliasing labels from the live QualitySettings each time, then
    /// scales the screen up from zero over 0.1 seconds.
    /// </summary>
    public void On_OptionsButtonClick()
    {
        optionsMenu_Screen.SetActive(true);

        qualityLabel.text = QualitySettings.names[QualitySettings.GetQualityLevel()].ToString();
        antiAliasingLabel.text = QualitySettings.antiAliasing + "X";

        TweenScale openTween = TweenScale.Begin(optionsMenu_Screen.gameObject, 0.1f, new Vector3(1.0f, 1.0f, 1.0f));
        openTween.from = Vector3.zero;
        openTween.method = UITweener.Method.EaseOut;

        // Demo accounts cannot change a password, so the button is hidden for them.
        if (PlayerStatistics.instance.demoAccount)
        {
            //Handle the Change Password Button
            optionsMenu_Screen.transform.Find("ChangePassBtn").gameObject.SetActive(false);
        }
        else
        {
            optionsMenu_Screen.transform.Find("ChangePassBtn").gameObject.SetActive(true);
        }
    }

    public void On_LogOutClick()
    {
        // Deactivating first triggers this object's OnDisable before the login panel appears.
        this.gameObject.SetActive(false);
        logInPanel = transform.root.GetComponent<HUDScript>().loginMenuPanel;
       
        PhotonNetwork.Disconnect();
        logInPanel.SetActive(true);
        HUDScript.PlayerLoggedIn = false;
        PlayerStatistics.instance.LoggedOut();

        // Overwrites the stored "Username" and "Pasword" preference keys with empty strings.
        PlayerPrefs.SetString("Username", string.Empty);
        PlayerPrefs.SetString("Pasword", string.Empty);
    }

    /// <summary>
    /// Entry point after a successful login. It sets the logged-in flag, then calls Start by hand
    /// to fill player details, then opens the rooms screen and highlights its tab through
    /// OnRoomPanel_Click.
    /// </summary>
    internal void PrepareServerScreen()
    {
        HUDScript.PlayerLoggedIn = true;
        Start();
        
        roomsMenu_Button.SetActive(true);
        roomsMenu_Screen.SetActive(true);
        
        OnRoomPanel_Click();
    }

    #region ROOMS MENU
    public void OnCreateNew_Room_Click()
    {
        serverName_InputPopUP.SetActive(true);
        // Grows the name popup from zero to full scale with ease-out over 0.1 seconds.
        TweenScale openTween=TweenScale.Begin(serverName_InputPopUP,0.1f, new Vector3(1.0f, 1.0f, 1.0f));
        openTween.from = Vector3.zero;
        openTween.to = new Vector3(1.0f, 1.0f, 1.0f);
        openTween.method = UITweener.Method.EaseOut;
    }

    public void OnCreateNewRoom_OkClick()
    {
        string customMapName = serverName_InputPopUP.transform.Find("Input").GetComponent<UIInput>().value;
        // Empty input and the placeholder text are ignored, leaving the popup open with no
        // feedback.
        if (!string.IsNullOrEmpty(customMapName) && !customMapName.Equals("Enter Map Name"))
        {
            RoomManager.SetRoomLevelName(customMapName);
            StartRoom(customMapName);
        }
    }

    /// <summary>
    /// Only starts a shrink tween. The popup is deactivated later by ServerNameCloseEvent, which
    /// NGUI calls by name when the tween finishes, so that method name must not change.
    /// </summary>
    public void OnCreateNewRoom_CancelClick()
    {
        TweenScale closeTween = TweenScale.Begin(serverName_InputPopUP.gameObject, 0.1f, Vector3.zero);
        closeTween.from = new Vector3(1.0f, 1.0f, 1.0f);
        closeTween.method = UITweener.Method.EaseIn;
        closeTween.eventReceiver = this.gameObject;
        closeTween.callWhenFinished = "ServerNameCloseEvent";
    }

    void ServerNameCloseEvent()
    {
        serverName_InputPopUP.SetActive(false);
    }

    /// <summary>
    /// Stops at 16; clicks past the limit leave both the value and the label unchanged.
    /// </summary>
    public void On_IncreaseMaxPlayers()
    {
            if (maxPlayers < 16)
            {
                maxPlayers++;
                maxPlayers_Label.text = maxPlayers.ToString();
            }
    }

    /// <summary>
    /// Stops at 4.
    /// </summary>
    public void On_DecreaseMaxPlayers()
    {

        if (maxPlayers > 4)
        {
            maxPlayers--;
            maxPlayers_Label.text = maxPlayers.ToString();
        }
    }

    /// <summary>
    /// For example 480 → 600, and the label shows "10:00". No change happens once the value reaches
    /// 960.
    /// </summary>
    public void On_IncreaseTimeLimit()
    {
        if (timeLimit < 960)
        {
            timeLimit += 120;
            int minutes = timeLimit / 60;
            timeLimit_Label.text = minutes.ToString()+":00";
        }
    }

    /// <summary>
    /// For example 480 → 360, shown as "6:00". The floor is 240, shown as "4:00".
    /// </summary>
    public void On_DecreaseTimeLimit()
    {
        if (timeLimit > 240)
        {
            timeLimit -= 120;
            int minutes = timeLimit / 60;
            timeLimit_Label.text = minutes.ToString() + ":00";
        }
    }

    /// <summary>
    /// Reaches 500 in steps of 50 from the starting 100.
    /// </summary>
    public void On_IncreaseScoreLimit()
    {
        if (scoreLimit < 500)
        {
            scoreLimit += 50;
            scoreLimit_Label.text = scoreLimit.ToString();
        }
    }

    public void On_DecreaseScoreLimit()
    {
        if (scoreLimit > 100)
        {
            scoreLimit -= 50;
            scoreLimit_Label.text = scoreLimit.ToString();
        }
    }
	

    /// <summary>
    /// Loads the map editor scene asynchronously in place of the menu scene.
    /// </summary>
    public void OnAddNewCustomMap()
    {
        Application.LoadLevelAsync("fieldeditor");
    }

    /// <summary>
    /// The argument becomes only the room's display name. The scene comes from MenuHelper mapping
    /// the level popup's display text to a level name. The custom map name is passed on only when
    /// the level selection contains "Custom Map".
    /// </summary>
    internal void StartRoom(string levelName)
    {
        string generatedLevelName = MenuHelper.FindLevelNameByDisplayName(levelInputList.value);

        ReadyRoomScript.newLevelToLoad = generatedLevelName;
        ReadyRoomScript.newLevelName = levelName;

        if (levelInputList.selection.Contains("Custom Map"))
        {
            FPSCoordinator.instance.CustomMapName = customMapInputList.selection;
        }

        // Unlike FakeRoomClick, this path uses the player-chosen maxPlayers.
        CreateNewRoomSettings newRoomSettings = new CreateNewRoomSettings();
        newRoomSettings.m_maxPlayers = maxPlayers;
        newRoomSettings.m_scoreLimit = scoreLimit;
        newRoomSettings.m_respawnWait = 3;
        newRoomSettings.m_timeLimit = timeLimit;
        newRoomSettings.m_gameType = NetGameType.FreeForAll;
        newRoomSettings.m_levelName = generatedLevelName;

        gameManagerScript.CreateRoom(newRoomSettings);
    }

    public void On_JoinButtonClick(RoomInfo roomID)
    {
        // Stores the paintball colour as a hex string on the Photon player before asking to join.
        PlayerManager.SetPlayerColour(PhotonNetwork.player, PlayerStatistics.instance.RGBToHex(PlayerStatistics.instance.paintballColor));

        startingNewRoom = true;
        gameManagerScript.JoinRoom(roomID);
    }
	
    /// <summary>
    /// Three cases follow. A non-demo player picking a custom map gets the map list and the Add
    /// button. A demo player picking one gets only the notification label. Any other level hides
    /// all three.
    /// </summary>
    public void OnLevelInput_Change()
    {
        if (levelInputList.value.Contains("Custom Map")&&!PlayerStatistics.instance.demoAccount)
        {
            customMapNotificationLabel.gameObject.SetActive(false);
            customMapInputList.transform.parent.gameObject.SetActive(true);
            addNewCustomMap_Button.SetActive(true);
        }
        else if (levelInputList.value.Contains("Custom Map") && PlayerStatistics.instance.demoAccount)
        {
            customMapNotificationLabel.gameObject.SetActive(true);
            customMapInputList.transform.parent.gameObject.SetActive(false);
            addNewCustomMap_Button.SetActive(false);
        }
        else
        {
            customMapNotificationLabel.gameObject.SetActive(false);
            customMapInputList.transform.parent.gameObject.SetActive(false);
            addNewCustomMap_Button.SetActive(false);
        }
    }
	
    #endregion

    #region PANEL SWITCHING
    /// <summary>
    /// Each tab handler shows exactly one of the three tab screens and hides the options screen and
    /// colour picker. The active tab gets the dark background and tinted label; the other two get a
    /// transparent background and a white label.
    /// </summary>
    public void OnRoomPanel_Click()
    {
        roomsMenu_Screen.SetActive(true);
        characterMenu_Screen.SetActive(false);
        controlsMenu_Screen.SetActive(false);
        optionsMenu_Screen.SetActive(false);
        colorPickerPanel.SetActive(false);

        roomsMenu_Button.transform.FindChild("RoomsBtnBG").GetComponent<UISprite>().color = new Color(0f, 0f, 0f, 0.3764706f);
        roomsMenu_Button.transform.FindChild("RoomsBtnLabel").GetComponent<UILabel>().color = new Color(0.4705882f, 1f, 0.4705882f,1f);
        
        characterMenu_Button.transform.FindChild("CharacterBtnBG").GetComponent<UISprite>().color = new Color(1f, 1f, 1f, 0f);
        characterMenu_Button.transform.FindChild("CharacterBtnLabel").GetComponent<UILabel>().color = new Color(1f, 1f, 1f, 1f);

        controlsMenu_Button.transform.FindChild("ControlsBtnBG").GetComponent<UISprite>().color = new Color(1f, 1f, 1f, 0.0f);
        controlsMenu_Button.transform.FindChild("ControlsBtnLabel").GetComponent<UILabel>().color = new Color(1f, 1f, 1f, 1f);
    }

    public void OnCharacterPanel_Click()
    {
        roomsMenu_Screen.SetActive(false);
        characterMenu_Screen.SetActive(true);
        controlsMenu_Screen.SetActive(false);
        optionsMenu_Screen.SetActive(false);
        colorPickerPanel.SetActive(false);

        colorPickSprite.GetComponent<UISlicedSprite>().color = PlayerStatistics.instance.paintballColor;
        // Reapplies the saved costume, helmet and mask strings to the preview models. For non-demo
        // accounts, each call also sends the value to the server again.
        OnCustomeChange(PlayerStatistics.instance.CostumeType);
        OnCustomeChange(PlayerStatistics.instance.HelmetType);
        OnCustomeChange(PlayerStatistics.instance.MaskType);

        roomsMenu_Button.transform.FindChild("RoomsBtnBG").GetComponent<UISprite>().color = new Color(1f, 1f, 1f, 0f); ;
        roomsMenu_Button.transform.FindChild("RoomsBtnLabel").GetComponent<UILabel>().color = new Color(1f, 1f, 1f, 1f);

        characterMenu_Button.transform.FindChild("CharacterBtnBG").GetComponent<UISprite>().color = new Color(0f, 0f, 0f, 0.3764706f);
        characterMenu_Button.transform.FindChild("CharacterBtnLabel").GetComponent<UILabel>().color = new Color(0.4705882f, 1f, 0.4705882f,1f);

        controlsMenu_Button.transform.FindChild("ControlsBtnBG").GetComponent<UISprite>().color = new Color(1f, 1f, 1f, 0.0f);
        controlsMenu_Button.transform.FindChild("ControlsBtnLabel").GetComponent<UILabel>().color = new Color(1f, 1f, 1f, 1f);
    }

    public void OnControlsPanel_Click()
    {
        roomsMenu_Screen.SetActive(false);
        characterMenu_Screen.SetActive(false);
        controlsMenu_Screen.SetActive(true);
        optionsMenu_Screen.SetActive(false);
        colorPickerPanel.SetActive(false);

        roomsMenu_Button.transform.FindChild("RoomsBtnBG").GetComponent<UISprite>().color = new Color(1f, 1f, 1f, 0f); 
        roomsMenu_Button.transform.FindChild("RoomsBtnLabel").GetComponent<UILabel>().color = new Color(1f, 1f, 1f, 1f);

        characterMenu_Button.transform.FindChild("CharacterBtnBG").GetComponent<UISprite>().color = new Color (1f,1f,1f,0f); 
        characterMenu_Button.transform.FindChild("CharacterBtnLabel").GetComponent<UILabel>().color = new Color(1f, 1f, 1f, 1f);

        controlsMenu_Button.transform.FindChild("ControlsBtnBG").GetComponent<UISprite>().color = new Color(0f,0f,0f,0.3764706f);
        controlsMenu_Button.transform.FindChild("ControlsBtnLabel").GetComponent<UILabel>().color = new Color(0.4705882f, 1f, 0.4705882f, 1f);
    }
    #endregion

    #region CHANGE PASSWORD PANEL METHODS
    /// <summary>
    /// Base path for the password-change request; ChangePassCall appends the script name.
    /// </summary>
    const string kChangePassWebPath = "https://play-site.example/webplayer/";
    GameObject changePasswordGO;
    GameObject changePasswordErrorPopupGO;
    /// <summary>
    /// Opens the change-password panel and focuses the old-password input.
    /// </summary>
    void ChangePass()
    {
        changePasswordGO.SetActive(true);

        changePasswordGO.transform.Find("OldPassInput").GetComponent<UIInput>().isSelected = true;
    }

    /// <summary>
    /// The three fields are checked in order: old, new, then confirm. Each must be non-empty and
    /// not only spaces, otherwise "All fields are required!!" is shown. Only then are new and
    /// confirm compared. For example, a new value "abc1" with confirm "abc2" shows "Passwords do
    /// not match!!" and sends nothing.
    /// </summary>
    void ChangePassSubmitClick()
    {
        string oldPass = changePasswordGO.transform.Find("OldPassInput").GetComponent<UIInput>().value;
        if (!string.IsNullOrEmpty(oldPass) && !ConsistsOfWhiteSpace(oldPass))
        {
            string newPass = changePasswordGO.transform.Find("NewPassInput").GetComponent<UIInput>().value;
            if (!string.IsNullOrEmpty(newPass) && !ConsistsOfWhiteSpace(newPass))
            {
                string confirmNewPass = changePasswordGO.transform.Find("ConfirmNewPassInput").GetComponent<UIInput>().value;
                if (!string.IsNullOrEmpty(confirmNewPass) && !ConsistsOfWhiteSpace(confirmNewPass))
                {
                    if (confirmNewPass == newPass)
                    {
                        //call the method to change password.

                        StartCoroutine(ChangePassCall(oldPass,newPass));
                    }
                    else
                    {
                        ShowChangePassPopupError("Passwords do not match!!");
                    }
                }
                else
                {
                    ShowChangePassPopupError("All fields are required!!");
                }
            }
            else
            {
                ShowChangePassPopupError("All fields are required!!");
            }
        }
        else
        {
            ShowChangePassPopupError("All fields are required!!");
        }
    }

    /// <summary>
    /// Posts the current password, the new password and the player ID as a form. The loader overlay
    /// covers the request and is hidden once the WWW finishes, before the result is examined.
    /// </summary>
    IEnumerator ChangePassCall(string oldPass, string newPass)
    {
        WWWForm form = new WWWForm();

        form.AddField("currpwd", oldPass);
        form.AddField("newpwd", newPass);
        Debug.Log(PlayerStatistics.instance.playerID);
        form.AddField("userid", PlayerStatistics.instance.playerID);

        Hashtable postHeader = new Hashtable();
        postHeader.Add("Accept-Language", "en-US,en;q=0.8");

        loaderPanel.SetActive(true);
        WWW changePassRequest = new WWW(kChangePassWebPath + "changepwd.php", form.data, postHeader);
        yield return changePassRequest;
        loaderPanel.SetActive(false);

        // A transport error shows a generic failure message and clears all three inputs.
        if (changePassRequest.error != null)
        {
            Debug.Log(changePassRequest.error);
            ShowChangePassPopupError("Change Of Password Failed");
            changePasswordGO.transform.Find("OldPassInput").GetComponent<UIInput>().value = string.Empty;
            changePasswordGO.transform.Find("NewPassInput").GetComponent<UIInput>().value = string.Empty;
            changePasswordGO.transform.Find("ConfirmNewPassInput").GetComponent<UIInput>().value = string.Empty;
        }
        else
        {
            Debug.Log(changePassRequest.text);
            // A body containing "ERROR" is treated as a server-side refusal. The text after its
            // first eight characters is shown as the message.
            if (changePassRequest.text.Contains("ERROR"))
            {
                string errorText = changePassRequest.text;
                string message = errorText.Substring(8);
                Debug.Log(message);

                ShowChangePassPopupError(message);
                changePasswordGO.transform.Find("OldPassInput").GetComponent<UIInput>().value = string.Empty;
                changePasswordGO.transform.Find("NewPassInput").GetComponent<UIInput>().value = string.Empty;
                changePasswordGO.transform.Find("ConfirmNewPassInput").GetComponent<UIInput>().value = string.Empty;
            }
            else
            {
                // On success, the panel closes and clears itself, and the confirmation reuses the
                // error popup.
                CloseChangePassPanel();
                ShowChangePassPopupError("Successfully Changed The Password !!!");
            }
        }
    }

    /// <summary>
    /// Only the plain space character counts. A string of tabs returns false, and an empty string
    /// returns true, though callers reject empty strings first.
    /// </summary>
    bool ConsistsOfWhiteSpace(string s)
    {
        foreach (var c in s)
            if (c != ' ')
                return false;
        return true;
    }

    /// <summary>
    /// The same popup shows errors and the success notice. Its OK button is rewired each time to
    /// call ClosePopup.
    /// </summary>
    void ShowChangePassPopupError(string text)
    {
        changePasswordErrorPopupGO.SetActive(true);
        changePasswordErrorPopupGO.transform.Find("OK").gameObject.SetActive(true);
        changePasswordErrorPopupGO.transform.Find("Label").GetComponent<UILabel>().text = text;

        changePasswordErrorPopupGO.transform.Find("OK").GetComponent<UIButtonMessage>().functionName = "ClosePopup";
    }

    void CloseChangePassPanel()
    {
        changePasswordGO.SetActive(false);
        changePasswordGO.transform.Find("OldPassInput").GetComponent<UIInput>().value = string.Empty;
        changePasswordGO.transform.Find("NewPassInput").GetComponent<UIInput>().value = string.Empty;
        changePasswordGO.transform.Find("ConfirmNewPassInput").GetComponent<UIInput>().value = string.Empty;
    }

    void ClosePopup()
    {
        changePasswordErrorPopupGO.SetActive(false);
    }
    #endregion

    #region CHARACTER MENU
    GameObject colorPickerPanel;
    public GameObject paintballObject;
    public Color[] paintballColors;

    GameObject colorPickSprite;

    /// <summary>
    /// Shrinks the options screen to zero. DeactivateOptionsPanel, called by name with the tweener
    /// as its argument, hides it once the tween ends.
    /// </summary>
    void CloseOptionsPanel()
    {
        TweenScale closeTween = TweenScale.Begin(optionsMenu_Screen.gameObject, 0.1f, Vector3.zero);
        closeTween.from = new Vector3(1.0f, 1.0f, 1.0f);
        closeTween.method = UITweener.Method.EaseIn;
        closeTween.eventReceiver = this.gameObject;
        closeTween.callWhenFinished = "DeactivateOptionsPanel";
    }

    void DeactivateOptionsPanel(UITweener tweener)
    {
        optionsMenu_Screen.SetActive(false);
    }

    /// <summary>
    /// Opens the colour picker. It builds one swatch per entry in paintballColors under the grid
    /// only on the first call, and colorsCreated prevents duplicate swatches on later opens.
    /// </summary>
    void CreateColors()
    {
        colorPickerPanel.SetActive(true);

        if (!colorsCreated)
        {
            colorsCreated = true;

            GameObject colorGrid = colorPickerPanel.transform.Find("ColorPickerGrid").gameObject;

            foreach (Color color in paintballColors)
            {
                GameObject colorGO = (GameObject)Instantiate(paintballObject, colorGrid.transform.position, Quaternion.identity);
                colorGO.transform.parent = colorGrid.transform;
                // Each swatch is scaled to 0.8 after parenting, and the grid's Reposition then
                // lays them out.
                colorGO.transform.localScale = new Vector3(0.8f, 0.8f, 0.8f);
                colorGO.GetComponentInChildren<UISlicedSprite>().color = color;
            }

            colorGrid.GetComponent<UIGrid>().Reposition();
        }
    }

    bool colorsCreated = false;
    Color selectedColor;

    /// <summary>
    /// Updates PlayerStatistics, sends the colour to the server, updates the swatch on the
    /// character screen and closes the picker.
    /// </summary>
    public void SetColour(Color color)
    {
        selectedColor = color;

        PlayerStatistics.instance.paintballColor = selectedColor;

        SaveColor(color);

        colorPickSprite.GetComponent<UISlicedSprite>().color = color;

        colorPickerPanel.SetActive(false);
    }

    /// <summary>
    /// Sends the colour as a hex string under the "paintball_color" key. Unlike costume changes,
    /// this is sent for demo accounts too.
    /// </summary>
    public void SaveColor(Color color)
    {
        string hexString = PlayerStatistics.instance.RGBToHex(color);
        StartCoroutine(PlayerStatistics.instance.SendData("paintball_color", hexString, false));
    }

    [SerializeField]
    Material[] costumeMaterials;
    [SerializeField]
    GameObject costumeObject;
    [SerializeField]
    Material[] helmetMaterials;
    [SerializeField]
    GameObject helmetObject;
    [SerializeField]
    Material[] maskMaterials;
    [SerializeField]
    GameObject maskObject;

    /// <summary>
    /// The type is matched by substring and the index selects the material from the matching array.
    /// The pair is stored as "type index", for example "Helmet 2", which is the form
    /// OnCustomeChange parses back. Server saves are skipped for demo accounts.
    /// </summary>
    public void OnCharacterCustomize(string type, int index)
    {
        string concateString = type + " " + index;
        if (type.Contains("Costume"))
        {
            costumeObject.gameObject.renderer.material = costumeMaterials[index];
            PlayerStatistics.instance.CostumeType = concateString;
            if (!PlayerStatistics.instance.demoAccount)
            {
                StartCoroutine(PlayerStatistics.instance.SendData("CostumeType", concateString, false));
            }
        }
        else if (type.Contains("Helmet"))
        {
            helmetObject.gameObject.renderer.material = helmetMaterials[index];
            PlayerStatistics.instance.HelmetType = concateString;
            if (!PlayerStatistics.instance.demoAccount)
            {
                StartCoroutine(PlayerStatistics.instance.SendData("HelmetType", concateString, false));
            }
        }
        else if (type.Contains("Mask"))
        {
            maskObject.gameObject.renderer.material = maskMaterials[index];
            PlayerStatistics.instance.MaskType = concateString;
            if (!PlayerStatistics.instance.demoAccount)
            {
                StartCoroutine(PlayerStatistics.instance.SendData("MaskType", concateString, false));
            }
        }
    }

    /// <summary>
    /// Turns a stored string such as "Mask 3" back into ("Mask", 3). Digits are checked in the
    /// order 0 to 3 and the first match wins; with no digit the index stays 0. A string naming none
    /// of the three types yields an empty type, which OnCharacterCustomize ignores.
    /// </summary>
    private void OnCustomeChange(string name)
    {
        string customeName = string.Empty;
        int index = 0;
        if (name.Contains("Costume"))
        {
            customeName = "Costume";
        }
        else if (name.Contains("Helmet"))
        {
            customeName = "Helmet";			
        }
        else if (name.Contains("Mask"))
        {
            customeName = "Mask";			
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

        OnCharacterCustomize(customeName, index);
    }
    #endregion
    #region OPTIONS MENU
    private UILabel qualityLabel;
    private UILabel antiAliasingLabel;
    /// <summary>
    /// The label is always re-read from QualitySettings, so it stays correct when the level is
    /// already at its limit and does not move.
    /// </summary>
    void QualityPlusClick()
    {
        QualitySettings.IncreaseLevel();
        qualityLabel.text = QualitySettings.names[QualitySettings.GetQualityLevel()].ToString();
    }

    void QualityMinusClick()
    {
        QualitySettings.DecreaseLevel();
        qualityLabel.text = QualitySettings.names[QualitySettings.GetQualityLevel()].ToString();

    }

    /// <summary>
    /// values 
    /// 0
    /// 2
    /// 4
    /// 8 max
    /// </summary>
    void AAPlusClick()
    {
        // Steps through the supported sample counts: 0 → 2 → 4 → 8. At 8, or for any other value,
        // the setting is left as it is and only the label is refreshed, for example "4X".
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
            default:
                break;
        }

        antiAliasingLabel.text = QualitySettings.antiAliasing + "X";
    }

    void AAMinusClick()
    {
        // Mirrors AAPlusClick downward, stopping at 0; unlisted values are left unchanged.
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
            default:
                break;
        }

        antiAliasingLabel.text = QualitySettings.antiAliasing + "X";
    }

    void OnSensitivityChange(float val)
    {
    }
    #endregion
    /// <summary>
    /// Hides the loading panel and shows the sibling main menu panel found by name under the same
    /// parent.
    /// </summary>
    public void ShowMainMenuPanel()
    {
        loadingPanel.SetActive(false);
        GameObject mainMenuPanel = transform.parent.transform.FindChild("MainMenuPanel").gameObject;
        mainMenuPanel.SetActive(true);
    }
}
