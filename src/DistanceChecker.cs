/*
 * Each frame casts a ray from the main camera through the mouse cursor, up to 100 units, and logs
 * and draws a line to any collider it hits.
 */
using UnityEngine;

public class DistanceChecker : MonoBehaviour {
	
	public Transform castFrom;
	public Ray ray;
	public RaycastHit hit;
	Vector3 forward;
	public vp_FPController controller;
	
	// Use this for initialization
	void Start () {
		controller = GameObject.Find("FPSPlayer").GetComponent<vp_FPController>();
		
	}
	
	// Update is called once per frame
	void Update () {
		ray = Camera.main.ScreenPointToRay(Input.mousePosition);
		if(Physics.Raycast(ray, out hit, 100) ) 
		{
			Debug.Log("We hit it");
			Debug.DrawLine(ray.origin, hit.point);
		}
	}
}
