/*
 * Passes a RefillPistol call on to the root object's PlayerShootSetup.FillPistol.
 */
using UnityEngine;

public class PistolAnimationEvent : MonoBehaviour
{
	private PlayerShootSetup playerShootSetupScript;
	void Start()
	{
		playerShootSetupScript = transform.root.GetComponent<PlayerShootSetup>(); 
	}
	
	void RefillPistol()
	{
		playerShootSetupScript.FillPistol();
	}
}
