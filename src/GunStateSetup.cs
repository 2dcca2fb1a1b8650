/*
 * Drives the run and zoom states of one first-person gun, choosing behaviour by the object's exact
 * name: the pistol and rifle names get their own states, and any other name gets only the shared
 * fire reset. Each frame it reads fire, aim, LeftAlt and Sprint input, passes state changes to
 * vp_FPPlayerEventHandler and sets MovementAnimationSetup.AnimWithGunIndex while aiming.
 */
using UnityEngine;

public class GunStateSetup : MonoBehaviour
{
	public vp_FPPlayerEventHandler playerEventHandle;
	private MovementAnimationSetup playerMovementScript;
	private PlayerShootSetup playerShootSetupScript;
	
	void Start()
	{
		// Assumes the gun sits exactly three levels below the object holding
		// MovementAnimationSetup and PlayerShootSetup.
		playerMovementScript = transform.parent.transform.parent.transform.parent.GetComponent <MovementAnimationSetup> ();
		playerShootSetupScript = playerMovementScript.gameObject.GetComponent<PlayerShootSetup> ();
		
		if(this.gameObject.name.Equals("0FPS_Pistol"))
		{
		}
	}
	
	void Update()
	{
		// Sprint only counts while neither fire nor aim input is held.
		if(Input.GetMouseButton(0) == false && Input.GetMouseButton(1) == false && Input.GetKey(KeyCode.LeftAlt) == false)
		{
			if(Input.GetButton("Sprint") && !playerShootSetupScript.playerUISetup.playerPauseMode)
			{
				if(this.gameObject.name.Equals("0FPS_Pistol"))
				{
					playerEventHandle.SetState("Pistol_Run", true, true, false);
				}
				if(this.gameObject.name.Equals("1FPS_Rifle"))
				{
					playerEventHandle.SetState("Rifle_Run", true, true, false);
				}
			}
			else if(Input.GetButtonUp("Sprint"))
			{
				if(this.gameObject.name.Equals("0FPS_Pistol"))
				{
					playerEventHandle.SetState("Pistol_Run", false, true, false);
				}
				if(this.gameObject.name.Equals("1FPS_Rifle"))
				{
					playerEventHandle.SetState("Rifle_Run", false, true, false);
				}
			}
		}
		else if(Input.GetMouseButton(0))
		{
			// Holding fire turns both run states off, whichever gun this is.
			playerEventHandle.SetState("Pistol_Run", false, true, false);
			playerEventHandle.SetState("Rifle_Run", false, true, false);
		}
		
		if(Input.GetMouseButton(1) || Input.GetKey(KeyCode.LeftAlt) == true)
		{
			if(this.gameObject.name.Equals("0FPS_Pistol"))
			{
				playerEventHandle.SetState("Pistol_Run", false, true, false);
				playerEventHandle.SetState("Pistol_Zoom", true, true, false);
				playerMovementScript.AnimWithGunIndex = 5;
			} 
			else if (this.gameObject.name.Equals("1FPS_Rifle"))
			{
				playerEventHandle.SetState("Rifle_Run", false, true, false);
				playerEventHandle.SetState("Rifle_Zoom", true, true, false);
				playerMovementScript.AnimWithGunIndex = 6;
			}
		}
		else if(Input.GetMouseButtonUp(1) || Input.GetKeyUp(KeyCode.LeftAlt) == true)
		{
			if(this.gameObject.name.Equals("0FPS_Pistol"))
			{
				// 100 is written on aim release, replacing the 5 or 6 set while aiming.
				playerMovementScript.AnimWithGunIndex = 100;
				playerEventHandle.SetState("Pistol_Zoom", false, true, false);
			}
			else if(this.gameObject.name.Equals("1FPS_Rifle"))
			{
				playerEventHandle.SetState("Rifle_Zoom", false, true, false);
				playerMovementScript.AnimWithGunIndex = 100;
			}
		}
	}
}
