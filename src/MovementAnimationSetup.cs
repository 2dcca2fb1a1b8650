/*
 * Drives a networked player's third-person body animation from two synced values: a movement state
 * and an action code. On the owning client, Update reads the movement axes and Left Shift each
 * frame to choose the state. On every client, PlayerAnimationSetup then cross-fades the matching
 * movement clip and plays any upper-body action clip on top. OnPhotonSerializeView sends the
 * state, the action code and the gun index from the owner and reads them back on remote copies in
 * the same order. One-shot actions are cleared half a second later by ResetAnimIndex, and RPCs
 * turn the body model on and off for other clients.
 */
using UnityEngine;
using System.Collections;

public class MovementAnimationSetup : Photon.MonoBehaviour {
	/// <summary>
	/// Bone passed to AddMixingTransform, so each layer-1 upper-body clip moves only this bone and
	/// its children while the legs keep playing the movement clip.
	/// </summary>
	public Transform spineTransform;

	public enum PlayerState {
		runFor,
		runBack,
		runLeft,
		runRight,
		idle,
		walkFor,
		walkBack,
		walkLeft,
		walkRight
	}
	/// <summary>
	/// Set from input by PlayerStateDetermination on the owner and overwritten from the stream on
	/// remote copies.
	/// </summary>
	public PlayerState tpsPlayerState = PlayerState.idle;

	private Animation tpsAnimation;
	private Animation fpsRifleAnimation;
	private Animation fpsPistolAnimation;
	private Animation fpsGrenadeAnimation;
	private Animation fpsCameraAnimation;
	private CharacterControls characterControlsScript;
	private Rigidbody tpsController;
	private Vector2 movementInput;
	private GunAnimationSetup gunAnimationScript;
	private PlayerShootSetup playerShootScript;
	private Vector3 tempColor;
	private Color m_color = new Color();
	private bool playPistolFireAnimation;	
	private bool playRifleFireAnimation;
	private bool playPistolPullOutAnimation;
	private bool playRiflePullOutAnimation;
	private bool playGrenadePullOutAnimation;
	/// <summary>
	/// In the idle branch, 1 and 2 both pick rifle idle clips, scoped when the action code is 5 or
	/// 6 respectively, and 3 picks grenade_idle.
	/// </summary>
	private int gunIndex = 2;
	/// <summary>
	/// Action code set through AnimWithGunIndex; the value 100 written by ResetAnimIndex matches no
	/// branch in PlayerAnimationSetup, so no action clip is started.
	/// </summary>
	private int animWithGunIndex;
	private PhotonPlayer m_player;

	void Awake () {
	}

	void Start () {
		// The colour is rebuilt from the stored paintball colour's channels, with alpha forced to
		// 1.
		tempColor = new Vector3(PlayerStatistics.instance.paintballColor.r, PlayerStatistics.instance.paintballColor.g, PlayerStatistics.instance.paintballColor.b);
		m_color = new Color(tempColor.x, tempColor.y, tempColor.z, 1.0f);
		tpsAnimation = transform.FindChild("MaleSoldier").animation;
		characterControlsScript = GetComponent<CharacterControls>();
		gunAnimationScript = GetComponent<GunAnimationSetup>();
		playerShootScript = GetComponent<PlayerShootSetup>();
		m_player = photonView.owner;
		tpsController = rigidbody;
		
		// Only the owner schedules InitializeVariables, 0.2 seconds later, to find the
		// first-person weapon Animations; until then, and on remote copies, those fields stay null
		// and the reload branches skip them.
		if(photonView.isMine){
			Invoke("InitializeVariables",0.2f);
			PlayerManager.SetPlayerColour(m_player, PlayerStatistics.instance.RGBToHex(PlayerStatistics.instance.paintballColor));
			PlayerManager.SetPlayerCostume(m_player, PlayerStatistics.instance.CostumeType);
		}
		// Runs on every copy, so remote bodies also get the layer and mixing setup.
		SetupAnimations();
	}

	/// <summary>
	/// Puts each upper-body clip on layer 1 in Blend mode, limited to the spine, so it mixes over
	/// the layer-0 movement clips instead of replacing them; rifle_scope_fire also plays at six
	/// times normal speed and grenade_prep loops.
	/// </summary>
	void SetupAnimations () {
		tpsAnimation["pistol_pull_out"].layer = 1;		
		tpsAnimation["pistol_pull_out"].blendMode = AnimationBlendMode.Blend;
		tpsAnimation["pistol_pull_out"].AddMixingTransform(spineTransform);
		
		tpsAnimation["grenade_pull_out"].layer = 1;		
		tpsAnimation["grenade_pull_out"].blendMode = AnimationBlendMode.Blend;
		tpsAnimation["grenade_pull_out"].AddMixingTransform(spineTransform);
		
		tpsAnimation["pistol_scope_fire"].layer = 1;		
		tpsAnimation["pistol_scope_fire"].blendMode = AnimationBlendMode.Blend;
		tpsAnimation["pistol_scope_fire"].AddMixingTransform(spineTransform);
		
		tpsAnimation["rifle_scope_fire"].speed = 6;
		tpsAnimation["rifle_scope_fire"].layer = 1;		
		tpsAnimation["rifle_scope_fire"].blendMode = AnimationBlendMode.Blend;
		tpsAnimation["rifle_scope_fire"].AddMixingTransform(spineTransform);
		
		tpsAnimation["rifle_hip_fire"].layer = 1;		
		tpsAnimation["rifle_hip_fire"].blendMode = AnimationBlendMode.Blend;
		tpsAnimation["rifle_hip_fire"].AddMixingTransform(spineTransform);
		
		tpsAnimation["pistol_hip_fire"].layer = 1;		
		tpsAnimation["pistol_hip_fire"].blendMode = AnimationBlendMode.Blend;
		tpsAnimation["pistol_hip_fire"].AddMixingTransform(spineTransform);

		tpsAnimation["pistol_reload"].layer = 1;		
		tpsAnimation["pistol_reload"].blendMode = AnimationBlendMode.Blend;
		tpsAnimation["pistol_reload"].AddMixingTransform(spineTransform);

		tpsAnimation["rifle_reload"].layer = 1;		
		tpsAnimation["rifle_reload"].blendMode = AnimationBlendMode.Blend;
		tpsAnimation["rifle_reload"].AddMixingTransform(spineTransform);

		tpsAnimation["grenade_pull_out"].layer = 1;		
		tpsAnimation["grenade_pull_out"].blendMode = AnimationBlendMode.Blend;
		tpsAnimation["grenade_pull_out"].AddMixingTransform(spineTransform);
		
		tpsAnimation["grenade_throw"].layer = 1;		
		tpsAnimation["grenade_throw"].blendMode = AnimationBlendMode.Blend;
		tpsAnimation["grenade_throw"].AddMixingTransform(spineTransform);
		
		tpsAnimation["grenade_prep"].layer = 1;		
		tpsAnimation["grenade_prep"].blendMode = AnimationBlendMode.Blend;
		tpsAnimation["grenade_prep"].AddMixingTransform(spineTransform);
		tpsAnimation["grenade_prep"].wrapMode = WrapMode.Loop;
	}
	/// <summary>
	/// Only the owner reads input; every copy, the owner included, then plays clips from the
	/// current state and action code, which on remote copies come from the stream.
	/// </summary>
	void Update () {
		if(photonView.isMine){
			PlayerStateDetermination();
		}
		PlayerAnimationSetup();
	}
	/// <summary>
	/// The three values must be read in the order they are sent, and the casts expect the same
	/// types to come back.
	/// </summary>
	void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info){
		if(stream.isWriting){
			stream.SendNext(tpsPlayerState);
			stream.SendNext(animWithGunIndex);
			stream.SendNext(gunIndex);
		}
		if(stream.isReading){
			tpsPlayerState = (PlayerState)stream.ReceiveNext();
			animWithGunIndex = (int)stream.ReceiveNext();
			gunIndex = (int)stream.ReceiveNext();
		}
	}
	/// <summary>
	/// Picks the movement clip first, then an action clip. With the idle state and GunIndex 1,
	/// action code 5 gives rifle_scope_idle and any other code gives rifle_hip_idle. A GunIndex
	/// outside 1 to 3 starts no idle clip.
	/// </summary>
	void PlayerAnimationSetup () {
		if(tpsPlayerState == PlayerState.idle){
			if(GunIndex == 1){
				if(animWithGunIndex == 5){
					tpsAnimation.CrossFade("rifle_scope_idle",0.1f);
				}
				else{
					tpsAnimation.CrossFade("rifle_hip_idle",0.1f);
				}
			}
			else if(GunIndex == 2){
				if(animWithGunIndex == 6){
					tpsAnimation.CrossFade("rifle_scope_idle",0.1f);
				}
				else{
					tpsAnimation.CrossFade("rifle_hip_idle",0.1f);
				}
			}
			else if(GunIndex == 3){
				tpsAnimation.CrossFade("grenade_idle",0.2f);
			}
		}
		else if (tpsPlayerState == PlayerState.walkFor) {
			tpsAnimation.CrossFade("walk_for");
		}
		else if (tpsPlayerState == PlayerState.walkBack) {
			tpsAnimation.CrossFade("walk_back");
		}
		else if (tpsPlayerState == PlayerState.walkLeft) {
			tpsAnimation.CrossFade("walk_left");
		}
		else if (tpsPlayerState == PlayerState.walkRight) {
			tpsAnimation.CrossFade("walk_right");
		}
		else if (tpsPlayerState == PlayerState.runFor) {
			tpsAnimation.CrossFade("sprint");
		}
		else if (tpsPlayerState == PlayerState.runBack) {
			tpsAnimation.CrossFade("run_back");
		}
		else if (tpsPlayerState == PlayerState.runLeft) {
			tpsAnimation.CrossFade("run_left");
		}
		else if (tpsPlayerState == PlayerState.runRight) {
			tpsAnimation.CrossFade("run_right");
		}	
		
		// Codes 0, 1, 2, 7, 8, 9 and 11 are one-shot and start ResetAnimIndex, while 3, 4 and 10
		// are cross-faded again each frame until the code changes. Because this runs every frame,
		// a one-shot code starts a new coroutine each frame until the first of them sets 100.
		if(animWithGunIndex == 0){
			tpsAnimation.CrossFade("pistol_pull_out",0.1f);			
			StartCoroutine("ResetAnimIndex");
		}
		else if(animWithGunIndex == 1){
			tpsAnimation.CrossFade("pistol_pull_out",0.1f);			
			StartCoroutine("ResetAnimIndex");
		}
		else if(animWithGunIndex == 2){
			tpsAnimation.CrossFade("grenade_pull_out",0.1f);			
			StartCoroutine("ResetAnimIndex");
		}		
		else if(animWithGunIndex == 3){
			tpsAnimation.CrossFade("pistol_hip_fire",0.1f);	
		}	
		else if(animWithGunIndex == 4){
			tpsAnimation.CrossFade("rifle_hip_fire",0.1f);	
		}
		else if(animWithGunIndex == 7){
			tpsAnimation.CrossFade("pistol_reload",0.1f);	
			if(fpsPistolAnimation){
				fpsPistolAnimation.CrossFade("pistol_reload",0.1f);
			}
			StartCoroutine("ResetAnimIndex");
		}
		else if(animWithGunIndex == 8){
			tpsAnimation.CrossFade("rifle_reload",0.1f);		
			if(fpsRifleAnimation){
				fpsRifleAnimation.CrossFade("rifle_reload",0.1f);
			}
			StartCoroutine("ResetAnimIndex");
		}
		else if(animWithGunIndex == 9){
			tpsAnimation.CrossFade("grenade_pull_out");			
			StartCoroutine("ResetAnimIndex");
		}
		else if(animWithGunIndex == 10){
			tpsAnimation.CrossFade("grenade_prep");			
		}
		else if(animWithGunIndex == 11){
			tpsAnimation.CrossFade("grenade_throw");
			StartCoroutine("ResetAnimIndex");
		}
		// For any code outside the one-shot set, pending ResetAnimIndex coroutines are stopped, so
		// a held code such as 10 is not replaced by 100 by a timer started for an earlier
		// one-shot.
		if(!(animWithGunIndex == 0) && !(animWithGunIndex == 1) && !(animWithGunIndex == 2) && !(animWithGunIndex == 7) && !(animWithGunIndex == 8) && !(animWithGunIndex == 11) &&!(animWithGunIndex == 9)){
			StopCoroutine("ResetAnimIndex");
		}
	}
	/// <summary>
	/// Example: code 7 set at time t plays the reload clip and becomes 100 at about t + 0.5 s,
	/// after which no action clip is started.
	/// </summary>
	IEnumerator ResetAnimIndex () {
		yield return new WaitForSeconds(0.5f);
		animWithGunIndex = 100;
	}

	/// <summary>
	/// Vertical input takes priority over horizontal input. Any forward input gives runFor or
	/// walkFor whatever the sideways value, and any backward input gives runBack or walkBack.
	/// Sideways states are used only when Vertical is exactly 0. Left Shift selects running, and
	/// forward running also requires the right mouse button to be up.
	/// </summary>
	void PlayerStateDetermination () {
		movementInput = new Vector2(Input.GetAxis("Horizontal"), Input.GetAxis("Vertical"));
		if (movementInput.y == 0) {
			if (movementInput.x == 0) {
				tpsPlayerState = PlayerState.idle;
			}
			if (movementInput.x < 0) {
				if (Input.GetKey(KeyCode.LeftShift)) {
					tpsPlayerState = PlayerState.runLeft;
				}
				else {
					tpsPlayerState = PlayerState.walkLeft;
				}
			}
			if (movementInput.x > 0) {
				if (Input.GetKey(KeyCode.LeftShift)) {
					tpsPlayerState = PlayerState.runRight;
				}
				else {
					tpsPlayerState = PlayerState.walkRight;
				}
			}
		}
		else if (movementInput.y > 0) {			
			if (movementInput.x <= 0) {
				if (Input.GetKey(KeyCode.LeftShift) && !Input.GetMouseButton(1)) {
					tpsPlayerState = PlayerState.runFor;
				}
				else {
					tpsPlayerState = PlayerState.walkFor;
				}
			}
			else if (movementInput.x > 0) {	
				if (Input.GetKey(KeyCode.LeftShift) && !Input.GetMouseButton(1)) {
					tpsPlayerState = PlayerState.runFor;
				}
				else {
					tpsPlayerState = PlayerState.walkFor;
				}
			}
		}
		else if (movementInput.y < 0) {
			if (movementInput.x <= 0) {
				if (Input.GetKey(KeyCode.LeftShift)) {
					tpsPlayerState = PlayerState.runBack;
				}
				else {
					tpsPlayerState = PlayerState.walkBack;
				}
			}
			else if (movementInput.x > 0) {	
				if (Input.GetKey(KeyCode.LeftShift)) {
					tpsPlayerState = PlayerState.runBack;
				}
				else {
					tpsPlayerState = PlayerState.walkBack;
				}
			}
		}
	}
		
	/// <summary>
	/// Both paths must exist under this player when this runs, because the result of Find is
	/// dereferenced directly.
	/// </summary>
	void InitializeVariables(){
		fpsPistolAnimation = transform.Find("FPSCamera/0FPS_PistolTransform/0FPS_Pistol/FPS_Pistol(Clone)/fps").animation;
		fpsRifleAnimation = transform.Find("FPSCamera/1FPS_RifleTransform/1FPS_Rifle/FPS_Rifle(Clone)/fps").animation;
	}
	//Setters getters
	public int AnimWithGunIndex {
		get { return animWithGunIndex; }
		set { animWithGunIndex = value; }
	}
	public int GunIndex {
		get { return gunIndex; }
		set { gunIndex = value; }
	}

//---------------------Activating and Deactivating on Network
	internal void ActivateMaleSoldier(){
		// OthersBuffered keeps the call in the room buffer, so players who join later also see the
		// body switched on; DeactivateMaleSoldier sends its call unbuffered.
		photonView.RPC("ActivatePlayerOnNetwork",PhotonTargets.OthersBuffered);
	}
	// Only the body is switched on and off: its third-person guns keep what SwitchTPSGun left.
	[RPC]
	void ActivatePlayerOnNetwork(){
		transform.FindChild("MaleSoldier").gameObject.SetActive(true);
	}

	internal void DeactivateMaleSoldier(){		
		photonView.RPC("DeactivatePlayerOnNetwork",PhotonTargets.Others);
	}
	[RPC]
	void DeactivatePlayerOnNetwork(){
		transform.FindChild("MaleSoldier").gameObject.SetActive(false);
	}

	/// <summary>
	/// Sends the same unbuffered deactivation RPC as DeactivateMaleSoldier.
	/// </summary>
	internal void RemovePlayerOnNetwork(){
		photonView.RPC("DeactivatePlayerOnNetwork",PhotonTargets.Others);
	}
		/// <summary>
		/// Destroys the splat only on the owning client and only for a non-null reference; Unity's
		/// boolean test also treats an already destroyed object as false.
		/// </summary>
		internal void RemoveCreatedSplat(GameObject createdSplat){
			if(photonView.isMine && createdSplat){
				Destroy(createdSplat);
			}
		}
	[RPC]
	internal void RemoveCreatedSplat2(GameObject createdSplat){
		Destroy(createdSplat.gameObject);
	}
}
