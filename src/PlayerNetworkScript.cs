/*
 * Keeps remote copies of a player close to the owner's transform: the owner writes position then
 * rotation at each serialization, and other clients read them in that same order and ease toward
 * them in Update.
 */
using UnityEngine;

public class PlayerNetworkScript : Photon.MonoBehaviour
{
    MovementAnimationSetup movementAnimationScript;
    Vector3 realPosition = Vector3.zero;
    Quaternion realRotation = Quaternion.identity;
    void Awake()
    {
        movementAnimationScript = GetComponent<MovementAnimationSetup>();
    }
    void Update()
    {
        if (photonView.isMine)
        {
        }
        else
        {
            // Each frame closes 10% of the remaining gap, so catch-up speed depends on frame rate:
            // a copy 1 m behind is 0.9 m behind after one frame.
            transform.position = Vector3.Lerp(transform.position, realPosition, 0.1f);
            transform.rotation = Quaternion.Lerp(transform.rotation, realRotation, 0.1f);
        }
    }
    void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
    {
        if (stream.isWriting)
        {
            stream.SendNext(transform.position);
            stream.SendNext(transform.rotation);
        }
        else if (stream.isReading)
        {
            realPosition = (Vector3)stream.ReceiveNext();
            realRotation = (Quaternion)stream.ReceiveNext();
        }
    }
    internal void SetPlayerPos(Vector3 pos)
    {
        this.transform.position = pos;
        Debug.Log("Reset playerPos " + this.transform.position);
    }
}
