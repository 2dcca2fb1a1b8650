/*
 * Marks a character body part as a hit target, holding its damage zone, head flag and damage
 * multiplier, and reports the player who owns the first PhotonView found under its root.
 */
using UnityEngine;

public class chararacterHitReceiver : MonoBehaviour {
	
	[SerializeField]
	private DamageZoneNew m_damageZone;

	[SerializeField]
	private bool isHead;

	private PhotonView m_photonView;

	[SerializeField]
	private float m_damageModifier = 1.0f;

	public PhotonPlayer owner
	{
		// Returns null until Start has found a PhotonView.
		get { return this.m_photonView != null ? this.m_photonView.owner : null; }
	}

	public float damageModifier
	{
		get { return this.m_damageModifier; }
		set { this.m_damageModifier = value; }
	}

	public DamageZoneNew damageZone
	{
		get { return this.m_damageZone; }
		set { this.m_damageZone = value; }
	}

	public void Start()
	{
		this.m_photonView = transform.root.GetComponentInChildren<PhotonView>();
	}
}
