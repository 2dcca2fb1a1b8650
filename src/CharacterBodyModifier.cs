/*
 * Turns a networked body from the mouse: on the owning client each LateUpdate adds horizontal
 * motion to the current local yaw and vertical motion to a clamped z angle, and other clients ease
 * toward the pair of angles received through OnPhotonSerializeView.
 */
using UnityEngine;

[AddComponentMenu("Camera-Control/Mouse Look")]
public class CharacterBodyModifier : Photon.MonoBehaviour {
	public enum RotationAxes{ MouseXAndZ = 0, MouseX = 1, MouseY = 2 }
	public RotationAxes axes = RotationAxes.MouseXAndZ;
	public float sensitivityX = 15F;
	public float sensitivityZ = 15F;
	
	public float minimumX = -360F;
	public float maximumX = 360F;
	
	public float minimumZ = -60F;
	public float maximumZ = 60F;
	
	private float rotationX = 0F;
	private float rotationZ = 0F;
	
	private float receivedRotationZ;
	private float receivedRotationX;
	
	void LateUpdate () {
		
		if(photonView.isMine) {
			// Only the MouseXAndZ mode is handled; with the other two modes the owner's body is
			// not turned.
			if (axes == RotationAxes.MouseXAndZ) {
				rotationX = transform.localEulerAngles.y + Input.GetAxis("Mouse X") * sensitivityX;
				
				rotationZ += Input.GetAxis("Mouse Y") * sensitivityZ;
				// For example, 55 plus a 1-unit mouse step times 15 gives 70, which is clamped to
				// 60.
				rotationZ = Mathf.Clamp (rotationZ, minimumZ, maximumZ);
				transform.localEulerAngles = new Vector3(0, rotationX, rotationZ);
			}
		} else {
			// Remote bodies ease 10% per frame toward the received angles, the yaw the short way round.
			rotationZ = Mathf.Lerp(rotationZ, receivedRotationZ, 0.1f);
			rotationX = Mathf.LerpAngle(rotationX, receivedRotationX, 0.1f);
			
			transform.localEulerAngles = new Vector3(0, rotationX, rotationZ);
		}
	}
	
	void Start ()
	{
		if (rigidbody)
			rigidbody.freezeRotation = true;
	}
	
	void OnEnable() {
		rotationX = transform.root.transform.FindChild("FPSCamera").transform.rotation.y;
		rotationZ = transform.root.transform.FindChild("FPSCamera").transform.rotation.z;
	}
	
	
	void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info) {
		if(stream.isWriting) {
			// The write order, Z then X, must match the read order below.
			stream.SendNext(rotationZ);
			stream.SendNext(rotationX);
		} else if(stream.isReading){
			receivedRotationZ = (float)stream.ReceiveNext();
			receivedRotationX = (float)stream.ReceiveNext();
		}
	}
}
