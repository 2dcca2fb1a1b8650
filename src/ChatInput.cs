using UnityEngine;

/// <summary>
/// The match chat: the player's own lines are sent to the other players, and theirs are shown in
/// the text list.
/// </summary>
public class ChatInput : MonoBehaviour
{
    public UITextList textList;

    private UIInput mInput;

    void Start()
    {
        mInput = GetComponent<UIInput>();
    }

    /// <summary>
    /// Sent by the UIInput when the player presses Enter.
    /// </summary>
    void OnSubmit(string text)
    {
        if (!string.IsNullOrEmpty(text))
        {
            textList.Add(PhotonNetwork.player.name + " : " + text);
            FPSCoordinator.instance.NotifyAboutChat(text);
            mInput.value = string.Empty;
        }
    }

    public void OnSubmitOtherUserChat(string text)
    {
        textList.Add(text);
    }
}
