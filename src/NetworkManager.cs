/*
 * Connects to Photon, joins a random room or creates one when none is free, and spawns this
 * client's player there. Only the copy spawned by this client gets its input, camera, HUD, weapon
 * and audio components switched on here.
 */
using UnityEngine;

public class NetworkManager : Photon.MonoBehaviour
{
	
	void Start()
	{
		PhotonNetwork.ConnectUsingSettings("Sample_PaintBall");
	}	
	void OnGUI()
	{
		GUILayout.Label(PhotonNetwork.connectionStateDetailed.ToString());
	}
	
	void OnJoinedLobby()
	{
		PhotonNetwork.JoinRandomRoom();
	}
	
	/// <summary>
	/// A null name lets the server pick one; the room is visible and open, with 0 as the player
	/// limit and a TimeLimit property taken from a fresh CreateNewRoomSettings.
	/// </summary>
	void OnPhotonRandomJoinFailed()
	{
		// no room to join, so create a new one
		PhotonNetwork.CreateRoom(null, true, true, 0, new ExitGames.Client.Photon.Hashtable { { "TimeLimit", new CreateNewRoomSettings().m_timeLimit } }, null);
	}
	
	void OnJoinedRoom()
	{
		// Random.onUnitSphere times 5 puts the spawn exactly 5 units from the origin in a random
		// direction, possibly below it.
		GameObject g = PhotonNetwork.Instantiate("AdvancedPlayer", Random.onUnitSphere * 5, Quaternion.identity, 0);
		g.GetComponent<vp_FPController>().enabled = true;
		g.GetComponent<vp_FPInput>().enabled = true;
		g.GetComponent<vp_FPWeaponHandler>().enabled = true;
		g.GetComponent<vp_FPPlayerEventHandler>().enabled = true;
		g.GetComponent<vp_PlayerDamageHandler>().enabled = true;
		g.GetComponent<vp_SimpleInventory>().enabled = true;
		g.GetComponent<vp_SimpleHUD>().enabled = true;
		g.GetComponent<vp_SimpleCrosshair>().enabled = true;
		
		g.GetComponent<AudioListener>().enabled = true;
		g.GetComponent<PlayerHUDScript>().enabled = true;
		
		g.GetComponent<GunAnimationSetup>().enabled = true;
		g.GetComponent<PlayerShootSetup>().enabled = true;
		
		//Set NORMAL body mode
		//Enable the scripts related to the normal body
		g.transform.FindChild("MaleSoldier/Bip01/Bip01 Pelvis/Bip01 Spine/Bip01 Spine1").GetComponent<CharacterBodyModifier>().enabled = true;
		
		g.transform.FindChild("FPSCamera").gameObject.SetActive(true);
		
		// The first-person camera tree goes to layer 9 and the body model tree to layer 8.
		SetLayerRecursively(g.transform.FindChild("FPSCamera").gameObject, 9);
		SetLayerRecursively(g.transform.FindChild("MaleSoldier").gameObject, 8);
	}
	
	void SetLayerRecursively(GameObject child, int layer)
	{
		child.gameObject.layer = layer;
		
		if(child == null)
		{
			return;
		}
		
		foreach(Transform trans in child.transform)
		{
			trans.gameObject.layer = layer;
			SetLayerRecursively(trans.gameObject, layer);
		}
	}
}
