/*
 * Sits on a hit zone of a networked character, finds the PhotonView in its root hierarchy at
 * Start, and sends TookHit RPCs to that view's owner. A paintball hit is scaled by the zone's
 * modifier, so 20 damage with a modifier of 1.5 sends 30. A hit on a head zone also adds one
 * headshot to the local player's count. A grenade hit sends its damage unscaled.
 */
using UnityEngine;

public class CharDamageReceiver : MonoBehaviour
{
    #region Fields

    [SerializeField]
    private DamageZone m_damageZone;

    private PhotonView m_photonView;

    [SerializeField]
    private bool isHead = false;
    [SerializeField]
    private float m_damageModifier = 1;

    #endregion

    #region Properties


    #region Public

    public PhotonPlayer owner
    {
        get
        {
            return m_photonView.owner;
        }
    }

    public float damageModifier
    {
        get { return m_damageModifier; }
        set { m_damageModifier = value; }
    }

    public DamageZone damageZone
    {
        get { return m_damageZone; }
        set { m_damageZone = value; }
    }

    #endregion

    #endregion

    public void Start()
    {
        // Start must run before RecordHit or GrenadeHit, or m_photonView is null.
        m_photonView = transform.root.GetComponentInChildren<PhotonView>();
    }
    #region Methods

    #region Public

    public void RecordHit(float paintballDamage)
    {
        if (isHead)
        {
            PlayerManager.SetHeadshots(PhotonNetwork.player, PlayerManager.GetHeadshots(PhotonNetwork.player) + 1);
        }
        m_photonView.RPC("TookHit", m_photonView.owner, paintballDamage * m_damageModifier);
        Debug.Log("Hit scored on a " + m_damageZone.ToString());
    }

    public void GrenadeHit(float grenadeDamage)
    {
        m_photonView.RPC("TookHit", m_photonView.owner, grenadeDamage);
    }

    #endregion

    #endregion
}
