/*
 * Connects the game to Facebook through the hosting web page's script and the Graph API. Start
 * injects the page script with the app ID, and string callbacks then chain the login. DefineToken
 * stores the token and asks the page for the user ID. GetIDAfterCheckingLoginStatus stores that ID
 * and starts GetFriends, which adds one NGUI grid row per friend. Graph requests use both stored
 * values, so the token step must come first.
 */
using UnityEngine;
using System.Collections;
using LitJson;

public class FacebookWrapper : MonoBehaviour 
{
	/**
	 * This application's Facebook ID, can be found in the Facebook Developer
	 */
	public string appID="YOUR_FACEBOOK_APP_ID";
	private string acessToken;
	private string userID;
	[SerializeField] private TextAsset FBjavascriptfile;
	[SerializeField] private GameObject fb_grid;
	[SerializeField] private GameObject fb_gridChild;

	void Start () 
	{
		// Every "%applicationID%" placeholder in the script text is replaced with appID before the
		// page evaluates it.
		Application.ExternalEval(FBjavascriptfile.text.Replace("%applicationID%", appID));
		userID = string.Empty;
	}

	void OnGUI()
	{
	}

	IEnumerator GetFriends () 
	{
		WWW www = new WWW ("https://graph.facebook.com/"+ userID+"/friends?access_token=" + acessToken + "&fields=name,picture");
		Debug.Log("url is : "+"https://graph.facebook.com/"+ userID+"/friends?fields=name,picture");
		yield return www;
		Debug.Log(www.text);

		JsonData data = JsonMapper.ToObject(www.text);
		// For each friend entry, adds a copy of fb_gridChild under fb_grid, sets its Name label
		// and starts a separate picture download. The grid is repositioned after each row is
		// added.
		if (data["data"] != null) {
			for (int i=0; i<data["data"].Count ; i++) {
				GameObject freind= NGUITools.AddChild(this.fb_grid, this.fb_gridChild);
				if (data["data"][i]["name"]!=null) {
				freind.transform.Find("Name").GetComponent<UILabel>().text = data["data"][i]["name"].ToString() ;
				}
				if (data["data"][i]["id"]!=null) {
				}

				if (data["data"][i]["picture"]!=null) {
					// Uses the first value of the first member under "picture" as the image URL.
					string picURL = data["data"][i]["picture"][0][0].ToString();
					Debug.Log(picURL);
					StartCoroutine(DownloadAndShowPic(picURL, freind.transform.Find("FbPicture").GetComponent<UITexture>()));
				}	

				
				this.fb_grid.GetComponent<UIGrid>().Reposition();
			}
		}
	}

	IEnumerator DownloadAndShowPic(string url, UITexture objectToChange)
	{
		WWW www = new WWW (url);
		yield return www;

		Debug.Log("Downloaded");
		// Each picture gets a new material with the Unlit/Transparent Colored shader before the
		// downloaded texture is assigned.
		objectToChange.material = new Material(Shader.Find("Unlit/Transparent Colored"));
		objectToChange.mainTexture = www.texture;
	}
	public void PostToWall(string userId, string message)
	{

		StartCoroutine (Post(userId, message));
	}
	
	IEnumerator Post(string userId, string message)
	{
		WWW www = new WWW ("http://www.facebook.com/dialog/send?app_id="+this.appID+"&link=http://www.nytimes.com/2011/06/15/arts/people-argue-just-to-win-scholars-assert.html&redirect_uri=https://www.bancsabadell.com/cs/Satellite/SabAtl/");

		yield return www;
		Debug.Log (www.text);
	}

	public void getFbToken()
	{//function to call to get the user Facebook token
		Application.ExternalCall("GetConnectionStatus");
	}



	public void SetDetails(string response)
	{
		Debug.Log(response);
	}
	
	public void OnUIAppRequestResponse(string response)
	{
		Debug.Log("YEAH RESPONSE "+response);
		// Parses the reply and logs how many entries its "to" list holds.
		JsonData data = JsonMapper.ToObject(response);
		Debug.Log(data["to"].Count);
		
	}
	
	public void FacebookAPIAppRequestFailed(string response)
	{
		Debug.Log("YEAH RESPONSE "+response);
	}	

	public void DefineToken(string fbtoken) {
		Debug.Log("GOT THE FB TOKEN");
		acessToken = fbtoken;
		Application.ExternalCall ("GetId");
	}

	public void GetIDAfterCheckingLoginStatus(string userid) {
		Debug.Log("GOT THE FB USER ID : "+userid);
		userID = userid;
		StartCoroutine(GetFriends());
	}

	public void OnLoginFailed(string response)
	{

	}

	public void OnFbGetLoginStatusconnected(string temptokenForFb)
	{
	}
	
	public void OnFbGetLoginStatusnot_authorized(string response)
	{
		Debug.Log("Inside OnFbGetLoginStatusnot_authorized");
		// The not-logged and not-authorized status replies both ask the page to log in with the
		// same permission list.
		Application.ExternalCall("login", "email,publish_actions,publish_stream");
	}
	
	public void OnFbGetLoginStatusnotlogged(string tempResponse)
	{
		Debug.Log("Inside OnFbGetLoginStatusnotlogged");
		Application.ExternalCall("login", "email,publish_actions,publish_stream");
	}

	public void OnPostFeedFailed(string errorPostFeedFailed)
	{
		Debug.Log("Post Feed Failed : "+errorPostFeedFailed);
	}
	
	
	public void OnPostFeedResponse(string response)
	{		
		Debug.Log(response);
		Debug.Log("Post Feed Succesful");
	}

	public void postToFaceBook()
	{
	}

	IEnumerator LikeAPage()
	{
		WWWForm formdata = new WWWForm ();
		formdata.AddField ("object" ,"https://www.facebook.com/ExampleGamePage");
		formdata.AddField ("access_token" ,acessToken);


		// Sends the page object and the stored token as form fields, so userID and acessToken must
		// already be set.
		WWW www = new WWW ("https://graph.facebook.com/"+userID+"/og.likes", formdata);
		yield return www;
		Debug.Log (www.text);
	}

}
