/*
 * Tracks a bot's health and handles its death and respawn across Photon clients. Hits and kills
 * arrive as RPCs: RecordHit takes 15 health per hit, while KillHeadShotPlayer and DiePlayer kill
 * outright. Each death path updates the killer's stats through PlayerManager, records bot stats
 * through SaveMatch_Bot, asks the bot's owner to run RespawnPlayer and sends a sound RPC to the
 * other human players. The shooter field, set by the BotShooter RPC, decides whether points go to
 * a human or a bot, so it must be set before any death path runs. RespawnPlayer disables the bot's
 * components, moves it, clears decals and resets health, and RespawnAfterYield turns everything
 * back on one second later.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

//Script attached to  BotPlayer
//Handles health of the bot enemy
public class BotHealthSetup : Photon.MonoBehaviour {

	//Assigned on Inspector
	public List<GameObject> playerSplats;
	/// <summary>
	/// Makes the headshot path run once per life: later calls only disable the agent. RespawnPlayer
	/// clears it.
	/// </summary>
	[HideInInspector]public bool playerHeadShotDead;

	//Script Cache
	BotEnemyAIScript botEnemyAIScript;
	/// <summary>
	/// The object credited with the kill; the death paths read its PlayerCategory and so need it
	/// set.
	/// </summary>
	public GameObject shooter;
	GameObject maleBody;
	BotEnemyMovementSetup botMovementScript;
	FPSCoordinator fps_CordinatorScript;


	//Private Variables
	int health=100;
	
	
	void Start()
	{
		// Replaces any list assigned in the Inspector with a new empty one.
		playerSplats=new List<GameObject>();

		botEnemyAIScript=this.GetComponent<BotEnemyAIScript>();
		maleBody=transform.FindChild("MaleSoldier").gameObject;
		botMovementScript=this.GetComponent<BotEnemyMovementSetup>();
		// Needs an active scene object named "FPSCoordinator" that carries an FPSCoordinator.
		fps_CordinatorScript=GameObject.Find("FPSCoordinator").GetComponent<FPSCoordinator>();
	}


	//Processing of the hit
	public int Health
	{
		get{return health;}
		set{health=value;}
	}

	/// <summary>
	/// Subtracts 15 only while health is positive, then clamps to 0..100. From 100, six hits leave
	/// 10, and the seventh gives -5, which is clamped to 0 and runs the kill branch.
	/// </summary>
	[RPC]
	public void RecordHit(PhotonPlayer sender)
	{
		
		if(health>0)
		{
			health-=15;
		}

		//Damage limit
		health=Mathf.Clamp(health,0,100);
		
		
		//If health is finished
		if(health<=0)
		{
			//KILLED PLAYER

			gameObject.GetComponent<NavMeshAgent>().enabled=false;

			//Ask player to RESPAWN
			//Enables the codes
			photonView.RPC("RespawnPlayer",photonView.owner);


			//PlayerA
			//This creates player pointWin tweening of points earned
			if(PhotonNetwork.player!=sender)
			{
				Debug.Log("121212121212121");
			// On clients other than the killer's, the kill is credited here with one kill, 10
			// points and a point tween.
			PlayerManager.SetKillCount(sender,PlayerManager.GetKillCount(sender)+1);
			PlayerManager.SetPlayerPoints(sender,PlayerManager.GetPlayerPoints(sender)+10);
			PlayerManager.SetPointTween(sender,true);
			PlayerManager.SetPointToTween(sender,10);
				
				string notifyStr=sender.name+" killed "+gameObject.name;
					if(photonView.isMine)
					{
						// Only the bot owner's copy posts the notice, so it appears once and not
						// once per client.
						fps_CordinatorScript.NotifyAboutDynamicGameStatistics(sender.name,"killed",gameObject.name);
					}
			}
			
			//PlayerA
			if(PhotonNetwork.player==sender)
			{
				// On the killer's own client, a human shooter gets the 10-point KillBonus plus the
				// kill and points.
				if(shooter.GetComponent<PlayerCategory>().playerType==PlayerCategory.PlayerType.Player)
				{
					//Notify about the kill in notify prefab
					PlayerManager.SetPointToTween(sender,10);	//For point tweening
					shooter.GetComponent<PlayerHealthSetup>().KillBonus(10);
					//I record kill count here
					PlayerManager.SetKillCount(sender,PlayerManager.GetKillCount(sender)+1);
					PlayerManager.SetPlayerPoints(sender,PlayerManager.GetPlayerPoints(sender)+10);
				}
				
				string notifyStr=string.Empty;
				
				if(photonView.isMine)
				{
					// When a bot did the shooting, the notice uses the shooter object's name
					// rather than the sender's.
					if(shooter.GetComponent<PlayerCategory>().playerType==PlayerCategory.PlayerType.Robot)
					{
						notifyStr=shooter.name+" killed "+gameObject.name;
						fps_CordinatorScript.NotifyAboutDynamicGameStatistics(shooter.name,"killed",gameObject.name);
					}
					else
					{
						notifyStr=sender.name+" killed "+gameObject.name;
						fps_CordinatorScript.NotifyAboutDynamicGameStatistics(sender.name,"killed",gameObject.name);
					}
				}
				
			}
			else
			{
				//For sender
				if(shooter.GetComponent<PlayerCategory>().playerType==PlayerCategory.PlayerType.Player)
				{
						PlayerManager.SetPointToTween(sender,10);
						PlayerManager.SetPointTween(sender,true);
				}
			}

				// Called directly, not as an RPC, so bot stats are recorded on every client that
				// runs this method.
				SaveMatch_Bot(sender); //A temp solution
				
				//Enable all confirmed players the blast sound
				foreach(PlayerCategory player in Respawn.m_players)
				{
					// The sound RPC goes to the owner of each human player's health view, skipping
					// the shooter.
					if(player.GetComponent<PlayerCategory>().playerType==PlayerCategory.PlayerType.Player)//Same as network player
					{
								if(player.gameObject!=shooter.gameObject)
			                  {
					           player.gameObject.GetComponent<PlayerHealthSetup>().photonView.RPC("PlayBoomSound",player.gameObject.GetComponent<PlayerHealthSetup>().photonView.owner);
					 		  }
					}
				}
			
		}
	}

	/// <summary>
	/// Stores a decal so RemoveSplatsOnRespawn can drop the list with the rest.
	/// </summary>
	internal void RecordPlayerSplats(GameObject newSplat)
	{
		//Add decal
	playerSplats.Add(newSplat.gameObject);
	}


	/// <summary>
	/// Same flow as a lethal RecordHit, but it kills at any health and is worth 20 points and one
	/// headshot.
	/// </summary>
	[RPC]
	internal void KillHeadShotPlayer(PhotonPlayer sender)
	{
		// Runs even when the guard below stops a repeat call, so the agent stays off until
		// respawn.
		gameObject.GetComponent<NavMeshAgent>().enabled=false;
		if(!playerHeadShotDead)
		{
			playerHeadShotDead=true;
			
			if(PhotonNetwork.player!=sender)//Cannot kill self
			{
			//For record purposes
			PlayerManager.SetHeadshots(sender,PlayerManager.GetHeadshots(sender)+1);
			PlayerManager.SetKillCount(sender,PlayerManager.GetKillCount(sender)+1);
			PlayerManager.SetPlayerPoints(sender,PlayerManager.GetPlayerPoints(sender)+20);
			PlayerManager.SetPointTween(sender,true);
			PlayerManager.SetPointToTween(sender,20);
					
					string notifyStr=sender.name+" killed "+gameObject.name;
					if(photonView.isMine)
					{
						fps_CordinatorScript.NotifyAboutDynamicGameStatistics(sender.name,"killed",gameObject.name);
					}

			}

				SaveMatch_Bot(sender); //A temp solution

			// Sent only to the bot's owner, which then moves the bot and restores it.
			photonView.RPC("RespawnPlayer",photonView.owner);

			
			if(PhotonNetwork.player==sender)
			{
				if(shooter.GetComponent<PlayerCategory>().playerType==PlayerCategory.PlayerType.Player)
				{
						PlayerManager.SetPointToTween(sender,20);
						shooter.GetComponent<PlayerHealthSetup>().KillBonus(20);
					//Only if sender is user then the points required to save
	
						PlayerManager.SetHeadshots(sender,PlayerManager.GetHeadshots(sender)+1);
						PlayerManager.SetKillCount(sender,PlayerManager.GetKillCount(sender)+1);
						PlayerManager.SetPlayerPoints(sender,PlayerManager.GetPlayerPoints(sender)+20);
				}
				if(photonView.isMine)
				{
					string notifyStr=string.Empty;
					if(shooter.GetComponent<PlayerCategory>().playerType==PlayerCategory.PlayerType.Robot)
					{
						notifyStr=shooter.name+" killed "+gameObject.name;
						fps_CordinatorScript.NotifyAboutDynamicGameStatistics(shooter.name,"killed",gameObject.name);
					}
					else
					{
						notifyStr=sender.name+" killed "+gameObject.name;
						fps_CordinatorScript.NotifyAboutDynamicGameStatistics(sender.name,"killed",gameObject.name);
					}
				}

			}

					//Enable all confirmed players the blast sound
					foreach(PlayerCategory player in Respawn.m_players)
					{
						if(player.GetComponent<PlayerCategory>().playerType==PlayerCategory.PlayerType.Player)//Same as network player
						{
									if(player.gameObject!=shooter.gameObject)
				                  {
						           player.gameObject.GetComponent<PlayerHealthSetup>().photonView.RPC("PlayBoomSound",player.gameObject.GetComponent<PlayerHealthSetup>().photonView.owner);
						 		  }
						}
					}
			
			
		}
	}

	/// <summary>
	/// Hides the body on every client through updatePlayer and a buffered RPC. Adds 10 to the
	/// sender's goal score whether the shooter is a human or a bot.
	/// </summary>
	[RPC]
	internal void DiePlayer(PhotonPlayer sender)
	{
		botMovementScript.updatePlayer=false;
		botMovementScript.RemovePlayerOnNetwork();
		
		gameObject.GetComponent<NavMeshAgent>().enabled=false;
		
		if(shooter.gameObject.GetComponent<PlayerCategory>().playerType==PlayerCategory.PlayerType.Player)
		{
			PlayerManager.SetKillCount(sender,PlayerManager.GetKillCount(sender)+1);
			PlayerManager.SetPlayerPoints(sender,PlayerManager.GetPlayerPoints(sender)+10);
			PlayerManager.SetPointToTween(sender,10);
		}
		PlayerManager.SetGoalScore(sender,PlayerManager.GetGoalScore(sender)+10);

		SaveMatch_Bot(sender); //A temp solution

		photonView.RPC("RespawnPlayer",photonView.owner);

		if(PhotonNetwork.player==sender)
		{
			if(shooter.GetComponent<PlayerCategory>().playerType==PlayerCategory.PlayerType.Player)
			{
					PlayerManager.SetPointToTween(sender,10);
					shooter.GetComponent<PlayerHealthSetup>().KillBonus(10);
			}
		}
		else
		{
			PlayerManager.SetPointTween(sender,true);
			PlayerManager.SetPointToTween(sender,10);
		}

		
		foreach(PlayerCategory player in Respawn.m_players)
		{
			if(player.GetComponent<PlayerCategory>().playerType==PlayerCategory.PlayerType.Player)//Same as network player
			{
						if(player.gameObject!=shooter.gameObject)
	                  {
			           player.gameObject.GetComponent<PlayerHealthSetup>().photonView.RPC("PlayBoomSound",player.gameObject.GetComponent<PlayerHealthSetup>().photonView.owner);
			 		  }
			}
		}
	}

	/// <summary>
	/// Runs on the owner. Components are switched off first so AI, shooting and damage stop while
	/// the bot is moved.
	/// </summary>
	[RPC]
	internal void RespawnPlayer()
	{
		//For safe respawning
		//DISABLING ALL THE SCRIPT
		//ENABLING AFTER SOMETIME when its already moved to safe location
		transform.GetComponent<PlayerCategory>().enabled=false;
		transform.GetComponent<BotEnemyAIScript>().enabled=false;
		transform.GetComponent<NavMeshAgent>().enabled=false;
		transform.GetComponent<BotShootSetup>().enabled=false;
		transform.GetComponent<BotHealthSetup>().enabled=false;
		transform.GetComponent<PlayerCategory>().enabled=false;
		transform.GetComponent<BotNetworkScript>().enabled=false;
		transform.GetComponent<BotEnemyMovementSetup>().enabled=false;


		// Clears decals locally now; the buffered RPC below does the same on the other clients.
		RemoveSplatsOnRespawn();
		
				if(playerHeadShotDead)
					playerHeadShotDead=false;

		//Enable the bodycollider again for respawn
		transform.FindChild("MaleSoldier/Bip01/Bip01 Pelvis/Bip01 Spine/Bip01 Spine1/Bip01 Spine2/Bip01 Spine3/Bip01 Neck/Bip01 Head/HeadCollider").collider.enabled=true;
		
		//Random point
		Vector3 respawnPoint=Respawn.GetSafeRespawnPoint(this.GetComponent<PlayerCategory>());
		// Offsets x and z by an integer from -5 to 4, keeping the respawn point's height.
		transform.position=new Vector3(respawnPoint.x+UnityEngine.Random.Range(-5,5),respawnPoint.y,respawnPoint.z+UnityEngine.Random.Range(-5,5));
		
		//The person who shot me would only be able to notice the respawn
		//Does this only for own entities
		if(photonView.isMine)
			{
				// Destroys only direct children named exactly "Decal".
				foreach(Transform child in transform)
				{
					if(child.name.Equals("Decal"))
					{
						Destroy(child.gameObject);
					}
				}
			}

		botEnemyAIScript.StartCoroutine("SwitchTarget");
		//The person who shot will be able to see respawn
		photonView.RPC("RemoveSplatsOnRespawn",PhotonTargets.AllBuffered);
		
		//Reset all things
		health=100;
		// The agent is back on at once, while the other components wait for RespawnAfterYield.
		gameObject.GetComponent<NavMeshAgent>().enabled=true;
		
		StartCoroutine("RespawnAfterYield");
	}
	
	//DETACHED FROM RESPAWN FUNCTION ABOVE COZ ITS EASIER THAT WAY
	IEnumerator RespawnAfterYield()
	{
		//Activate codes after yield
		yield return new WaitForSeconds(1);
		
		// Shows the body on all clients and sets updatePlayer so animation resumes.
		botMovementScript.ActivateMaleSoldier();
		
		//Re-enable the things
		botMovementScript.updatePlayer=true;
		transform.GetComponent<PlayerCategory>().enabled=true;
		transform.GetComponent<BotEnemyAIScript>().enabled=true;
		transform.GetComponent<NavMeshAgent>().enabled=true;
		transform.GetComponent<BotShootSetup>().enabled=true;
		transform.GetComponent<BotHealthSetup>().enabled=true;
		transform.GetComponent<PlayerCategory>().enabled=true;
		transform.GetComponent<BotNetworkScript>().enabled=true;
		transform.GetComponent<BotEnemyMovementSetup>().enabled=true;

	}
	

	//The network players will be notified
	[RPC]
	internal void RemoveSplatsOnRespawn()
	{
		// Needs "tps_helmet" and "tps_body" under MaleSoldier. All their children are collected
		// first and then destroyed, so any other child objects are removed too.
		GameObject helmet=transform.Find("MaleSoldier").transform.Find("tps_helmet").gameObject;
		GameObject body=transform.Find("MaleSoldier").transform.Find("tps_body").gameObject;
		List<GameObject> splats=new List<GameObject>();


		foreach(Transform child in helmet.transform)
		{
			splats.Add(child.gameObject);
		}
		
		//Remove the decals
		splats.ForEach(child=>
		               {
			Destroy(child);	
		});


		List<GameObject> splatsBody=new List<GameObject>();

		foreach(Transform child in body.transform)
		{
			splatsBody.Add(child.gameObject);
		}

		//Remove the decals
		splatsBody.ForEach(child=>
		               {
			Destroy(child);	
		});

		//Remove the decal holders
		playerSplats.Clear();
	}

	/// <summary>
	/// Also callable as an RPC; it passes the current shooter on to PlayerKilled.
	/// </summary>
	[RPC]
	public void SaveMatch_Bot(PhotonPlayer sender)
	{
		PlayerKilled(sender,shooter);

	}


		/// <summary>
		/// Always adds one death to this bot by object name. A bot shooter also gets one kill and
		/// 10 points by name; a human shooter gets nothing here because the callers credit humans
		/// through PlayerManager. A null shooter records only the death.
		/// </summary>
		public void PlayerKilled(PhotonPlayer killer,GameObject shooter)
		{
			BotManager.BotIncreaseDeathCount(gameObject.name,1);

		if(shooter!=null)
		{
			if(shooter.GetComponent<PlayerCategory>().playerType==PlayerCategory.PlayerType.Robot)
			{
				//Increase the kill count to Bot
				BotManager.BotIncreaseKillCount(shooter.gameObject.name,1);
				BotManager.BotIncreasePlayerPoints(shooter.gameObject.name,10);
			}
			else if(shooter.GetComponent<PlayerCategory>().playerType==PlayerCategory.PlayerType.Player)
			{
			}
		}

	}




	/// <summary>
	/// Sets the shooter that the next death path reads.
	/// </summary>
	[RPC]
	internal void BotShooter(GameObject botShooter)
	{
		shooter=botShooter;
	}
}
