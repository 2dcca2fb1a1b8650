/*
 * Drives a networked bot by choosing a target from a static list shared by all bots and players,
 * then, each frame, either chasing it on the nav mesh or standing still, facing it and letting
 * BotShootSetup fire. SwitchTarget prefers the nearest eligible target more than 3 units away,
 * skipping this bot and humans in god mode, and assigning Target blocks further retargeting for a
 * while. Update restarts SwitchTarget when the target is gone, in god mode, or closer than 5
 * units. A raycast from 2 units above the bot decides whether it shoots or chases next frame.
 * ChasePlayer sets speed by distance band and sets the animation state from the agent's velocity.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BotEnemyAIScript : Photon.MonoBehaviour
{
    //---Bot Name---
    [SerializeField]
    TextAsset botsNamesFile;

	private NavMeshAgent  navMeshAgent;
	private Transform target;
    public float targetDistance;
	/// <summary>
	/// Awake overwrites these three with new random limits; together they define the distance bands
	/// that ChasePlayer uses to pick a speed.
	/// </summary>
	private int  farRunLimit = Random.Range(22, 40);
	private int  nearFocusLimit = Random.Range(10,25);
	private int nearStopLimit = Random.Range(2,10);

	private BotEnemyMovementSetup botEnemyMovementSetup;

    //This List for store all bots and players gameobject for choose the target
    public static List<GameObject> targets;

    /// <summary>
    /// Agent speed sampled in ChasePlayer before the new destination is set, then mapped to the
    /// idle, walk or run state.
    /// </summary>
    public float bot_Velocity;

	protected Animation tpsAnimation;
    BotShootSetup botShootScript;

	/// <summary>
	/// When true, Update stands and shoots instead of chasing; the raycast at the end of Update and
	/// the god-mode check set it.
	/// </summary>
	bool botShoot = true;
	/// <summary>
	/// Gate for SwitchTarget: LockTarget clears it, and ReleaseTargetLock sets it again, as does
	/// ChasePlayer when the target is more than 15 units away.
	/// </summary>
	bool canChangeTarget = true;

	/// <summary>
	/// Assigning a target always starts a new retarget lock, so every path that sets Target also
	/// delays the next change.
	/// </summary>
	public Transform Target 
	{
		get{ return target;}
		set{ target = value; LockTarget(); }
	}

	/// <summary>
	/// Random.Range with int bounds excludes the maximum, so the lock lasts 15 to 19 whole seconds.
	/// </summary>
	void LockTarget()
	{
		canChangeTarget = false;
		Invoke("ReleaseTargetLock", Random.Range(15, 20));
	}

	void ReleaseTargetLock()
	{
		canChangeTarget = true;
	}

    Ray ray;
    RaycastHit rayHit;
    Transform targetHead;
    public Transform rifle_Bullet_SpawnPointTPS;

    void Awake()
    {
        navMeshAgent = GetComponent<NavMeshAgent>();
        botEnemyMovementSetup = GetComponent<BotEnemyMovementSetup>();

        // The list is static and outlives individual bots, so destroyed entries from earlier bots,
        // which compare equal to null, are purged here.
        if (targets == null) targets = new List<GameObject>();
        targets.RemoveAll(t => t == null);

        //-------------If don't assign any value by this script-Value assign it---------------------
        farRunLimit = Random.Range(25, 30);
        nearFocusLimit = Random.Range(10, 25);
        nearStopLimit = Random.Range(5, 10);

        botShoot = true;

        botShootScript = GetComponent<BotShootSetup>();

        transform.position = Respawn.GetSafeRespawnPoint(GetComponent<PlayerCategory>());

        Invoke("SwitchTarget", Random.Range(3, 7));
    }

    void OnDestroy(){
        // Only the master client lowers the room's bot count, so each destroyed bot decrements it
        // once rather than once per client.
        if (PhotonNetwork.isMasterClient)
            RoomManager.Set_FakeRoomBotCount(RoomManager.Get_FakeRoomBotCount(PhotonNetwork.room) - 1);
    }
    void Start()
    {
        // Registered in Start so other bots can pick this one as a target.
        targets.Add(gameObject);

        Invoke("Initialization", 0.2f);

        BotManager.PreparePlayer(gameObject.name);

        // Buffered, so players who join later also receive the bot's name.
        photonView.RPC("RenameBot", PhotonTargets.AllBuffered, gameObject.name);
        BotManager.BotResetKillCount(name);
        BotManager.BotResetDeathCount(name);
        BotManager.BotResetPlayerPoints(name);
    }

    [RPC]
    internal void RenameBot(string botName)
    {
        name = botName;
    }

    /// <summary>
    /// Finds the bullet spawn point by a fixed bone path; if the hierarchy differs, Find returns
    /// null and Update's aiming guard skips it.
    /// </summary>
    void Initialization(){
        rifle_Bullet_SpawnPointTPS = transform.Find("MaleSoldier/Bip01/Bip01 Pelvis/Bip01 Spine/Bip01 Spine1/Bip01 Spine2/"
                                    + "Bip01 Spine3/Bip01 Neck/Bip01 R Clavicle/Bip01 R UpperArm/Bip01 R Forearm/Bip01 R Hand/TPSGuns/"
                                    + "2Rifle/BulletSpawnPoint");
    }
    #region Target Counter Part's

    public int totalTargets;
    //Find closest target code here
    internal IEnumerator SwitchTarget()
    {

        // While locked, the coroutine ends at once without rescheduling, and Update starts it
        // again later.
        if (canChangeTarget)
        {
            //Select one target randomly.
            GameObject nearestTarget = targets[Random.Range(0, targets.Count)].gameObject;
            //Initial distance to a high value to test against.
            float minimumDistance = 1000;
            // The random starting pick is the fallback, so if no entry lies between 3 and 1000
            // units away the target stays a random entry, possibly this bot.
            foreach (GameObject _target in targets)
            {
                if (_target != null)
                {
                    if (!_target.gameObject.Equals(this.gameObject))
                    {
                        if (_target.GetComponent<PlayerCategory>().playerType == PlayerCategory.PlayerType.Human 
							&& PlayerManager.GetPlayerGodMode(_target.gameObject.GetPhotonView().owner))
							{
								continue;
							}
						//Have to setup ignore distance for target. Because bot can't target very close bots.
                        if (Vector3.Distance(this.transform.position, _target.transform.position) < minimumDistance
							&& Vector3.Distance(this.transform.position, _target.transform.position) > 3f)
                        {
                            // Example: with candidates at 2, 8 and 12 units, 2 is skipped by the
                            // 3-unit floor, 8 becomes the target, and 12 fails the minimum test.
                            nearestTarget = _target;
                            minimumDistance = Vector3.Distance(this.transform.position, _target.transform.position);
                        }
                    }
                }
            }

			//Setup the new target.
            Target = nearestTarget.transform;
			// The 15–19 second lock set by Target has expired before this 25-second wait ends, so
			// the rescheduled run can choose again.
			yield return new WaitForSeconds (25f);
			StartCoroutine ("SwitchTarget");
        }
    }


    #endregion

	void Update()
	{
		// Exposes the current list size, for example in the inspector.
		totalTargets = targets.Count;

        if (target == null)
        {
			StartCoroutine ("SwitchTarget");
        }
        
		if (target)
		{
			// A human in god mode cannot be shot, so shooting stops and a new target is sought.
			if (target.GetComponent<PlayerCategory> ().playerType == PlayerCategory.PlayerType.Human && PlayerManager.GetPlayerGodMode (target.gameObject.GetPhotonView ().owner)) {
				botShoot = false;
				StartCoroutine ("SwitchTarget");
			}
			if (Vector3.Distance (this.transform.position, target.position) < 5f) {
				StartCoroutine ("SwitchTarget");
			}
			// No clear shot, so the bot runs toward the target and BotShootSetup is told not to
			// fire.
			if (!botShoot && botShootScript)
			{
				ChasePlayer();
				botShootScript.BotShoot = false;
			}
			else if (botShoot &&  botShootScript)
			{
				botShoot = true;
				botShootScript.BotShoot = true;
				// While shooting the agent halts, and the bot turns only around its vertical axis
				// because the look point uses its own height.
				navMeshAgent.Stop();
				botEnemyMovementSetup.tpsPlayerState = BotEnemyMovementSetup.PlayerState.idle;
				if (target)
					transform.LookAt (new Vector3 (target.position.x, transform.position.y, target.position.z));
				if (targetHead && botShootScript && rifle_Bullet_SpawnPointTPS)
					rifle_Bullet_SpawnPointTPS.transform.LookAt (targetHead.transform);
			}

            //---------------For only Shoot the targets by bot---------------
            Vector3 fwd = target.position - transform.position;
            // The ray starts 2 units above the bot's position.
            ray.origin = new Vector3(this.transform.position.x, this.transform.position.y + 2, this.transform.position.z);
            // The direction runs from the raised origin, so the ray aims at the target's pivot
            // from head height.
            ray.direction = target.position - ray.origin;

            // Clear line to the target and under 20 units means shoot, and any other hit means
            // chase; if the ray hits nothing, botShoot keeps its previous value.
            if (Physics.Raycast(ray, out rayHit))
            {
                if (rayHit.collider.gameObject.Equals(target.gameObject) && fwd.magnitude < 20f)
                {
                    botShoot = true;
                }
                else
                {
                    botShoot = false;
                }
            }
            //---------------------------------------------------------------

		}
	}

	internal void ChasePlayer()
	{
		if(navMeshAgent.enabled)
		{
			bot_Velocity = navMeshAgent.velocity.magnitude;
			navMeshAgent.SetDestination (target.position);

            targetDistance = Vector3.Distance(this.transform.position, target.position);

            // Example with farRunLimit 28, nearFocusLimit 20 and nearStopLimit 6, using integer
            // division: at 30 units speed is 10–18, at 25 it is 7–9, at 12 it is 5–6, and at 6 it
            // is 2–4; at 4 no band matches, so the speed stays unchanged.
            if (targetDistance >= farRunLimit) {
				navMeshAgent.speed = Random.Range(10, 19);
			} else if (targetDistance > nearFocusLimit && targetDistance < farRunLimit) {
				navMeshAgent.speed = Random.Range(7, 10);
			} else if (targetDistance > nearFocusLimit / 2 && targetDistance <= farRunLimit / 2) {
				navMeshAgent.speed = Random.Range(5, 7);
			} else if (targetDistance > nearFocusLimit / 4 && targetDistance <= farRunLimit / 4) {
				navMeshAgent.speed = Random.Range(2, 5);
			} else if (targetDistance > nearStopLimit && targetDistance <= nearFocusLimit / 4) {
				navMeshAgent.speed = 0f;
			} else if (targetDistance < 2) {
				StartCoroutine ("SwitchTarget");
			} 
			// A velocity of exactly 0 matches no branch, so the previous animation state remains.
			if (bot_Velocity > 0 && bot_Velocity <= 1) {
				botEnemyMovementSetup.tpsPlayerState = BotEnemyMovementSetup.PlayerState.idle;
			} else if (bot_Velocity > 1 && bot_Velocity <= 6) {
				botEnemyMovementSetup.tpsPlayerState = BotEnemyMovementSetup.PlayerState.walkFor;
			} else if (bot_Velocity > 6) {
				botEnemyMovementSetup.tpsPlayerState = BotEnemyMovementSetup.PlayerState.runFor;
			} 
		}
        // A target that has drifted beyond 15 units releases the lock early so a nearer one can be
        // chosen.
        if (Vector3.Distance(this.transform.position, target.transform.position) > 15f)
        {
            canChangeTarget = true;
        }
	}
}
