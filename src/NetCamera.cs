/*
 * Keeps a networked camera only on the client owning its PhotonView; other clients destroy it and
 * disable the camera.
 */
using UnityEngine;

public class NetCamera : MonoBehaviour
{
	void Start()
	{
		if( !PhotonView.Get( this ).isMine )
		{
			Destroy( gameObject );	
		}
	}

    void Update()
    {
       if( !PhotonView.Get( this ).isMine )
		{
            camera.enabled = false;
			return;
		}
    }


    void OnPhotonInstantiate( PhotonMessageInfo info )
	{
	}
}
