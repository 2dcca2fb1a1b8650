/*
 * Back handler that hides this panel and shows the main menu through the "MainMenu" object's
 * HUDScript.
 */
using UnityEngine;

public class ServerPanelHUD : MonoBehaviour {
	
	private HUDScript hudScript;
	
	void Start () {
		hudScript = GameObject.Find("MainMenu").GetComponent<HUDScript>();
	}
	
	void MoveBack () {
		this.gameObject.SetActive(false);
		hudScript.mainMenuPanel.GetComponent<MainMenuHUD>().ShowMainMenuPanel();
	}
}
