/*
 * Holds the settings for a new networked room: game type, limits, names, respawn wait, ready room
 * and bunker name, position and rotation arrays.
 */
using UnityEngine;

public class CreateNewRoomSettings {

    public int m_respawnWait = 3;
    public NetGameType m_gameType;
    public int m_scoreLimit;
    public int m_maxPlayers;
    public string m_roomName = string.Empty;
    public string m_levelName;
    public float m_timeLimit = 60.0f;
	public ReadyRoom readyRoom;
	public string[] bunkerNamesArray;
	public Vector3[] bunkerPositionsArray;
	public Vector3[] bunkerRotationsArray;
}
