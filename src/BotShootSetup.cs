/*
 * Drives a bot's weapon fire from its Update loop and sends each shot to every client over Photon.
 * A delayed setup finds the soldier model, the movement component and the muzzle points. After
 * that, Update checks the BotShoot flag each frame and spends ammo at a rate that depends on the
 * movement component's GunIndex. It also writes an animation code back to that component. Each
 * shot is an RPC to all clients, and each client spawns its own paintball in LaunchBulletOnNetwork
 * and marks it with the sending player.
 */
using UnityEngine;

public class BotShootSetup : Photon.MonoBehaviour
{
    bool botShoot;
    /// <summary>
    /// Level time, in seconds since level load, before which the next shot may not fire. It starts
    /// at zero, so the first shot goes out at once.
    /// </summary>
    float playerShootTime;
    /// <summary>
    /// Set to 0.3 or 0.15 before each use, so this starting value never sets a delay.
    /// </summary>
    float playerShootInterval = 1.5f;
    Animation tpsAnimation;
	public int pistolBullets = 30;			// default pistol bullets
	public int rifleBullets = 200;			// default rifle bullets
	
    public GameObject paintBallPrefab_Remote;
    private BotEnemyMovementSetup botEnemeyMovementSetup;
    private Transform pistol_Bullet_SpawnPointTPS;
    private Transform rifle_Bullet_SpawnPointTPS;
    private GameObject launchedBullet_Remote;
    GameObject maleSoldier;
    void Start()
    {
        // Until this delayed call runs, the movement reference is null and the guard in Update
        // skips all firing.
        Invoke("InitializeVariables", 0.1f);
    }
    void InitializeVariables()
    {
        maleSoldier = transform.FindChild("MaleSoldier").gameObject;
        botEnemeyMovementSetup = GetComponent<BotEnemyMovementSetup>();
        pistol_Bullet_SpawnPointTPS = transform.Find("MaleSoldier/Bip01/Bip01 Pelvis/Bip01 Spine/Bip01 Spine1/Bip01 Spine2/Bip01 Spine3/Bip01 Neck/Bip01 R Clavicle/Bip01 R UpperArm/Bip01 R Forearm/Bip01 R Hand/TPSGuns/1Pistol/BulletSpawnPoint");
        rifle_Bullet_SpawnPointTPS = transform.Find("MaleSoldier/Bip01/Bip01 Pelvis/Bip01 Spine/Bip01 Spine1/Bip01 Spine2/Bip01 Spine3/Bip01 Neck/Bip01 R Clavicle/Bip01 R UpperArm/Bip01 R Forearm/Bip01 R Hand/TPSGuns/2Pistol/BulletSpawnPoint");

         tpsAnimation = maleSoldier.animation;

    }

    void Update()
    {
        {
			if (botShoot && botEnemeyMovementSetup)
            {
                if (botEnemeyMovementSetup.GunIndex == 1)
                {
                    // If the reload clip is playing while rounds remain, neither branch runs and
                    // the bot holds fire until the clip ends.
                    if (pistolBullets > 0 && !tpsAnimation.IsPlaying("pistol_reload"))
                    {
                        if (Time.timeSinceLevelLoad > playerShootTime)
                        {
                            // With 0.3 s between pistol shots, a full clip of 30 lasts about 30 ×
                            // 0.3 = 9 seconds of continuous fire.
                            playerShootInterval = 0.3f;
                            botEnemeyMovementSetup.AnimWithGunIndex = 3;
                            pistolBullets--;
                            photonView.RPC("LaunchBulletOnNetwork", PhotonTargets.All, pistol_Bullet_SpawnPointTPS.position, Quaternion.LookRotation(transform.forward), false, Vector3.zero);
                            playerShootTime = Time.timeSinceLevelLoad + playerShootInterval;
                        }
                    }
                    else if (pistolBullets <= 0)
                    {
                        // An empty clip sets the reload animation code and refills at once; the
                        // IsPlaying check above then holds fire while "pistol_reload" plays.
                        botEnemeyMovementSetup.AnimWithGunIndex = 7;
                        pistolBullets = 30;
                    }
                }
                else if (botEnemeyMovementSetup.GunIndex == 2)
                {
                    if (rifleBullets > 0 && !tpsAnimation.IsPlaying("rifle_reload"))
                    {
                        if (Time.timeSinceLevelLoad > playerShootTime)
                        {
                            // 200 rifle rounds at 0.15 s each give about 30 seconds of fire before
                            // a reload.
                            playerShootInterval = 0.15f;
                            botEnemeyMovementSetup.AnimWithGunIndex = 4;
                            rifleBullets--;
                            photonView.RPC("LaunchBulletOnNetwork", PhotonTargets.All, pistol_Bullet_SpawnPointTPS.position, Quaternion.LookRotation(transform.forward), false, Vector3.zero);
                            playerShootTime = Time.timeSinceLevelLoad + playerShootInterval;
                        }
                    }
                    else if (rifleBullets <= 0)
                    {
                        botEnemeyMovementSetup.AnimWithGunIndex = 8;
                        rifleBullets = 200;
                    }
                }
            }
            else
            {
                if (botEnemeyMovementSetup)
                {
                    // Runs when the bot is not shooting; the inner check covers the time before
                    // the delayed setup has run.
                    botEnemeyMovementSetup.AnimWithGunIndex = 100;
                }
            }

        }

    }

    /// <summary>
    /// Runs on every client, because the caller targets PhotonTargets.All; info.sender identifies
    /// the firing client and becomes the bullet's owner for scoring.
    /// </summary>
    [RPC]
    void LaunchBulletOnNetwork(Vector3 bulletSpawnPoint, Quaternion bulletDirection, bool followTarget, Vector3 targetPos, PhotonMessageInfo info)
    {
        launchedBullet_Remote = Instantiate(paintBallPrefab_Remote, bulletSpawnPoint, bulletDirection) as GameObject;
        launchedBullet_Remote.GetComponent<PaintBall_BulletScript>().Launch_Bullet(bulletDirection);
        launchedBullet_Remote.GetComponent<PaintBall_BulletScript>().myPlayer = gameObject;
		launchedBullet_Remote.GetComponent<PaintBall_BulletScript>().m_owner = info.sender;
        // Marks the bullet so that its hit check runs only on a random share of frames.
        launchedBullet_Remote.GetComponent<PaintBall_BulletScript>().shotByBot = true;
        
    }

    /// <summary>
    /// Set from outside this class; Update reads it every frame to decide between firing and the
    /// idle animation code.
    /// </summary>
    public bool BotShoot
    {
        get { return botShoot; }
        set { botShoot = value; }
    }
}
