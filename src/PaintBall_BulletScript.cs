/*
 * Moves a spawned paintball forward each frame, casts a short ray ahead and handles whatever it
 * hits. On another player's collider it paints a skinned decal on the helmet or body. On the
 * client that owns the shooter's view, it also awards points and sends damage or kill RPCs to the
 * victim's owner. Anything else gets a world decal, particles and a sound. Update does nothing
 * until Launch_Bullet is called, and Start takes the colours from PlayerStatistics.instance.
 */
using UnityEngine;

public class PaintBall_BulletScript : Photon.MonoBehaviour
{
    /// <summary>
    /// The shooter's root object. Hits on colliders under this root are ignored, and its photon
    /// view decides which client scores a hit.
    /// </summary>
    [System.NonSerialized]
    public GameObject myPlayer;
    [System.NonSerialized]
    public bool shotByBot;
    Vector3 m_preTranslatePos;
    [System.NonSerialized]
    public Vector3 m_actualPos = Vector3.zero;
    [System.NonSerialized]
    public Vector3 m_velocity = Vector3.zero;
    [System.NonSerialized]
    public bool followTarget;
    [System.NonSerialized]
    public Vector3 targetPos;
    float m_gravityAccel = 0.15f;
    /// <summary>
    /// Units per second; at 60 frames per second the ball moves about 100/60 ≈ 1.67 units per
    /// frame.
    /// </summary>
    float bulletMoveSpeed = 100.0f;
    public AudioClip[] bulletSounds;
    public DecalType[] m_splatPrefab;
    public Material[] particleMaterials;
    public GameObject m_impactSoundPrefab;
    public GameObject m_shotSoundPrefab;
    public GameObject m_particleEffect;
    /// <summary>
    /// The Photon player who fired; it is passed to the points and hit RPCs as the shooter.
    /// </summary>
    public PhotonPlayer m_owner;

    Ray ray = new Ray();
    RaycastHit rayHit;
    /// <summary>
    /// Set by Launch_Bullet; until then Update neither moves the ball nor checks for hits.
    /// </summary>
    bool launchBullet;

    Quaternion bulletDirection;
    Vector3 tempColor;
    Color m_color;
    int finalLayerMask;

    void Awake()
    {

    }
    void Start()
    {
        // Alpha is forced to 1 whatever the stored colour holds.
        tempColor = new Vector3(PlayerStatistics.instance.paintballColor.r, PlayerStatistics.instance.paintballColor.g, PlayerStatistics.instance.paintballColor.b);
        m_color = new Color(tempColor.x, tempColor.y, tempColor.z, 1.0f);
        transform.FindChild("Sphere").renderer.material.color = m_color;
        // Needs at least two entries in particleMaterials, and children named "Particle System_1"
        // and "Particle System_2" under the particle effect.
        particleMaterials[0].color = m_color;
        particleMaterials[1].color = m_color;
        m_particleEffect.transform.FindChild("Particle System_1").renderer.material = particleMaterials[0];
        m_particleEffect.transform.FindChild("Particle System_2").renderer.material = particleMaterials[1];
        foreach (DecalType item in m_splatPrefab)
        {
            item.i_material.color = m_color;
        }
        audio.clip = bulletSounds[0];
        audio.Play();
        // Bits 3 and 15 are set and the mask is then inverted, so the raycast hits every layer
        // except 3 and 15.
        int notLayer = (1 << 15);
        int notLayer2 = (1 << 3);
        finalLayerMask = notLayer | notLayer2;
        finalLayerMask = ~finalLayerMask;
    }

    void Update()
    {
        if (launchBullet)
        {
            // The ray starts from the position before this frame's move, so it covers the stretch
            // the ball is about to cross.
            ray.origin = transform.position;
            ray.direction = transform.forward;
            Debug.DrawRay(ray.origin, ray.direction * 2.0f, Color.green);
            transform.Translate(new Vector3(0, 0, 1) * bulletMoveSpeed * Time.deltaTime);
            Invoke("DestroyBullet", 4.0f);
            // Random.Range(0, 10) returns 0 to 9 and values 4 to 9 pass, so a bot's ball checks
            // for hits on about 6 of every 10 frames.
            if(shotByBot){
				if (Random.Range(0, 10) > 3)
                {
                    DetectBulletHit();
                }
            }else{
            	DetectBulletHit();
            }
        }
    }
    void DetectBulletHit()
    {
        // transform.forward has length 1, so the ray reaches 4 units ahead, more than the roughly
        // 1.67 units moved per frame at 60 fps.
        if (Physics.Raycast(ray, out rayHit, Vector3.Magnitude(transform.forward) * 4.0f, finalLayerMask))
        {
            if (rayHit.collider.tag.Equals("Player"))
            {
                // Skips colliders in the shooter's own hierarchy.
                if (!rayHit.collider.transform.root.gameObject.Equals(myPlayer))
                {
                    if (rayHit.collider.gameObject.name.Equals("HeadCollider"))
                    {
						// The ball exists on every client, but only the one that owns the
						// shooter's view awards points and sends RPCs.
						if(myPlayer.GetPhotonView().photonView.isMine)
						{
							// A head shot is worth 20 points.
							PlayerManager.SetPointToTween(m_owner, 20);
	                        // A human victim in god mode takes no damage, but the points above are
	                        // still awarded.
	                        if (rayHit.transform.root.transform.GetComponent<PlayerCategory>().playerType == PlayerCategory.PlayerType.Human &&
	                            !PlayerManager.GetPlayerGodMode(rayHit.transform.root.gameObject.GetPhotonView().photonView.owner))
	                        {
	                            PlayerHealthSetup human = rayHit.transform.root.transform.GetComponent<PlayerHealthSetup>();
	                            if (myPlayer.GetComponent<PlayerCategory>().playerType == PlayerCategory.PlayerType.Human)
	                            {
	                                myPlayer.GetPhotonView().photonView.RPC("PlayerHeadShotSound", myPlayer.GetPhotonView().photonView.owner, rayHit.transform.root.gameObject);
	                                rayHit.transform.root.transform.GetComponent<PlayerHealthSetup>().shooter = myPlayer.gameObject;
	                            }
	                            // Sent only to the client that owns the victim.
	                            human.photonView.RPC("KillHeadShotPlayer", human.photonView.owner, m_owner);
	                        }
	                        else if (rayHit.transform.root.transform.GetComponent<PlayerCategory>().playerType == PlayerCategory.PlayerType.Robot)
	                        {
	                            BotHealthSetup bot = rayHit.transform.root.transform.GetComponent<BotHealthSetup>();
	                            if (bot)
	                            {
	                                bot.shooter = myPlayer.gameObject;
	                                // Both RPCs go to the client that owns the bot; a Human
	                                // shooter also hears the head-shot sound.
	                                bot.photonView.RPC("BotShooter", bot.photonView.owner, myPlayer.gameObject);
	                                bot.photonView.RPC("KillHeadShotPlayer", bot.photonView.owner, m_owner);
	
	                            }
	                            if (myPlayer.GetComponent<PlayerCategory>().playerType == PlayerCategory.PlayerType.Human)
	                            {
	                                myPlayer.GetPhotonView().photonView.RPC("PlayerHeadShotSound", myPlayer.GetPhotonView().photonView.owner, rayHit.transform.root.gameObject);
	                            }
	
	
	                        }
						}
                        // The splat runs on every client, after the scoring above.
                        PlayerSplat(rayHit, rayHit.point, ray.direction, true);

                    }
                    else
                    {
                        // Destroy inside PlayerSplat takes effect at the end of the frame, so the
                        // scoring below still runs.
                        PlayerSplat(rayHit, rayHit.point, ray.direction, false);
						if(myPlayer.GetPhotonView().photonView.isMine)
						{
							// A body hit is worth 10 points.
							PlayerManager.SetPointToTween(m_owner, 10);
							
	                        if (rayHit.transform.root.transform.GetComponent<PlayerCategory>().playerType == PlayerCategory.PlayerType.Human &&
	                            !PlayerManager.GetPlayerGodMode(rayHit.transform.root.gameObject.GetPhotonView().photonView.owner))
	                        {
	                            PlayerHealthSetup human = rayHit.transform.root.transform.GetComponent<PlayerHealthSetup>();
	                            rayHit.transform.root.transform.GetComponent<PlayerHealthSetup>().shooter = myPlayer;
	                            if (human)
	                            {
	                                human.photonView.RPC("RecordHit", human.photonView.owner, m_owner);
	                            }
	                            if (myPlayer.GetComponent<PlayerCategory>().playerType == PlayerCategory.PlayerType.Human)
	                            {
	                                myPlayer.GetPhotonView().photonView.RPC("PlayerYeahSound", myPlayer.GetPhotonView().photonView.owner);
	                            }
	                        }
	                        else if (rayHit.transform.root.transform.GetComponent<PlayerCategory>().playerType == PlayerCategory.PlayerType.Robot)
	                        {
	                            BotHealthSetup bot = rayHit.transform.root.transform.GetComponent<BotHealthSetup>();
	                            if (bot)
	                            {
	                                bot.shooter = myPlayer.gameObject;
	                                bot.photonView.RPC("BotShooter", bot.photonView.owner, myPlayer.gameObject);
	                                bot.photonView.RPC("RecordHit", bot.photonView.owner, m_owner);
	                                // The bot is turned to face the shooter.
	                                bot.GetComponent<BotEnemyAIScript>().Target = myPlayer.transform;
	                            }
	                            if (myPlayer.GetComponent<PlayerCategory>().playerType == PlayerCategory.PlayerType.Human)
	                            {
	                                myPlayer.GetPhotonView().photonView.RPC("PlayerYeahSound", myPlayer.GetPhotonView().photonView.owner);
	                            }
	
	                        }
						}

                        // On the master client, apart from the isMine check, a bot that is hit
                        // targets the shooter, and the shooter is added to the static targets
                        // list.
                        if (PhotonNetwork.isMasterClient)
                        {
                            if (rayHit.transform.root.transform.GetComponent<PlayerCategory>().playerType == PlayerCategory.PlayerType.Robot)
                            {
                                BotHealthSetup bot = rayHit.transform.root.transform.GetComponent<BotHealthSetup>();
                                bot.GetComponent<BotEnemyAIScript>().Target = myPlayer.transform;
                                BotEnemyAIScript.targets.Add(myPlayer.gameObject);
                            }

                        }
                    }
                    
                }
            }
            else
            {
                // Destroy takes effect at the end of the frame, so HadCollision still runs on this
                // object.
                Destroy(gameObject);
                HadCollision(rayHit, ray.direction);
            }
        }
    }
    /// <summary>
    /// Called right after Instantiate; Update starts moving the ball from the next frame.
    /// </summary>
    internal void Launch_Bullet(Quaternion bullet_direction)
    {
        launchBullet = true;
        bulletDirection = bullet_direction;

    }



    /// <summary>
    /// Target of the delayed Invoke that Update schedules.
    /// </summary>
    void DestroyBullet()
    {
        Destroy(gameObject);
    }
    /// <summary>
    /// Spawns the impact sound prefab at the given point when one is assigned.
    /// </summary>
    void DoOnHit(RaycastHit hit, Vector3 position, Vector3 l_direction)
    {
        Debug.Log("Sound should play");
        if (m_impactSoundPrefab != null)
        {
            DecalType splatType = m_splatPrefab[Random.Range(0, m_splatPrefab.Length - 1)];
            Instantiate(m_impactSoundPrefab, position, Quaternion.identity);
        }
    }
    void HadCollision(RaycastHit hit, Vector3 l_direction)
    {
        // The int overload of Random.Range excludes its upper bound, so any decal type can be
        // chosen.
        DecalType currentObject = m_splatPrefab[Random.Range(0, m_splatPrefab.Length)];
        // Changes a copy of the material, so clearing its bump texture leaves the shared material
        // untouched.
        Material thisMat = Instantiate(currentObject.i_material) as Material;
        thisMat.SetTexture("_SourceBumpMap", null);
        Mesh newDecal = DecalCreator.CreateDecalMesh(currentObject, hit.point, l_direction, hit.collider.gameObject);
        GameObject decalObject = DecalCreator.CreateDynamicDecal(newDecal, hit.collider.gameObject, currentObject, thisMat);
        // Places the effect at the hit point, with its up axis along the surface normal.
        GameObject particleObj = (GameObject)Instantiate(m_particleEffect, hit.point, Quaternion.AngleAxis(0, hit.normal));
        particleObj.transform.up = hit.normal;
        particleObj.transform.position = hit.point;
        // Detached children stay in the scene when the effect's root is destroyed two lines below.
        particleObj.transform.DetachChildren();
        audio.PlayOneShot(bulletSounds[1]);
        Destroy(particleObj.gameObject);
        Destroy(gameObject);
    }
    /// <summary>
    /// Picks the helmet or body mesh and wraps a skinned decal around it, so the splat moves with
    /// the animated model.
    /// </summary>
    void PlayerSplat(RaycastHit hit, Vector3 position, Vector3 l_direction, bool isHead)
    {
        DecalType currentObject = m_splatPrefab[Random.Range(0, m_splatPrefab.Length)];
        GameObject playerObject;
        if (isHead)
        {
            playerObject = hit.collider.transform.root.gameObject;
            // The hit root must have a MaleSoldier/tps_helmet child.
            playerObject = playerObject.transform.FindChild("MaleSoldier").transform.FindChild("tps_helmet").gameObject;
        }
        else
        {
            // The body path is looked up from the hit collider's transform, not from the root.
            playerObject = hit.collider.transform.Find("MaleSoldier").transform.Find("tps_body").gameObject;
        }
        Mesh newDecal = DecalCreator.CreateDecalMesh(currentObject, position, l_direction, playerObject, Vector3.zero);
        GameObject decalObject = DecalCreator.CreateDynamicSkinnedDecal(newDecal, playerObject, currentObject, null);
        if (decalObject)
        {
            decalObject.name = "Decal";
        }
        if (hit.transform.root.GetComponent<PlayerCategory>().playerType == PlayerCategory.PlayerType.Human)
        {

            // On the client that owns the human who was hit, the decal is removed,
            // MovementAnimationSetup is told, and the method returns before the ball is destroyed.
            if (hit.transform.gameObject &&
            hit.transform.gameObject.GetPhotonView() &&
            hit.transform.gameObject.GetPhotonView().photonView.isMine
           && decalObject != null)
            {
                Destroy(decalObject);
                hit.transform.root.gameObject.GetComponent<MovementAnimationSetup>().RemoveCreatedSplat(decalObject);
                return;
            }
        }

        // In every other case the ball is destroyed here.
        Destroy(gameObject);
    }
}
