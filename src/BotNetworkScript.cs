using UnityEngine;

// This script is attached to the network enemy Maget
// Handles networking part of the bot enemy Maget
public class BotNetworkScript : Photon.MonoBehaviour {

	
	Vector3 realPosition = Vector3.zero;
	Quaternion realRotation = Quaternion.identity;
	
	void Awake()
	{
	}


	void Update()
	{

		if (photonView.isMine)
		{
		}
		else
		{
			//Interpolate the Maget position of bot on network
			transform.position = Vector3.Lerp(transform.position,realPosition,0.1f);
			transform.rotation=Quaternion.Lerp(transform.rotation,realRotation,0.1f);
				
		}
		
	}


	void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
	{
		if (stream.isWriting)
		{
			// Position is sent before rotation. Reads below must keep that order.
			stream.SendNext(transform.position);
			stream.SendNext(transform.rotation);
			
		}
		else if(stream.isReading)
		{
			//We interpolate the bot  position
			realPosition=(Vector3)stream.ReceiveNext();
			realRotation=(Quaternion)stream.ReceiveNext();
			
		}
	}
	
	//For setting its position
	internal void SetPlayerPos(Vector3 pos)
	{
			this.transform.position=pos;
			Debug.Log("Reset playerPos "+this.transform.position);
	}
}
