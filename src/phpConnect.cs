/*
 * Draws an immediate-mode login form and, on button press, posts the name and password fields to a
 * fixed URL, then shows the response text or error.
 */
using UnityEngine;
using System.Collections;

public class phpConnect : MonoBehaviour {
	string name = "User name";
	string password = "password";
	string Result = string.Empty;
	
	IEnumerator action()
	{
		WWWForm form = new WWWForm();
		form.AddField("name", name);
		form.AddField("password", password);
		string url="https://login.example/webplayer/Login.php";
		WWW w = new WWW(url,form);
		yield return w;
		// Shows the error when the request failed, otherwise the response body.
		Result = w.error ?? w.text;
		w.Dispose();
	}
	
	void OnGUI()
	{
		GUILayout.BeginVertical();
		name = GUILayout.TextField(name);
		password = GUILayout.PasswordField(password, '*');
		if (GUILayout.Button("Login"))
			StartCoroutine("action");
		GUILayout.EndVertical();
		GUILayout.Label(Result);
	}
}
