/*
 * Logs a message each time the server menu panel is enabled.
 */
using UnityEngine;

public class ServerMenuPanelHUD : MonoBehaviour {
	
	void Start () {
	
	}
	
	void OnEnable () {
		Debug.Log("ServerMenuPanel Activated");
	}
	
	void Update () {
	
	}
}
