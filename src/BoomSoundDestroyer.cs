/*
 * Removes its game object across the Photon network one second after it starts, using a coroutine
 * started by name.
 */
using System.Collections;
using UnityEngine;

public class BoomSoundDestroyer : Photon.MonoBehaviour
{

    void Start()
    {
        StartCoroutine("SelfDestroy");
    }

    IEnumerator SelfDestroy()
    {
        yield return new WaitForSeconds(1f);
        PhotonNetwork.Destroy(gameObject);
    }
}
