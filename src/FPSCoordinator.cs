/*
 * Persists across scene loads and drives a Photon match from ready room to game over. While
 * connected, Update starts a readiness check each frame; on the master client, once the room is in
 * countdown and every player is ready, it optionally loads and broadcasts custom map bunker data,
 * picks the scene variant from the day, sunset and night votes, and sends EnteringMatch to all.
 * Each client then loads that level and, in OnLevelWasLoaded, spawns its player, bots and overhead
 * camera. Other RPCs relay chat and statistics, and GameOverScoreDisplay ends the match, shows the
 * scoreboard and saves the local player's totals.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FPSCoordinator : MonoBehaviour
{
    /// <summary>
    /// Groups the three lighting variants of one map; headName is compared with
    /// ReadyRoomScript.newLevelToLoad to pick the entry.
    /// </summary>
    [Serializable]
    public class SubScenes
    {
        public string headName;
        public string daySceneName;
        public string sunsetSceneName;
        public string nightSceneName;
    }

    private string customMapName = string.Empty;   
    private string labelname = string.Empty;
    public string m_currentNetVersion = ".01";
    private int m_minPlayers = 1;
    private int m_minPlayerCount = 2;
    private float m_respawnWait = 3;
    private string m_wantJoinRoomName = string.Empty;
    private string m_wantCreateRoomName = string.Empty;
    /// <summary>
    /// Vote tallies; clients send their votes to the master through CastMyVote, so only the
    /// master's counts cover the whole room.
    /// </summary>
    private int dayVotes, sunsetVotes, nightVotes;
    /// <summary>
    /// Bunker data, set from CustomMapEditor on the master or by the MapDataOverNetwotk RPC on each
    /// client.
    /// </summary>
    [NonSerialized]
    public string[] bunkerNamesArray;
    [NonSerialized]
    public Vector3[] bunkerPositionsArray;
    [NonSerialized]
    public Vector3[] bunkerRotationsArray;
    [SerializeField]
    AudioClip endgameAudio;
    [SerializeField]
    AudioClip playerJoinedAudio;
    [SerializeField]
    AudioClip playerDeadBoomAudio;
    public bool playerDead = false;

    public string selectedServerName;
    private static FPSCoordinator m_instance;
    /// <summary>
    /// Assigned in Start; GameOverScoreBoard reads it, so it must not be called before this
    /// component has started.
    /// </summary>
    public static FPSCoordinator instance;


    public void OnApplicationQuit()
    {
        Application.Quit();
    }


    public string CustomMapName
    {
        get { return customMapName; }
        set { customMapName = value; }
    }

    public string menuLabelName
    {
        get { return labelname; }
        set { labelname = value; }
    }


    /// <summary>
    /// Runs after Awake, so both PhotonView references and instance stay unset until then, and no
    /// RPC may be sent through them before this.
    /// </summary>
    private void Start()
    {
        playerDead = false;
        m_view  = PhotonView.Get(this);
        m_photonView = GetComponent<PhotonView>().photonView;
        isFakeRoom = false;
        instance = this;
    }

    /// <summary>
    /// Keeping this object alive across loads lets the flag set by EnteringMatch survive into
    /// OnLevelWasLoaded in the new scene.
    /// </summary>
    private void Awake()
    {
        InitializeMessaging();
    }

    #region Events

    /// <summary>
    /// Set by EnteringMatch just before loading the level and cleared in OnLevelWasLoaded, so
    /// SetupForMatch runs once per match load and a repeated EnteringMatch does not reload.
    /// </summary>
    private bool m_enteringMatch = false;
    public bool PlayerEnteringMatchOnLevelLoad
    {
        get {return m_enteringMatch;}
        set { m_enteringMatch = value; }
    }

    /// <summary>
    /// When true, EnteringMatch ignores the load request; Start sets it to false.
    /// </summary>
    bool                isFakeRoom;

    private string m_playerName;


    private void InitializeMessaging()
    {
        DontDestroyOnLoad(gameObject);
    }


    /// <summary>
    /// A new coroutine starts every frame; on non-master clients it does nothing, and on the master
    /// the room state check inside keeps the match from launching twice.
    /// </summary>
    public void Update()
    {
        if (PhotonNetwork.connected)
        {
            StartCoroutine(CheckIfAllPlayersAreReady());
        }
    }


    /// <summary>
    /// Finds the subScenes entry whose headName equals the ready room's chosen map and returns its
    /// day, sunset or night scene per the vote; an empty string means no entry matched. For
    /// example, with votes day 1, sunset 3, night 0, GetVotesResult gives Sunset and that entry's
    /// sunsetSceneName is returned.
    /// </summary>
    string GetLevelToLoadFromVotes()
    {
        for (int i = 0; i < subScenes.Length; i++)
        {
            if (ReadyRoomScript.newLevelToLoad == subScenes[i].headName)
            {
                switch (GetVotesResult())
                {
                    case "Day":
                        Debug.Log("LevelName" + subScenes[i].daySceneName);
                        return subScenes[i].daySceneName;
                    case "Sunset":
                        Debug.Log("Heree  2");
                        return subScenes[i].sunsetSceneName;
                    case "Night":
                        Debug.Log("Heree  3");
                        return subScenes[i].nightSceneName;
                    default:
                        Debug.Log("Heree  4");
                        return string.Empty;
                }
            }
        }//end for
        return string.Empty;
    }

    //Get Time As a Result of Votes

    string GetVotesResult()
    {
        // Picks the winning time of day, breaking ties at the top at random among the tied
        // options. Integer Random.Range excludes its upper bound, so Range(0, 3) yields 0, 1 or 2.
        // Example: day 2, sunset 2, night 1 fails the first four tests and matches day == sunset >
        // night, returning Day or Sunset.
        string[] daySunsetNight = { "Day", "Sunset", "Night" };
        string[] daySunset = { "Day", "Sunset" };
        string[] DayNight = { "Day", "Night" };
        string[] SunsetNight = { "Sunset", "Night" };

        // Also covers a round with no votes, where all three counts are zero.
        if (dayVotes == sunsetVotes && dayVotes == nightVotes)
        {
            return daySunsetNight[UnityEngine.Random.Range(0, daySunsetNight.Length)];
        }
        else if (dayVotes > sunsetVotes && dayVotes > nightVotes)
        {
            return daySunsetNight[0];
        }
        else if (sunsetVotes > dayVotes && sunsetVotes > nightVotes)
        {
            return daySunsetNight[1];
        }
        else if (nightVotes > dayVotes && nightVotes > sunsetVotes)
        {
            return daySunsetNight[2];
        }
        else if (dayVotes == sunsetVotes && dayVotes > nightVotes)
        {
            return daySunset[UnityEngine.Random.Range(0, daySunset.Length)];
        }
        else if(dayVotes == nightVotes && dayVotes > sunsetVotes)
        {
            return DayNight[UnityEngine.Random.Range(0, DayNight.Length)];
        }
        else if(sunsetVotes == nightVotes && sunsetVotes > dayVotes)
        {
            return SunsetNight[UnityEngine.Random.Range(0, SunsetNight.Length)];
        }

        return daySunsetNight[UnityEngine.Random.Range(0, daySunsetNight.Length)];
    }


    /// <summary>
    /// Prefixes the local player's name and sends to Others only, so the sender does not receive
    /// its own line through this RPC.
    /// </summary>
    public void NotifyAboutChat(string text)
    {
        string message = PhotonNetwork.player.name + " : " + text;
        m_photonView.RPC("UpdateUserChat", PhotonTargets.Others, message);
    }

    /// <summary>
    /// Needs an object tagged ChatManager carrying a ChatInput in the current scene.
    /// </summary>
    [RPC]
    void UpdateUserChat(string text)
    {
        GameObject.FindWithTag("ChatManager").GetComponent<ChatInput>().OnSubmitOtherUserChat(text);
    }


    /// <summary>
    /// All includes the sender, so its own statistics text updates through the same RPC as everyone
    /// else's.
    /// </summary>
    public void NotifyAboutGameStatistics(string text)
    {
        m_photonView.RPC("UpdateGameStatistics", PhotonTargets.All,  text );
    }


    [RPC]
    void UpdateGameStatistics(string text)
    {
        ((GameStatisticsInput)FindObjectOfType(typeof(GameStatisticsInput))).UpdateGameStatistics(text);
    }

    public void NotifyAboutDynamicGameStatistics(string sender, string message, string target)
    {
        m_photonView.RPC("UpdateDynamicGameStatistics", PhotonTargets.All, sender, message, target);
    }


    /// <summary>
    /// Errors such as a missing StatisticsPanel are logged rather than thrown out of the RPC
    /// handler.
    /// </summary>
    [RPC]
    void UpdateDynamicGameStatistics(string sender, string message, string target)
    {
        try
        {
            GameObject.FindWithTag("StatisticsPanel").GetComponent<GameStatisticsHandler>().UpdateGameStatistics(sender, message, target);
        }
        catch (Exception e)
        {
            Debug.LogException(e);
        }
    }


    /// <summary>
    /// Clears the bunker arrays, waits for CustomMapEditor to load the map named by customMapName,
    /// then points the arrays at the editor's static arrays; array assignment shares them rather
    /// than copying.
    /// </summary>
    public IEnumerator SetCustomMapCoordinates()
    {
            bunkerNamesArray = null;
            bunkerPositionsArray = null;
            bunkerRotationsArray = null;

            yield return StartCoroutine(CustomMapEditor.SetMapElements(customMapName));

            bunkerNamesArray = new string[CustomMapEditor.bunkersCount];
            bunkerPositionsArray = new Vector3[CustomMapEditor.bunkersCount];
            bunkerRotationsArray = new Vector3[CustomMapEditor.bunkersCount];

            bunkerNamesArray = CustomMapEditor.bunkerNamesArray;
            bunkerPositionsArray = CustomMapEditor.bunkerPositionsArray;
            bunkerRotationsArray = CustomMapEditor.bunkerRotationsArray;
    }

    /// <summary>
    /// Stores the received bunker data and places bunkers right away only if a field1 object exists
    /// and its map is not set yet; otherwise the arrays are just kept.
    /// </summary>
    [RPC]
    public void MapDataOverNetwotk(string[] nameList, Vector3[] positionList, Vector3[] rotationList)
    {
        bunkerNamesArray = nameList;
        bunkerPositionsArray = positionList;
        bunkerRotationsArray = rotationList;

        GameObject fieldLoader = GameObject.Find("field1");
        if (fieldLoader && !fieldLoader.GetComponent<FieldLoader>().IsMapSet()) 
        {
            fieldLoader.GetComponent<FieldLoader>().PlaceBunkers();
        }

    }


    internal IEnumerator SetUpBunkers()
    {   
        //Custom Map Data
        yield return StartCoroutine(SetCustomMapCoordinates());
        // AllBuffered keeps the call on the server, so players who join later also receive the map
        // data.
        m_photonView.RPC("MapDataOverNetwotk", PhotonTargets.AllBuffered, bunkerNamesArray, bunkerPositionsArray, bunkerRotationsArray);
    }

    /// <summary>
    /// Does nothing on non-master clients. Bunkers are set up before the level is chosen and
    /// announced, so the buffered map data goes out ahead of EnteringMatch.
    /// </summary>
    private IEnumerator CheckIfAllPlayersAreReady()
    {
        if (PhotonNetwork.isMasterClient)
        {
            if (RoomManager.state == NetRoomState.GameStartCountdown && RoomIsReadyForLaunch())
            {
                // Marking the room InMatch before any yield makes coroutines started on later
                // frames skip the launch while bunker setup is still running.
                RoomManager.state = NetRoomState.InMatch;

                if (customMapName != string.Empty)
                {
                    yield return StartCoroutine(SetUpBunkers());
                }

                // Overwrites the chosen map name with the scene variant, so one name is sent to
                // every client, stored on the room and used for loading.
                ReadyRoomScript.newLevelToLoad = GetLevelToLoadFromVotes();
                // All includes the master, which loads the level through the same EnteringMatch
                // path as the clients.
                m_photonView.RPC("EnteringMatch", PhotonTargets.All, ReadyRoomScript.newLevelToLoad);
                RoomManager.SetRoomLevel(ReadyRoomScript.newLevelToLoad);
                PlayerManager.PreparePlayersForMatch();
                Debug.Log("RoomManager State is " + RoomManager.state);

            }

            if (RoomManager.state == NetRoomState.InMatch)
            {

            }

            yield return new WaitForEndOfFrame();
        }
        
        
    }

    //Initializations
    private GameAnalyticsSetup gameAnalyticsScript;
    /// <summary>
    /// Runs on each client after the match level loads. Spawns the local player over the network,
    /// enables its HUD and audio listener on this instance and names it after the owner's player
    /// ID; on the master only, it then spawns bots whose count depends on the loaded level.
    /// </summary>
    public void SetupForMatch()
    {
        //--------------------Player Setup--------------------
        GameObject player;
        player = PhotonNetwork.Instantiate("AdvancedPlayer", new Vector3(0f, 15, 0f), Quaternion.identity, 0).gameObject;
        player.GetComponent<PlayerHUDScript>().enabled = true;
        player.GetComponent<AudioListener>().enabled = true;
        player.name = player.gameObject.GetPhotonView().owner.ID.ToString();
        PlayerManager.PreparePlayer(PhotonNetwork.player);

        //--------------------Bot Setup--------------------
        if (PhotonNetwork.isMasterClient)
        {
            int botCount = 0;
            // Custom Map 1, 2 and 3 get 4, 3 and 2 bots; any other level gets none and is logged
            // as a Players match. gameAnalyticsScript is set only when StartMenuScene loads, so
            // that scene must have loaded earlier.
            if (Application.loadedLevelName.Equals("Custom Map 1"))
            {
                botCount = 4;
                gameAnalyticsScript.SetGameModeEvent("Bots");
            }
            else if (Application.loadedLevelName.Equals("Custom Map 2"))
            {
                botCount = 3;
                gameAnalyticsScript.SetGameModeEvent("Bots");
            }
            else if (Application.loadedLevelName.Equals("Custom Map 3"))
            {
                botCount = 2;
                gameAnalyticsScript.SetGameModeEvent("Bots");
            }
            else
            {
                gameAnalyticsScript.SetGameModeEvent("Players");
            } 
            

            // Names are drawn at random and removed, so each bot gets a different one; the file
            // must hold at least botCount names, since an empty list cannot be indexed.
            botNames = new List<string>();
            ExtractBotsNames();
            for (int i = 0; i < botCount; i++)
            {
                GameObject bot = PhotonNetwork.Instantiate("Agent", new Vector3(0f, 0f, 0f), Quaternion.identity, 0).gameObject;
                string botName = botNames[UnityEngine.Random.Range(0, botNames.Count)];
                bot.name = botName;
                botNames.Remove(botName);
            }
        }
        // Plain Instantiate creates the camera and plane on this client only; the camera then
        // follows the local player.
        GameObject camera = (GameObject)Instantiate(Resources.Load("RTTCamera"), new Vector3(0, 25.5f, 0), Quaternion.Euler(new Vector3(90, 90, 0)));
        GameObject plane = (GameObject)Instantiate(Resources.Load("RTTPlane"), new Vector3(6, 5, 30), Quaternion.identity);

        OrthoSmoothFollow orthoSmoothFollow = camera.GetComponent<OrthoSmoothFollow>();
        orthoSmoothFollow.target = player.transform;

        // Announces the join one second later through Invoke.
        Invoke("NotifyPlayerJoined", 1);

    }

    /// <summary>
    /// Splits the text asset on newline characters, one name per line; a trailing newline adds an
    /// empty name, and Windows line endings leave a carriage return on each name.
    /// </summary>
    private void ExtractBotsNames()
    {
        try
        {
            string[] lineOfBotsNames = botsNamesFile.text.Split("\n"[0]);

            for (int i = 0; i < lineOfBotsNames.Length; i++)
            {
                botNames.Add(lineOfBotsNames[i]);
            }

        }
        catch (UnityException e)
        {
            Debug.Log(e);
        }
    }

    /// <summary>
    /// Posts the join both to the plain statistics text and to the sender, message, target
    /// statistics panel.
    /// </summary>
    internal void NotifyPlayerJoined()
    {
        NotifyAboutGameStatistics(PhotonNetwork.player.name + " joined");
        NotifyAboutDynamicGameStatistics(PhotonNetwork.player.name, "joined", string.Empty);
    }

    [RPC]
    internal void RenameBot(GameObject bot, string botName)
    {
        bot.name = botName;
    }

    [SerializeField]
    private TextAsset botsNamesFile;
    private List<string> botNames;
    public SubScenes[] subScenes;

    /// <summary>
    /// Static entry point; sends through the instance's view with AllBuffered, so clients joining
    /// afterwards also get the scoreboard.
    /// </summary>
    public static void GameOverScoreBoard()
    {
        instance.m_view.RPC("GameOverScoreDisplay", PhotonTargets.AllBuffered, new object[] { });
    }

	/// <summary>
	/// Adds a temporary AudioListener if none exists, plays the join sound through this object's
	/// AudioSource and removes the listener once the clip's length has passed.
	/// </summary>
	void OnPhotonPlayerConnected( PhotonPlayer player ) 
	{ 
		if( !gameObject.GetComponent<AudioListener>() )
		{
			gameObject.AddComponent( "AudioListener" );
		}
		bool playerIsShouting = false;

		audio.PlayOneShot( playerJoinedAudio );
		StartCoroutine( DestroyListenerAfterYield( playerJoinedAudio.length ) );
	} 

	/// <summary>
	/// Waits dt seconds, then removes any AudioListener on this object.
	/// </summary>
	private IEnumerator DestroyListenerAfterYield ( float dt )
	{
		yield return new WaitForSeconds( dt );
		if( gameObject.GetComponent<AudioListener>() )
		{
			Destroy(gameObject.GetComponent<AudioListener>());
		}
	}
	
	// Leaving the room
	void OnPhotonPlayerDisconnected( PhotonPlayer player ) 
	{ 
		// Only the master removes the leaving player's buffered RPCs and announces the departure,
		// so it happens once.
		if (PhotonNetwork.isMasterClient)
		{	
			PhotonNetwork.RemoveRPCs( player );
            NotifyAboutDynamicGameStatistics(player.name, "left", string.Empty);
        }
	} 

    #endregion

	/// <summary>
	/// Clears the flag before SetupForMatch, so a later load that is not a match entry does not
	/// spawn another player.
	/// </summary>
	private void OnLevelWasLoaded()
	{
		if( m_enteringMatch )
		{
			PlayerEnteringMatchOnLevelLoad = false;
			SetupForMatch ();
		}
        // Without braces this if governs only the next statement: loading StartMenuScene caches
        // the GameAnalyticsSetup that SetupForMatch later uses.
        if(Application.loadedLevelName.Equals("StartMenuScene"))
        //Find GameAnalytics
        gameAnalyticsScript = GameObject.Find("GameAnalytics").GetComponent<GameAnalyticsSetup>();
	}
    

    #region MatchManagment
	[RPC]
    private void EnteringMatch(string map)
    {

        // Ignored in a fake room or while a load is already pending; the flag is set before
        // LoadLevel so OnLevelWasLoaded can see it.
        if (!isFakeRoom)
        {
            if (!m_enteringMatch)
            {
                m_enteringMatch = true;
                PhotonNetwork.LoadLevel(map);
            }
        }
    }	

    [RPC]
    private void TransferChatMessage(string message, PhotonMessageInfo info)
    {
        string displayMessage = info.sender.name + ": " + message;


    }

    private bool m_wantsToJoinRoom = false;
    private bool m_wantsToCreateRoom = false;

    private MCTimer m_endMatchSummaryTimer;
    private bool m_matchEndSummaryActive = false;

    private bool m_headingToReadyRoom = false;

    /// <summary>
    /// Both views are read from this object in Start; RPCs go through m_photonView except in
    /// GameOverScoreBoard, which uses m_view.
    /// </summary>
    PhotonView m_photonView;
    private PhotonView m_view;

    /// <summary>
    /// Frees the cursor, marks the room GameOver and resets m_matchEndSummaryActive so
    /// StartEndGameSummary shows the scoreboard even if it ran before; the master then clears
    /// buffered RPCs and destroys all networked objects.
    /// </summary>
    [RPC]
    private void GameOverScoreDisplay()
    {

        Screen.showCursor = true;
        Screen.lockCursor = false;
        m_matchEndSummaryActive = false;
		RoomManager.state = NetRoomState.GameOver;        
        StartEndGameSummary();
        if (PhotonNetwork.isMasterClient )
        {
            CleanUpMatchData();
            PhotonNetwork.DestroyAll();
        }
    }



    /// <summary>
    /// Records this object's name as the room to create and loads the map locally, not through
    /// PhotonNetwork.
    /// </summary>
    private void ChangeMap(string mapName)
    {
        m_wantCreateRoomName = this.name;
        m_wantsToCreateRoom = true;
        Application.LoadLevel(mapName);
    }

    

    /// <summary>
    /// Master only; resets every player's ready flag, so RoomIsReadyForLaunch fails until all
    /// report ready again.
    /// </summary>
    public void ClearPlayerReadyFlags()
    {
        if (PhotonNetwork.player.isMasterClient)
        {

            for (int i = 0; i < PhotonNetwork.playerList.Length; i++)
            {
                PlayerManager.SetIsReady(PhotonNetwork.playerList[i], false);
            }
        }
    }


    /// <summary>
    /// Routes each vote to the master, whose tallies are the ones used to pick the level.
    /// </summary>
    public void UpdateUserVote(string voteType)
    {
        if (PhotonNetwork.isMasterClient)
        {
            CastMyVote(voteType);
        }
        else
        {
            m_photonView.RPC("CastMyVote", PhotonTargets.MasterClient, voteType);
        }
    }

    /// <summary>
    /// Vote strings other than Day, Sunset and Night are ignored.
    /// </summary>
    [RPC]
    public void CastMyVote(string voteType)
    {

        switch (voteType)
        {
            case "Day":
                dayVotes++;
                break;
            case "Sunset":
                sunsetVotes++;
                break;
            case "Night":
                nightVotes++;
                break;
        }

    }

    /// <summary>
    /// Only the master's tallies are cleared, matching where votes are counted.
    /// </summary>
    public void ResetVotes()
    {
        if (PhotonNetwork.player.isMasterClient)
        {
            dayVotes = 0;
            sunsetVotes = 0;
            nightVotes = 0;
        }
        else
        {

        }
    }//end ResetVotes

   


    /// <summary>
    /// Compares against RoomManager.minPlayerCount; with a minimum of 2 and one player in the room
    /// it returns false.
    /// </summary>
    public bool RoomHasMinPlayerCount()
    {
        
        if (RoomManager.minPlayerCount <= PhotonNetwork.room.playerCount) 
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Returns false at the first player not marked ready; with an empty player list it returns
    /// true.
    /// </summary>
    public bool RoomIsReadyForLaunch()
    {

        for(int i =0; i< PhotonNetwork.playerList.Length ; i++)
        {
            if( !PlayerManager.GetIsReady(PhotonNetwork.playerList[i]) )
			{
                return false;
			}
        }

		return true;
    }

    /// <summary>
    /// Removes buffered RPCs in group 0, so players joining after the match do not replay its
    /// buffered calls.
    /// </summary>
    private void CleanUpMatchData()
    {
        if( PhotonNetwork.isMasterClient )
        {
            PhotonNetwork.RemoveRPCsInGroup( 0 );
        }
    }

    
	#endregion

    /// <summary>
    /// Runs once until GameOverScoreDisplay resets m_matchEndSummaryActive. Clears the master
    /// client name on the room, plays the end game sound through a temporary listener, switches the
    /// PlayerUI camera to the scoreboard, frees the cursor and saves the match result.
    /// </summary>
    public void StartEndGameSummary()
    {
        if(!m_matchEndSummaryActive)
        {
            Debug.Log("ScoreBoard Displaying " );
            RoomManager.SetMasterClient(string.Empty);
            m_matchEndSummaryActive = true;
            m_endMatchSummaryTimer = new MCTimer( 0.5f );

            if( !gameObject.GetComponent<AudioListener>() )
            {
                gameObject.AddComponent( "AudioListener" );
            }
            audio.PlayOneShot( endgameAudio );
            StartCoroutine( DestroyListenerAfterYield( endgameAudio.length ) );


            GameObject playerUI = GameObject.Find("PlayerUI");
            playerUI.transform.GetComponentInChildren<Camera>().clearFlags = CameraClearFlags.Skybox;
            // &= keeps only the ScoreBoard layer bit: if ScoreBoard were layer 9, the mask becomes
            // 512 when that bit was already set, and 0 otherwise.
            playerUI.transform.GetComponentInChildren<Camera>().cullingMask &= (1 << LayerMask.NameToLayer("ScoreBoard"));
			
            playerUI.transform.GetComponentInChildren<UICamera>().useMouse = true;
			
				
			
            PlayerUISetup uiSetup = playerUI.GetComponent<PlayerUISetup>();
            uiSetup.showScoreboard = true;
            uiSetup.IsMatchOver = true;
            uiSetup.ShowScoreboard();
            // Sets the main menu button background and label to opaque white.
            playerUI.transform.Find("Camera/Anchor/ScoreboardPanel/MainMenuBtn/MainMenuBtnBG").gameObject.GetComponent<UISprite>().color = new Color( 1, 1, 1, 1 );
            playerUI.transform.Find("Camera/Anchor/ScoreboardPanel/MainMenuBtn/MainMenuBtnLabel").gameObject.GetComponent<UILabel>().color = new Color( 1, 1, 1, 1 );
			
			
            Screen.showCursor = true;
            Screen.lockCursor = false;
			
            //saving match result
            SaveMatchResult();
        }
    }

    /// <summary>
    /// Adds the local player's kills, deaths and points from this match to the totals held by
    /// PlayerStatistics and sends each total in its own coroutine.
    /// </summary>
    private void SaveMatchResult()
    {
        PlayerStatistics playerStats = PlayerStatistics.instance;
		
        StartCoroutine(playerStats.SendData("Kills", PlayerManager.GetKillCount(PhotonNetwork.player) + playerStats.kills, true));
        StartCoroutine(playerStats.SendData("Deaths", PlayerManager.GetDeathCount(PhotonNetwork.player) + playerStats.deaths, true));
        StartCoroutine(playerStats.SendData("total_pp", PlayerManager.GetPlayerPoints(PhotonNetwork.player) + playerStats.pPoints, true));
    }

    /// <summary>
    /// Gives the same result as RoomIsReadyForLaunch but visits every player instead of stopping at
    /// the first one not ready.
    /// </summary>
    private bool DoAllPlayersReportReady()
    {
        bool toReturn = true;
        for( int i = 0; i < PhotonNetwork.playerList.Length; i++ )
        {
            if( !PlayerManager.GetIsReady( PhotonNetwork.playerList[ i ] ) )
            {
                toReturn = false;
            }
        }
        return toReturn;
    }
}
