/*
 * Smooths remote copies of a rigidbody between received positions. The owner writes its position
 * at each serialization, and other clients move from where the body was to the new position over
 * the time between the last two updates.
 */
using UnityEngine;

public class PlayerNetworkInterpolation : Photon.MonoBehaviour
{
    float lastSynchronizationTime = 0f;
    float syncDelay = 0f;
    float syncTime = 0f;
    Vector3 syncStartPosition = Vector3.zero;
    Vector3 syncEndPosition = Vector3.zero;

    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        if (!photonView.isMine)
        {
            this.SyncedMovement();
        }
    }

    void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
    {
        Vector3 myPosition = Vector3.zero;
        if (stream.isWriting)
        {
            myPosition = this.rigidbody.position;
            stream.Serialize(ref myPosition);
        }
        else
        {
            stream.Serialize(ref myPosition);

            syncTime = 0f;
            // For example, updates 0.1 s apart give a syncDelay of 0.1, so 0.05 s later the body
            // is halfway there; Vector3.Lerp stops at the end point after that.
            syncDelay = Time.time - lastSynchronizationTime;
            lastSynchronizationTime = Time.time;

            syncStartPosition = this.rigidbody.position;
            syncEndPosition = myPosition;
        }
    }

    void SyncedMovement()
    {
        syncTime += Time.deltaTime;
        rigidbody.position = Vector3.Lerp(syncStartPosition, syncEndPosition, syncTime / syncDelay);
    }
}
