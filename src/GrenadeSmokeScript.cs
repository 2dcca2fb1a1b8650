/*
 * Destroys its own game object nine seconds after DestroySmoke starts the coroutine.
 */
using UnityEngine;
using System.Collections;

public class GrenadeSmokeScript : MonoBehaviour
{
    internal void DestroySmoke()
    {
        StartCoroutine("SmokeDestroyer");
    }

    IEnumerator SmokeDestroyer()
    {
        yield return new WaitForSeconds(9.0f);
        Destroy(gameObject);

    }
}
