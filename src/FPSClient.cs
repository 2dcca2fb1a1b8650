/*
 * Holds a player prefab and an entering-match flag; its awake and player creation hooks do
 * nothing.
 */
using UnityEngine;

public class FPSClient : MonoBehaviour {

	public GameObject	m_playerPrefab;

	private bool		m_enteringMatch   = false;


    private void Awake()
    {
        
    }

    #region PlayerCreation

    public void DestroyPlayer()
    {
        return;
    }

	public void CreatePlayer()
    {

    }

	#endregion
}
