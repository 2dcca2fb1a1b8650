/*
 * Handles a thrown grenade: ApplyForce and ApplyTorque launch it, and only its first collision
 * does any work. That hit plays the release sound unless a Player-tagged object was struck, slows
 * the body and schedules its removal after 12 seconds. It also sends a flash effect to each player
 * whose camera has it in view.
 */
using UnityEngine;

public class SmokeGrenadeEventController : Photon.MonoBehaviour
{
	
	[SerializeField]
	public GameObject myPlayer;
	
	private Transform m_firePoint;
	
	[System.NonSerialized] public Vector3 m_actualPos = Vector3.zero;
	[System.NonSerialized] public Vector3 m_virtualPos = Vector3.zero;
	
	public GameObject m_particleEffect;
	public GameObject m_impactSoundPrefab;				// surface hit sound effects
	
	[SerializeField]
	private AudioClip smokeReleaseSound;
	GameObject temp;
	bool forOnce = true;
	
	public Transform firePoint
	{
		get { return m_firePoint; }
		set { m_firePoint = value; }
	}
	
	void Start()
	{
	}
	
	public void ApplyForce(Vector3 speed)
	{
		this.rigidbody.AddForce (speed, ForceMode.Impulse);
	}
	
	public void ApplyTorque (float rpm)
	{
		// Vector3.forward here is the world axis, since AddTorque works in world space.
		this.rigidbody.AddTorque (Vector3.forward * rpm);
	}
	
	void OnCollisionEnter(Collision info)
	{
		if(forOnce == true)
		{
			//Play the smoke release sound!
			if(info.gameObject.tag != "Player")
			{
				audio.PlayOneShot(smokeReleaseSound);
			}
			gameObject.rigidbody.drag = 0.5f;
			gameObject.rigidbody.angularDrag = 0.5f;
			Object.Destroy(gameObject, 12f);
			forOnce = false;
			
			MovementAnimationSetup[] playerArray = Object.FindObjectsOfType<MovementAnimationSetup>();
			foreach(MovementAnimationSetup player in playerArray)
			{
				Vector3 screenPoint = player.transform.FindChild("FPSCamera").camera.WorldToViewportPoint (transform.position);
				// In view means viewport x and y strictly between 0 and 1 and z above 0, that is
				// in front of the camera; objects in between are not tested.
				if(screenPoint.x > 0.0f && screenPoint.x < 1.0f && screenPoint.y > 0.0f && screenPoint.y < 1.0f && screenPoint.z > 0.0f)
				{
					//Implement the black screen filter on the player who sees the grenade
					player.GetComponent<PlayerHealthSetup>().ImplementFlashBangEffect(transform.position);
				}
			}
		}
	}
	
	[RPC]
	void GenerateSmokeOnNetwork(Vector3 position)
	{
		GameObject particle = (GameObject)Instantiate(m_particleEffect, position, Quaternion.identity);
	}
}
