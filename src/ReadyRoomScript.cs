/*
 * Shows the ready room's player list, with one UI line for each player in the network player list.
 * Each frame, every line is filled with a name, a level label and the player's ready state.
 * CreateNew_PlayerLine adds or removes lines whenever the list length differs from oldListLength.
 * The loader panel shows unless this client is joined and has not yet clicked ready. The static
 * level fields carry the chosen level between the menu and GameManagerScript.
 */
using UnityEngine;

public class ReadyRoomScript : MonoBehaviour
{
    [HideInInspector]
    public UILabel readyLabel;

    #region Components and Prefabs
    GameObject readyRoomGUI;
    UIGrid playerGridGO;
    UILabel levelNameLabel;
    UILabel playerNameLabel;
    public GameObject playerLinePrefab;
    #endregion
  
    PhotonPlayer[] currentPlayerList;
    System.Collections.Generic.List<GameObject> currentPlayerLine_List;
    /// <summary>
    /// Scene name to load. GameManagerScript uses it for the bundle lookup and the room's LevelName
    /// property.
    /// </summary>
    public static string newLevelToLoad;
    /// <summary>
    /// Display name of the level, stored in the room as RoomLevelName.
    /// </summary>
    public static string newLevelName;
    public int totalPlayers;
    GameObject newPlayerLine_Created;
    System.Collections.Generic.List<GameObject> createdPlayers = new  System.Collections.Generic.List<GameObject>();
    /// <summary>
    /// Player count the lines were last built for. It starts at 0, so the first build adds one line
    /// per player.
    /// </summary>
    float oldListLength;
	UnityEngine.GameObject completeLoader;

    ReadyRoomHelper readyRoomHelperScript;
    void Awake()
    {
        readyRoomGUI = GameObject.Find("ReadyRoom_GUI");
        playerGridGO = readyRoomGUI.transform.Find("Camera/Anchor/Players_Display_Panel/PlayerList/SubPanel/PlayerGrid").GetComponent<UIGrid>();
        completeLoader = readyRoomGUI.transform.Find("Camera/Anchor/Loader_Panel").gameObject;
        currentPlayerList = PhotonNetwork.playerList;
        currentPlayerLine_List = new System.Collections.Generic.List<GameObject>();
        readyRoomHelperScript = GetComponent<ReadyRoomHelper>();
    }

    void Start()
    {
        // Each client enters the ready room as not ready and publishes its paintball colour as
        // hex.
        PlayerManager.SetIsReady(PhotonNetwork.player, false);
        PlayerManager.SetPlayerColour(PhotonNetwork.player, PlayerStatistics.instance.RGBToHex(PlayerStatistics.instance.paintballColor));
        if (oldListLength != currentPlayerList.Length)
        {
        CreateNew_PlayerLine();
    }
	}
    
    /// <summary>
    /// Adds as many lines as the player list grew by, and removes the last ones when players leave.
    /// </summary>
    void CreateNew_PlayerLine()
    {
		// When players leave, the difference is negative and this loop does nothing. Example: with
		// 3 lines and 2 players it is skipped, and the next loop destroys index 2.
		for (int x = 0; x < (currentPlayerList.Length - oldListLength); x++)
        {
            newPlayerLine_Created = Instantiate(playerLinePrefab, new Vector3(0, 0, 0), Quaternion.identity) as GameObject;
            newPlayerLine_Created.transform.parent = playerGridGO.transform;
            newPlayerLine_Created.transform.localScale = new Vector3(1, 1, 1);
            currentPlayerLine_List.Add(newPlayerLine_Created);
        }
        // Trims lines from the end down to the player count; together with the loop above, exactly
        // one line per player remains.
        for (int x = currentPlayerLine_List.Count - 1; x >= currentPlayerList.Length; x--)
        {
            Destroy(currentPlayerLine_List[x]);
            currentPlayerLine_List.RemoveAt(x);
        }
        playerGridGO.GetComponent<UIGrid>().repositionNow = true;
        oldListLength = currentPlayerList.Length;
    }

    void Update()
    {
        currentPlayerList = PhotonNetwork.playerList;
        // The loader stays visible while the client is not yet joined, or after ready has been
        // clicked.
        if (PhotonNetwork.connectionStateDetailed == PeerState.Joined && !readyRoomHelperScript.playerIsReadyClicked)
        {
            completeLoader.gameObject.SetActive(false);
        }
        else
        {
            completeLoader.gameObject.SetActive(true);
        }
		if (oldListLength != currentPlayerList.Length) {
			CreateNew_PlayerLine();
			oldListLength = currentPlayerList.Length;
		}
		totalPlayers = currentPlayerList.Length;
		// Rows match players by index, so a row shows a different player when the list order
		// changes. The length check above keeps every index in range.
		for (int x = 0; x < (currentPlayerList.Length); x++) {
			(currentPlayerLine_List [x].transform.FindChild ("PlayerName").GetComponent<UILabel>()).text = PhotonNetwork.playerList [x].name;
			(currentPlayerLine_List [x].transform.FindChild ("Player Level").GetComponent<UILabel>()).text = "Lvl 1";
			(currentPlayerLine_List [x].transform.FindChild ("Ready").transform.FindChild ("ReadyLabel").GetComponent<UILabel>()).text = PlayerManager.GetIsReady (PhotonNetwork.playerList [x]) ? "Ready" : "Waiting";
		}
    }
}
