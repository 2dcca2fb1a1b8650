/*
 * Builds and refreshes the lobby server list, with one line per Photon room that is not over plus
 * fixed placeholder lines for three field maps. Awake caches the grid, the blocker and the
 * coordinator, and OnEnable connects to Photon. Each frame, Update filters the room list and grows
 * or trims the real lines to match its length. While in the lobby it fills labels and join
 * targets; otherwise it hides every line behind the blocker. oldListLength is the shared state
 * that records how many rooms the lines were last sized for.
 */
using UnityEngine;
using System.Collections.Generic;

public class MainMenuServerSetup : MonoBehaviour {
	
	public GameObject newRoomLinePrefab;
	
	public GameObject newFakeRoomLinePrefab;
	
	/// <summary>
	/// Room list read by the other methods; Update stores it with finished games removed, while
	/// Start stores the unfiltered list.
	/// </summary>
	private RoomInfo[] currentRoomList;
	
	private int totalRoomsIncludingFakeRoom;
	
	/// <summary>
	/// Room count the lines were last sized for; it starts at 0, so the first CreateNew_ServerLine
	/// call covers every room.
	/// </summary>
	private int oldListLength;
	
	private List<GameObject> currentRoomLine_List;
	
	private List<GameObject> currentFakeRoomLine_List;
	
	private GameObject serverGridGO;
	
	private GameObject roomBlocker;
	
	private GameObject newRoomLine_Created;
	
	/// <summary>
	/// Number of placeholder lines; UpdateFakeRoomInformation sets map name, player count and join
	/// button only for indices 0 to 2.
	/// </summary>
	private int fakeRoomCount = 3;
	
	private string newRoomLevelName = string.Empty;
	
	private bool newRoomIsCustomLevel;
	
	private MainMenuHUD mainMenuHudScript;
	
	private MenuHelper menuHelperRef;
	
	private FPSCoordinator fpsCordinator;
	
	void Awake(){
		// Both paths are relative to this transform and must match the menu hierarchy.
		serverGridGO = this.transform.Find("CenterAnchor/Screens/RoomPanel/RightMenu/ServerList/SubPanel/ServerGrid").gameObject;
		roomBlocker = this.transform.Find("CenterAnchor/Screens/RoomPanel/RightMenu/FilledSprite (rightmenu)/Room_Blocker").gameObject;
		currentRoomLine_List = new List<GameObject>();
		mainMenuHudScript = GetComponent<MainMenuHUD>();
		currentFakeRoomLine_List = new List<GameObject>();
		// Looked up in Awake because OnEnable, which runs right after Awake, needs it to connect.
		fpsCordinator = GameObject.Find("FPSCoordinator").GetComponent<FPSCoordinator>();
	}
	
	void Start () {
		currentRoomList = PhotonNetwork.GetRoomList();
		// Replaces the list made in Awake, so real lines are tracked from an empty list here.
		currentRoomLine_List = new List<GameObject>();

		// oldListLength is still 0 here, so any room at all triggers line creation.
		if (oldListLength != currentRoomList.Length) {
			CreateNew_ServerLine();
		}

		for (int i = 0; i < fakeRoomCount; i++) {
			CreateNew_FakeRoomServerLine();
		}
		
		Invoke("RepositionServerGrid", 0.01f);
		
		menuHelperRef = GameObject.Find("MenuHelper").GetComponent<MenuHelper>();
	}

	void OnEnable () {
		// Connects again each time this component is enabled, passing the coordinator's current
		// network version as the game version.
		PhotonNetwork.ConnectUsingSettings(fpsCordinator.m_currentNetVersion);
	}
	
	void RepositionServerGrid () {
		serverGridGO.GetComponent<UIGrid>().repositionNow = true;
	}

	void Update () {
		currentRoomList = System.Array.FindAll(PhotonNetwork.GetRoomList(), room => RoomManager.GetRoomState(room) != NetRoomState.GameOver);
		// Keeps the cursor unlocked every frame while the menu runs.
		Screen.lockCursor = false;
		
		// Lines grow or shrink only by the size difference, so line i is matched to the i-th room
		// that is not over by position alone.
		if (oldListLength < currentRoomList.Length) {
			CreateNew_ServerLine();
			oldListLength = currentRoomList.Length;
		}
		else if (oldListLength > currentRoomList.Length) {
			CleanUp_ServerLines();
			oldListLength = currentRoomList.Length;
		}
		
		// Lines are filled only after the client has joined the lobby; in any other state the
		// blocker covers the list and both real and placeholder lines are hidden.
		if (PhotonNetwork.connectionStateDetailed == PeerState.JoinedLobby) {
			roomBlocker.gameObject.SetActive(false);
			UpdateRoomsInformation();
			UpdateFakeRoomInformation();
			serverGridGO.GetComponent<UIGrid>().repositionNow = true;
		}
		else {
			roomBlocker.gameObject.SetActive(true);
			HideRoomsInfo();
			HideFakeRoomsInfo();
		}
	}
	
	private void HideRoomsInfo () {
		foreach (GameObject line in currentRoomLine_List) {
			if (line) {
				line.gameObject.SetActive(false);
			}
		}
	}
	
	private void HideFakeRoomsInfo () {
		foreach (GameObject fakeLine in currentFakeRoomLine_List) {
			if (fakeLine) {
				fakeLine.gameObject.SetActive(false);
			}
		}
	}
	
	private void UpdateRoomsInformation () {
		// Line i shows the i-th room that is not over, as lines are made only for those rooms.
		RoomInfo[] currentRoomList = System.Array.FindAll(this.currentRoomList, room => RoomManager.GetRoomState(room) != NetRoomState.GameOver);
		// Stops at the shorter of the line list and the room list, so any extra entries on either
		// side are left untouched this frame.
		for (int i = 0; i < currentRoomLine_List.Count && i < currentRoomList.Length; i++) {
			if (RoomManager.GetRoomState(currentRoomList[i]) != NetRoomState.GameOver) {
				if (currentRoomLine_List[i].gameObject) {
					currentRoomLine_List[i].gameObject.SetActive(true);
					currentRoomLine_List[i].transform.FindChild("MapNameLabel").GetComponent<UILabel>().text = RoomManager.GetRoomLevelName(currentRoomList[i]).ToString();
					
					// For the three field maps the count adds RoomManager's bot count to the real
					// players, e.g. 3 players and 2 bots show "5/8"; capacity is shown as 8 for
					// every room.
					if (RoomManager.GetRoomLevelName(currentRoomList[i]).Equals("Scotla Field") || RoomManager.GetRoomLevelName(currentRoomList[i]).Equals("Yukon Field") || RoomManager.GetRoomLevelName(currentRoomList[i]).Equals("Kansas Field")) {
						currentRoomLine_List[i].transform.FindChild("MaxPlayersLabel").GetComponent<UILabel>().text = ( currentRoomList[i].playerCount + RoomManager.Get_FakeRoomBotCount(currentRoomList[i]) ).ToString() + "/8";
					}
					else {
						currentRoomLine_List[i].transform.FindChild("MaxPlayersLabel").GetComponent<UILabel>().text = currentRoomList[i].playerCount.ToString() + "/8";
					}
					
					// The join button keeps the RoomInfo itself, so a click targets the room this
					// line showed at the last update.
					currentRoomLine_List[i].transform.Find("Join Button").GetComponent<JoinButton>().roomID = currentRoomList[i];
					
					// Time of day comes from the level string, checked case-insensitively in the
					// order DAY, SUN, NIGHT; a field map matching none of them shows Day, and any
					// other level keeps its previous label.
					if (RoomManager.GetRoomLevel(currentRoomList[i]).ToUpper().Contains("DAY")) {
						currentRoomLine_List[i].transform.Find("LevelRangeLabel").GetComponent<UILabel>().text = "Day";
					}
					else if (RoomManager.GetRoomLevel(currentRoomList[i]).ToUpper().Contains("SUN")) {
						currentRoomLine_List[i].transform.Find("LevelRangeLabel").GetComponent<UILabel>().text = "Sunset";
					}
					else if (RoomManager.GetRoomLevel(currentRoomList[i]).ToUpper().Contains("NIGHT")) {
						currentRoomLine_List[i].transform.Find("LevelRangeLabel").GetComponent<UILabel>().text = "Night";
					}
					else if (RoomManager.GetRoomLevelName(currentRoomList[i]).Contains("Field")) {
						currentRoomLine_List[i].transform.Find("LevelRangeLabel").GetComponent<UILabel>().text = "Day";
					}
				}
			}
		}
	}
	
	private void UpdateFakeRoomInformation () {
		// Skipped until Start has made the placeholder lines; after that, indexing assumes the
		// list holds at least fakeRoomCount entries.
		if (currentFakeRoomLine_List.Count > 0) {
			for (int i = 0; i < fakeRoomCount; i++) {
				currentFakeRoomLine_List[i].gameObject.SetActive(true);
				
				//update labels.
				if (i == 0) {
					currentFakeRoomLine_List[i].transform.FindChild("MapNameLabel").GetComponent<UILabel>().text = "Scotla Field";
					// Player counts on placeholder lines are fixed text and do not follow any
					// room.
					currentFakeRoomLine_List[i].transform.FindChild("MaxPlayersLabel").GetComponent<UILabel>().text = "4/8";
					currentFakeRoomLine_List[i].transform.FindChild("JoinButton").GetComponent<UIButtonMessage>().target = this.gameObject;
					currentFakeRoomLine_List[i].transform.FindChild("JoinButton").GetComponent<UIButtonMessage>().isParameterized = true;
					// Each placeholder's join button messages this object with its own parameter,
					// "Custom Map 1" to "Custom Map 3" by index.
					currentFakeRoomLine_List[i].transform.FindChild("JoinButton").GetComponent<UIButtonMessage>().parameter = "Custom Map "+(i+1);
				}
				if (i == 1) {
					currentFakeRoomLine_List[i].transform.FindChild("MapNameLabel").GetComponent<UILabel>().text = "Yukon Field";
					currentFakeRoomLine_List[i].transform.FindChild("MaxPlayersLabel").GetComponent<UILabel>().text = "3/8";
					currentFakeRoomLine_List[i].transform.FindChild("JoinButton").GetComponent<UIButtonMessage>().target = this.gameObject;
					currentFakeRoomLine_List[i].transform.FindChild("JoinButton").GetComponent<UIButtonMessage>().isParameterized = true;
					currentFakeRoomLine_List[i].transform.FindChild("JoinButton").GetComponent<UIButtonMessage>().parameter = "Custom Map "+(i+1);
				}
				if (i == 2) {
					currentFakeRoomLine_List[i].transform.FindChild("MapNameLabel").GetComponent<UILabel>().text = "Kansas Field";
					currentFakeRoomLine_List[i].transform.FindChild("MaxPlayersLabel").GetComponent<UILabel>().text = "2/8";
					currentFakeRoomLine_List[i].transform.FindChild("JoinButton").GetComponent<UIButtonMessage>().target = this.gameObject;
					currentFakeRoomLine_List[i].transform.FindChild("JoinButton").GetComponent<UIButtonMessage>().isParameterized = true;
					currentFakeRoomLine_List[i].transform.FindChild("JoinButton").GetComponent<UIButtonMessage>().parameter = "Custom Map "+(i+1);
				}
				currentFakeRoomLine_List[i].transform.Find("LevelRangeLabel").GetComponent<UILabel>().text = "Day";
			}
		}
	}
	
	private void CreateNew_FakeRoomServerLine() {
		// Placeholder lines are parented to the grid and scaled to 0.8 like real lines, and
		// nothing in this class destroys them.
		newRoomLine_Created = Instantiate(newFakeRoomLinePrefab, new Vector3(0,0,0), Quaternion.identity) as GameObject;
		newRoomLine_Created.transform.parent = serverGridGO.transform;
		newRoomLine_Created.transform.localScale = new Vector3(.8f,.8f,.8f);
		currentFakeRoomLine_List.Add(newRoomLine_Created);
	}
	
	private void CreateNew_ServerLine() {
		// Adds one line per new room that is not over, e.g. going from 2 rooms to 5 tests rooms 2 to 4.
		for (int i = oldListLength; i < currentRoomList.Length; i++) {
			if (RoomManager.GetRoomState(currentRoomList[i]) != NetRoomState.GameOver) {
				newRoomLine_Created = Instantiate(newRoomLinePrefab, new Vector3(0,0,0), Quaternion.identity) as GameObject;
				newRoomLine_Created.transform.parent = serverGridGO.transform;
				newRoomLine_Created.transform.localScale = new Vector3(.8f,.8f,.8f);
				currentRoomLine_List.Add(newRoomLine_Created);
			}
		}
		
		serverGridGO.GetComponent<UIGrid>().repositionNow = true;
		// Recording the length here as well as in Update stops the next frame from creating the
		// same lines again.
		oldListLength = currentRoomList.Length;
	}
	
	private void CleanUp_ServerLines () {
		
		// Walks down from the line count to the count of rooms that are not over, e.g. from 5 to 3
		// it handles indices 4 and 3.
		int openRooms = System.Array.FindAll(currentRoomList, room => RoomManager.GetRoomState(room) != NetRoomState.GameOver).Length;
		for (int i = currentRoomLine_List.Count - 1; i > openRooms - 1; i--) {
			if (currentRoomLine_List[i].gameObject) {
				Destroy(currentRoomLine_List[i].gameObject);
				// Destroy takes effect at the end of the frame, but the reference is removed now
				// so the list count and indices match the remaining lines on the next pass.
				currentRoomLine_List.Remove(currentRoomLine_List[i].gameObject);
			}
		}
	}
}
