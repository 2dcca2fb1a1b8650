/// <summary>
/// Each bot's match statistics, kept in the room's custom properties under the bot's name so that
/// every client sees them. The master client, which runs the bots, writes them.
/// </summary>
public static class BotManager
{
    /// <summary>
    /// Writes zero to the bot's three keys as three separate room-property updates; a warning is
    /// logged for each one skipped outside a room.
    /// </summary>
    public static void PreparePlayer(string botName)
    {
        BotResetKillCount(botName);
        BotResetDeathCount(botName);
        BotResetPlayerPoints(botName);
    }

    /// <summary>
    /// Keys are the bot's name plus a suffix: a bot called Rex uses "Rex_Kills", so two bots with
    /// one name share their statistics.
    /// </summary>
    public static void BotResetKillCount(string botName) { Set(botName + "_Kills", 0); }
    public static void BotResetDeathCount(string botName) { Set(botName + "_Deaths", 0); }
    public static void BotResetPlayerPoints(string botName) { Set(botName + "_Points", 0); }

    public static void BotIncreaseKillCount(string botName, int amount) { Increase(botName + "_Kills", amount); }
    public static void BotIncreaseDeathCount(string botName, int amount) { Increase(botName + "_Deaths", amount); }
    public static void BotIncreasePlayerPoints(string botName, int amount) { Increase(botName + "_Points", amount); }

    public static int BotGetKillCount(Room room, string botName) { return Get(room, botName + "_Kills"); }
    public static int BotGetDeathCount(Room room, string botName) { return Get(room, botName + "_Deaths"); }
    public static int BotGetPlayerPoints(Room room, string botName) { return Get(room, botName + "_Points"); }

    public static string BotGetKillDeathRatio(Room room, string botName)
    {
        // Uses PlayerManager's formula, so bots and players show their ratios the same way.
        return PlayerManager.KillDeathRatio(BotGetKillCount(room, botName), BotGetDeathCount(room, botName));
    }

    /// <summary>
    /// Reads the room's current value and writes back the sum: with Rex_Kills at 3 and amount 2,
    /// this writes 5.
    /// </summary>
    private static void Increase(string key, int amount)
    {
        if (PhotonHelper.CanInteractWithProperties())
        {
            Set(key, Get(PhotonNetwork.room, key) + amount);
        }
    }

    private static void Set(string key, int value)
    {
        if (PhotonHelper.CanInteractWithProperties())
        {
            // Only this one key is sent, so the room's other properties keep their values.
            ExitGames.Client.Photon.Hashtable property = new ExitGames.Client.Photon.Hashtable();
            property.Add(key, value);
            PhotonNetwork.room.SetCustomProperties(property);
        }
    }

    private static int Get(Room room, string key)
    {
        // Returns 0 unless PropertyHandler.GetRoomInfoInt sets the value.
        int value = 0;
        PropertyHandler.GetRoomInfoInt(room, key, ref value);
        return value;
    }
}
