/*
 * Spins the object each frame at x, y and z degrees per second.
 */
using UnityEngine;

public class RotateContainer : MonoBehaviour 
{
	public float x = 25f;
	public float y;
	public float z = 100f;
	
	void Update()
	{
		transform.Rotate(x * Time.deltaTime, y * Time.deltaTime, z * Time.deltaTime);
	}
}
