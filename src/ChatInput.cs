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
        mInput.isSelected = false;
    }

    /// <summary>
    /// Sent by NGUI when the input takes or loses the focus: in a match, keys typed into the chat
    /// then move, reload and switch nothing. A shot (PlayerShootSetup) or Enter gives them back.
    /// </summary>
    void OnSelect(bool selected)
    {
        PlayerUISetup hud = transform.root.GetComponent<PlayerUISetup>();
        if (hud != null)
        {
            hud.myPlayer.GetComponent<PlayerShootSetup>().isChatActive = selected;
            hud.myPlayer.GetComponent<vp_FPInput>().isChatActive = selected;
        }
    }

    public void OnSubmitOtherUserChat(string text)
    {
        textList.Add(text);
    }
}
