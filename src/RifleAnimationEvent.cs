/*
 * RefillRifle refills the rifle through the root's PlayerShootSetup, then hides the container
 * after 0.3 seconds; Start also hides it.
 */
using UnityEngine;
using System.Collections;

public class RifleAnimationEvent : MonoBehaviour
{
	private PlayerShootSetup playerShootSetupScript;
	public GameObject container;
	void Start()
	{
		playerShootSetupScript = transform.root.GetComponent<PlayerShootSetup>();
		container.SetActive(false);
	}
	
	void RefillRifle()
	{
		playerShootSetupScript.FillRifle();
		StartCoroutine("DisableContainer");
	}
	
	IEnumerator DisableContainer()
	{
		yield return new WaitForSeconds(0.3f);	
		container.SetActive(false);
	}
}
