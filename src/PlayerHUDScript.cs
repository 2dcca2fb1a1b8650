/*
 * Spawns one PlayerUI instance per player object and hands that same PlayerUISetup to the shoot,
 * health and gun animation components, whose playerUISetup fields stay null until this Start runs.
 */
using UnityEngine;

public class PlayerHUDScript : Photon.MonoBehaviour 
{
	public GameObject playerUIPrefab;
	PlayerShootSetup playerShootSetup;
	GunAnimationSetup playerGunAnimationSetup;
    PlayerHealthSetup playerHealthSetup;
    void Start () 
	{
        GameObject HUD = Instantiate(playerUIPrefab.gameObject,new Vector3(0,-500,0),Quaternion.identity) as GameObject;
		HUD.name = "PlayerUI";
		playerShootSetup = GetComponent<PlayerShootSetup>();
        playerHealthSetup = GetComponent<PlayerHealthSetup>();
        HUD.GetComponent<PlayerUISetup>().enabled = true;
		HUD.GetComponent<PlayerUISetup>().myPlayer = this.gameObject;
		playerShootSetup.playerUISetup = HUD.GetComponent<PlayerUISetup>();
		playerGunAnimationSetup = GetComponent<GunAnimationSetup>();
        playerHealthSetup.playerUISetup = HUD.GetComponent<PlayerUISetup>();
        playerGunAnimationSetup.playerUISetupScript = HUD.GetComponent<PlayerUISetup>();
	}
}
