/*
 * Keeps its object alive across scene loads and, on start, asks the Facebook Graph API for the
 * current user's name and picture using accessToken, then only logs the reply.
 */
using UnityEngine;
using System.Collections;

public class FacebookScript : MonoBehaviour 
{
	public string appID="YOUR_FACEBOOK_APP_ID";
	public string accessToken;

	void Start () 
	{
		DontDestroyOnLoad (this.gameObject);
		StartCoroutine ("GetUserData");
	}
	
	IEnumerator GetUserData () 
	{
		WWW userData = new WWW ("https://graph.facebook.com/me?access_token=" + accessToken + "&fields=name,picture");
		Debug.Log ("url is : "+"https://graph.facebook.com/me?fields=name,picture");
		yield return userData;
		Debug.Log (userData.text);
	}
}
