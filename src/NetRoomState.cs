/// <summary>
/// The phase of a room, stored as an int in the room's "GameState" property.
/// </summary>
public enum NetRoomState
{
    InReadyRoom,
    GameStartCountdown,
    InMatch,
    GameOver,
}
