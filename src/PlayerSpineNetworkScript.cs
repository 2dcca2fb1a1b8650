using UnityEngine;

/// <summary>
/// Sends this spine's local rotation; remote copies ease toward the last received value.
/// </summary>
public class PlayerSpineNetworkScript : Photon.MonoBehaviour {
	
	private Quaternion spineRealRotation;
	
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		
		
		//Lerp the rotation
		if(photonView.isMine) {
			
		} else {
			
			//Doing the Lerp
			transform.localRotation = Quaternion.Lerp(transform.localRotation, spineRealRotation, 0.1f);
		}
		
	}
	
	void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info) {
		
		if(stream.isWriting) {
			stream.SendNext(transform.localRotation);
		}
		
		if(stream.isReading) {
			spineRealRotation = (Quaternion)stream.ReceiveNext();
		}
	}
	
}
