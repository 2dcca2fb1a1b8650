/*
 * Keeps each player's match statistics and flags in that player's Photon custom properties, one
 * key per value. Values are written with SetCustomProperties and read back through
 * PropertyHandler, with 0 or false as the fallback. PreparePlayer resets the nine match keys in
 * one update, and PreparePlayersForMatch does this for everyone in the local playerList, this
 * client included. IsReady, Colour and Costume are not part of that reset, so they carry over from
 * one match to the next. None of the writes here checks for a connection or a room first, unlike
 * BotManager and RoomManager.
 */
using UnityEngine;

/// <summary>
/// Each player's match state, kept in the player's custom properties so that every client sees it.
/// </summary>
public static class PlayerManager
{
    /// <summary>
    /// Clears the player's match statistics.
    /// </summary>
    public static void PreparePlayer(PhotonPlayer player)
    {
        // All nine keys go into one hashtable, so the reset reaches other clients as a single
        // property change.
        ExitGames.Client.Photon.Hashtable properties = new ExitGames.Client.Photon.Hashtable();
        properties.Add("Kills", 0);
        properties.Add("Deaths", 0);
        properties.Add("Points", 0);
        properties.Add("PointTween", false);
        properties.Add("PointToTween", 0);
        properties.Add("GoalScore", 0);
        properties.Add("Headshots", 0);
        properties.Add("ShotsFired", 0);
        properties.Add("GodMode", false);
        player.SetCustomProperties(properties);
    }

    public static void PreparePlayersForMatch()
    {
        for (int i = 0; i < PhotonNetwork.playerList.Length; i++)
        {
            PreparePlayer(PhotonNetwork.playerList[i]);
        }
    }

    /// <summary>
    /// Each Set and Get pair must use the same key string; renaming only one side makes the getter
    /// fall back to its default.
    /// </summary>
    public static void SetIsReady(PhotonPlayer player, bool isReady) { Set(player, "IsReady", isReady); }
    public static bool GetIsReady(PhotonPlayer player) { return GetBool(player, "IsReady"); }

    public static void SetPlayerGodMode(PhotonPlayer player, bool godMode) { Set(player, "GodMode", godMode); }
    public static bool GetPlayerGodMode(PhotonPlayer player) { return GetBool(player, "GodMode"); }

    public static void SetKillCount(PhotonPlayer player, int kills) { Set(player, "Kills", kills); }
    public static int GetKillCount(PhotonPlayer player) { return GetInt(player, "Kills"); }

    public static void SetDeathCount(PhotonPlayer player, int deaths) { Set(player, "Deaths", deaths); }
    public static int GetDeathCount(PhotonPlayer player) { return GetInt(player, "Deaths"); }

    public static void SetPlayerPoints(PhotonPlayer player, int points) { Set(player, "Points", points); }
    public static int GetPlayerPoints(PhotonPlayer player) { return GetInt(player, "Points"); }

    public static void SetPointTween(PhotonPlayer player, bool pointTween) { Set(player, "PointTween", pointTween); }
    public static bool GetPointTween(PhotonPlayer player) { return GetBool(player, "PointTween"); }

    public static void SetPointToTween(PhotonPlayer player, int points) { Set(player, "PointToTween", points); }
    public static int GetPointToTween(PhotonPlayer player) { return GetInt(player, "PointToTween"); }

    public static void SetGoalScore(PhotonPlayer player, int goalScore) { Set(player, "GoalScore", goalScore); }
    public static int GetGoalScore(PhotonPlayer player) { return GetInt(player, "GoalScore"); }

    public static void SetHeadshots(PhotonPlayer player, int headshots) { Set(player, "Headshots", headshots); }
    public static int GetHeadshots(PhotonPlayer player) { return GetInt(player, "Headshots"); }

    public static void SetShotsFired(PhotonPlayer player, int shotsFired) { Set(player, "ShotsFired", shotsFired); }
    public static int GetShotsFired(PhotonPlayer player) { return GetInt(player, "ShotsFired"); }

    /// <summary>
    /// Colour and Costume are written as strings and have no getter here.
    /// </summary>
    public static void SetPlayerColour(PhotonPlayer player, string hexColour) { Set(player, "Colour", hexColour); }
    public static void SetPlayerCostume(PhotonPlayer player, string costume) { Set(player, "Costume", costume); }

    public static string GetKillDeathRatio(PhotonPlayer player)
    {
        return KillDeathRatio(GetKillCount(player), GetDeathCount(player));
    }

    /// <summary>
    /// Kills per death with two decimals; with no deaths the kills themselves.
    /// </summary>
    internal static string KillDeathRatio(int kills, int deaths)
    {
        // The cast to float comes before the division, so 7 kills and 2 deaths give 3.5 instead of
        // a truncated 3. With no deaths the kills are used: 5 kills and 0 deaths give 5.00.
        float ratio = deaths == 0 ? kills : (float)kills / deaths;
        // "F2" formats with the current culture, so the decimal separator may be a comma.
        return ratio.ToString("F2");
    }

    private static void Set(PhotonPlayer player, string key, object value)
    {
        ExitGames.Client.Photon.Hashtable property = new ExitGames.Client.Photon.Hashtable();
        property.Add(key, value);
        // Only the given key is sent; the player's other properties are left as they are.
        player.SetCustomProperties(property);
    }

    private static int GetInt(PhotonPlayer player, string key)
    {
        // Returns 0 unless PropertyHandler.GetPlayerInt sets the value, for example when the key
        // was never written.
        int value = 0;
        PropertyHandler.GetPlayerInt(player, key, ref value);
        return value;
    }

    private static bool GetBool(PhotonPlayer player, string key)
    {
        // Returns false unless PropertyHandler.GetPlayerBool sets the value.
        bool value = false;
        PropertyHandler.GetPlayerBool(player, key, ref value);
        return value;
    }
}
