/*
 * Lets the local player pick one of four guns with the scroll wheel or number keys, storing the
 * choice in MovementAnimationSetup.GunIndex (1 to 4). Each change passes the new index to
 * vp_FPWeaponHandler, maps it to an animation index and shows the matching third-person gun model
 * on every client through a buffered RPC. It then refreshes the ammo display.
 */
using UnityEngine;

public class GunAnimationSetup : Photon.MonoBehaviour
{
	public GameObject[] fpsGuns;
	public GameObject[] tpsGuns;
	
	/// <summary>
	/// Nothing here assigns it, and Update reads it on the first frame, so other code must set it
	/// before then.
	/// </summary>
	[HideInInspector]
	public PlayerUISetup playerUISetupScript;
	
	Animation fpsAnimation;
	Animation tpsAnimation;
	
	GameObject currentGun;
	
	MovementAnimationSetup movementAnimationScript;
	
	vp_FPWeaponHandler weaponHandlerScript;
	
	PlayerShootSetup playerShootSetup;
	void Awake()
	{
		tpsAnimation = transform.FindChild("MaleSoldier").animation;	
		movementAnimationScript = GetComponent<MovementAnimationSetup>();
		playerShootSetup = GetComponent<PlayerShootSetup>();
		
		weaponHandlerScript = GetComponent<vp_FPWeaponHandler>();
	}
	
	void Start()
	{
		// Applies whatever GunIndex holds at start, so the models and animation index match it
		// before any input.
		ChangeTheGun();
	}
	
	
	void Update()
	{
		if(!playerUISetupScript.playerPauseMode)
		{
			GetGunChangeEvent();
			// The number keys are skipped while chat is open, so typing digits does not switch
			// guns; the wheel still works.
			if(!playerShootSetup.isChatActive)
			{
				GetGunChangeEventViaKeyBoard();
			}
		}
	}
	
	void GetGunChangeEventViaKeyBoard()
	{
		if (Input.GetKeyDown(KeyCode.Alpha1))
		{
			if(movementAnimationScript.GunIndex != 1)
			{
				movementAnimationScript.GunIndex = 1;
				weaponHandlerScript.SetWeapon(movementAnimationScript.GunIndex);
				ChangeTheGun();
			}
		}
		else
			if (Input.GetKeyDown(KeyCode.Alpha2))
			{
				if(movementAnimationScript.GunIndex != 2)
				{
					movementAnimationScript.GunIndex = 2;
					weaponHandlerScript.SetWeapon(movementAnimationScript.GunIndex);
					ChangeTheGun();
				}
			}
			else
				if (Input.GetKeyDown(KeyCode.Alpha3))
				{
					if(movementAnimationScript.GunIndex != 3)
					{
						movementAnimationScript.GunIndex = 3;
						weaponHandlerScript.SetWeapon(movementAnimationScript.GunIndex);
						ChangeTheGun();
					}
				}
				else
					if (Input.GetKeyDown(KeyCode.Alpha4))
					{
						if(movementAnimationScript.GunIndex != 4)
						{
							movementAnimationScript.GunIndex = 4;
							weaponHandlerScript.SetWeapon(movementAnimationScript.GunIndex);
							ChangeTheGun();
						}
					}
	}
	
	void GetGunChangeEvent()
	{
		// Wraps around: at index 1 a backward scroll gives 0, which becomes 4; at 4 a forward
		// scroll gives 5, which becomes 1.
		if (Input.GetAxis("Mouse ScrollWheel") < 0f) // backwards
		{
			movementAnimationScript.GunIndex--;
			if(movementAnimationScript.GunIndex < 1)
			{
				movementAnimationScript.GunIndex = 4;	
			}
			weaponHandlerScript.SetWeapon(movementAnimationScript.GunIndex);
			ChangeTheGun();
		}
		else if (Input.GetAxis("Mouse ScrollWheel") > 0f) // forwards
		{
			movementAnimationScript.GunIndex++;
			if(movementAnimationScript.GunIndex > 4)
			{
				movementAnimationScript.GunIndex = 1;	
			}
			weaponHandlerScript.SetWeapon(movementAnimationScript.GunIndex);
			ChangeTheGun();
		}
		// Runs every unpaused frame, whether or not the gun changed.
		playerUISetupScript.DisplatAmmoInfo(movementAnimationScript.GunIndex);
	}
	
	void ChangeTheGun()
	{
		
		// Guns 3 and 4 share animation index 2, while guns 1 and 2 use 0 and 1. An index outside 1
		// to 4 changes neither the animation index nor the models.
		if(movementAnimationScript.GunIndex == 1)
		{
			movementAnimationScript.AnimWithGunIndex = 0;
			ChangeGunRenderer();
		}
		else if(movementAnimationScript.GunIndex == 2)
		{
			movementAnimationScript.AnimWithGunIndex = 1;
			ChangeGunRenderer();
		}
		else if(movementAnimationScript.GunIndex == 3)
		{
			movementAnimationScript.AnimWithGunIndex = 2;
			ChangeGunRenderer();
		}
		else if(movementAnimationScript.GunIndex == 4)
		{
			movementAnimationScript.AnimWithGunIndex = 2;
			ChangeGunRenderer();
		}
		
		playerShootSetup.PlayerDisplayAmmoInfo(movementAnimationScript.GunIndex);
	}
	
	// Buffered, so players who join later see the gun held now.
	void ChangeGunRenderer()
	{
		for(int i = 0; i < tpsGuns.Length; i++)
		{
			// tpsGuns is zero-based and GunIndex starts at 1, so gun 3 shows tpsGuns[2]; one RPC
			// goes out per model on each change.
			if(i == movementAnimationScript.GunIndex - 1)
			{
				tpsGuns[i].SetActive(true);
				photonView.RPC("SwitchTPSGun",PhotonTargets.AllBuffered, i, true);
			}
			else
			{
				tpsGuns[i].SetActive(false);
				photonView.RPC("SwitchTPSGun",PhotonTargets.AllBuffered, i, false);
			}
		}
	}
	
	[RPC]
	void SwitchTPSGun(int index, bool on)
	{
		tpsGuns[index].SetActive(on);
	}
}
