/*
 * On click, opens a fixed download page in the system browser.
 */
using UnityEngine;

public class VersionFailedPanelHUD : MonoBehaviour {
	
	void VersionFailedClick () {
		Application.OpenURL("http://www.game-downloads.example/download");
	}
}
