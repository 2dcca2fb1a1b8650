/*
 * Drives the local player's weapons. While the primary button or left Ctrl is held over the HUD
 * click detector, it fires the pistol or rifle at a fixed rate, and R requests a reload. With a
 * grenade equipped, a press starts the prepare animation, holding charges the launch speed and
 * release throws. Shots and throws go out as Photon RPCs to all clients, and each client spawns
 * the projectile itself. Ammo counters change through the fill methods and properties, which push
 * the figures to the HUD, and GunIndex 1 to 4 selects pistol, rifle, grenade and smoke grenade
 * throughout.
 */
using UnityEngine;
using System.Collections;

public class PlayerShootSetup : Photon.MonoBehaviour {
	
	//BulletTimez
	public GameObject grenade_Prefab;
	public GameObject smoke_grenade_prefab;
	public GameObject paintBallPrefab_Remote;
	//======end bullet stuff
	
	public int pistolBulletTubes = 4;
	public int rifleBulletTubes = 4;
	public int pistolBullets = 30;
	public int rifleBullets = 200;
	public int grenades = 5;
	public int smokeGrenades = 5;
	
	//HUD info
	[HideInInspector] public PlayerUISetup playerUISetup;
	
	//Hand Gun refference
	private GunAnimationSetup gunAnimationSetupScript;
	
	//Movement Animation script reffers
	private MovementAnimationSetup movementAnimationScript;

	//player shoot script
	private float playerShootTime;
	/// <summary>
	/// Set just before each shot to 0.3 s for the pistol or 0.15 s for the rifle; the next shot
	/// waits until timeSinceLevelLoad passes playerShootTime.
	/// </summary>
	private float playerShootInterval = 1.5f; 
	
	
	//animation for the 3rd player model skinned mesh
	//used for estimating the shoot deley 
	private Animation tpsAnimation;
	
	//animation for the gun in first person view
	private Animation fpsAnimation;
	private Animation fps_Pistol_Animation;
	private Animation fps_Rifle_Animation;
	private Animation fps_Grenade_Animation;
	private Animation fps_SmokeGrenade_Animation;
	
	private PlayerShootSetup playerShootScript;
	
	//ShootSpawn position animated
	private Transform pistol_Bullet_SpawnPointFPS;
	private Transform rifle_Bullet_SpawnPointFPS;
	private Transform grenade_Spawn_Pos;
	
	//Bullet Hit position refference 
	private Camera fps_WeaponCamera;
	
	//launched bullet
	private GameObject launchedBullet_Local;
	private GameObject launchedBullet_Remote;
	
	//grenade hand stuff
	private GameObject hand_Grenade;
	private GameObject hand_SmokeGrenade;
	
	//grenade throw stuff
	private float grenadeLaunchSpeed = 6;
	/// <summary>
	/// True from the start of the prepare animation until release, so repeated presses during one
	/// throw don't restart it.
	/// </summary>
	private bool grenadeProcessStarted;
	
	//chat field block
	[HideInInspector] public bool isChatActive;
	
	//multiplatform input class refference
	private vp_FPInput m_vpFPInputRef;	//reference to first person input component attached to same gameobject

	//chat methodmanager class refference
	private ChatMethodManager m_chatMethodManagerRef;
	
	//Refference to male Soldier
	private GameObject maleSoldier;
	
	//Code for disabling/enabling player shooting in mobiles
	private GameObject clickDetector;
	/// <summary>
	/// Reused each frame to test whether a press lands on the click detector.
	/// </summary>
	private Ray ray;
	private RaycastHit rayHit;
	
	//Container_06 object
	private GameObject rifleContainer;
	
	//Soldier HeadShot sound play
	public AudioClip headShotSound;
	
	//Reload Gun sounds
	public AudioClip[] reloadGunSounds; // 0 for PISTOL_RELOAD, 1 for RIFLE_RELOAD

	/// <summary>
	/// playerUISetup must be assigned before Start, since both HUD lookups below go through it; the
	/// other references wait for InitializeVariables 0.1 s later.
	/// </summary>
	void Start() {
		
		//Initialize the variables at first
		Invoke("InitializeVariables", 0.1f);
		
		isChatActive = false;
		
		if (!m_vpFPInputRef) {
			m_vpFPInputRef = gameObject.GetComponent<vp_FPInput>();
		}	
		
		if (!m_chatMethodManagerRef) {
			m_chatMethodManagerRef = playerUISetup.transform.Find("Camera/Anchor/HUDSingleton/BottomLeftAnchor/ChatPanel").GetComponent<ChatMethodManager>();
		}	
		
		//Getting refference to the clickDetector for raycasting
		clickDetector = playerUISetup.transform.Find("Camera/Anchor/HUDSingleton/CenterAnchor/ClickDetector").gameObject;
	}
	
	/// <summary>
	/// Resolves every child reference by hierarchy path; a missing path yields null, the member
	/// access after it throws, and the fields that follow stay unset.
	/// </summary>
	void InitializeVariables() {
		
		//Getting refference to the male Soldier
		maleSoldier = transform.FindChild("MaleSoldier").gameObject;
		
		//gun behavior trigered from CrouchMovement.cs
		gunAnimationSetupScript = GetComponent<GunAnimationSetup>();
		
		//Movemnet animation sync with the gun behavior
		movementAnimationScript = GetComponent<MovementAnimationSetup>();

		// The third person animation is kept for shoot delay estimates but no code reads it.
		tpsAnimation = transform.FindChild("MaleSoldier").animation;
		
		//Refference to te animation of the weapon in first person
		fps_Pistol_Animation = transform.Find("FPSCamera/0FPS_PistolTransform/0FPS_Pistol/FPS_Pistol(Clone)/fps").animation;
		// Only the pistol and rifle animation-event components are switched on here.
		fps_Pistol_Animation.GetComponent<PistolAnimationEvent>().enabled = true;
		fps_Rifle_Animation = transform.Find("FPSCamera/1FPS_RifleTransform/1FPS_Rifle/FPS_Rifle(Clone)/fps").animation;
		fps_Rifle_Animation.GetComponent<RifleAnimationEvent>().enabled = true;
		fps_Grenade_Animation = transform.Find("FPSCamera/2FPS_GrenadeTransform/2FPS_Grenade/FPS_Grenade(Clone)/fps").animation;
		fps_SmokeGrenade_Animation = transform.Find("FPSCamera/3FPS_SmokeGrenadeTransform/3FPS_SmokeGrenade/FPS_SmokeGrenade(Clone)/fps").animation;
		
		grenade_Spawn_Pos = transform.Find("FPSCamera/Grenade_Spawn_Point").transform;

		//Refferences to the Bullet Spawn Points
		pistol_Bullet_SpawnPointFPS = fps_Pistol_Animation.transform.Find("Bip02/Bip02 Pelvis/Bip02 Spine/Bip02 Spine1/Bip02 Spine2/Bip02 Spine3/Bip02 Neck/Bip02 R Clavicle/Bip02 R UpperArm/Bip02 R Forearm/Bip02 R Hand/Pistol/BulletSpawnPoint");
		rifle_Bullet_SpawnPointFPS = fps_Rifle_Animation.transform.Find("Bip02/Bip02 Pelvis/Bip02 Spine/Bip02 Spine1/Bip02 Spine2/Bip02 Spine3/Bip02 Neck/Bip02 R Clavicle/Bip02 R UpperArm/Bip02 R Forearm/Bip02 R Hand/2Rifle/BulletSpawnPoint");
		
		rifleContainer = fps_Rifle_Animation.transform.Find("Bip02/Bip02 Pelvis/Bip02 Spine/Bip02 Spine1/Bip02 Spine2/Bip02 Spine3/Bip02 Neck/Bip02 L Clavicle/Bip02 L UpperArm/Bip02 L Forearm/Bip02 L Hand/Container_06").gameObject;
		
		hand_Grenade = fps_Grenade_Animation.transform.Find("Bip02/Bip02 Pelvis/Bip02 Spine/Bip02 Spine1/Bip02 Spine2/Bip02 Spine3/Bip02 Neck/Bip02 R Clavicle/Bip02 R UpperArm/Bip02 R Forearm/Bip02 R Hand/New_Guns/3Grenade").gameObject;
		hand_SmokeGrenade = fps_SmokeGrenade_Animation.transform.Find("Bip02/Bip02 Pelvis/Bip02 Spine/Bip02 Spine1/Bip02 Spine2/Bip02 Spine3/Bip02 Neck/Bip02 R Clavicle/Bip02 R UpperArm/Bip02 R Forearm/Bip02 R Hand/New_Guns/SmokeGrenade").gameObject;

		//intialize the shoot refference script
		playerShootScript = GetComponent<PlayerShootSetup>();


		//Weapon Camera placed in fps camera for firing accurate raycast bullets
		fps_WeaponCamera = transform.FindChild("FPSCamera").transform.FindChild("WeaponCamera").camera;
	

	
		// The pistol fire clip plays at 1.6 times normal speed.
		fps_Pistol_Animation["pistol_fire"].speed = 1.6f;
	}

	void Update () {
		
		// Nothing below runs while the HUD is in pause mode, so all weapon input is ignored then.
		if (!playerUISetup.playerPauseMode) {
			
			//main touch button is pressed
			if(Input.GetMouseButton(0) || Input.GetKey(KeyCode.LeftControl)) {
				
				// Casts from the HUD camera through the pointer; the player fires only when the
				// nearest hit is the click detector, so presses on other HUD parts don't shoot.
				ray = playerUISetup.transform.FindChild("Camera").camera.ScreenPointToRay(Input.mousePosition);

				//Raycast Action
				if(Physics.Raycast(ray, out rayHit)) {
					if(rayHit.collider.gameObject.Equals(clickDetector)) {
						
						// Called every frame the button is held, with its own timer limiting the
						// rate; the same press also closes the chat in both the input component
						// and the chat manager.
						EnablePlayerShooting();	
						//Disabling chat also
						m_vpFPInputRef.isChatActive = false;
						
						m_chatMethodManagerRef.DisableSelection();
						
						isChatActive = false;
					}
				}	
			}	
			
			//main button or letf CTRL is released
			if (Input.GetMouseButtonUp(0) || Input.GetKeyUp(KeyCode.LeftControl)) {
				//Reset the animation
				movementAnimationScript.AnimWithGunIndex = 100;
			}
	
			//Gun R reloading triggered by "R" keyboard Key
			if (!isChatActive) {
				if (Input.GetKeyDown(KeyCode.R)) { 
					// Only the pistol and rifle reload, and not while chat is active, so typing R
					// in chat is ignored.
					if(movementAnimationScript.GunIndex == 1) {
						ReloadPistol();	
					} else if(movementAnimationScript.GunIndex == 2) {
						//switch bullet info repeatedly ok
						rifleContainer.SetActive(true);
						ReloadRifle();	
					}	
				}
			}
				
			//cooking grenade
			if (Input.GetMouseButtonDown(0) || Input.GetKeyDown(KeyCode.LeftControl)) {
				// A throw starts only on the press frame, with grenades of that kind left and
				// neither the prepare nor the throw clip already playing.
				if(movementAnimationScript.GunIndex == 3 || movementAnimationScript.GunIndex == 4 ) {	
					//timer reset
					if ( !grenadeProcessStarted ) {
						// Each new throw restarts the charge at 6; held frames add 2 per second up
						// to 10, so holding 1.5 s gives 9 and holding 2 s or more gives 10.
						grenadeLaunchSpeed = 6;
						
						//decrease after the grenade is play
						if(movementAnimationScript.GunIndex == 3 && grenades > 0 && !fps_Grenade_Animation.IsPlaying("FPS_Grenade_Prepare") && !fps_Grenade_Animation.IsPlaying("FPS_Grenade_Throw")) {
							grenadeProcessStarted = true;
							fps_Grenade_Animation.Play("FPS_Grenade_Prepare");
							movementAnimationScript.AnimWithGunIndex = 10;
						} else if( movementAnimationScript.GunIndex == 4 && smokeGrenades > 0 && !fps_SmokeGrenade_Animation.IsPlaying("FPS_Grenade_Prepare") && !fps_SmokeGrenade_Animation.IsPlaying("FPS_Grenade_Throw")) {
							grenadeProcessStarted = true;
							fps_SmokeGrenade_Animation.Play("FPS_Grenade_Prepare");
							movementAnimationScript.AnimWithGunIndex = 10;
						}
					}	
				}	
			}
			
			if(Input.GetMouseButton(0) || Input.GetKey(KeyCode.LeftControl)) {
				if(movementAnimationScript.GunIndex == 3 || movementAnimationScript.GunIndex == 4) {
					if(grenadeProcessStarted) { 
						// The charge grows only while a throw is in progress.
						grenadeLaunchSpeed += 2*Time.deltaTime;
						grenadeLaunchSpeed = Mathf.Clamp(grenadeLaunchSpeed, 6.0f, 10.0f);
					}
				}	
			}
			
				
			if(Input.GetMouseButtonUp(0) || Input.GetKeyUp(KeyCode.LeftControl)) {
				if(movementAnimationScript.GunIndex == 3 || movementAnimationScript.GunIndex == 4) {
					// Release ends the throw: the throw clip replaces prepare, the RPC goes out
					// with the charged speed, then the count drops and the HUD updates.
					if(grenadeProcessStarted) { 
						grenadeProcessStarted = false;
						if(movementAnimationScript.GunIndex == 3) {
							fps_Grenade_Animation.Stop();
							fps_Grenade_Animation.CrossFade("FPS_Grenade_Throw");
							movementAnimationScript.AnimWithGunIndex = 11;
						} else if(movementAnimationScript.GunIndex == 4) {
							fps_SmokeGrenade_Animation.Stop();
							fps_SmokeGrenade_Animation.CrossFade("FPS_Grenade_Throw");
							movementAnimationScript.AnimWithGunIndex = 11;
						}	
						
						// ResetGrenade first yields, so the count lowered below is already updated
						// when it checks whether to hide the hand model.
						StartCoroutine("ResetGrenade");	
						
						// The throw sends the launch force, so every client throws it alike.
						ThrowGrenade();
						
						//Decrease Grenade info
						if(movementAnimationScript.GunIndex == 3) {
							grenades--;
							PlayerDisplayAmmoInfo(3);
						} else {
							smokeGrenades--;
							PlayerDisplayAmmoInfo(4);
						}	
					}
				}	
			}	
		
		}	
	}
	
	
	internal void ThrowGrenade() {
		if(movementAnimationScript.GunIndex == 3) {
			// Direction is camera forward times launch speed times this frame's deltaTime; with a
			// speed of 8 and a 0.02 s frame it is 0.16 long, which the RPC scales by 10000 to a
			// force of 1600.
			photonView.RPC("ThrowGrenadeOnNetwork", PhotonTargets.All, grenade_Spawn_Pos.position, fps_WeaponCamera.transform.forward * grenadeLaunchSpeed * Time.deltaTime);		
		} else if(movementAnimationScript.GunIndex == 4) {
			photonView.RPC("ThrowSmokeGrenadeOnNetwork", PhotonTargets.All, grenade_Spawn_Pos.position, fps_WeaponCamera.transform.forward * grenadeLaunchSpeed * Time.deltaTime);
		}
	}


	IEnumerator ResetGrenade() {
		// Waits the length of the frag grenade's throw clip for both grenade kinds, then returns
		// to the pullout pose.
		yield return new WaitForSeconds(fps_Grenade_Animation["FPS_Grenade_Throw"].length);
		
		if(movementAnimationScript.GunIndex == 3) {
			fps_Grenade_Animation.CrossFade("FPS_Grenade_Pullout3");
			movementAnimationScript.AnimWithGunIndex = 9;
			// The empty hand model stays hidden until the Grenades setter raises the count above
			// 0.
			if(grenades <= 0) {
				hand_Grenade.SetActive(false);
			}		
		} else if(movementAnimationScript.GunIndex == 4) {
			fps_SmokeGrenade_Animation.CrossFade("FPS_Grenade_Pullout3");
			movementAnimationScript.AnimWithGunIndex = 9;
			if(smokeGrenades <= 0) {
				hand_SmokeGrenade.SetActive(false);
			}
		}
	}



	/// <summary>
	/// Runs on every client, thrower included, since the RPC targets All, and the sender becomes
	/// the grenade's owner; torque is random per client, so spin can differ between clients.
	/// </summary>
	[RPC]
	void ThrowGrenadeOnNetwork(Vector3 spawnPos, Vector3 direction, PhotonMessageInfo info) {
		GameObject tempGrenade = null;

		//local player
		tempGrenade = (GameObject) Instantiate(grenade_Prefab.gameObject, spawnPos, Quaternion.identity);
		
		//instaintiated bullet events
		tempGrenade.GetComponent<GrenadeEventController>().myPlayer = gameObject;
		tempGrenade.GetComponent<GrenadeEventController>().m_owner = info.sender;
		
		tempGrenade.rigidbody.useGravity = true;
		tempGrenade.rigidbody.isKinematic = false;
		// direction carries the thrower's launch speed and frame time, the same on every client.
		tempGrenade.rigidbody.AddForce(direction * 10000);
		tempGrenade.rigidbody.AddTorque(new Vector3(Random.Range(-500, 500), Random.Range(-500, 500), Random.Range(-500, 500)));
	}
	
	
	/// <summary>
	/// Works like the frag throw but takes no PhotonMessageInfo, so no owner is recorded on the
	/// smoke grenade.
	/// </summary>
	[RPC]
	void ThrowSmokeGrenadeOnNetwork(Vector3 spawnPos, Vector3 direction) {
		GameObject tempGrenade = (GameObject)Instantiate(smoke_grenade_prefab.gameObject, spawnPos, Quaternion.identity);
		
		//instaintiated bullet events
		tempGrenade.GetComponent<SmokeGrenadeEventController>().myPlayer = gameObject;
			
		tempGrenade.rigidbody.useGravity = true;
		tempGrenade.rigidbody.isKinematic = false;
		tempGrenade.rigidbody.AddForce(direction * 10000);
		tempGrenade.rigidbody.AddTorque(new Vector3(Random.Range(-500, 500), Random.Range(-500, 500), Random.Range(-500, 500)));
	}
	
	
 	/// <summary>
 	/// Fires one round only when ammo remains, no reload clip plays and the shot timer has passed;
 	/// for example, a pistol shot at 10.0 s blocks the next until after 10.3 s.
 	/// </summary>
 	private void EnablePlayerShooting() {
		
		if(movementAnimationScript.GunIndex == 1) {	
			if(pistolBullets > 0 && !fps_Pistol_Animation.IsPlaying("pistol_reload")) {
				Ray shootRay = new Ray();
				RaycastHit shootHit = new RaycastHit();
				if(Time.timeSinceLevelLoad > playerShootTime) {
					
					playerShootInterval = 0.3f;
					
					movementAnimationScript.AnimWithGunIndex = 3;
					
					fps_Pistol_Animation.CrossFade("pistol_fire", 0.1f);
					
					pistolBullets--;
					PlayerDisplayAmmoInfo(1);
					
					//Raycast for Bullet hit
					shootRay.origin = pistol_Bullet_SpawnPointFPS.position;
					// The ray runs from the muzzle along the camera's forward; a hit sends its
					// point so every client's bullet can follow it, and a miss sends false with
					// zero.
					shootRay.direction = fps_WeaponCamera.transform.forward;
					
					//Trigger on Network event
					if(Physics.Raycast(shootRay, out shootHit)) {
						photonView.RPC("LaunchBulletOnNetwork", PhotonTargets.All, pistol_Bullet_SpawnPointFPS.position, Quaternion.LookRotation(fps_WeaponCamera.transform.forward), true, shootHit.point);
					} else {
						photonView.RPC("LaunchBulletOnNetwork", PhotonTargets.All, pistol_Bullet_SpawnPointFPS.position, Quaternion.LookRotation(fps_WeaponCamera.transform.forward), false, Vector3.zero);
					}
					
					playerShootTime = Time.timeSinceLevelLoad + playerShootInterval;
				
					// Adds one to the local player's shots-fired total for each shot actually
					// fired.
					PlayerManager.SetShotsFired(PhotonNetwork.player, PlayerManager.GetShotsFired(PhotonNetwork.player) + 1);
				}
			}		
		} else if (movementAnimationScript.GunIndex == 2) {
			if(rifleBullets > 0 && !fps_Rifle_Animation.IsPlaying("rifle_reload")) {
				Ray shootRay = new Ray();
				RaycastHit shootHit = new RaycastHit();
				if(Time.timeSinceLevelLoad > playerShootTime) {
					
					playerShootInterval = 0.15f;

					movementAnimationScript.AnimWithGunIndex = 4;
					
					fps_Rifle_Animation.CrossFade("rifle_fire", 0.1f);
					
					
					rifleBullets--;
					PlayerDisplayAmmoInfo(2);
					
					//Raycast for Bullet hit
					shootRay.origin = rifle_Bullet_SpawnPointFPS.position;
					shootRay.direction = fps_WeaponCamera.transform.forward;
						
					//Trigger on Network event
					if(Physics.Raycast(shootRay, out shootHit)) {
						photonView.RPC("LaunchBulletOnNetwork", PhotonTargets.All, rifle_Bullet_SpawnPointFPS.position, Quaternion.LookRotation(fps_WeaponCamera.transform.forward), true, shootHit.point);
					} else {
						photonView.RPC("LaunchBulletOnNetwork", PhotonTargets.All, rifle_Bullet_SpawnPointFPS.position, Quaternion.LookRotation(fps_WeaponCamera.transform.forward), false, Vector3.zero);
					}
					
					playerShootTime = Time.timeSinceLevelLoad + playerShootInterval;
					
					PlayerManager.SetShotsFired(PhotonNetwork.player, PlayerManager.GetShotsFired(PhotonNetwork.player) + 1);
				}
			}	
		}
	}
	
	
	
	/// <summary>
	/// Only starts the reload animation and sound when the magazine is below 30 and a tube is left,
	/// while FillPistol changes the counts; the sound is skipped if the audio source is busy.
	/// </summary>
	internal void ReloadPistol() {
		if(pistolBullets < 30 && pistolBulletTubes > 0) {
			movementAnimationScript.AnimWithGunIndex = 7;
			
			//play gun reload sound
			if (!audio.isPlaying) {
				audio.clip = reloadGunSounds[0];
				audio.Play();
			}
		}
	}
	
	
	internal void ReloadRifle() {
		if(rifleBullets < 200 && rifleBulletTubes > 0) {
			movementAnimationScript.AnimWithGunIndex = 8;
			
			//play gun reload sound
			if (!audio.isPlaying) {
				audio.clip = reloadGunSounds[1];
				audio.Play();
			}
		}
	}
	
	
	internal void FillPistol() {
		// Refills to 30 and uses one tube; the HUD is refreshed only while the pistol is selected.
		if(pistolBulletTubes >= 0) {
			pistolBullets = 30;
			// A tube is used per pistol fill, as for the rifle.
			pistolBulletTubes --;
			
			if(movementAnimationScript.GunIndex == 1) {
				PlayerDisplayAmmoInfo(1);	
			}
		}
	}
	
	
	internal void FillRifle() {
		// Same as FillPistol, with 200 rounds for the rifle.
		if(rifleBulletTubes >= 0) {
			rifleBullets = 200;
			rifleBulletTubes --;
			
			if(movementAnimationScript.GunIndex == 2) {
				PlayerDisplayAmmoInfo(2);	
			}
		}
	}
	
	
	/// <summary>
	/// Setting the tube count refreshes the HUD only when the pistol is the selected weapon.
	/// </summary>
	internal int PistolTubes {
		get { 
			return pistolBulletTubes; 
		}
		set { 
			pistolBulletTubes = value;
			
			if(movementAnimationScript.GunIndex == 1) {
				PlayerDisplayAmmoInfo(1);
			}
		}
	}
	
	
	/// <summary>
	/// Setting the tube count refreshes the HUD only when the rifle is selected.
	/// </summary>
	internal int RifleTubes {
		get { 
			return rifleBulletTubes;
		}
		set { 
			rifleBulletTubes = value;
			
			if(movementAnimationScript.GunIndex == 2) {
				PlayerDisplayAmmoInfo(2);
			}
		}
	}
	
	
	internal int Grenades {
		get { 
			return grenades;
		}
		set { 
			grenades = value;
			
			if(movementAnimationScript.GunIndex == 3) {
				PlayerDisplayAmmoInfo(3);	
			}
			
			// A positive count re-shows the hand grenade that ResetGrenade hid when it ran out.
			if(grenades > 0) {
				hand_Grenade.gameObject.SetActive(true);
			}
		}
	}
	
	
	
	/// <summary>
	/// Mirrors Grenades for the smoke grenade, GunIndex 4 and its hand model.
	/// </summary>
	internal int SmokeGrenades {
		get { 
			return smokeGrenades;
		}
		set { 
			smokeGrenades = value;
			
			if(movementAnimationScript.GunIndex == 4) {
				PlayerDisplayAmmoInfo(4);
			}
			
			if(smokeGrenades > 0) {
				hand_SmokeGrenade.gameObject.SetActive(true);
			}
		}
	}
	

	/// <summary>
	/// Every client, sender included, spawns its own bullet at the given pose and tags it with the
	/// firing player and the sender; targetPos is applied only when followTarget is true.
	/// </summary>
	[RPC]
	void LaunchBulletOnNetwork(Vector3 bulletSpawnPoint, Quaternion bulletDirection, bool followTarget, Vector3 targetPos, PhotonMessageInfo info) {
		
		//network bullet and its effect
		launchedBullet_Remote = (GameObject) Instantiate(paintBallPrefab_Remote, bulletSpawnPoint, bulletDirection);
		launchedBullet_Remote.GetComponent<PaintBall_BulletScript>().Launch_Bullet(bulletDirection);
		
		//bullet instaintied events
		launchedBullet_Remote.GetComponent<PaintBall_BulletScript>().myPlayer = gameObject;
		launchedBullet_Remote.GetComponent<PaintBall_BulletScript>().m_owner = info.sender;
		
		if(followTarget) {
			launchedBullet_Remote.GetComponent<PaintBall_BulletScript>().followTarget = true;
			launchedBullet_Remote.GetComponent<PaintBall_BulletScript>().targetPos = targetPos;
		}
	}
	
	//conditions to get ammo info to display on 
	internal void PlayerDisplayAmmoInfo(int gunIndex) {
		// Grenades have no tubes, so 0 goes in that slot; indexes other than 1 to 4 do nothing,
		// and nothing is sent without a playerUISetup.
		if(gunIndex == 1) {
			if(playerUISetup)
				playerUISetup.UpdateBulletInfo(gunIndex, pistolBullets, pistolBulletTubes);
		} else if(gunIndex == 2) {
			if(playerUISetup)
				playerUISetup.UpdateBulletInfo(gunIndex, rifleBullets, rifleBulletTubes);
		} else if(gunIndex == 3) {
			if(playerUISetup)
				playerUISetup.UpdateBulletInfo(gunIndex, grenades, 0);
		} else if(gunIndex == 4) {
			if(playerUISetup)
				playerUISetup.UpdateBulletInfo(gunIndex, smokeGrenades, 0);
		}	
	}
	
	
	//play with network to all client for the audio
	[RPC]
	internal void PlayerYeahSound() {
		// On each receiving client the RPC only forwards to the HUD's own sound method.
		playerUISetup.PlayerYeahSound();
	}
	
	//play headshot audio on all
	[RPC]
	internal void PlayerHeadShotSound(GameObject targetPlayer) {
		
		//disable the head collider
		targetPlayer.transform.FindChild("MaleSoldier/Bip01/Bip01 Pelvis/Bip01 Spine/Bip01 Spine1/Bip01 Spine2/Bip01 Spine3/Bip01 Neck/Bip01 Head/HeadCollider").collider.enabled = false;
		
		// The head collider stays off for two seconds through ResetCollider; the headshot sound is
		// skipped if the audio source is already playing.
		if (!audio.isPlaying) {
			audio.PlayOneShot(headShotSound);
		}
		
		//reset the collider
		StartCoroutine("ResetCollider", targetPlayer.transform.FindChild("MaleSoldier/Bip01/Bip01 Pelvis/Bip01 Spine/Bip01 Spine1/Bip01 Spine2/Bip01 Spine3/Bip01 Neck/Bip01 Head/HeadCollider"));		
	}

	/// <summary>
	/// After two seconds, re-enables the collider if its object is still there.
	/// </summary>
	internal IEnumerator ResetCollider(Transform headCollider) {
		yield return new WaitForSeconds(2.0f);
		
		if(headCollider.gameObject) {
			headCollider.collider.enabled = true;
		}
	}

	
	
}
