/*
 * Persists across scene loads and, in the web player, learns from the hosting page whether a user
 * is logged in and who it is. The script text in kongregate_Txt is evaluated in the page, then the
 * page is asked to send its address back. The answer flows through SetMyURL, SetKongregateUserID
 * and SetKongregateUserName into static fields that other code can read.
 */
using UnityEngine;
using System.Collections;

public class KongregateScript : MonoBehaviour
{

	#region Variables
	private bool isKongregate;
	private float userID;
	private string userName = string.Empty;
	private string kongregateURL;
	public static bool logInEventSet;
	public static bool isKongrenateLogin;
	
	public static bool playingThroughWooglie;
	
	private MainMenuManager mainMenuManagerScript;
	
	private string gameAuthToken = string.Empty;
	private static bool kongregateInitialized;
	public TextAsset kongregate_Txt;
	
	public static string kongregateUserName;
	public static string kongregateUserID;
	
	public enum Kongregate
	{
		undefined,
		loggedIn,
		notLoggedIn
	}
	#endregion
	
	#region Unity Functions
	
	public static Kongregate kongregateStatus = Kongregate.undefined;
	void Awake()
	{
		DontDestroyOnLoad(this.gameObject);
		kongregateStatus = Kongregate.undefined;
		if (Application.isWebPlayer) 
		{
			
			
			Application.ExternalEval(kongregate_Txt.text);
			
			StartCoroutine("GetURL");
			
		}
	}
	
	private IEnumerator GetURL()
	{
		yield return new WaitForSeconds(0);
		
		// The page calls SendMessage on an object named Kongregate, so this component's object
		// must carry that name for SetMyURL to be reached.
		Application.ExternalEval("u.getUnity().SendMessage(\"Kongregate\",\"SetMyURL\",document.location.href);");
	}
	void SetMyURL(string url)
	{
		if(url.Contains("kongregate"))
		{
			isKongrenateLogin = true;
			kongregateURL = url;
			Application.ExternalCall ("getQueryStringParameterByName", "kongregate_user_id", url);
			kongregateStatus = Kongregate.loggedIn;
		}
		else
		{
			kongregateStatus = Kongregate.notLoggedIn;
		}
		
		if(url.Contains("wooglie"))
		{
			playingThroughWooglie = true;
		}
	}
	
	void SetKongregateUserID(string id)
	{
		// An id of "0" counts as no logged-in user and clears any stored name and id.
		if(id.Equals("0"))
		{
			kongregateStatus = Kongregate.notLoggedIn;
			kongregateUserName = null;
			kongregateUserID = null;
		}
		else
		{
			kongregateStatus = Kongregate.loggedIn;
			kongregateUserID = id;
			Application.ExternalCall ("getQueryStringParameterByName", "kongregate_username", kongregateURL);
		}
	}
	
	void SetKongregateUserName(string name)
	{
		kongregateUserName = name;
	}
	#endregion
}
