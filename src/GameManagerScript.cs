/*
 * Creates and joins network rooms, stays alive across scene loads, and sets up the local player
 * and any bots once a match scene is running. On the web player, room creation and joining first
 * fetch the level's asset bundle. LoadCurrentLevel shows download progress, which Update mirrors
 * on screen, and then resumes with the step chosen by creatingFakeRoom and joinClick.
 * CreateAndJoin opens a room already in a match, with a bot count. StartCreatingRoom opens a
 * countdown room and loads the ready room. OnJoinedRoom sends a joining player to the ready room
 * or into the running match.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GameManagerScript : MonoBehaviour
{
    /// <summary>
    /// Settings from the last CreateRoom or CreateAndJoinEmptyRoom call, kept so LoadCurrentLevel
    /// can create the room once the bundle download ends.
    /// </summary>
    CreateNewRoomSettings newRoomSettings;

	static public int BundleVersion = 8;

    /// <summary>
    /// Filled by SetDemoUserUniqueID from the PlayerPrefs key UUID, so a device keeps the same ID
    /// across runs.
    /// </summary>
    public static string demo_unique_user_id;

    GameAnalyticsSetup gameAnalyticsScript;
    HUDScript hudScript;
    FPSCoordinator fpsCordinatorScript;

    bool creatingFakeRoom = false;
    /// <summary>
    /// True only while LoadCurrentLevel is downloading a bundle it was told to redownload; Update
    /// then copies the download progress to the loading panel.
    /// </summary>
    bool cacheDownloadStarted = false;

    GameObject loadingPanel;

    NetRoomState roomState;

    GameObject mainMenuHUD;
    UIFilledSprite loadingFilledSprite;
    UILabel loadingStatus;

    CreateNewRoomSettings globalSettings;

    GameObject errorPanel;

    void Awake()
    {
        // Keeps this object, its listeners and its flags alive across scene loads, so a download
        // started in the menu can still create or join a room after the scene changes.
        DontDestroyOnLoad(this);

        fpsCordinatorScript = GameObject.Find("FPSCoordinator").GetComponent<FPSCoordinator>();

        // The older menu (MainMenuManager) asks for its rooms by message, after its own bundle download.
        Messenger.AddListener<CreateNewRoomSettings, string>("CreatAndJoinEmptyRoom", (settings, levelName) =>
        {
            ReadyRoomScript.newLevelToLoad = levelName;
            // newLevelToLoad is the scene name used for loading and bundle lookup; newLevelName is
            // the display name shown to players and stored as RoomLevelName.
            ReadyRoomScript.newLevelName = GameObject.Find("MenuHelper").GetComponent<MenuHelper>().FindLevelDisplayNameByName(levelName);
            // Goes straight to CreateAndJoin and skips the bundle step in CreateAndJoinEmptyRoom.
            CreateAndJoin(settings);
        });
        // Finds the room by name in the lobby's current room list, then joins it.
        Messenger.AddListener<string>("JoinRoom", roomName => JoinRoom(System.Array.Find(PhotonNetwork.GetRoomList(), room => room.name == roomName)));
    }


    void OnLevelWasLoaded()
    {
        // The menu UI is rebuilt each time StartMenuScene loads, while this object survives, so
        // its references are looked up again here. GetCurrentLevelURL and LoadCurrentLevel need
        // loadingPanel, and the error paths need errorPanel.
        if (Application.loadedLevelName.Equals("StartMenuScene"))
        {
            hudScript = GameObject.Find("MainMenu").GetComponent<HUDScript>();

            errorPanel = hudScript.transform.Find("Camera/Anchor/ServerErrorPanel").gameObject;
            // Any error panel that was showing before the scene reload starts out hidden.
            errorPanel.gameObject.SetActive(false);

            loadingPanel = hudScript.transform.Find("Camera/Anchor/LoadingPanel").gameObject;

            gameAnalyticsScript = GameObject.Find("GameManager").GetComponent<GameAnalyticsSetup>();
            mainMenuHUD = GameObject.Find("MainMenuPanel");
            loadingFilledSprite = loadingPanel.transform.FindChild("LoaderProgress").GetComponent<UIFilledSprite>();
            loadingStatus = loadingPanel.transform.FindChild("DownloadLabel").GetComponent<UILabel>();
        }
    }

    void OnCreatedRoom()
    {
	}

    void Start()
    {
        SetDemoUserUniqueID();
    }

    internal void SetDemoUserUniqueID()
    {
        //DEMO USE
        demo_unique_user_id = PlayerPrefs.GetString("UUID");
        // On a first run no ID is stored yet, so the device identifier is taken and saved for
        // later runs.
        if (demo_unique_user_id.Equals(string.Empty))
        {
            demo_unique_user_id = SystemInfo.deviceUniqueIdentifier;
            PlayerPrefs.SetString("UUID", demo_unique_user_id);
        }
        //DEMO USE
    }
    
    /// <summary>
    /// A player who joined a room in its countdown goes to the ready room; its creator, the master,
    /// is already on the way there.
    /// </summary>
    void OnJoinedRoom()
    {
        if (RoomManager.state == NetRoomState.GameStartCountdown)
        {
            if (!PhotonNetwork.isMasterClient)
            {
                Application.LoadLevelAsync("ReadyRoom");
            }
            return;
        }
        else if (RoomManager.state == NetRoomState.InMatch)
        {                                                                                                               
            // A match is already running. Custom maps are set up through the FPSCoordinator's
            // SetUpBunkers coroutine, not by loading a scene.
            if(ReadyRoomScript.newLevelToLoad.Contains("CustomMap"))
            {
                StartCoroutine(SetupSceneForCustomMap());
            }
            else
            {
                PhotonNetwork.LoadLevel(ReadyRoomScript.newLevelToLoad);
                // Set right after the load call, so FPSCoordinator knows this player enters the
                // match through this level load.
                fpsCordinatorScript.PlayerEnteringMatchOnLevelLoad = true;
            }
        }
    }

    IEnumerator SetupSceneForCustomMap()
	{
        yield return StartCoroutine(fpsCordinatorScript.SetUpBunkers());
	}

    void OnGUI()
    {
    }

    internal void CreateAndJoinEmptyRoom(CreateNewRoomSettings newRoomSettings)
    {
        this.newRoomSettings = newRoomSettings;
        // LoadCurrentLevel reads this flag after download to choose CreateAndJoin over
        // StartCreatingRoom; CreateRoom and JoinRoom reset it.
        creatingFakeRoom = true;
        if (Application.isWebPlayer)
        {
            // A cached bundle is loaded with redownload false, so no loading panel appears. An
            // uncached bundle passes true, which shows the panel and tracks progress.
            if (AssetBundleManager.CheckBundleCacheStatus(GetCurrentLevelURL(ReadyRoomScript.newLevelToLoad)))
            {
				Debug.Log("Already Downloaded Load From Memory");
				Debug.Log("Level url"+GetCurrentLevelURL (ReadyRoomScript.newLevelToLoad));
                StartCoroutine(LoadCurrentLevel(GetCurrentLevelURL(ReadyRoomScript.newLevelToLoad), false, false, null));
            }
            else
            {
				Debug.Log("Never Downloaded Download Now");
				Debug.Log("Level url" + GetCurrentLevelURL (ReadyRoomScript.newLevelToLoad));
                StartCoroutine(LoadCurrentLevel(GetCurrentLevelURL(ReadyRoomScript.newLevelToLoad), true, false, null));
            }
        }
        else
        {
			// Outside the web player no bundle is needed, so the room is created at once.
			CreateAndJoin (this.newRoomSettings);
        }
    }

    void CreateAndJoin(CreateNewRoomSettings newRoomSettings)
    {
        creatingFakeRoom = true;

        // The room starts in InMatch, so players who join later skip the ready room and load the
        // level from OnJoinedRoom.
        RoomManager.state = NetRoomState.InMatch;
        RoomManager.SetMasterClient(PhotonNetwork.player.ID.ToString());

        ExitGames.Client.Photon.Hashtable roomProp = new ExitGames.Client.Photon.Hashtable();
        roomProp.Add("LevelName", ReadyRoomScript.newLevelToLoad);
        roomProp.Add("GameState", (int)NetRoomState.InMatch);
        roomProp.Add("TimeLimit", newRoomSettings.m_timeLimit);
        roomProp.Add("RoomLevelName", ReadyRoomScript.newLevelName);

        // The bot count is picked by a substring of the display name. For example, a name
        // containing Yukon gives 3. A name that matches none of the three gets no BotCount
        // property at all.
        if (ReadyRoomScript.newLevelName.Contains("Scotla"))
        {
            roomProp.Add("BotCount", 4);
        }
        else if (ReadyRoomScript.newLevelName.Contains("Yukon"))
        {
            roomProp.Add("BotCount", 3);
        }
        else if (ReadyRoomScript.newLevelName.Contains("Kansas"))
        {
            roomProp.Add("BotCount", 2);
        }

        // Only these keys appear in the lobby list; TimeLimit is visible only inside the room.
        string[] roomPropInLobby = { "LevelName", "GameState", "RoomLevelName", "BotCount" };

        try
        {
            // The room name is the level name followed by a GUID in N format (32 hex digits, no
            // hyphens), so two rooms for the same level get different names. The two true
            // arguments make the room visible and open.
            PhotonNetwork.CreateRoom(newRoomSettings.m_levelName
													 + System.Guid.NewGuid().ToString("N"),
                                                     true, true, newRoomSettings.m_maxPlayers, roomProp, roomPropInLobby);
			RoomManager.SetRoomLevelName (ReadyRoomScript.newLevelName);
        }
        catch (UnityException)
        {
			// A failed create shows the server error panel. No retry is made here, unlike in
			// StartCreatingRoom.
			errorPanel.gameObject.SetActive (true);
        }
    }

    internal void SetupForMatch()
    {
        // Match analytics go through the GameAnalytics object in this scene, not the GameManager
        // one found in the start menu.
        gameAnalyticsScript = GameObject.Find("GameAnalytics").GetComponent<GameAnalyticsSetup>();
        // Each client spawns its own player over the network, 15 units above the origin. The HUD
        // and audio listener are switched on only for this instance, the one this client spawned.
        GameObject playerObject = PhotonNetwork.Instantiate("AdvancedPlayer", new Vector3(0, 15f, 0), Quaternion.identity, 0).gameObject;
        playerObject.GetComponent<PlayerHUDScript>().enabled = true;
        playerObject.GetComponent<AudioListener>().enabled = true;
        // The object is named after its owner's actor ID.
        playerObject.name = playerObject.gameObject.GetPhotonView().owner.ID.ToString();

        gameAnalyticsScript.SetDesignNewEvent("Instantiated a Player");
        
        PlayerManager.PreparePlayer(PhotonNetwork.player);
        Debug.Log("Preparing Player");

        // Network-instantiated objects appear on every client, so only the master spawns bots;
        // otherwise each client would add its own set.
        if(PhotonNetwork.isMasterClient)
        {
            int botCount = 0;
            // Example: in Custom Map 2 the master spawns 2 Agent objects and logs the Bots mode.
            // Any other level spawns no bots and logs Players.
            if (Application.loadedLevelName.Equals("Custom Map 1"))
            {
                botCount = 3;
                gameAnalyticsScript.SetGameModeEvent("Bots");
            }
            else if (Application.loadedLevelName.Equals("Custom Map 2"))
            {
                botCount = 2;
                gameAnalyticsScript.SetGameModeEvent("Bots");
            }
            else if (Application.loadedLevelName.Equals("Custom Map 3"))
            {
                botCount = 1;
                gameAnalyticsScript.SetGameModeEvent("Bots");
            }
            else
            {
                gameAnalyticsScript.SetGameModeEvent("Players");
            }

            for (int x = 0; x < botCount; x++)
            {
                PhotonNetwork.Instantiate("Agent", new Vector3(0, 0, 0), Quaternion.identity, 0);
            }
        }
    }

    void Update()
    {
        if (cacheDownloadStarted)
        {
            // progress runs from 0 to 1. A value of 0.4567 shows as 45.7 % with the F1 format.
            loadingFilledSprite.fillAmount = AssetBundleManager.www.progress;
            loadingStatus.text = (AssetBundleManager.www.progress * 100.0f).ToString("F1") + " %";
        }
        // The F key switches between fullscreen and windowed mode.
        if (Input.GetKeyDown(KeyCode.F))
        {
            if (Screen.fullScreen == false)
            {
                Screen.fullScreen = true;
            }
            else
            {
                Screen.fullScreen = false;
            }
        }
    }

    internal void CreateRoom(CreateNewRoomSettings newRoomSettings)
    {
        this.newRoomSettings = newRoomSettings;
        // False makes LoadCurrentLevel end with StartCreatingRoom, which opens a countdown room
        // once the bundle is ready.
        creatingFakeRoom = false;

        if (Application.isWebPlayer)
        {
            // This is the same cache check as in CreateAndJoinEmptyRoom: redownload is true only
            // when the bundle is not cached yet.
            if (AssetBundleManager.CheckBundleCacheStatus(GetCurrentLevelURL(ReadyRoomScript.newLevelToLoad)))
            {
				Debug.Log("Already Downloaded Load From Memory");
				Debug.Log("Level url"+ReadyRoomScript.newLevelToLoad);
                StartCoroutine(LoadCurrentLevel(GetCurrentLevelURL(ReadyRoomScript.newLevelToLoad), false, false, null));
            }
            else
            {
				Debug.Log("Never Downloaded Download Now");
				Debug.Log("Level url"+ReadyRoomScript.newLevelToLoad);
                StartCoroutine(LoadCurrentLevel(GetCurrentLevelURL(ReadyRoomScript.newLevelToLoad), true, false, null));
            }
        }
        else
        {
            StartCreatingRoom(this.newRoomSettings);
        }

    }

    internal void StartCreatingRoom(CreateNewRoomSettings newRoomSettings)
    {
        //DEMO USE
        ExitGames.Client.Photon.Hashtable roomProp = new ExitGames.Client.Photon.Hashtable();
        roomProp.Add("LevelName", ReadyRoomScript.newLevelToLoad);
        // The countdown state sends players who join later to the ready room through OnJoinedRoom.
        roomProp.Add("GameState", (int)NetRoomState.GameStartCountdown);
        roomProp.Add("TimeLimit", newRoomSettings.m_timeLimit);
        roomProp.Add("RoomLevelName", ReadyRoomScript.newLevelName);
        string[] roomPropInLobby = { "LevelName", "GameState", "RoomLevelName" };
        // Up to three create attempts are made, each with a fresh GUID suffix. The error panel
        // appears only if all three throw UnityException.
        try
        {
            PhotonNetwork.CreateRoom(newRoomSettings.m_roomName
                                                     + System.Guid.NewGuid().ToString("N"),
                                                     true, true, newRoomSettings.m_maxPlayers, roomProp, roomPropInLobby);
            // The ready room loads right after the create request, without waiting for
            // OnCreatedRoom.
            Application.LoadLevelAsync("ReadyRoom");
        }
        catch (UnityException)
        {
            try
            {
                PhotonNetwork.CreateRoom(newRoomSettings.m_roomName
                                                         + System.Guid.NewGuid().ToString("N"),
                                                         true, true, newRoomSettings.m_maxPlayers, roomProp, roomPropInLobby);
                Application.LoadLevelAsync("ReadyRoom");
            }
            catch (UnityException)
            {
                try
                {
                    PhotonNetwork.CreateRoom(newRoomSettings.m_roomName
                                                             + System.Guid.NewGuid().ToString("N"),
                                                             true, true, newRoomSettings.m_maxPlayers, roomProp, roomPropInLobby);
                    Application.LoadLevelAsync("ReadyRoom");
                }
                catch (UnityException)
                {
                    errorPanel.gameObject.SetActive(true);
                }
            }
        }
    }

    internal void JoinRoom(RoomInfo roomID)
    {
		// The level and state come from the room's lobby properties. newLevelToLoad is set so that
		// OnJoinedRoom can load the level if the room is already in a match.
		string levelToLoad = RoomManager.GetRoomLevel (roomID);
        roomState = RoomManager.GetRoomState(roomID);
        // Cleared so that LoadCurrentLevel treats the finished download as a join.
        creatingFakeRoom = false;
		Debug.Log("Room State is "+roomState);
        ReadyRoomScript.newLevelToLoad = levelToLoad;
        if (Application.isWebPlayer)
        {
            if (AssetBundleManager.CheckBundleCacheStatus(GetCurrentLevelURL(levelToLoad)))
            {
				Debug.Log("Already Downloaded Load From Memory");
				Debug.Log("Level url" + GetCurrentLevelURL (levelToLoad));
                // joinClick is true and the room is passed along, so the download ends by joining
                // this room.
                StartCoroutine(LoadCurrentLevel(GetCurrentLevelURL(levelToLoad), false, true, roomID));
            }
            else
            {
				Debug.Log("Never Downloaded Download Now");
				Debug.Log("Level url" + GetCurrentLevelURL (levelToLoad));
                StartCoroutine(LoadCurrentLevel(GetCurrentLevelURL(levelToLoad), true, true, roomID));
            }
        }
        else
        {
            // OnJoinedRoom loads the ready room, or the level of a match in progress.
            PhotonNetwork.JoinRoom(roomID.name);
        }
    }

    void OnPhotonJoinRoomFailed()
    {
		// Shows the server error panel and writes a connection failure message into its
		// Error_Label.
		errorPanel.gameObject.SetActive (true);
		(errorPanel.transform.FindChild ("Error_Label").GetComponent<UILabel>()).text = "Ooops!! Could not connect to the Game!!";
    }

    public IEnumerator LoadCurrentLevel(string url, bool redownload, bool joinClick, RoomInfo roomID)
    {
        if (redownload)
        {
            // Only a real download shows the loading panel and hides the main menu; a cached
            // bundle loads with the menu still visible.
            loadingPanel.SetActive(true);

            if (!mainMenuHUD)
            {
                mainMenuHUD = GameObject.Find("MainMenuPanel");
            }
            mainMenuHUD.SetActive(false);

            cacheDownloadStarted = true;
        }
        // A bundle already in memory is unloaded first. It is then fetched again with the same
        // version value that was passed to Unload.
        if (AssetBundleManager.CheckBundleLoadStatus(url))
        {
	 		Debug.Log("Already Loaded Unload it");
            AssetBundleManager.Unload(url, 1, true);
        }

        // Waits for the download coroutine to finish; progress tracking stops right after.
        yield return StartCoroutine(AssetBundleManager.downloadAssetBundle(url, 1));
		cacheDownloadStarted = false;

        //DEMO USE
        if (!creatingFakeRoom)
        {
            if (joinClick)
            {
                PhotonNetwork.JoinRoom(roomID.name);
            }
            else
            {
                Debug.Log("ITS DONE DOWNLOADING");
				StartCreatingRoom(newRoomSettings);
            }
        }
        else
        {
            Debug.Log("ITS CUSTOM MAP...DOWNLOADING");
			CreateAndJoin(newRoomSettings);
        }
    }

    string GetCurrentLevelURL(string levelName)
    {
        // The first match wins: factory names first, then military names. Every other name, custom
        // maps included, gets the custom map bundle. Each call also sets the loading panel's image
        // to match, so loadingPanel must already be set from the start menu.
        if (levelName.Contains("factory") || levelName.Contains("Factory"))
        {
            Debug.Log("Factory Bundle");
            loadingPanel.transform.FindChild("ImageFile").GetComponent<UISprite>().spriteName = "factory";
            return "http://downloads.game-assets.example/unity3d/factoryarea.unity3d";
        }
        if (levelName.Contains("marea") || levelName.Contains("Millitary"))
        {
            Debug.Log("Military Bundle");
            loadingPanel.transform.FindChild("ImageFile").GetComponent<UISprite>().spriteName = "military";
            return "http://downloads.game-assets.example/unity3d/marea1.unity3d";
        }
        // This branch and the else return the same bundle and the same image.
        if (levelName.Contains("CustomMap") || levelName.Contains("fieldloader") || levelName.Contains("Custom Map") || levelName.Contains("Field"))
        {
            Debug.Log("Getting Custom Map Bundle from Normal");
            loadingPanel.transform.FindChild("ImageFile").GetComponent<UISprite>().spriteName = "customMap";
            return "http://downloads.game-assets.example/unity3d/customMap.unity3d";
        }
        else
        {
            Debug.Log("Getting Custom Map Bundle from Else");
            loadingPanel.transform.FindChild("ImageFile").GetComponent<UISprite>().spriteName = "customMap";
            return "http://downloads.game-assets.example/unity3d/customMap.unity3d";
        }
    }
}
