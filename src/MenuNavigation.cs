#region Usings
using UnityEngine;
#endregion

/// <summary>
/// The MenuNavigation script allows you to switch from one menu panel to another with a single button
/// by disabling visiblity of the current panel and enabling the destination panel.
/// </summary>

#region Classes

[AddComponentMenu("NGUI/Interaction/Switch menu")]
public class MenuNavigation : MonoBehaviour
{
    GameObject currentMenu;//A reference to the current menu panel for which the visibility should be on false/disabled
    public GameObject nextMenuPanel;//The next destination menu panel that needs to be enabled/made visible

    void Start() {
        // The panel to hide is this button's parent, so the button must sit directly under it.
        currentMenu = this.transform.parent.gameObject;
    }

    /// <summary>
    ///Sets the visibility of the current panel to false and the next menu panel to true 
    /// </summary>

    void OnClick()
    {
        // The destination is shown first; the next call deactivates this button along with its
        // parent.
        NGUITools.SetActive(nextMenuPanel, true);//Activate the next menu panel

        NGUITools.SetActive(currentMenu, false);// Disable the current menu panel.
    }
}
#endregion
