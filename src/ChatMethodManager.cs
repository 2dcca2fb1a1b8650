using UnityEngine;

/// <summary>
/// Sits on the HUD's chat panel.
/// </summary>
public class ChatMethodManager : MonoBehaviour
{
    /// <summary>
    /// Takes the focus away from the chat input, so keys go back to the game.
    /// </summary>
    public void DisableSelection()
    {
        GetComponentInChildren<UIInput>().isSelected = false;
    }
}
