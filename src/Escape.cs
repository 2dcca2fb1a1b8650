/*
 * Handles the pause panel's buttons and social actions during a networked match. NoButton shrinks
 * the panel with a tween, and the tween's finish callback, CancelEscapeAction, resumes play.
 * YesButton and LoadMenu leave the Photon room and load the start menu scene. When the master
 * client quits or leaves through YesButton, it clears the master client name kept by RoomManager.
 */
using UnityEngine;

public class Escape : MonoBehaviour
{
	public GameObject escapePannel,hudPanel,fpsPLayer;
	public AudioClip clicksound;

	public GrayscaleEffect m_grayEffect;
	PlayerUISetup playerUISetupScript;
	void Start () 
	{
		playerUISetupScript = transform.root.GetComponent<PlayerUISetup>();
	}
		
	void LateUpdate () 
	{
	}

	protected void  OnApplicationQuit()
	{
		if(PhotonNetwork.isMasterClient)
		{
			RoomManager.SetMasterClient(string.Empty);
		}
	}
	void NoButton()
	{
		
		transform.parent.audio.Play();
		// The panel scales from 2 down to zero over 0.08 seconds. CancelEscapeAction runs on this
		// object, found by method name, only when the tween ends, so the panel stays visible until
		// then.
		TweenScale scaleTweener = TweenScale.Begin (escapePannel.gameObject, 0.08f, Vector3.zero);
		scaleTweener.from = new Vector3 (2.0f, 2.0f, 2.0f);
		scaleTweener.method = UITweener.Method.EaseOut;
		scaleTweener.callWhenFinished = "CancelEscapeAction";
		scaleTweener.eventReceiver = this.gameObject;
	}
	
	void CancelEscapeAction()
	{
		// Hiding and locking the cursor and clearing playerPauseMode give control back to the
		// player.
		Screen.showCursor = false;
		Screen.lockCursor = true;
		escapePannel.gameObject.SetActive (false);
		hudPanel.SetActive (true);
		playerUISetupScript.playerPauseMode = false;
		audio.PlayOneShot (clicksound);
		if(PhotonNetwork.isMasterClient)
		{
			RoomManager.SetMasterClient("SomeName");
		}
	}
	
	
	void YesButton()
	{
		audio.PlayOneShot (clicksound);
		if(PhotonNetwork.isMasterClient)
		{
			Debug.Log("YESSS I am the MASTER CLIENT");
			RoomManager.SetMasterClient(string.Empty);
		}
		Screen.lockCursor = false;
		// Marks the player as not ready and destroys this player's networked objects before
		// leaving the room. After loading starts, it clears PlayerEnteringMatchOnLevelLoad on the
		// FPSCoordinator object.
		PlayerManager.SetIsReady(PhotonNetwork.player, false);
		PhotonNetwork.DestroyPlayerObjects(PhotonNetwork.player);
		PhotonNetwork.LeaveRoom();
		PhotonNetwork.LoadLevel("StartMenuScene");
		FPSCoordinator fpsCoordinatorScript = GameObject.Find ("FPSCoordinator").GetComponent<FPSCoordinator>();
		fpsCoordinatorScript.PlayerEnteringMatchOnLevelLoad = false;
	}

	void LoadMenu()
	{
		PhotonNetwork.DestroyPlayerObjects(PhotonNetwork.player);
		// Only the master client destroys every networked object in the room.
		if (PhotonNetwork.isMasterClient) {
			PhotonNetwork.DestroyAll ();
		} 
		PhotonNetwork.LeaveRoom();
		PhotonNetwork.LoadLevel("StartMenuScene");
	}

	void InviteUser()
	{
		string requestTo = "message";
		string requestMessage = "Lets Play Paintball Game";
		// Runs the hosting page's uiAppRequest script function, passing the recipient type and the
		// message text.
		Application.ExternalCall("uiAppRequest", requestTo, requestMessage);
	}

	void Share()
	{
		Application.ExternalCall("postFeedOnMyWall", "I've scored 10 in Paintball game. Can you beat it??", "", "http://www.google.com");
	}

	void LikeFbPage()
	{
		Application.OpenURL("https://www.facebook.com/ExampleGamePage");
	}
}
