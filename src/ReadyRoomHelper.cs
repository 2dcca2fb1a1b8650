using UnityEngine;
using System.Collections;

public class ReadyRoomHelper : MonoBehaviour
{
    private FPSCoordinator m_coordinator;
    public bool playerIsReadyClicked;

    UILabel playername;// Reference to the Username label
    UILabel playerLevel;//Reference to the UserLevel label
    UILabel playerLevelTag;// Reference to the UserLevel Tag label
    UILabel playerKills;// Reference to the Kills instance label
    UILabel playerDeaths;//Reference to the Instance Death label
    UILabel playerRatio;//Reference to the Kill/Death Ratio instance label
    UILabel playerMotto;//Reference to the User Motto label

    GameObject demoAccountStats;//Reference to the demo account stats display
    [SerializeField]
    GameObject blockerButton;
    [SerializeField]
    GameObject loadingBarAnimation;

    GameObject readyRoomGUI;
    GameObject dayButton;
    GameObject nightButton;
    GameObject sunsetButtoon;
    GameObject completeLoader;

    /// <summary>
    /// Cleared by the first vote and set back to true only in Start.
    /// </summary>
    bool isAllowedToVote = true;
    // Use this for initialization
    void Start()
    {
        // Every lookup below depends on these exact hierarchy names; a renamed object makes Find
        // return null and the following call throw.
        readyRoomGUI = GameObject.Find("ReadyRoom_GUI");
        completeLoader = readyRoomGUI.transform.Find("Camera/Anchor/Loader_Panel").gameObject;

        playername = readyRoomGUI.transform.Find("Camera/Anchor/Players_Display_Panel/BottomLeftAnchor/PlayerDisplayInfo/PlayerStats_Profile").GetComponent<UILabel>();//Gets a reference of the references to the text labels
        playerLevel = readyRoomGUI.transform.Find("Camera/Anchor/Players_Display_Panel/BottomLeftAnchor/PlayerDisplayInfo/PlayerStats_Level").GetComponent<UILabel>();
        playerLevelTag = readyRoomGUI.transform.Find("Camera/Anchor/Players_Display_Panel/BottomLeftAnchor/PlayerDisplayInfo/PlayerStats_LevelTag").GetComponent<UILabel>();
        playerKills = readyRoomGUI.transform.Find("Camera/Anchor/Players_Display_Panel/BottomLeftAnchor/PlayerDisplayInfo/PlayerStats_KILLS").GetComponent<UILabel>();
        playerDeaths = readyRoomGUI.transform.Find("Camera/Anchor/Players_Display_Panel/BottomLeftAnchor/PlayerDisplayInfo/PlayerStats_DEATHS").GetComponent<UILabel>();
        playerRatio = readyRoomGUI.transform.Find("Camera/Anchor/Players_Display_Panel/BottomLeftAnchor/PlayerDisplayInfo/PlayerStats_RATIO").GetComponent<UILabel>();
        playerMotto = readyRoomGUI.transform.Find("Camera/Anchor/Players_Display_Panel/BottomLeftAnchor/PlayerDisplayInfo/PlayerStats_MOTTO").GetComponent<UILabel>();
        demoAccountStats = readyRoomGUI.transform.Find("Camera/Anchor/Players_Display_Panel/BottomLeftAnchor/PlayerDisplayInfo/PlayerStats_DemoAccount").gameObject;
       
        dayButton = readyRoomGUI.transform.Find("Camera/Anchor/Players_Display_Panel/CenterAnchor/Voter_Display/Day").gameObject;
        nightButton = readyRoomGUI.transform.Find("Camera/Anchor/Players_Display_Panel/CenterAnchor/Voter_Display/Night").gameObject;
        sunsetButtoon = readyRoomGUI.transform.Find("Camera/Anchor/Players_Display_Panel/CenterAnchor/Voter_Display/Sunset").gameObject;

        isAllowedToVote = true;

        m_coordinator = GameObject.Find("FPSCoordinator").GetComponent<FPSCoordinator>();

        // Demo accounts skip the stats fill, so the labels keep their scene text and the demo
        // display stays visible.
        if (!PlayerStatistics.instance.demoAccount) //To check if the user is a demo account
        {
            ShowPlayerStatistics();
        }

    }

    /// <summary>
    ///Fills in the label with the appropriate levels
    /// </summary>
    void ShowPlayerStatistics()
    {
        demoAccountStats.gameObject.SetActive(false);//Hides the demo account display for regular players

        string tempCap = "PROFILE : " + PlayerStatistics.instance.playerName;//Merges the username word into a single string

        // "PROFILE : " already takes 10 characters, leaving 6 for the name: "Commander" shows as
        // "PROFILE : Comman".
        tempCap = tempCap.Substring(0, Mathf.Min(16, tempCap.Length)); // keeps at most the first 16 characters

        playername.text = tempCap;//Username to display
        playerLevel.text = "LEVEL : " + PlayerStatistics.instance.level; //Level of player to be displayed
        playerLevelTag.text = PlayerStatistics.instance.levelTag; // The level of an FPS soldier or commander to be displayed
        playerKills.text = "KILLS : " + PlayerStatistics.instance.kills; // Amount of kills to display
        playerDeaths.text = "DEATHS : " + PlayerStatistics.instance.deaths; // Number of times user has died to display
        // F2 gives two decimals, so a ratio of 1.5 shows as "RATIO : 1.50".
        playerRatio.text = "RATIO : " + PlayerStatistics.instance.kDRatio.ToString("F2");// Kill/Death Ratio to display
        playerMotto.text = "MOTTO : " + PlayerStatistics.instance.motto; // The players Catch Phrase/Motto
    }

    /// <summary>
    /// One vote per scene load: the flag blocks repeat clicks and the other two buttons lose their
    /// colliders. The three vote handlers differ only in the string sent and the buttons they lock.
    /// </summary>
    public void DayButtonClicked()
    {
        if (isAllowedToVote)
        {
            isAllowedToVote = false;
            m_coordinator.UpdateUserVote("Day");
            // Every state color and both tween ends are set to green, so hovering or pressing
            // cannot change the chosen button's look.
            dayButton.GetComponent<UIButton>().defaultColor = Color.green;
            dayButton.GetComponent<UIButton>().hover = Color.green;
            dayButton.GetComponent<UIButton>().pressed = Color.green;


            dayButton.GetComponent<TweenColor>().from = Color.green;
            dayButton.GetComponent<TweenColor>().to = Color.green;

            sunsetButtoon.GetComponent<BoxCollider>().enabled = false;
            nightButton.GetComponent<BoxCollider>().enabled = false;
        }
    }
    public void SunsetButtonClicked()
    {
        if (isAllowedToVote)
        {
            isAllowedToVote = false;
            m_coordinator.UpdateUserVote("Sunset");
            sunsetButtoon.GetComponent<UIButton>().defaultColor = Color.green;
            sunsetButtoon.GetComponent<UIButton>().hover = Color.green;
            sunsetButtoon.GetComponent<UIButton>().pressed = Color.green;


            sunsetButtoon.GetComponent<TweenColor>().from = Color.green;
            sunsetButtoon.GetComponent<TweenColor>().to = Color.green;

            dayButton.GetComponent<BoxCollider>().enabled = false;
            nightButton.GetComponent<BoxCollider>().enabled = false;
        }
    }
    public void NightButtonClicked()
    {
        if (isAllowedToVote)
        {
            isAllowedToVote = false;
            m_coordinator.UpdateUserVote("Night");
            nightButton.GetComponent<UIButton>().defaultColor = Color.green;
            nightButton.GetComponent<UIButton>().hover = Color.green;
            nightButton.GetComponent<UIButton>().pressed = Color.green;


            nightButton.GetComponent<TweenColor>().from = Color.green;
            nightButton.GetComponent<TweenColor>().to = Color.green;

            dayButton.GetComponent<BoxCollider>().enabled = false;
            sunsetButtoon.GetComponent<BoxCollider>().enabled = false;
        }

    }

    public void ReadyButtonClick()
    {
        playerIsReadyClicked = true;
        completeLoader.gameObject.SetActive(true);
        // The ready flag is set only after a 2-second delay; if this object is disabled or
        // destroyed before then, Unity stops the coroutine and the flag is never set.
        StartCoroutine(WaitForSound());
    }

    IEnumerator WaitForSound()
    {
        yield return new WaitForSeconds(2);
        PlayerManager.SetIsReady(PhotonNetwork.player, true);//Sets the player to be shown as a contestor as they are ready to play
    }

    void MainMenuCick()
    {
        // Leaves the room first; the Photon connection outlives the scene load, so without this
        // the player would stay in the room.
        PhotonNetwork.LeaveRoom();
        Application.LoadLevel("StartMenuScene");
    }

    public void LoadingBar()
    {
        // Repeat calls do nothing while the loading animation is shown; the blocker is enabled
        // together with it.
        if (!loadingBarAnimation.activeInHierarchy)
        {
            NGUITools.SetActive(blockerButton, true);
            NGUITools.SetActive(loadingBarAnimation, true);
        }
    }
}
