using UnityEngine;

public class CharacterGroundController : MonoBehaviour {
	private bool isGrounded = false;

	// Use this for initialization
	void Start () {
		isGrounded = false;
	}
	
	// Update is called once per frame
	void Update () {
		Debug.Log ("isGrounded   "+isGrounded);
	}

	/// <summary>
	/// Any trigger sets grounded, and exiting any one trigger clears it even if others still
	/// overlap.
	/// </summary>
	void OnTriggerEnter(Collider other){
		isGrounded = true;
	}

	void OnTriggerExit(Collider other){
		isGrounded = false;
	}
}
