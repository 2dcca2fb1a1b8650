using UnityEngine;

public class DistanceChecker : MonoBehaviour {
	
	public Transform castFrom;
	/// <summary>
	/// The field initialiser runs at construction, so the ray is fixed once and never updated from
	/// the mouse.
	/// </summary>
	public Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
	public RaycastHit hit;
	Vector3 forward;
	public vp_FPController controller;
	
	// Use this for initialization
	void Start () {
		// Throws if no object named FPSPlayer exists.
		controller = GameObject.Find("FPSPlayer").GetComponent<vp_FPController>();
		
	}
	
	// Update is called once per frame
	void Update () {
		
		if(Physics.Raycast(ray, out hit, 100) ) 
		{
			Debug.Log("We hit it");
			Debug.DrawLine(ray.origin, hit.point);
		}
	}
}
