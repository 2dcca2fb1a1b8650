/*
 * Drives whole matches through the game's own scripts. Each test launches or joins a room,
 * advances the engine in fixed 0.05 s frames, and injects remote players, properties and RPCs
 * through PhotonCloud. It then reads the HUD, scene objects, sent network messages and profile
 * data. Launch is the shared entry point: it builds the coordinator, joins a room and broadcasts
 * EnteringMatch, after which the level loads and the local player spawns. The small helpers turn
 * seconds into frames, press keys, click buttons and read label texts by child name, and every
 * test also asserts that the engine host logged no exceptions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using WebServices;
using Xunit;
using Hashtable = ExitGames.Client.Photon.Hashtable;

public class MatchTests : Scene, IDisposable
{
    /// <summary>
    /// xUnit disposes each instance after its test, so MatchKit's shared state is cleared before
    /// the next test starts.
    /// </summary>
    public void Dispose() => MatchKit.Reset();

    // The master's launch in a match room: EnteringMatch to every client on the coordinator's view, as the ready
    // room's CheckIfAllPlayersAreReady sends it. Returns the local player's HUD.
    internal static PlayerUISetup Launch(string level, float timeLimit = 300f)
    {
        // Made before the room is joined, so the coordinator's PhotonView exists to receive the
        // EnteringMatch RPC sent below.
        FPSCoordinator coordinator = MatchKit.Coordinator();
        PhotonNetwork.playerName = "Ann";
        // The three property names passed here are the same list the running-match test gives its
        // room.
        JoinNewRoom(MatchKit.Room(level, timeLimit), "LevelName", "GameState", "RoomLevelName");
        // PhotonTargets.All includes the local client, so this client also runs EnteringMatch with
        // the level name.
        coordinator.GetComponent<PhotonView>().RPC("EnteringMatch", PhotonTargets.All, level);
        // Three frames give the level load and the player spawn time to finish before the HUD is
        // looked up.
        Frames(3);
        return Hud();
    }
    internal static PlayerUISetup Hud() => GameObject.Find("PlayerUI").GetComponent<PlayerUISetup>();
    /// <summary>
    /// Each frame is 0.05 s, so one second is 20 frames; for example 9.5 s becomes 190 frames and
    /// 0.5 s becomes 10.
    /// </summary>
    internal static void Seconds(float seconds) => Frames((int)Math.Round(seconds * 20), 0.05f);
    /// <summary>
    /// The key is held for exactly one frame and released for one, so scripts polling it see a
    /// single press.
    /// </summary>
    static void Press(KeyCode key) { Input.SetKey(key, true); Frames(1); Input.SetKey(key, false); Frames(1); }
    /// <summary>
    /// Button paths are relative to the HUD's Camera/Anchor, and sending OnClick runs the button's
    /// handler as a click would.
    /// </summary>
    static void Click(PlayerUISetup hud, string button) => hud.transform.Find("Camera/Anchor/" + button).gameObject.SendMessage("OnClick");
    /// <summary>
    /// Label names come as one space-separated string and are read from the same-named children in
    /// that order; a missing child makes the lookup throw.
    /// </summary>
    static string[] Texts(Transform line, string labels) => labels.Split(' ').Select(l => line.Find(l).GetComponent<UILabel>().text).ToArray();
    static string[] Notices() => GameObject.Find("NotifyList").GetComponent<UITextList>().lines.ToArray();

    // The texts a label shows while it is visible, over the given seconds.
    static List<string> Shown(UILabel label, float seconds)
    {
        var shown = new List<string>();
        // The first sample is taken before any frame runs, and the frame advances after each
        // sample, so seconds × 20 samples cover the span. Frames where the label is hidden are
        // skipped, and a text equal to the last one recorded is not added again, so each countdown
        // step appears once although it stays up for about 20 frames.
        for (int i = 0; i < seconds * 20; i++, Frames(1, 0.05f))
            if (label.gameObject.activeInHierarchy && shown.LastOrDefault() != label.text) shown.Add(label.text);
        return shown;
    }

    /// <summary>
    /// Two levels where bots spawn, four and two of them, and one with none; the third argument is
    /// the game mode expected among the queued analytics events.
    /// </summary>
    [Theory]
    [InlineData("Custom Map 1", 4, "Bots")]
    [InlineData("Custom Map 3", 2, "Bots")]
    [InlineData("field1_Night", 0, "Players")]
    public void LaunchLoadsTheLevelAndSpawnsThePlayerWithHudMinimapBotsAndAJoinedNotice(string level, int bots, string mode)
    {
        PlayerUISetup hud = Launch(level);
        // The local player's object is named after its Photon player ID.
        GameObject player = GameObject.Find(PhotonNetwork.player.ID.ToString());
        Assert.Equal(level, Application.loadedLevelName);
        Assert.True(hud.enabled && hud.myPlayer == player);
        // The same HUD must be wired into each of the four player scripts that reference it.
        Assert.All(new MonoBehaviour[] { player.GetComponent<PlayerShootSetup>().playerUISetup, player.GetComponent<PlayerHealthSetup>().playerUISetup,
            player.GetComponent<GunAnimationSetup>().playerUISetupScript, player.GetComponent<vp_FPInput>().playerUISetupScript }, s => Assert.Same(hud, s));
        // Bots are counted by distinct name, and every name must come from MatchKit's
        // newline-separated list.
        string[] names = UnityEngine.Object.FindObjectsOfType<BotEnemyAIScript>().Select(b => b.name).Distinct().ToArray();
        Assert.Equal(bots, names.Length);
        Assert.Subset(new HashSet<string>(MatchKit.BotNames.Split('\n')), new HashSet<string>(names));
        // Every bot must stand within 7.1 units of some respawn point.
        Assert.All(UnityEngine.Object.FindObjectsOfType<BotEnemyAIScript>(), b => Assert.Contains(UnityEngine.Object.FindObjectsOfType<Respawn>(), r => Vector3.Distance(r.transform.position, b.transform.position) < 7.1f));
        Assert.Contains("GameMode:" + mode, GA_Queue.Items.Select(i => (string)i.Parameters["event_id"]));
        // The minimap follow and the join notice are checked only after three seconds have run.
        Seconds(3);
        OrthoSmoothFollow minimap = UnityEngine.Object.FindObjectOfType<OrthoSmoothFollow>();
        Assert.Same(player.transform, minimap.target);
        // The minimap camera must sit over the player's x and z at a height of 25.5, within 0.01.
        Assert.InRange(Vector3.Distance(Vector3.Scale(player.transform.position, new Vector3(1, 0, 1)) + 25.5f * Vector3.up, minimap.transform.position), 0f, 0.01f);
        Assert.Equal(new[] { "Ann joined" }, Notices());
        // The statistics panel's first line splits the notice into sender, message and an empty
        // target.
        Assert.Equal(new[] { "Ann", "joined", "" }, Texts(GameObject.FindWithTag("StatisticsPanel").GetComponent<GameStatisticsHandler>().statisticsLine_List.First().transform, "Sender_Label Message_Label Target_Label"));
        Assert.Empty(EngineHost.Exceptions);
    }

    [Fact]
    public void CountdownReleasesThePlayerAndADeathRespawnsAfterFiveSecondsInGodMode()
    {
        PlayerUISetup hud = Launch("field1_Day");
        GameObject player = hud.myPlayer;
        // These four behaviours stay off while the start countdown runs and are switched on
        // together when it ends.
        Behaviour[] armed = { player.GetComponent<PlayerShootSetup>(), player.GetComponent<GunAnimationSetup>(), player.GetComponent<PlayerHealthSetup>(), player.GetComponent<vp_SimpleCrosshair>() };
        Assert.DoesNotContain(armed, b => b.enabled);
        // Ten seconds of sampling catch the whole start countdown, from "9..." down to "1...".
        Assert.Equal(new[] { "9...", "8...", "7...", "6...", "5...", "4...", "3...", "2...", "1..." }, Shown(hud.countDownLabel, 10));
        Assert.True(armed.All(b => b.enabled) && hud.hudSingleton.activeSelf && !PlayerManager.GetPlayerGodMode(PhotonNetwork.player));
        // Once released the player holds weapon 2; after the death below it drops to 0.
        Assert.Equal(2, player.GetComponent<vp_FPWeaponHandler>().CurrentWeaponID);
        PhotonPlayer bob = PhotonCloud.AddPlayer("Bob");
        // Bob sends the headshot kill and names himself as the killer.
        PhotonCloud.RPC(bob, player.GetPhotonView(), "KillHeadShotPlayer", bob);
        Assert.DoesNotContain(armed, b => b.enabled);
        Assert.True(PlayerManager.GetPlayerGodMode(PhotonNetwork.player));
        Assert.Equal(0, player.GetComponent<vp_FPWeaponHandler>().CurrentWeaponID);
        // Six seconds cover the five-second respawn countdown, after which the player is armed
        // again and god mode is off.
        Assert.Equal(new[] { 5, 4, 3, 2, 1 }.Select(i => "Re-spawning in " + i + " seconds..."), Shown(hud.countDownLabel, 6));
        Assert.True(armed.All(b => b.enabled) && hud.hudSingleton.activeSelf && !PlayerManager.GetPlayerGodMode(PhotonNetwork.player));
        // The one death is counted for Ann and the kill for Bob.
        Assert.Equal(new[] { 1, 1 }, new[] { PlayerManager.GetDeathCount(PhotonNetwork.player), PlayerManager.GetKillCount(bob) });
        Assert.Empty(EngineHost.Exceptions);
    }

    [Fact]
    public void ClockCountsTheRoomTimeDownAndTheMasterEndsTheMatchAddingItToTheProfile()
    {
        // The server keeps Ann's profile; before the match it holds 5 kills, 2 deaths and 300
        // points.
        Account ann = GameServer.Install().AddAccount("Ann", "secret");
        foreach (string[] column in new[] { new[] { "Kills", "5" }, new[] { "Deaths", "2" }, new[] { "total_pp", "300" } }) ann.profile[column[0]] = column[1];
        // A 30-second time limit lets the clock run out within this test.
        PlayerUISetup hud = Launch("field1_Day", 30f);
        PlayerStatistics.instance.StartCoroutine(PlayerStatistics.instance.LoggedIn(ann.id));
        GameObject player = hud.myPlayer;
        // Ten seconds get past the start countdown.
        Seconds(10);
        PhotonPlayer bob = PhotonCloud.AddPlayer("Bob");
        PhotonCloud.RPC(bob, player.GetPhotonView(), "KillHeadShotPlayer", bob);
        // This match's kills and points are set straight on Ann's Photon properties.
        PhotonCloud.SetProperties(PhotonNetwork.player, new Hashtable { { "Kills", 2 }, { "Points", 40 } });
        Seconds(9.5f);
        // About 19.5 of the 30 seconds have passed, leaving roughly 10.5, which the clock shows as
        // 00:10.
        Assert.Equal("00:10", hud.gameTimerLabel.text);
        // Eleven more seconds pass the time limit, so the room reaches GameOver.
        Seconds(11);
        Assert.Equal(NetRoomState.GameOver, RoomManager.state);
        Assert.Equal("endgameAudio", GameObject.Find("FPSCoordinator").audio.lastOneShot.name);
        Assert.True(hud.IsMatchOver && hud.scorePanel.activeSelf && Screen.showCursor && !Screen.lockCursor);
        Assert.Equal(Color.white, hud.transform.Find("Camera/Anchor/ScoreboardPanel/MainMenuBtn/MainMenuBtnBG").GetComponent<UISprite>().color);
        // Once the match is over the HUD camera renders only the ScoreBoard layer.
        Assert.Equal(1 << LayerMask.NameToLayer("ScoreBoard"), hud.GetComponentInChildren<Camera>().cullingMask);
        // The score display goes out AllBuffered, so clients that arrive later also receive it.
        Assert.Contains(PhotonCloud.Sent, m => m.name == "GameOverScoreDisplay" && m.target == PhotonTargets.AllBuffered);
        Assert.Contains(PhotonCloud.Sent, m => m.kind == "DestroyAll");
        // Unity's bool conversion is false for a destroyed object, so this checks that the player
        // was removed.
        Assert.False(player);
        // The match adds to the profile: kills 5 + 2 = 7, deaths 2 + 1 (Bob's kill) = 3, points
        // 300 + 40 = 340.
        Assert.Equal(new[] { "7", "3", "340" }, new[] { "Kills", "Deaths", "total_pp" }.Select(c => ann.profile[c]));
        Click(hud, "ScoreboardPanel/MainMenuBtn");
        Frames(2);
        Assert.Equal("StartMenuScene", Application.loadedLevelName);
        Assert.Null(PhotonNetwork.room);
        Assert.Empty(EngineHost.Exceptions);
    }

    [Fact]
    public void HoldingScorecardShowsPlayersAndBotsByPointsWithTheTopThreeAndOwnStats()
    {
        PlayerUISetup hud = Launch("Custom Map 2");
        Seconds(10);
        PhotonPlayer bob = PhotonCloud.AddPlayer("Bob");
        // Points decide the order checked below: Bob 300, the bot 200, Ann 100.
        PhotonCloud.SetProperties(bob, new Hashtable { { "Kills", 3 }, { "Deaths", 2 }, { "Points", 300 } });
        PlayerManager.SetPlayerPoints(PhotonNetwork.player, 100);
        PlayerManager.SetShotsFired(PhotonNetwork.player, 12);
        PlayerManager.SetHeadshots(PhotonNetwork.player, 1);
        // Any bot will do; its 200 points place it between Bob and Ann.
        string bot = UnityEngine.Object.FindObjectOfType<BotEnemyAIScript>().name;
        BotManager.BotIncreasePlayerPoints(bot, 200);
        Input.SetButton("Scorecard", true);
        Frames(2);
        // Only active rows count, and the first three must follow descending points.
        Transform[] rows = hud.playerGameLine_InfoList.Where(r => r.activeSelf).Select(r => r.transform).ToArray();
        Assert.Equal(new[] { "Bob", bot, "Ann" }, rows.Take(3).Select(r => Texts(r, "Name")[0]));
        Assert.Equal(5, rows.Length);
        // Bob's ratio is kills over deaths, 3 / 2 = 1.50, shown with two decimals.
        Assert.Equal(new[] { "3", "2", "1.50", "300" }, Texts(rows[0], "Hits Out Ratio PP"));
        Assert.Equal(new[] { "Bob", bot, "Ann" }, hud.scorePanel.transform.Cast<Transform>().Where(t => t.tag == "TopList").Select(t => Texts(t, "Name")[0]));
        // Ann's own panel shows her points with a plus sign and the shots and headshots set above.
        Assert.Equal(new[] { "Ann", "+100PP", "12", "1" }, Texts(hud.scorePanel.transform.Find("PlayerInfo(Clone)"), "Name PP Shootsfired HeadShots"));
        Input.SetButton("Scorecard", false);
        Frames(1);
        Assert.False(hud.scorePanel.activeSelf);

        // The older scoreboard, on a scene object with its panel, grid and the HUD's line prefabs, lists the players.
        ScoreBoard board = Make<ScoreBoard>("ScoreBoard");
        // Creating the grid path also creates Panel, and that parent becomes the board's panel.
        board.panel = MenuScene.At<UIGrid>(board.gameObject, "Panel/ScoreboardGrid").transform.parent.gameObject;
        board.m_roomPlayersInfo = board.m_playerInfo = hud.m_playerInfo;
        board.m_topListInfo = hud.m_topListInfo;
        board.showScoreboard = true;
        Frames(1);
        // The older board's grid lists only the Photon players, Bob and Ann, with their points,
        // and no bot.
        Assert.Equal(new[] { "Bob 300", "Ann 100" }, board.panel.transform.Find("ScoreboardGrid").Cast<Transform>().Select(r => string.Join(" ", Texts(r, "Name PP"))));
        // Besides the grid, the panel's other children carry PP labels in this order.
        Assert.Equal(new[] { "+300PP", "+100PP", "+100PP" }, board.panel.transform.Cast<Transform>().Where(t => t.name != "ScoreboardGrid").Select(t => Texts(t, "PP")[0]));
        Assert.Empty(EngineHost.Exceptions);
    }

    [Theory]
    [InlineData("YesButton")]
    [InlineData("LoadMenu")]
    public void EscapePausesWithAFreeCursorSharesAndResumesAndThePanelLeavesForTheStartMenu(string leave)
    {
        PlayerUISetup hud = Launch("field1_Day");
        GameObject player = hud.myPlayer;
        Seconds(10);
        // Escape opens the escape panel, frees the cursor and hides the HUD.
        Press(KeyCode.Escape);
        Assert.True(hud.escapePanel.activeSelf && hud.playerPauseMode && Screen.showCursor && !Screen.lockCursor && !hud.hudSingleton.activeSelf);
        // The three buttons call out to the hosting page or open a link, and the engine host
        // records both.
        foreach (string button in new[] { "InviteUser", "Share", "LikeFbPage" }) Click(hud, "EscapePanel/" + button);
        Assert.Equal(new[] { "uiAppRequest(message,Lets Play Paintball Game)", "postFeedOnMyWall(I've scored 10 in Paintball game. Can you beat it??,,http://www.google.com)" }, EngineHost.ExternalCalls);
        Assert.Equal(new[] { "https://www.facebook.com/ExampleGamePage" }, EngineHost.OpenedURLs);
        // NoButton closes the panel; half a second lets the resume complete before the state is
        // checked.
        Click(hud, "EscapePanel/NoButton");
        Seconds(0.5f);
        Assert.True(!hud.escapePanel.activeSelf && !hud.playerPauseMode && !Screen.showCursor && Screen.lockCursor && hud.hudSingleton.activeSelf);
        Assert.Equal("click", hud.escapePanel.GetComponent<AudioSource>().lastOneShot.name);

        Press(KeyCode.Escape);
        // Either leave button must end in the start menu with the room left.
        Click(hud, "EscapePanel/" + leave);
        Frames(2);
        Assert.Equal("StartMenuScene", Application.loadedLevelName);
        // The player and the HUD are gone along with the level.
        Assert.True(PhotonNetwork.room == null && !player && !hud);
        Assert.Contains(PhotonCloud.Sent, m => m.kind == "DestroyPlayerObjects");
        Assert.Empty(EngineHost.Exceptions);
    }

    [Fact]
    public void JoiningARoomWhoseMatchIsRunningLoadsItsLevelAndSpawnsThePlayer()
    {
        // Only the coordinator and the game manager exist before joining.
        MatchKit.Coordinator();
        GameManagerScript manager = Make<GameManagerScript>("GameManager");
        Hashtable started = MatchKit.Room("field1_Night", 300f);
        started["StartTime"] = PhotonNetwork.time;   // as Bob's client, the master, set it at his launch
        // Bob creates the room, with the same three property names as in Launch.
        PhotonCloud.CreateRoom("Match", started, new[] { "LevelName", "GameState", "RoomLevelName" }, 8, "Bob");
        // Two minutes of the match pass before Ann connects.
        Seconds(120);
        PhotonNetwork.playerName = "Ann";
        PhotonNetwork.ConnectUsingSettings("1");
        Frames(1);
        // JoinRoom is called by reflection with the only listed room.
        Call(manager, "JoinRoom", PhotonNetwork.GetRoomList().Single());
        Frames(4);
        Assert.Equal("field1_Night", Application.loadedLevelName);
        Assert.Equal("Match", PhotonNetwork.room.name);
        GameObject player = GameObject.Find(PhotonNetwork.player.ID.ToString());
        Assert.True(player.GetComponent<PlayerHUDScript>().enabled && Hud().myPlayer == player);
        Assert.Contains(PhotonCloud.Sent, m => m.kind == "Instantiate" && m.name == "AdvancedPlayer");
        // Bob is the master here, and no bots are created on Ann's client.
        Assert.Empty(UnityEngine.Object.FindObjectsOfType<BotEnemyAIScript>());
        Seconds(2);
        Assert.Equal(new[] { "Ann joined" }, Notices());
        Seconds(8.5f);
        // Counting from StartTime, about 120 + 2 + 8.5 = 130.5 s have passed, plus the connect and
        // join frames, leaving about 169.5 of 300 s, shown as 02:49.
        Assert.Equal("02:49", Hud().gameTimerLabel.text);
        Assert.Empty(EngineHost.Exceptions);
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void TestSceneQuickJoinJoinsOrCreatesARoomAndSwitchesThePlayerOn(bool roomExists)
    {
        MatchKit.Coordinator();
        // With roomExists, Bob's room is there to join; otherwise the NetworkManager has to create
        // one and becomes master.
        if (roomExists) PhotonCloud.CreateRoom("Open", new Hashtable { { "TimeLimit", 60f } }, null, 8, "Bob");
        Make<NetworkManager>("NetworkManager");
        // Three seconds give the NetworkManager time to connect, join or create, and spawn the
        // player.
        Seconds(3);
        Assert.Empty(EngineHost.Exceptions);
        Assert.Equal(roomExists, PhotonNetwork.room.name == "Open");
        Assert.Equal(!roomExists, PhotonNetwork.isMasterClient);
        // GUI.Shown records immediate-mode GUI output, and the joined label must have been drawn.
        Assert.Contains("Label: Joined", GUI.Shown);
        GameObject player = UnityEngine.Object.FindObjectOfType<PlayerHUDScript>().gameObject;
        Assert.True(player.GetPhotonView().isMine);
        Assert.Same(player, Hud().myPlayer);
        Assert.True(player.transform.Find(MatchKit.Spine).GetComponent<CharacterBodyModifier>().enabled);
        Transform camera = player.transform.Find("FPSCamera");
        Assert.True(camera.gameObject.activeSelf);
        // The FPS and weapon cameras go to layer 9, the body and head to layer 8.
        Assert.Equal(new[] { 9, 9, 8, 8 }, new[] { camera, camera.Find("WeaponCamera"), player.transform.Find("MaleSoldier"), player.transform.Find(MatchKit.Head) }.Select(t => t.gameObject.layer));
    }
}
