/*
 * Drives a networked bot's third-person body. On start it caches its NavMeshAgent and the legacy
 * Animation on the "MaleSoldier" child, puts the upper-body clips on their own layer, shows the
 * selected gun and places the bot near a respawn point. Photon serialization sends the movement
 * state, the action index and the gun index from the owner and overwrites them on remote copies,
 * so every client runs PlayerAnimationSetup each frame from the same three values. updatePlayer
 * decides whether the body is shown and animated, and BotHealthSetup clears and restores it around
 * death and respawn.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;
using System.Linq;

//Script Added on BotPlayer in Prefabs
//This handles all the movement and shooting animations played on Maget by BotEnemy
public class BotEnemyMovementSetup : Photon.MonoBehaviour 
{
	//Assign on Inspector
	public Transform spineTransform;
    
	//Cache
	NavMeshAgent navMeshAgent;
	/// <summary>
	/// Copied from the agent every frame on every client, owner or not.
	/// </summary>
	public Vector3 currentVelocity;
	BotEnemyAIScript botEnemyAIScript;

	Animation tpsAnimation;
	/// <summary>
	/// Action code read by PlayerAnimationSetup: 0 and 1 pistol pull-out, 2 and 9 grenade pull-out,
	/// 3 and 4 hip fire, 5 or 6 scope idle, 7 and 8 reload, 10 grenade prep, 11 throw.
	/// ResetAnimIndex sets it to 100, which matches none of these.
	/// </summary>
	int animWithGunIndex;
	/// <summary>
	/// One-based: ChangeGunRenderer shows tpsGuns[gunIndex-1], so 2 shows element 1, and 3 selects
	/// the grenade idle.
	/// </summary>
	int gunIndex=2;
	/// <summary>
	/// When false, Update hides the MaleSoldier child and skips all animation.
	/// </summary>
	public bool updatePlayer = true; //For Ai to decide if rendered/should work
	public GameObject[] tpsGuns;

	public PlayerState tpsPlayerState=PlayerState.idle;
	/// <summary>
	/// Sent as an int and cast back on receive, so reordering members changes which state a remote
	/// copy plays.
	/// </summary>
	public enum PlayerState
	{
		runFor,
		runBack,
		runLeft,
		runRight,
		idle,
		walkFor,
		walkBack,
		walkLeft,
		walkRight,
	}

	void Start()
	{
		navMeshAgent = this.GetComponent<NavMeshAgent>();
		tpsAnimation = transform.FindChild("MaleSoldier").animation;
		botEnemyAIScript=this.GetComponent<BotEnemyAIScript>();

		//Sync the bot components activity
		Invoke("ActivateBotComponents",1); //For network connections

		//Setup Bot Animations
		SetupAnimations();
		
		//To handle network syncing when playing new weapon bot animation
		ChangeTheGun();

		//Initialize position
		this.transform.position=Respawn.GetSafeRespawnPoint(this.GetComponent<PlayerCategory>());
		// The integer Random.Range excludes its upper bound, so each offset is -5 to 4. A point at
		// (10,0,20) lands between (5,0,15) and (14,0,24).
		this.transform.position += new Vector3(UnityEngine.Random.Range(-5,5),0,UnityEngine.Random.Range(-5,5));
	}


	/// <summary>
	/// Runs one second after Start. Only the owning client enables these components; on the other
	/// clients it changes nothing.
	/// </summary>
	void ActivateBotComponents()
	{
		if(photonView.isMine)
		{
			GetComponent<BotEnemyAIScript>().enabled=true;
			GetComponent<BotShootSetup>().enabled=true;
			GetComponent<BotHealthSetup>().enabled=true;
			GetComponent<PlayerCategory>().enabled=true;
		}
	}


	/// <summary>
	/// Writes and reads must stay in the same order (state, action, gun), or remote copies get the
	/// values mixed up.
	/// </summary>
	void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
	{
		if (stream.isWriting)
		{
			stream.SendNext(tpsPlayerState); //For movement playerPlay state Maget animations
			stream.SendNext(animWithGunIndex);
			stream.SendNext(gunIndex);
		}
		if (stream.isReading)
		{
			tpsPlayerState = (PlayerState)((int)stream.ReceiveNext());
			animWithGunIndex = (int)stream.ReceiveNext();
			gunIndex = (int)stream.ReceiveNext();
		}
	}

	void Update()
	{
		if(updatePlayer)
		{
			this.transform.FindChild("MaleSoldier").gameObject.SetActive(true);
			
			if (photonView.isMine)
			{
				//Determines TPS idle and movement state in network
				PlayerStateDetermination();	//Using the velocity of navMeshAgent
				
			}
			currentVelocity = navMeshAgent.velocity; //To decide the state of player (also for all network players)

			//After state setup PlayerAnimationSetup
			PlayerAnimationSetup();
		}
		else
		{
			this.transform.FindChild("MaleSoldier").gameObject.SetActive(false);
		}

	}

	/// <summary>
	/// Each upper-body clip goes on layer 1 in Blend mode and is limited by AddMixingTransform to
	/// spineTransform and its children. It then overlays the layer-0 walk or run clip instead of
	/// replacing the legs. spineTransform must be assigned before Start.
	/// </summary>
	void SetupAnimations()
	{
		tpsAnimation["pistol_pull_out"].layer=1;
		tpsAnimation["pistol_pull_out"].blendMode=AnimationBlendMode.Blend;
		tpsAnimation["pistol_pull_out"].AddMixingTransform(spineTransform);

		tpsAnimation["grenade_pull_out"].layer=1;
		tpsAnimation["grenade_pull_out"].blendMode=AnimationBlendMode.Blend;
		tpsAnimation["grenade_pull_out"].AddMixingTransform(spineTransform);
			
		tpsAnimation["pistol_scope_fire"].layer=1;
		tpsAnimation["pistol_scope_fire"].blendMode=AnimationBlendMode.Blend;
		tpsAnimation["pistol_scope_fire"].AddMixingTransform(spineTransform);

		tpsAnimation["rifle_scope_fire"].speed=6f;
		tpsAnimation["rifle_scope_fire"].layer=1;
		tpsAnimation["rifle_scope_fire"].blendMode=AnimationBlendMode.Blend;
		tpsAnimation["rifle_scope_fire"].AddMixingTransform(spineTransform);
			
		tpsAnimation["rifle_hip_fire"].layer=1;
		tpsAnimation["rifle_hip_fire"].blendMode=AnimationBlendMode.Blend;
		tpsAnimation["rifle_hip_fire"].AddMixingTransform(spineTransform);

		tpsAnimation["pistol_hip_fire"].layer=1;
		tpsAnimation["pistol_hip_fire"].blendMode=AnimationBlendMode.Blend;
		tpsAnimation["pistol_hip_fire"].AddMixingTransform(spineTransform);
			
		tpsAnimation["pistol_reload"].layer=1;
		tpsAnimation["pistol_reload"].blendMode=AnimationBlendMode.Blend;
		tpsAnimation["pistol_reload"].AddMixingTransform(spineTransform);
			
		tpsAnimation["rifle_reload"].layer=1;
		tpsAnimation["rifle_reload"].blendMode=AnimationBlendMode.Blend;
		tpsAnimation["rifle_reload"].AddMixingTransform(spineTransform);
			
		tpsAnimation["grenade_pull_out"].layer=1;
		tpsAnimation["grenade_pull_out"].blendMode=AnimationBlendMode.Blend;
		tpsAnimation["grenade_pull_out"].AddMixingTransform(spineTransform);

		tpsAnimation["grenade_throw"].layer=1;
		tpsAnimation["grenade_throw"].blendMode=AnimationBlendMode.Blend;
		tpsAnimation["grenade_throw"].AddMixingTransform(spineTransform);

		tpsAnimation["grenade_prep"].layer=1;
		tpsAnimation["grenade_prep"].blendMode=AnimationBlendMode.Blend;
		tpsAnimation["grenade_prep"].AddMixingTransform(spineTransform);
		// ClampForever holds the last frame of the prep pose until another clip fades it out, such
		// as the throw at action 11.
		tpsAnimation["grenade_prep"].wrapMode=WrapMode.ClampForever;
	}


	/// <summary>
	/// Fades the locomotion clip first, then the action clip. The idle pose depends on the gun: gun
	/// 1 uses the scope idle only at action 5, gun 2 only at 6, and gun 3 uses the grenade idle.
	/// Any other gun value fades no idle clip.
	/// </summary>
	void PlayerAnimationSetup()
	{
		if(tpsPlayerState==PlayerState.idle)
		{
			if(GunIndex==1)
			{
				if(animWithGunIndex==5){
					tpsAnimation.CrossFade("rifle_scope_idle",0.1f);
					
				}else{
					tpsAnimation.CrossFade("rifle_hip_idle",0.1f);
				}
			}
			else if(GunIndex==2)
			{
				if(animWithGunIndex==6){
					tpsAnimation.CrossFade("rifle_scope_idle",0.1f);
					
				}else{
					tpsAnimation.CrossFade("rifle_hip_idle",0.1f);
				}
			}
			else if(GunIndex==3)
			{
				tpsAnimation.CrossFade("grenade_idle",0.2f);
			}
		}
		else if(tpsPlayerState==PlayerState.walkFor)
		{
			tpsAnimation.CrossFade("walk_for");
		}
		else if(tpsPlayerState==PlayerState.walkBack)
		{
			tpsAnimation.CrossFade("walk_back");
		}
		else if(tpsPlayerState==PlayerState.walkLeft)
		{
			tpsAnimation.CrossFade("walk_left");
		}
		else if(tpsPlayerState==PlayerState.walkRight)
		{
			tpsAnimation.CrossFade("walk_right");
		}
		else if(tpsPlayerState==PlayerState.runFor)
		{
			tpsAnimation.CrossFade("sprint");
		}
		else if(tpsPlayerState==PlayerState.runBack)
		{
			tpsAnimation.CrossFade("run_back");
		}
		else if(tpsPlayerState==PlayerState.runLeft)
		{
			tpsAnimation.CrossFade("run_left");
		}
		else if(tpsPlayerState==PlayerState.runRight)
		{
			tpsAnimation.CrossFade("run_right");
		}

		// While the index stays at a one-shot value, a new ResetAnimIndex starts every frame. The
		// first to finish, half a second after the index was set, changes it to 100.
		if(animWithGunIndex==0)
		{
			tpsAnimation.CrossFade("pistol_pull_out",0.1f);
			StartCoroutine("ResetAnimIndex");
		}
		else if(animWithGunIndex==1)
		{
			tpsAnimation.CrossFade("pistol_pull_out",0.1f);
			StartCoroutine("ResetAnimIndex");
		}
		else if(animWithGunIndex==2)
		{
			tpsAnimation.CrossFade("grenade_pull_out",0.1f);
			StartCoroutine("ResetAnimIndex");
		}
		else if(animWithGunIndex==3)
		{
			tpsAnimation.CrossFade("pistol_hip_fire",0.1f);
		}
		else if(animWithGunIndex==4)
		{
			tpsAnimation.CrossFade("rifle_hip_fire",0.1f);
		}
		else if(animWithGunIndex==7)
		{
			tpsAnimation.CrossFade("pistol_reload",0.1f);
			StartCoroutine("ResetAnimIndex");
		}
		else if(animWithGunIndex==8)
		{
			tpsAnimation.CrossFade("rifle_reload",0.1f);
			StartCoroutine("ResetAnimIndex");
		}
		else if(animWithGunIndex==9)
		{
			
			tpsAnimation.CrossFade("grenade_pull_out");
			StartCoroutine("ResetAnimIndex");
		}
		else if(animWithGunIndex==10)
		{
			tpsAnimation.CrossFade("grenade_prep");
		}
		else if(animWithGunIndex==11)
		{
			tpsAnimation.CrossFade("grenade_throw");
			StartCoroutine("ResetAnimIndex");
		}

		// For held actions such as hip fire (3, 4) or grenade prep (10), or after the reset to
		// 100, this stops every pending ResetAnimIndex on this behaviour. That keeps a reset left
		// over from an earlier one-shot from overwriting the new action.
		if(animWithGunIndex!=0 && animWithGunIndex!=1 && animWithGunIndex!=2 && animWithGunIndex!=7 && animWithGunIndex!=8 && animWithGunIndex!=11 && animWithGunIndex!=9 )
		{
			//If animation not reset by is own then do it
			StopCoroutine("ResetAnimIndex");
		}

	}

	/// <summary>
	/// AllBuffered also delivers the call to clients that join later.
	/// </summary>
	internal void ActivateMaleSoldier ()
	{
		//Enables the male soldier on network
		photonView.RPC("ActivatePlayerOnNetwork",PhotonTargets.AllBuffered);

	}


	[RPC]
	void ActivatePlayerOnNetwork()
	{
	this.transform.FindChild("MaleSoldier").gameObject.SetActive(true);
	}

	[RPC]
	void DeactivatePlayerOnNetwork()
	{
	this.transform.FindChild("MaleSoldier").gameObject.SetActive(false);
	}

	internal void RemovePlayerOnNetwork()
	{
		//Disables the male soldier on network
		photonView.RPC("DeactivatePlayerOnNetwork",PhotonTargets.AllBuffered);

	}

	/// <summary>
	/// Sets the index to 100 so no action branch fades its clip again. A clip already playing on
	/// layer 1 is left to run.
	/// </summary>
	IEnumerator ResetAnimIndex ()
	{
		yield return new WaitForSeconds(0.5f);
		animWithGunIndex=100;
	}


	void PlayerStateDetermination()
	{
		
	}

	/// <summary>
	/// Setting this does not switch the visible gun; it only changes the value that is synced and
	/// read for idle poses.
	/// </summary>
	public int GunIndex
	{
		get{return gunIndex;}
		set{gunIndex=value;}
	}
	//Properties for accessing animations
	public int AnimWithGunIndex
	{
		get{return animWithGunIndex;}
		set{animWithGunIndex=value;}
	}


	/// <summary>
	/// Only guns 1 and 2 refresh the gun models; any other value leaves them as they are.
	/// </summary>
	void ChangeTheGun()
	{
		if(gunIndex==1)
		{
			//We only switch animation index if there is changes
			ChangeGunRenderer();
		}
		else if(gunIndex==2)
		{
			//We only switch animation index if there is changes
			ChangeGunRenderer();
		}
	}
	
	/// <summary>
	/// Sets each gun locally and also sends one RPC per array entry to all clients, this one
	/// included, so the local state is applied twice.
	/// </summary>
	void ChangeGunRenderer()
	{
		for(int i=0;i<tpsGuns.Length;i++)
		{
			if(i==(gunIndex-1))
			{
				tpsGuns[i].SetActive(true);
				//CallRPC
				photonView.RPC("SwitchTPSGun",PhotonTargets.All,i,true);
			}
			else
			{
				tpsGuns[i].SetActive(false);
				//CallRPC
				photonView.RPC("SwitchTPSGun",PhotonTargets.All,i,false);
			}
		}
	}


	/// <summary>
	/// index must be within tpsGuns on every client.
	/// </summary>
	[RPC]
	void SwitchTPSGun(int index,bool on)
	{
		tpsGuns[index].SetActive(on);
	}

	
}
