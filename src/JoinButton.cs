using UnityEngine;

/// <summary>
/// The join button of a room line in the room browser.
/// </summary>
public class JoinButton : MonoBehaviour
{
    public RoomInfo roomID;

    void OnClick()
    {
        ((MainMenuHUD)FindObjectOfType(typeof(MainMenuHUD))).On_JoinButtonClick(roomID);
    }
}
