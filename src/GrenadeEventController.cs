using UnityEngine;
using System.Collections;

/// <summary>
/// Paint grenade driven by its own per-frame raycast rather than physics contacts. A hit on another
/// player's collider kills that player or bot; a hit on anything else leaves a splat and removes
/// the grenade.
/// </summary>
public class GrenadeEventController : Photon.MonoBehaviour
{
	
	[SerializeField]
	public GameObject myPlayer;
	
	[SerializeField]
	float maxBlastTime;
	
	[SerializeField]
	float blastTime;
	
	[SerializeField]
	GameObject bombExplosionRangeGO;
	
	private Transform m_firePoint;
	private Color m_color;								// actual color of impact. Optional texture is mixed with this color
	
	[System.NonSerialized] public Vector3 m_actualPos = Vector3.zero;
	[System.NonSerialized] public Vector3 m_virtualPos = Vector3.zero;
	private Vector3 m_preTranslatePos;	        		// the previous position
	
	public GameObject m_particleEffect;
	public GameObject m_impactSoundPrefab;				// surface hit sound effects
	public AudioClip[] bulletSounds;
	public DecalType[] m_splatPrefab;
	public PhotonPlayer m_owner;
	int finalLayerMask;
	
	public int m_ignoreLayer = 8;	// Layer that the bullet should ignore.
	Vector3 tempColor;
	bool forOnce = true;
	private float m_damage = 100f;
	public Transform firePoint
	{
		get { return m_firePoint; }
		set { m_firePoint = value; }
	}
	
	public Color ObjectColor
	{
		get { return m_color; }
		set { m_color = value; }
	}
	
	void Start()
	{
		
		// Every splat material gets the local player's paint colour, with alpha forced to 1.
		tempColor = new Vector3(PlayerStatistics.instance.paintballColor.r, PlayerStatistics.instance.paintballColor.g, PlayerStatistics.instance.paintballColor.b);
		m_color = new Color(tempColor.x, tempColor.y, tempColor.z, 1.0f);
		
		// This writes to the materials the DecalType entries hold. Anything else using those
		// materials changes colour too.
		foreach(DecalType dt in m_splatPrefab)
		{
			dt.i_material.color = m_color;
		}
		
		// Seeds both positions so the first Update casts from a zero-length movement.
		m_actualPos = transform.position;
		m_preTranslatePos = m_actualPos;
		
		// bulletSounds needs at least two clips: [0] plays on spawn and [1] on an obstacle hit.
		audio.clip = bulletSounds[0];
		audio.Play();
	}
	
	IEnumerator BlastGrenade(float dt)
	{
		yield return new WaitForSeconds(dt);
	}
	
	void Update()
	{
		// update collision detection
		m_preTranslatePos = m_actualPos;
		m_actualPos = transform.position;
		
		ResolveCollisions();
	}
	
	/// <summary>
	/// <para>Casts a short ray along the movement since the last frame to check if this grenade hits a player, a bot or an obstacle.</para>
	/// <para>It also draws the splat on the object that was hit.</para>
	/// </summary>
	void ResolveCollisions()
	{
		Vector3 direction = m_actualPos - m_preTranslatePos;
		// The ray starts at the current position and points along the last frame's movement, so it
		// looks ahead by 1 unit rather than back over the path.
		Ray ray = new Ray(m_actualPos, direction);
		
		Debug.DrawRay(ray.origin, ray.direction, Color.white);
		
		//***This area sets that which raycast you'll hit by setting the layer to hide from this script***//
		int mask = 65536;
		// Inverting the single-bit mask lets the cast hit every layer except the one bit set in
		// 65536.
		mask = ~mask;
		RaycastHit hit;
		
		if (Physics.Raycast(ray, out hit, 1.0f, mask))
		{
			if (hit.collider.tag.Equals("Player"))
			{
				// Colliders under the thrower's own root are skipped, so the grenade passes
				// through its thrower.
				if (hit.collider.transform.root.gameObject.Equals(myPlayer)== false)
				{
					if (hit.collider.gameObject.name.Equals("HeadCollider"))
					{
						//Splat effect ony for the player
						PlayerSplat(hit, hit.point, ray.direction, true);
						
						// Only the client that owns the thrower sends the kill RPCs, so each kill
						// is sent once and not by every client simulating this grenade.
						if (myPlayer.GetPhotonView().photonView.isMine)
						{
							if(hit.transform.root.transform.GetComponent<PlayerCategory>().playerType == PlayerCategory.PlayerType.Human)
							{
								PlayerHealthSetup playerHealthSetupScript = hit.transform.root.transform.GetComponent<PlayerHealthSetup>();
								
								if(myPlayer.GetComponent<PlayerCategory>().playerType == PlayerCategory.PlayerType.Human)
								{
									myPlayer.GetPhotonView().photonView.RPC("PlayerHeadShotSound",myPlayer.GetPhotonView().photonView.owner, hit.transform.root.gameObject);
									Debug.Log("HeadShot sound should be played");
								}
								
								// A head hit on a human kills outright through DiePlayer, run on
								// the victim's owner; m_owner is passed as the killer.
								playerHealthSetupScript.photonView.RPC("DiePlayer", playerHealthSetupScript.photonView.owner, m_owner);
							}
							else if(hit.transform.root.transform.GetComponent<PlayerCategory>().playerType == PlayerCategory.PlayerType.Robot)
							{
								BotHealthSetup botHealthSetupScript = hit.transform.root.transform.GetComponent<BotHealthSetup>();
								if(botHealthSetupScript)
								{
									botHealthSetupScript.shooter = myPlayer.gameObject;
									// The shooter is set locally and also sent to the bot's owner,
									// who runs DiePlayer.
									botHealthSetupScript.photonView.RPC("BotShooter", botHealthSetupScript.photonView.owner, myPlayer.gameObject);
									botHealthSetupScript.photonView.RPC("DiePlayer", botHealthSetupScript.photonView.owner,m_owner);	
								}
								if(myPlayer.GetComponent<PlayerCategory>().playerType == PlayerCategory.PlayerType.Human)
								{
									myPlayer.GetPhotonView().photonView.RPC("PlayerHeadShotSound",myPlayer.GetPhotonView().photonView.owner, hit.transform.root.gameObject);
								}
							}
						}
					}
					else
					{
						//Splat effect ony for the player
						PlayerSplat(hit, hit.point, ray.direction, false);
						
						if (myPlayer.GetPhotonView().photonView.isMine)
						{
							if(hit.transform.root.transform.GetComponent<PlayerCategory>().playerType == PlayerCategory.PlayerType.Human)
							{
								PlayerHealthSetup playerHealthSetupScript = hit.transform.root.transform.GetComponent<PlayerHealthSetup>();
								
								if(playerHealthSetupScript)
								{
									playerHealthSetupScript.photonView.RPC("DiePlayer", playerHealthSetupScript.photonView.owner, m_owner);
								}
								
								//Play player's shout sound here
								if(myPlayer.GetComponent<PlayerCategory>().playerType == PlayerCategory.PlayerType.Human)
								{
									myPlayer.GetPhotonView().photonView.RPC("PlayerYeahSound",myPlayer.GetPhotonView().photonView.owner);
								}
							}
							else if(hit.transform.root.transform.GetComponent<PlayerCategory>().playerType == PlayerCategory.PlayerType.Robot)
							{
								BotHealthSetup botHealthSetupScript = hit.transform.root.transform.GetComponent<BotHealthSetup>();
								if(botHealthSetupScript)
								{
									botHealthSetupScript.shooter = myPlayer.gameObject;
									botHealthSetupScript.photonView.RPC("BotShooter", botHealthSetupScript.photonView.owner, myPlayer.gameObject);
									botHealthSetupScript.photonView.RPC("DiePlayer", botHealthSetupScript.photonView.owner, m_owner);
									
									// Only a body hit retargets the bot's AI at the thrower; the
									// head branch does not.
									botHealthSetupScript.gameObject.GetComponent<BotEnemyAIScript>().Target = myPlayer.transform;
									
								}
								//Play player's shout sound here
								if(myPlayer.GetComponent<PlayerCategory>().playerType == PlayerCategory.PlayerType.Human)
								{
									myPlayer.GetPhotonView().photonView.RPC("PlayerYeahSound",myPlayer.GetPhotonView().photonView.owner);
								}
							}
						}
					}
				}
			}
			else
			{
				HadCollision(hit, ray.direction);
			}
		}
	}
	/// <summary>
	/// Places a paint splat decal on the helmet or the body of the player that was hit.
	/// </summary>
	/// <param name="hit">The raycast hit.</param>
	/// <param name="position">The point of impact.</param>
	/// <param name="l_direction">The direction of the grenade.</param>
	/// <param name="isHead">Whether the head was hit.</param>
	void PlayerSplat(RaycastHit hit, Vector3 position, Vector3 l_direction, bool isHead)
	{
		// The integer Random.Range excludes its upper bound, so any entry can be picked. An empty
		// m_splatPrefab throws here.
		DecalType decal = m_splatPrefab[Random.Range(0, m_splatPrefab.Length)];
		
		GameObject skinned;
		
		if(isHead)
		{
			// A head hit searches MaleSoldier/tps_helmet from the root. A body hit searches from
			// the hit collider itself, so that object must own the MaleSoldier child.
			skinned = hit.collider.transform.root.gameObject;
			skinned = skinned.transform.FindChild("MaleSoldier").transform.FindChild("tps_helmet").gameObject;
		}
		else
		{
			skinned = hit.collider.transform.Find("MaleSoldier").transform.Find("tps_body").gameObject;
		}
		
		Mesh mesh = DecalCreator.CreateDecalMesh(decal, position, l_direction,skinned, Vector3.zero);
		
		//Create the actual decal
		GameObject dec = DecalCreator.CreateDynamicSkinnedDecal(mesh, skinned,decal,null);
		if(dec)
		{
			dec.name = "Decal";
		}
		
		// If the victim is a human whose hit object carries a view owned by this client, the decal
		// just made is removed and the grenade lives on. Otherwise the grenade is destroyed.
		if (hit.transform.root.GetComponent<PlayerCategory>().playerType == PlayerCategory.PlayerType.Human && (hit.transform.gameObject) && (hit.transform.gameObject.GetPhotonView()) && hit.transform.gameObject.GetPhotonView().photonView.isMine && dec != null)
		{
			Destroy (dec);
		}
		else
		{
			Destroy(gameObject);
		}
	}
	
	/// <summary>
	/// else, the bullet hits obstacles, so its position (currently "potential impact") changes, and inflicts the obstacle (building or an enemy) with form and bullet hole object
	/// </summary>
	/// <param name="hit">If hit.</param>
	void HadCollision(RaycastHit hit, Vector3 l_direction)
	{
		DecalType decal = m_splatPrefab[Random.Range(0, m_splatPrefab.Length)];
		// A copy with _SourceBumpMap cleared is used so the shared material keeps its bump map.
		Material decalMaterialCopy = (Material)Instantiate (decal.i_material);
		decalMaterialCopy.SetTexture("_SourceBumpMap", null);
		Mesh mesh = DecalCreator.CreateDecalMesh(decal, hit.point, l_direction, hit.collider.gameObject);
		
		//Make dynamic decal
		GameObject dec = DecalCreator.CreateDynamicDecal(mesh, hit.collider.gameObject, decal, decalMaterialCopy);
		
		
		GameObject particle = (GameObject)Instantiate(m_particleEffect, hit.point, Quaternion.AngleAxis(0f, hit.normal));
		// The instantiate rotation is a no-op; up is aligned to the surface normal here.
		particle.transform.up = hit.normal;
		particle.transform.position = hit.point;
		// The children are detached first so they outlive the Destroy of their parent below.
		particle.transform.DetachChildren();
		
		audio.PlayOneShot(bulletSounds[1]);
		
		Destroy(particle.gameObject);
		
		Destroy(gameObject);
	}
	
	/// <summary>
	/// 
	/// Extra: Not used. A sound portion instantiating when hit. 
	/// </summary>
	/// <param name="hit">If hit.</param>
	void DoOnHit(RaycastHit hit, Vector3 position, Vector3 l_direction)
	{
		
		
		//If an impact sound has been specified for the surface we hit, play it
		Debug.Log("Sound should play");
		if(m_impactSoundPrefab != null)
		{
			DecalType decal = m_splatPrefab[Random.Range(0, m_splatPrefab.Length-1)];
			Object.Instantiate(m_impactSoundPrefab, position, Quaternion.identity);
		}
		
	}
	
	public bool ShowBlastEffect()
	{
		bool blastFlash = false;
		// Returns true if any child skinned renderer is visible to some camera.
		SkinnedMeshRenderer[] skinnedRenderers = gameObject.GetComponentsInChildren<SkinnedMeshRenderer>();
		
		foreach(SkinnedMeshRenderer childSkinnedRenderer in skinnedRenderers)
		{
			if(childSkinnedRenderer.isVisible)
			{
				blastFlash = true;
			}
			
		}
		if(blastFlash)
			return true;
		
		return false;
	}
	
}
