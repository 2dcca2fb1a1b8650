using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// This script is the ScoreBoard class that is used to instantiate player's in the random match and to position them, sort data and display player data
/// </summary>
public class ScoreBoard : MonoBehaviour
{
    private static ScoreBoard m_instance;
    private static GameObject m_instanceGO;

    private bool m_showScoreboard;
    Camera m_camera;

    public GameObject fpsPlayer;
    public GameObject m_roomPlayersInfo;
    public GameObject[] m_topListInfo;
    public GameObject m_playerInfo;
    public GameObject panel;
    GameObject m_grid;
    bool m_updateScoreboard = false;
    PhotonPlayer[] lastList;
    List<GameObject> createdPlayers = new List<GameObject>();
    List<GameObject> sortedPlayers = new List<GameObject>();
    GameObject playerInfo;

    /// <summary>
    /// Looked up lazily by the object name "ScoreBoard"; if no such object exists, Find returns
    /// null and GetComponent throws.
    /// </summary>
    public static ScoreBoard instance
    {
        get
        {
            // Unity's null check is also true for a destroyed object, so after Release the next
            // access looks the object up again.
            if (m_instance == null)
            {
                m_instance = GameObject.Find("ScoreBoard").GetComponent<ScoreBoard>();
            }
            return m_instance;
        }
    }

    public static GameObject instanceGO
    {
        get
        {
            return ScoreBoard.instance.gameObject;
        }
    }

    /// <summary>
    /// Destroys the scene object; the static field keeps the destroyed reference until the next
    /// access.
    /// </summary>
    public static void Release()
    {
        if (m_instance != null)
        {
            Object.Destroy(m_instance.gameObject);
        }
    }

    /// <summary>
    /// Drops the static reference so it does not outlive the session.
    /// </summary>
    public void OnApplicationQuit()
    {
        m_instance = null;
    }

    public bool showScoreboard
    {
        get
        {
            return m_showScoreboard;
        }
        set
        {
            m_showScoreboard = value;
        }
    }

    void Start()
    {
        // Update uses m_grid every frame, so the "ScoreboardGrid" object must exist when this
        // starts.
        m_grid = GameObject.Find("ScoreboardGrid");
        CloseScoreboard();
    }

    void Update()
    {
        // Shown or hidden every frame from the flag; showing rebuilds or refreshes the rows on
        // each frame.
        if (m_showScoreboard)
        {
            ShowScoreboard();
        }
        else if (!m_showScoreboard)
        {
            CloseScoreboard();
        }

        // The grid is repositioned every frame, shown or hidden, so rows stay laid out after any
        // add or remove.
        m_grid.GetComponent<UIGrid>().Reposition();
    }

    /// <summary>
    /// Show the scoreboard in game
    /// </summary>

    public void ShowScoreboard()
    {
        panel.SetActive(true);

        PhotonPlayer[] tempPlayers = PhotonNetwork.playerList; // Creates a list of players to put on the score board

        int loopCount = 0; //Used to count the loops so that the top three gets counted

        //Sorts all players in the list

        for (int i = 0; i < tempPlayers.Length; i++)
        {
            // Bubble sort, highest points first; swaps happen only on strictly fewer points, so
            // ties keep their list order. Example: points 5, 20, 10 end as 20, 10, 5.
            for (int j = 0; j < tempPlayers.Length - 1; j++)
            {
                if (PlayerManager.GetPlayerPoints(tempPlayers[j]) < PlayerManager.GetPlayerPoints(tempPlayers[j + 1]))
                {
                    PhotonPlayer phTemp = tempPlayers[j + 1];
                    tempPlayers[j + 1] = tempPlayers[j];
                    tempPlayers[j] = phTemp;
                }
            }
        }

        // Rows are rebuilt only when this array is not the same reference as the last one;
        // otherwise the existing rows just get new text below.
        if (tempPlayers != lastList)
        {
            Debug.Log("deleting old entries");
            //Deletes OLD UI list that is no longer needed
            if (createdPlayers.Count > 0)
            {
                for (int i = 0; i < createdPlayers.Count; i++)
                {
                    Destroy(createdPlayers[i]);
                }
                createdPlayers.Clear();
            }

            if (sortedPlayers.Count > 0)
            {
                for (int i = 0; i < sortedPlayers.Count; i++)
                {
                    Destroy(sortedPlayers[i]);
                }
                sortedPlayers.Clear();
            }

            if (playerInfo)
            {
                Destroy(playerInfo);
            }

            // One grid row per player, so createdPlayers has exactly as many entries as
            // tempPlayers, which the refresh loop below relies on.
            for (int i = 0; i < tempPlayers.Length; i++)
            {
                GameObject teamList = (GameObject)Instantiate(m_roomPlayersInfo, m_roomPlayersInfo.transform.position, Quaternion.identity);
                createdPlayers.Add(teamList);
                teamList.transform.parent = m_grid.transform;

                //Sets the size and scales the teamlist when it is spawned
                //using the m_roomPlayersInfo.transform.localScale values will end up putting an enormous game object
                //in the viewing space of the player

                teamList.transform.localScale = new Vector3(0.6f, 0.6f, 0.6f);

               //When inspecting the RandomMatch scene to see the instantiated objects
                //the positioning of the game object appears to be off screen 16 units horizontally which is to be expected
                //seeing that prefab is duplicated from the actual gui database of prefabs

                Debug.Log("POSITIONS IS :" + m_roomPlayersInfo.transform.position);
                //To correct this issue made the following modifications to the script

                //  1. As shown above, sent a line of text in the console to show what the positional value is
                //  2. Onscreen visual appears to have temporarily corrected the issue of having placing the score board off screen, 
                //but made its' scale so large that you cannot visualize or interpret the actual instances that are created
                //  3. Next, tried removing calls to transform.position calls and primarily left the .parent, scaling and rotation calls
                //towards the code
                //  4. Eventually arrived at the solution of calling teamList.transform.localRotation = Quaternion.identity;
                //which puts the object in the position where respectively to its parent game object

                teamList.transform.localRotation = Quaternion.identity;

                teamList.transform.FindChild("Name").GetComponent<UILabel>().text = PhotonNetwork.playerList[i].name;
                teamList.transform.FindChild("Hits").GetComponent<UILabel>().text = PlayerManager.GetKillCount(PhotonNetwork.playerList[i]).ToString();
                teamList.transform.FindChild("Out").GetComponent<UILabel>().text = PlayerManager.GetDeathCount(PhotonNetwork.playerList[i]).ToString();
                teamList.transform.FindChild("Ratio").GetComponent<UILabel>().text = PlayerManager.GetKillDeathRatio(PhotonNetwork.playerList[i]);
                teamList.transform.FindChild("PP").GetComponent<UILabel>().text = PlayerManager.GetPlayerPoints(PhotonNetwork.playerList[i]).ToString();

            }

            // At most three top entries; m_topListInfo needs one template per slot, so three
            // templates once three or more players are in the room.
            if (createdPlayers.Count >= 3)
            {
                loopCount = 3;
            }
            else
            {
                loopCount = createdPlayers.Count;
            }

            for (int i = 0; i < loopCount; i++)
            {
                GameObject teamList = (GameObject)Instantiate(m_topListInfo[i], m_topListInfo[i].transform.localPosition, Quaternion.identity);
                sortedPlayers.Add(teamList);
                teamList.transform.parent = panel.transform;

                // Removed +100 so that there wouldn't be a scale bug issues and kept the scale normal

                teamList.transform.localScale = new Vector3(1, 1, 1);
                teamList.transform.localPosition = m_topListInfo[i].transform.position;
                teamList.transform.localRotation = Quaternion.identity;

                teamList.transform.FindChild("Name").GetComponent<UILabel>().text = tempPlayers[i].name;
                teamList.transform.FindChild("Hits").GetComponent<UILabel>().text = PlayerManager.GetKillCount(tempPlayers[i]).ToString();
                teamList.transform.FindChild("Out").GetComponent<UILabel>().text = PlayerManager.GetDeathCount(tempPlayers[i]).ToString();
                teamList.transform.FindChild("Ratio").GetComponent<UILabel>().text = PlayerManager.GetKillDeathRatio(tempPlayers[i]);
                teamList.transform.FindChild("PP").GetComponent<UILabel>().text = PlayerManager.GetPlayerPoints(tempPlayers[i]).ToString();
            }

            // The local player's own row, which also carries shots fired and headshots.
            GameObject tL = (GameObject)Instantiate(m_playerInfo, m_playerInfo.transform.position, Quaternion.identity);

            playerInfo = tL;

            tL.transform.parent = panel.transform;

            // Removed +100 so that there wouldn't be a scale bug issues and kept the scale normal

            tL.transform.localPosition = m_playerInfo.transform.position;
            tL.transform.localScale = new Vector3(0.6f, 0.6f, 0.6f);
            tL.transform.localRotation = Quaternion.identity;

            tL.transform.FindChild("Name").GetComponent<UILabel>().text = PhotonNetwork.player.name;
            tL.transform.FindChild("Hits").GetComponent<UILabel>().text = PlayerManager.GetKillCount(PhotonNetwork.player).ToString();
            tL.transform.FindChild("Out").GetComponent<UILabel>().text = PlayerManager.GetDeathCount(PhotonNetwork.player).ToString();
            tL.transform.FindChild("Ratio").GetComponent<UILabel>().text = PlayerManager.GetKillDeathRatio(PhotonNetwork.player);
            // Shown with a sign and suffix: 40 points reads "+40PP".
            tL.transform.FindChild("PP").GetComponent<UILabel>().text = "+" + PlayerManager.GetPlayerPoints(PhotonNetwork.player).ToString() + "PP";
            tL.transform.FindChild("Shootsfired").GetComponent<UILabel>().text = PlayerManager.GetShotsFired(PhotonNetwork.player).ToString();
            tL.transform.FindChild("HeadShots").GetComponent<UILabel>().text = PlayerManager.GetHeadshots(PhotonNetwork.player).ToString();
        }

        //Display global player data
        for (int i = 0; i < createdPlayers.Count; i++)
        {
            // Refreshed on every call, even without a rebuild, so counts update live while the
            // board is open.
            createdPlayers[i].transform.FindChild("Name").GetComponent<UILabel>().text = tempPlayers[i].name;
            createdPlayers[i].transform.FindChild("Hits").GetComponent<UILabel>().text = PlayerManager.GetKillCount(tempPlayers[i]).ToString();
            createdPlayers[i].transform.FindChild("Out").GetComponent<UILabel>().text = PlayerManager.GetDeathCount(tempPlayers[i]).ToString();
            createdPlayers[i].transform.FindChild("Ratio").GetComponent<UILabel>().text = PlayerManager.GetKillDeathRatio(tempPlayers[i]);
            createdPlayers[i].transform.FindChild("PP").GetComponent<UILabel>().text = PlayerManager.GetPlayerPoints(tempPlayers[i]).ToString();
        }

        // playerInfo is set by the first call, which takes the rebuild path since lastList starts
        // null.
        playerInfo.transform.FindChild("Name").GetComponent<UILabel>().text = PhotonNetwork.player.name;
        playerInfo.transform.FindChild("Hits").GetComponent<UILabel>().text = PlayerManager.GetKillCount(PhotonNetwork.player).ToString();
        playerInfo.transform.FindChild("Out").GetComponent<UILabel>().text = PlayerManager.GetDeathCount(PhotonNetwork.player).ToString();
        playerInfo.transform.FindChild("Ratio").GetComponent<UILabel>().text = PlayerManager.GetKillDeathRatio(PhotonNetwork.player);
        playerInfo.transform.FindChild("PP").GetComponent<UILabel>().text = "+" + PlayerManager.GetPlayerPoints(PhotonNetwork.player).ToString() + "PP";
        playerInfo.transform.FindChild("Shootsfired").GetComponent<UILabel>().text = PlayerManager.GetShotsFired(PhotonNetwork.player).ToString();
        playerInfo.transform.FindChild("HeadShots").GetComponent<UILabel>().text = PlayerManager.GetHeadshots(PhotonNetwork.player).ToString();

        // Top entries follow the sorted order, so slot 0 shows the player with the most points.
        for (int i = 0; i < sortedPlayers.Count; i++)
        {
            sortedPlayers[i].transform.FindChild("Name").GetComponent<UILabel>().text = tempPlayers[i].name;
            sortedPlayers[i].transform.FindChild("Hits").GetComponent<UILabel>().text = PlayerManager.GetKillCount(tempPlayers[i]).ToString();
            sortedPlayers[i].transform.FindChild("Out").GetComponent<UILabel>().text = PlayerManager.GetDeathCount(tempPlayers[i]).ToString();
            sortedPlayers[i].transform.FindChild("Ratio").GetComponent<UILabel>().text = PlayerManager.GetKillDeathRatio(tempPlayers[i]);
            sortedPlayers[i].transform.FindChild("PP").GetComponent<UILabel>().text = "+" + PlayerManager.GetPlayerPoints(tempPlayers[i]).ToString() + "PP";
        }

        // Kept for the reference comparison on the next call.
        lastList = tempPlayers;//Made the change from list to wrapper gameobject creation

        m_grid.GetComponent<UIGrid>().Reposition();
    }

    /// <summary>
    /// Hide the scoreboard in game
    /// </summary>

    public void CloseScoreboard()
    {
        // Only deactivates the panel; created rows are not destroyed here.
        panel.SetActive(false);
    }

    void LoadMenu()
    {
        FPSCoordinator.instance.menuLabelName = "LevelMenu";

        Application.LoadLevel("LoginMenu");
    }
}
