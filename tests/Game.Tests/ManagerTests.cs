/*
 * Exercises the game's static property, player, bot and room managers against a simulated Photon
 * cloud that the Scene base class provides. Each test first joins or lists rooms through
 * JoinNewRoom or PhotonCloud, then writes player, bot or room values and reads them back,
 * sometimes after frames advanced with EngineHost or Frames. They cover player, room and lobby
 * property reads, per-player and per-bot stats, lobby listing fields, the room state before and
 * after joining, and the room clock.
 */
using UnityEngine;
using Xunit;
using Hashtable = ExitGames.Client.Photon.Hashtable;

public class ManagerTests : Scene
{
    /// <summary>
    /// Builds a Photon Hashtable from alternating keys and values, so Props("Ready", true, "Kills",
    /// 3) gives {Ready: true, Kills: 3}; an odd argument count makes pairs[i + 1] throw.
    /// </summary>
    static Hashtable Props(params object[] pairs)
    {
        var table = new Hashtable();
        for (int i = 0; i < pairs.Length; i += 2) table[pairs[i]] = pairs[i + 1];
        return table;
    }

    [Fact]
    public void PropertyHandlerReadsPlayerRoomAndLobbyProperties()
    {
        // Only LevelName is passed as the second argument, and the reads at the end of this test
        // expect the room listing to expose LevelName but not GameState.
        JoinNewRoom(Props("LevelName", "field1", "GameState", 2, "Night", true), "LevelName");
        PhotonPlayer bob = PhotonCloud.AddPlayer("Bob");
        PhotonCloud.SetProperties(bob, Props("Ready", true, "Colour", "ff0000", "Kills", 3));

        Assert.True(PropertyHandler.ComparePlayerBool(bob, "Ready", true));
        Assert.True(PropertyHandler.ComparePlayerString("Bob", "Colour", "ff0000"));
        Assert.False(PropertyHandler.ComparePlayerInt("Bob", "Kills", 4));
        // A player name that matches no one in the room gives false rather than an exception.
        Assert.False(PropertyHandler.ComparePlayerInt("Nobody", "Kills", 3));
        int kills = 0;
        Assert.True(PropertyHandler.GetPlayerInt(bob, "Kills", ref kills) && kills == 3);
        Assert.True(PropertyHandler.CompareRoomBool("Night", true));
        // CompareRoomInt takes a player argument yet is checked here against the room's GameState.
        Assert.True(PropertyHandler.CompareRoomInt(bob, "GameState", 2));
        string level = null;
        Assert.True(PropertyHandler.GetRoomInfoString(PhotonNetwork.GetRoomList()[0], "LevelName", ref level) && level == "field1");
        int state = 0;
        // GameState was not among the listed keys, so the lobby copy of the room lacks it and the
        // read fails.
        Assert.False(PropertyHandler.GetRoomInfoInt(PhotonNetwork.GetRoomList()[0], "GameState", ref state));

        PhotonNetwork.LeaveRoom();
        // Once out of the room, property reads fail and log the warning asserted below.
        Assert.False(PropertyHandler.ComparePlayerInt(bob, "Kills", 3));
        Assert.Contains("Warning: Properties are only available while connected and in a room", EngineHost.Logs);
    }

    [Fact]
    public void PlayerStatsBelongToTheirPlayerAndEveryReadyFlagCounts()
    {
        JoinNewRoom();
        PhotonPlayer me = PhotonNetwork.player, bob = PhotonCloud.AddPlayer("Bob");
        // Stats are set only after the match preparation, so they start from its values.
        PlayerManager.PreparePlayersForMatch();
        PlayerManager.SetKillCount(me, 3);
        PlayerManager.SetDeathCount(me, 2);
        PlayerManager.SetKillCount(bob, 4);

        Assert.Equal(3, PlayerManager.GetKillCount(me));
        Assert.Equal(0, PlayerManager.GetDeathCount(bob));
        // 3 kills over 2 deaths gives 1.5, formatted with two decimals.
        Assert.Equal("1.50", PlayerManager.GetKillDeathRatio(me));
        // Bob has no deaths, so the ratio falls back to the kill count: 4 becomes "4.00".
        Assert.Equal("4.00", PlayerManager.GetKillDeathRatio(bob));

        PlayerManager.SetIsReady(me, true);
        Assert.True(PlayerManager.GetIsReady(me));
        Assert.False(PlayerManager.GetIsReady(bob));
        // PreparePlayer for a single player clears that player's kill count back to 0.
        PlayerManager.PreparePlayer(me);
        Assert.Equal(0, PlayerManager.GetKillCount(me));
    }

    [Fact]
    public void BotStatsAreKeptPerBotName()
    {
        Room room = JoinNewRoom();
        // Each bot is prepared by name before its counters are raised.
        BotManager.PreparePlayer("Bot1");
        BotManager.PreparePlayer("Bot2");
        BotManager.BotIncreaseKillCount("Bot1", 1);
        BotManager.BotIncreaseKillCount("Bot1", 1);
        BotManager.BotIncreaseDeathCount("Bot2", 1);
        BotManager.BotIncreasePlayerPoints("Bot1", 10);

        // Two increments of 1 on Bot1 give 2, while Bot2's own counters stay separate.
        Assert.Equal(2, BotManager.BotGetKillCount(room, "Bot1"));
        Assert.Equal(0, BotManager.BotGetKillCount(room, "Bot2"));
        Assert.Equal(10, BotManager.BotGetPlayerPoints(room, "Bot1"));
        // Bot2 has 0 kills and 1 death, so the ratio is "0.00".
        Assert.Equal("0.00", BotManager.BotGetKillDeathRatio(room, "Bot2"));
        BotManager.BotResetKillCount("Bot1");
        Assert.Equal(0, BotManager.BotGetKillCount(room, "Bot1"));
    }

    [Fact]
    public void LobbyListingGivesLevelNameStateAndBotCount()
    {
        // All four keys are lobby-listed, so GetRoomList exposes each of them.
        string[] lobby = { "LevelName", "GameState", "RoomLevelName", "BotCount" };
        PhotonCloud.CreateRoom("fake", Props("LevelName", "Custom Map 1", "GameState", (int)NetRoomState.InMatch, "RoomLevelName", "Scotla Field", "BotCount", 3), lobby, 8, "Bob");
        PhotonCloud.CreateRoom("real", Props("LevelName", "field2", "GameState", (int)NetRoomState.GameStartCountdown, "RoomLevelName", "Yukon Field"), lobby, 8, "Ann");
        RoomInfo[] rooms = PhotonNetwork.GetRoomList();

        // The rooms are expected in the order they were created.
        Assert.Equal("Custom Map 1", RoomManager.GetRoomLevel(rooms[0]));
        Assert.Equal("Scotla Field", RoomManager.GetRoomLevelName(rooms[0]));
        Assert.Equal(NetRoomState.InMatch, RoomManager.GetRoomState(rooms[0]));
        Assert.Equal(3, RoomManager.Get_FakeRoomBotCount(rooms[0]));
        // The second room sets no BotCount, and the read falls back to 0.
        Assert.Equal(0, RoomManager.Get_FakeRoomBotCount(rooms[1]));
        Assert.Equal(NetRoomState.GameStartCountdown, RoomManager.GetRoomState(rooms[1]));
    }

    [Fact]
    public void RoomStateSetBeforeTheRoomIsKeptAndAJoinedMatchReadsInMatch()
    {
        // With no room joined, the state set here is kept and read back unchanged.
        RoomManager.state = NetRoomState.InMatch;
        Assert.Equal(NetRoomState.InMatch, RoomManager.state);

        PhotonCloud.CreateRoom("match", Props("GameState", (int)NetRoomState.InMatch), new[] { "GameState" }, 8, "Bob");
        // This value must be replaced by the room's GameState once the join completes.
        RoomManager.state = NetRoomState.GameStartCountdown;
        PhotonNetwork.ConnectUsingSettings("1");
        // Each Frame lets the connect or join finish before the next call.
        EngineHost.Frame();
        PhotonNetwork.JoinRoom("match");
        EngineHost.Frame();
        Assert.Equal(NetRoomState.InMatch, RoomManager.state);

        // Setting the state inside the room is expected to change the GameState that the room
        // listing reports.
        RoomManager.state = NetRoomState.GameOver;
        Assert.Equal(NetRoomState.GameOver, RoomManager.GetRoomState(PhotonNetwork.GetRoomList()[0]));
    }

    [Fact]
    public void RoomTimeCountsDownFromTheTimeLimit()
    {
        // The TimeLimit of 60 seconds is the start of the countdown.
        JoinNewRoom(Props("TimeLimit", 60f));
        EngineHost.RegisterLevel("field1");
        Application.LoadLevel("field1");
        // One frame lets the level load finish before time is counted.
        Frames(1);
        // Ten one-second frames take 60 down to 50, which is checked to two decimal places.
        Frames(10, 1f);
        Assert.Equal(50f, RoomManager.GetRoomTime(), 2);
        // Sixty more seconds run past the remaining 50, and the clock is expected to stop at
        // exactly 0.
        Frames(60, 1f);
        Assert.Equal(0f, RoomManager.GetRoomTime());
    }
}
