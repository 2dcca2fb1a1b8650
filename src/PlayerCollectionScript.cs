/*
 * Lets the locally owned player pick up items and die in hazard zones, and sends the owner's
 * costume choices to the other clients. Awake caches the sibling shoot, health and animation
 * components. In Start, only the owning client sends costume names from PlayerStatistics, and each
 * remote copy maps those names to material indices. Trigger contacts are handled only on the
 * owning client, which raises ammo counters, resets the item and plays a pickup sound through the
 * UI setup held by the health component.
 */
using UnityEngine;

public class PlayerCollectionScript : Photon.MonoBehaviour
{
	PlayerShootSetup playerShootScript;
	MovementAnimationSetup movementAnimationScript;
	PlayerHealthSetup playerHealthScript;
	
	//costume
	[SerializeField]
	Material[] tps_helmetMaterials;
	[SerializeField]
	Material[] tps_bodyMaterials;
	[SerializeField]
	Material[] tps_maskMaterials;
	[SerializeField]
	GameObject tps_helmet;
	[SerializeField]
	GameObject tps_body;
	[SerializeField]
	GameObject tps_mask;
	
	bool costumeAlreadySet;
	void Awake()
	{
		playerShootScript = GetComponent<PlayerShootSetup>();
		playerHealthScript = GetComponent<PlayerHealthSetup>();
		movementAnimationScript = GetComponent<MovementAnimationSetup>();
	}
	void Start()
	{
		costumeAlreadySet = false;
		if(photonView.isMine)
		{
			SendTpsCostume();
		}
	}
	/// <summary>
	/// OthersBuffered keeps the call in the room, so clients that join later also apply the
	/// costume; the sender's own copy is not changed by it.
	/// </summary>
	void SendTpsCostume()
	{
		photonView.RPC("SetTpsCostume",PhotonTargets.OthersBuffered
					   ,PlayerStatistics.instance.CostumeType
					   ,PlayerStatistics.instance.HelmetType
					   ,PlayerStatistics.instance.MaskType);
	}
	[RPC]
	void SetTpsCostume(string costume, string helmet, string mask)
	{	
		Debug.Log ("Set TPS Costume        "+costume);
		
		// A missing part object is skipped; the index comes from GetMaterialNumber, so each array
		// is read at 0 to 3.
		if(tps_body)
			tps_body.renderer.material = tps_bodyMaterials[GetMaterialNumber(costume)];
		
		if(tps_helmet)
			tps_helmet.renderer.material = tps_helmetMaterials[GetMaterialNumber(helmet)];
		
		if(tps_mask)
			tps_mask.renderer.material = tps_maskMaterials[GetMaterialNumber(mask)];
		
	}
	/// <summary>
	/// Checks for the digits 0, 1, 2 and 3 in that order and returns the first one found, so
	/// "Mask3" gives 3, "Body10" gives 0, and a name with none of them gives 0.
	/// </summary>
	int GetMaterialNumber(string name)
	{
		for(int i=0;i<4;i++)
		{
			if(name.Contains ("0"))
			{
				return 0;
			}
			else if(name.Contains ("1"))
			{
				return 1;
			}
			else if(name.Contains ("2"))
			{
				return 2;
			}
			else if(name.Contains ("3"))
			{
				return 3;					
			}
			else 
			{
				return 0;
			}
		}
		return 0;
	}
	void OnTriggerEnter(Collider other)
	{
		if (photonView.isMine)
		{
			// Pickups are ignored while timer or pause mode is on, but the Death check below still
			// runs.
			if (!playerHealthScript.playerUISetup.PlayerInTimerMode && !playerHealthScript.playerUISetup.playerPauseMode)
			{
				if (other.tag.Equals("CollectableItem"))
				{
					if (other.GetComponent<CollectableItem>().collectableItemType.Equals("GC"))
					{
						// The caps are 5 grenades, 4 rifle tubes and 5 smoke grenades; at the cap
						// the item is left in place and not reset.
						if (playerShootScript.Grenades < 5)
						{
							playerShootScript.Grenades++;
							other.gameObject.GetComponent<CollectableItem>().ResetItem();
							playerHealthScript.playerUISetup.AmooPickUPSound();
						}
					}
					else if (other.GetComponent<CollectableItem>().collectableItemType.Equals("PC"))
					{
						if (playerShootScript.RifleTubes < 4)
						{
							playerShootScript.RifleTubes++;
							other.gameObject.GetComponent<CollectableItem>().ResetItem();
							playerHealthScript.playerUISetup.AmooPickUPSound();
						}
					}
					else if (other.GetComponent<CollectableItem>().collectableItemType.Equals("SGC"))
					{
						if (playerShootScript.SmokeGrenades < 5)
						{
							playerShootScript.SmokeGrenades++;
							other.gameObject.GetComponent<CollectableItem>().ResetItem();
							playerHealthScript.playerUISetup.AmooPickUPSound();
						}
					}
				}
			}
			if (other.tag.Equals("Death"))
			{
				Debug.Log("Player hits Death Area");
				// With no killer and no shooter, PlayerKilled only adds one to the local player's
				// death count before the respawn.
				playerHealthScript.PlayerKilled(PhotonNetwork.player, null, null);
				playerHealthScript.RespawnPlayer();
			}
		}
	}
}
