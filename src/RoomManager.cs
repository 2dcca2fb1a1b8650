using UnityEngine;

/// <summary>
/// The room's phase and level, kept in the room's custom properties ("GameState", "LevelName",
/// "RoomLevelName", "BotCount", "TimeLimit") so that every client and the lobby see them.
/// </summary>
public static class RoomManager
{
    public static int minPlayerCount = 2;

    // Holds the state set while not in a room, such as just before a room is created.
    private static NetRoomState m_state;
    private static string m_masterClient = string.Empty;

    public static NetRoomState state
    {
        get
        {
            int gameState = 0;
            if (PhotonNetwork.room != null && PropertyHandler.GetRoomInt("GameState", ref gameState))
            {
                return (NetRoomState)gameState;
            }
            return m_state;
        }
        set
        {
            m_state = value;
            SetRoomProperty("GameState", (int)value);
        }
    }

    public static void SetMasterClient(string masterClient)
    {
        m_masterClient = masterClient;
    }

    public static void SetRoomLevel(string levelName)
    {
        SetRoomProperty("LevelName", levelName);
    }

    public static void SetRoomLevelName(string roomLevelName)
    {
        SetRoomProperty("RoomLevelName", roomLevelName);
    }

    public static void Set_FakeRoomBotCount(int botCount)
    {
        SetRoomProperty("BotCount", botCount);
    }

    public static string GetRoomLevel(RoomInfo room)
    {
        string levelName = null;
        PropertyHandler.GetRoomInfoString(room, "LevelName", ref levelName);
        return levelName;
    }

    public static NetRoomState GetRoomState(RoomInfo room)
    {
        int gameState = 0;
        PropertyHandler.GetRoomInfoInt(room, "GameState", ref gameState);
        return (NetRoomState)gameState;
    }

    public static string GetRoomLevelName(RoomInfo room)
    {
        string roomLevelName = null;
        PropertyHandler.GetRoomInfoString(room, "RoomLevelName", ref roomLevelName);
        return roomLevelName;
    }

    /// <summary>
    /// Rooms without a "BotCount" property have no bots.
    /// </summary>
    public static int Get_FakeRoomBotCount(RoomInfo room)
    {
        return room.customProperties.ContainsKey("BotCount") ? (int)room.customProperties["BotCount"] : 0;
    }

    /// <summary>
    /// Seconds left in the match: the room's "TimeLimit" less the server time since the master's
    /// "StartTime" (until that arrives, since the match level loaded), the same on every client.
    /// </summary>
    public static float GetRoomTime()
    {
        if (PhotonNetwork.room == null)
        {
            return 0f;
        }
        float elapsed = PhotonNetwork.room.customProperties.ContainsKey("StartTime") ? (float)(PhotonNetwork.time - (double)PhotonNetwork.room.customProperties["StartTime"]) : Time.timeSinceLevelLoad;
        return Mathf.Max(0f, (float)PhotonNetwork.room.customProperties["TimeLimit"] - elapsed);
    }

    public static void SetRoomStartTime()
    {
        SetRoomProperty("StartTime", PhotonNetwork.time);
    }

    private static void SetRoomProperty(string key, object value)
    {
        if (PhotonNetwork.room != null)
        {
            ExitGames.Client.Photon.Hashtable property = new ExitGames.Client.Photon.Hashtable();
            property.Add(key, value);
            PhotonNetwork.room.SetCustomProperties(property);
        }
    }
}
