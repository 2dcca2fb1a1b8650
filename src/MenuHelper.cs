using UnityEngine;
/// <summary>
/// THis is the Main Menu Helper script that manages the references to different PlayerLevels and Maps/Levels that are accessed by the player.
/// </summary>

public class MenuHelper : MonoBehaviour {

    /// <summary>
    /// Holds a list of all levels/maps that are available in the game.
    /// </summary>
    public Level[] levels;//Holds a list of all available levels/maps

    /// <summary>
    /// The player levels.
    /// </summary>
    public PlayerRank[] playerLevels;//Holds a list of the player levels that are avaiable ingame

    /// <summary>
    /// Not serialized, so it starts empty on every load and never takes an Inspector value.
    /// </summary>
    [System.NonSerialized]
    public string returnValue = string.Empty;

    /// <summary>
    /// THis is a custom level class that is serialized to allow for custom editing of variables into the Inspector panel
    /// </summary>
    [System.Serializable]
    public class Level
    {
        public string name;//Name of the level to load
        public string nametoDisplay;// Human readable name to display on screen
        public GameObject thumbnail;//Reference to a thumbnail of the level.
        public string description;//Description of map type and level of difficulty (if any)

        /// <summary>
        /// Loads the level.
        /// </summary>
        /// <param name="levelToLoad">Level to load.</param>
        public void LoadLevel(Level levelToLoad)
        {
            string levelName = levelToLoad.name;

            // Loads by the internal name, never by nametoDisplay; that name must match a scene in
            // the build.
            Application.LoadLevel(levelName);
        }
    }

    /// <summary>
    /// PlayerRank class.
    /// </summary>
    [System.Serializable]
    public class PlayerRank
    {
        public string levelName;//Player Rank name
        public int level;//Level equivalent
        public int ppNeeded;//Experience needed to rank before this rank to achieve this rank
        //Whenever adding a new rank, the experience needed value should always be higher than the previous player rank
    }

    /// <summary>
    ///Finds the string representation of the level 
    /// </summary>
    /// <returns>The level name by display name.</returns>
    /// <param name="displayName">Display name.</param>
    public string FindLevelNameByDisplayName(string displayName)
    {//Sets the actual map to load based on the texts on the user interface passes as parameter
        // The first entry with a matching display name wins; null comes back when none matches.
        for (int level = 0; level < levels.Length; level++)
        {
            if (levels[level].nametoDisplay == displayName)
            {
                return levels[level].name;
            }
        }

        return null;
    }

    public string FindLevelDisplayNameByName(string levelName)
    {//Gets a player readable description of the map name that is passed as a parameter
        for (int level = 0; level < levels.Length; level++)
        {
            if (levels[level].name == levelName)
            {
                return levels[level].nametoDisplay;
            }
        }

        return null;
    }

    /// <summary>
    /// Writes the found rank's level back into PlayerStatistics and returns null when no rank
    /// qualifies. Example: ranks needing 0, 100 and 250 points at levels 1, 2 and 3, with 180
    /// points, end at level 2.
    /// </summary>
    public PlayerRank GetLevel()
    {//Returns the rank that the player is in based on the players current Player Points
        PlayerRank levelReturn = null;
        for (int level = 0; level < playerLevels.Length; level++)
        {
            // The stored level never drops here: ranks below it are skipped, and the last
            // qualifying rank in array order wins.
            if (playerLevels[level].ppNeeded <= PlayerStatistics.instance.pPoints && PlayerStatistics.instance.level <= playerLevels[level].level)
            {
                PlayerStatistics.instance.level = playerLevels[level].level;
                levelReturn = playerLevels[level];
            }
        }

        return levelReturn;
    }
}
