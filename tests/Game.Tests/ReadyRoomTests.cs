/*
 * Exercises the ready room before a match. ReadyRoom builds a coordinator with a PhotonView,
 * registers the menu and field1 levels and a ReadyRoom level whose loader builds the GUI tree, the
 * player-line prefab and the ReadyRoomScript and ReadyRoomHelper pair. It then joins a room as
 * master or guest, sets the countdown state and loads that level. Each test drives players,
 * properties and RPCs through PhotonCloud and advances frames. It then reads the GUI labels, sent
 * messages, room state and loaded level, with Lines() turning each player line into a "name
 * readiness" string.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using Hashtable = ExitGames.Client.Photon.Hashtable;

public class ReadyRoomTests : Scene
{
    /// <summary>
    /// Path prefixes under the GUI root for the profile card and the voter buttons. The level
    /// builder and the assertions both use them, so the built tree and the lookups stay in step.
    /// </summary>
    const string Info = "Camera/Anchor/Players_Display_Panel/BottomLeftAnchor/PlayerDisplayInfo/";
    const string Vote = "Camera/Anchor/Players_Display_Panel/CenterAnchor/Voter_Display/";

    FPSCoordinator coordinator;
    /// <summary>
    /// Assigned only inside the ReadyRoom level loader, so it and helper are null until ReadyRoom()
    /// has loaded the level. A second ReadyRoom() call in the same test replaces both.
    /// </summary>
    GameObject gui;
    ReadyRoomHelper helper;

    // The persistent coordinator, a room with the ready-room state, and the ReadyRoom level.
    void ReadyRoom(bool master = true)
    {
        // The AudioSource gives the coordinator somewhere to play playerJoinedAudio; the join test
        // reads coordinator.audio.lastOneShot.
        var go = new GameObject("FPSCoordinator", typeof(AudioSource));
        // Tests send RPCs such as CastMyVote and UpdateUserChat to this view, so it needs a fixed
        // view id.
        go.AddComponent<PhotonView>().viewID = 1;
        coordinator = go.AddComponent<FPSCoordinator>();
        // A single sub-scene headed "field1": a winning vote picks among its three scene names,
        // e.g. a Night majority with newLevelToLoad "field1" loads "field1_Night".
        coordinator.subScenes = new[] { new FPSCoordinator.SubScenes { headName = "field1", daySceneName = "field1_Day", sunsetSceneName = "field1_Sunset", nightSceneName = "field1_Night" } };
        // Set reaches the field through reflection with non-public binding. The clip is 44100 mono
        // samples at 44100 Hz (one second), and it is named "joined" so the join test can
        // recognise it.
        Set(coordinator, "playerJoinedAudio", AudioClip.Create("joined", 44100, 1, 44100, false, false));
        // The menu scene and the three field1 variants must be loadable, for the main-menu test
        // and for the match launch.
        foreach (string level in new[] { "StartMenuScene", "field1_Day", "field1_Sunset", "field1_Night" }) EngineHost.RegisterLevel(level);
        EngineHost.RegisterLevel("ReadyRoom", () =>
        {
            gui = new GameObject("ReadyRoom_GUI");
            MenuScene.At<UIGrid>(gui, "Camera/Anchor/Players_Display_Panel/PlayerList/SubPanel/PlayerGrid");
            MenuScene.At<Transform>(gui, "Camera/Anchor/Loader_Panel");
            MenuScene.At<Transform>(gui, Info + "PlayerStats_DemoAccount");
            foreach (string label in new[] { "Profile", "Level", "LevelTag", "KILLS", "DEATHS", "RATIO", "MOTTO" }) MenuScene.At<UILabel>(gui, Info + "PlayerStats_" + label);
            foreach (string button in new[] { "Day", "Sunset", "Night" })
            {
                // The collider is what the vote test checks: clicking Night turns the Night
                // button's collider off.
                MenuScene.At<UIButton>(gui, Vote + button).gameObject.AddComponent<BoxCollider>();
                MenuScene.At<TweenColor>(gui, Vote + button);
            }
            var room = new GameObject("ReadyRoom");
            // Kept inactive while its scripts and prefab are wired, and activated at the end.
            // Unity defers Awake on an inactive object, so the scripts' startup code already sees
            // playerLinePrefab and the helper.
            room.SetActive(false);
            // Lines() later finds the copies of this prefab by the name Unity gives instances,
            // "PlayerLine(Clone)".
            room.AddComponent<ReadyRoomScript>().playerLinePrefab = EngineHost.Prefab("PlayerLine", line =>
            {
                foreach (string label in new[] { "PlayerName", "Player Level", "Ready/ReadyLabel" }) MenuScene.At<UILabel>(line, label);
            });
            helper = room.AddComponent<ReadyRoomHelper>();
            room.SetActive(true);
        });
        // As master, this client creates the room itself. As guest, "Bob" first creates an 8-slot
        // "Room" in the cloud and this client then connects and joins it, so Ann is not the master
        // client.
        if (master) JoinNewRoom();
        else
        {
            PhotonCloud.CreateRoom("Room", null, null, 8, "Bob");
            PhotonNetwork.ConnectUsingSettings("1");
            Frames(1);
            PhotonNetwork.JoinRoom("Room");
            Frames(1);
        }
        // The countdown state is set before the level loads. The launch test expects it to hold
        // until every player is ready.
        RoomManager.state = NetRoomState.GameStartCountdown;
        PhotonNetwork.player.name = "Ann";
        Application.LoadLevel("ReadyRoom");
        // Two frames let the level load and its scripts start before the test reads gui or helper.
        Frames(2);
    }

    /// <summary>
    /// Collects every player line under the GUI in hierarchy order and formats each as name plus
    /// ready label, e.g. "Bob Ready".
    /// </summary>
    string[] Lines()
    {
        return gui.GetComponentsInChildren<Transform>().Where(t => t.name == "PlayerLine(Clone)")
            .Select(l => l.Find("PlayerName").GetComponent<UILabel>().text + " " + l.Find("Ready/ReadyLabel").GetComponent<UILabel>().text).ToArray();
    }

    [Fact]
    public void LinesFollowThePlayersAndTheCardShowsTheProfile()
    {
        PlayerStatistics stats = PlayerStatistics.instance;
        // Statistics are filled in before the room loads so the profile card shows them.
        stats.playerName = "Commander"; stats.level = 4; stats.levelTag = "Trigger Happy"; stats.kills = 3; stats.deaths = 2; stats.kDRatio = 1.5f; stats.motto = "Go";
        ReadyRoom();
        PhotonPlayer bob = PhotonCloud.AddPlayer("Bob");
        PhotonCloud.SetProperties(bob, new Hashtable { { "IsReady", true } });
        Frames(2);
        // Bob shows Ready because of his IsReady property; Ann has set none and shows Waiting.
        Assert.Equal(new[] { "Ann Waiting", "Bob Ready" }, Lines());
        PhotonCloud.AddPlayer("Cy");
        Frames(2);
        PhotonCloud.RemovePlayer(bob);
        Frames(2);
        // Removing Bob drops his line while Cy's remains.
        Assert.Equal(new[] { "Ann Waiting", "Cy Waiting" }, Lines());
        // The profile shows only the first six characters of "Commander", and the ratio 1.5 is
        // printed with two decimals as "1.50".
        Assert.Equal(new[] { "PROFILE : Comman", "LEVEL : 4", "Trigger Happy", "KILLS : 3", "DEATHS : 2", "RATIO : 1.50", "MOTTO : Go" },
            new[] { "Profile", "Level", "LevelTag", "KILLS", "DEATHS", "RATIO", "MOTTO" }.Select(l => gui.transform.Find(Info + "PlayerStats_" + l).GetComponent<UILabel>().text));
        Assert.False(gui.transform.Find(Info + "PlayerStats_DemoAccount").gameObject.activeSelf);

        // A fresh game, and then a demo account flagged before the room is rebuilt.
        NewGame();
        PlayerStatistics.instance.demoAccount = true;
        ReadyRoom();
        Assert.True(gui.transform.Find(Info + "PlayerStats_DemoAccount").gameObject.activeSelf);
        // For a demo account the profile label stays empty and the demo badge shows instead.
        Assert.Equal("", gui.transform.Find(Info + "PlayerStats_Profile").GetComponent<UILabel>().text);
    }

    [Fact]
    public void EveryoneReadyLaunchesTheVotedSceneForAll()
    {
        ReadyRoom();
        PhotonPlayer bob = PhotonCloud.AddPlayer("Bob"), cy = PhotonCloud.AddPlayer("Cy");
        // Head name for the vote lookup; with Night winning, the expected scene is "field1_Night".
        ReadyRoomScript.newLevelToLoad = "field1";
        helper.DayButtonClicked();
        helper.NightButtonClicked();
        // The button just clicked is disabled, so the same choice cannot be voted twice.
        Assert.False(gui.transform.Find(Vote + "Night").GetComponent<BoxCollider>().enabled);
        // Bob and Cy both vote Night, so Night outnumbers Day however Ann's two clicks are
        // counted.
        PhotonCloud.RPC(bob, coordinator.GetComponent<PhotonView>(), "CastMyVote", "Night");
        PhotonCloud.RPC(cy, coordinator.GetComponent<PhotonView>(), "CastMyVote", "Night");

        helper.ReadyButtonClick();
        // 150 frames (2.5 s) with only Ann ready: the room must stay in the countdown.
        Frames(150);
        Assert.True(PlayerManager.GetIsReady(PhotonNetwork.player));
        Assert.Equal(NetRoomState.GameStartCountdown, RoomManager.state);
        // Once the other two report IsReady, the master launches the match.
        foreach (PhotonPlayer p in new[] { bob, cy }) PhotonCloud.SetProperties(p, new Hashtable { { "IsReady", true } });
        Frames(2);

        Assert.Equal(NetRoomState.InMatch, RoomManager.state);
        // The launch is announced to all players with the full voted scene name, loaded here, and
        // stored in the room's LevelName property.
        Assert.Contains(PhotonCloud.Sent, m => m.name == "EnteringMatch" && m.target == PhotonTargets.All && (string)m.args[0] == "field1_Night");
        Assert.Equal("field1_Night", Application.loadedLevelName);
        Assert.Equal("field1_Night", PhotonNetwork.room.customProperties["LevelName"]);
    }

    [Fact]
    public void TiedVotesPickOneOfTheTiedAndAGuestsVoteGoesToTheMaster()
    {
        ReadyRoom(master: false);
        helper.SunsetButtonClicked();
        // A guest's vote is not tallied locally; it is sent as a CastMyVote RPC to the master
        // client.
        Assert.Contains(PhotonCloud.Sent, m => m.name == "CastMyVote" && m.target == PhotonTargets.MasterClient && (string)m.args[0] == "Sunset");

        ReadyRoomScript.newLevelToLoad = "field1";
        // One Day and one Night vote cast on this coordinator make a tie.
        coordinator.CastMyVote("Day");
        coordinator.CastMyVote("Night");
        // Calls the private picker 40 times through reflection and keeps the distinct results.
        // Seeing both tied scenes shows the pick varies between calls rather than always favouring
        // one.
        var picked = Enumerable.Range(0, 40).Select(i => (string)Call(coordinator, "GetLevelToLoadFromVotes")).Distinct().OrderBy(s => s);
        Assert.Equal(new[] { "field1_Day", "field1_Night" }, picked);
    }

    [Fact]
    public void MainMenuButtonLeavesTheRoomForTheMenu()
    {
        ReadyRoom();
        // SendMessage calls the helper's method by exactly this name.
        helper.SendMessage("MainMenuCick");
        Frames(2);
        // Leaving clears PhotonNetwork.room and loads the start menu.
        Assert.Null(PhotonNetwork.room);
        Assert.Equal("StartMenuScene", Application.loadedLevelName);
    }

    [Fact]
    public void ChatLinesGoToTheOthersAndTheirsAreShown()
    {
        ReadyRoom();
        PhotonPlayer bob = PhotonCloud.AddPlayer("Bob");
        var chat = new GameObject("ChatInput");
        chat.tag = "ChatManager";
        UIInput input = chat.AddComponent<UIInput>();
        var chatInput = chat.AddComponent<ChatInput>();
        // The chat input writes received and sent lines to this list.
        chatInput.textList = Make<UITextList>("ChatList");
        // Frames let the chat scripts start before input arrives.
        Frames(2);
        input.value = "hi all";
        input.Submit();

        // The sent line is prefixed with the player's name and " : ", goes only to the others, and
        // the input is cleared.
        Assert.Contains(PhotonCloud.Sent, m => m.name == "UpdateUserChat" && m.target == PhotonTargets.Others && (string)m.args[0] == "Ann : hi all");
        Assert.Equal("", input.value);
        PhotonCloud.RPC(bob, coordinator.GetComponent<PhotonView>(), "UpdateUserChat", "Bob : hello");
        // Ann's own line is shown locally too, ahead of Bob's incoming one.
        Assert.Equal(new[] { "Ann : hi all", "Bob : hello" }, chatInput.textList.lines);
    }

    [Fact]
    public void JoiningPlaysTheSoundAndLeavingIsAnnouncedAndCleared()
    {
        ReadyRoom();
        // A kill feed to receive the leave announcement.
        GameStatisticsHandler feed = LibraryTests.KillFeed();
        PhotonPlayer bob = PhotonCloud.AddPlayer("Bob");
        Assert.Equal("joined", coordinator.audio.lastOneShot.name);
        // The join adds an AudioListener that is gone again within 70 frames (about 1.17 s).
        Assert.NotNull(coordinator.GetComponent<AudioListener>());
        Frames(70);
        Assert.Null(coordinator.GetComponent<AudioListener>());

        // Bob's vote is buffered so that later joiners would receive it; his leaving must purge it
        // from the buffer.
        PhotonCloud.BufferedRPC(bob, coordinator.GetComponent<PhotonView>(), "CastMyVote", "Day");
        PhotonCloud.RemovePlayer(bob);
        Frames(10);
        Assert.Empty(PhotonCloud.Buffered);
        // The feed shows a single line for the departure: name, "left" and an empty third label.
        Assert.Equal(new[] { "Bob", "left", "" }, feed.statisticsLine_List.Single().GetComponentsInChildren<UILabel>().Select(l => l.text));
    }
}
