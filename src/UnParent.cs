/*
 * Detaches the object, moves it to its old local offset in world space, then removes itself.
 */
using UnityEngine;

public class UnParent : MonoBehaviour {
	
	UnityEngine.Vector3 pos = new UnityEngine.Vector3(0, 0, 0);
	
	void Start () {
		pos = this.transform.localPosition;

		this.transform.parent = null;
	}
	
	void Update () {
		
		this.transform.position = pos;

		Destroy(this);
	}
}
