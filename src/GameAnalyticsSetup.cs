/*
 * On Awake, posts a machine-platform design event to GameAnalytics, swaps in production keys from
 * a text asset when production_Mode is set, and makes sure a user ID is stored in PlayerPrefs
 * under "UUID". The remaining methods are thin wrappers that post design events with a fixed
 * category prefix or set a custom user ID.
 */
using UnityEngine;

public class GameAnalyticsSetup : MonoBehaviour {
	
	[SerializeField]
	private TextAsset ga_ProductionFile;
	
	public bool production_Mode;
	
	private string gameKey;
	
	private string secretKey;
	
	private string dataApiKey;
	
	private string unique_user_id;
	
	void Awake () {
		
		SetMachine_Event();
		
		if (production_Mode) {
			Replace_KeyFor_Prod();
		}
		
		// GetString returns an empty string for a missing key, so an empty value marks the first
		// run, and the device identifier is saved for later sessions.
		unique_user_id = PlayerPrefs.GetString("UUID");
		
		if (unique_user_id.Equals(string.Empty)) {
			unique_user_id = SystemInfo.deviceUniqueIdentifier;
			PlayerPrefs.SetString("UUID", unique_user_id);
		}
		
	}

	internal void Replace_KeyFor_Prod () {
		
		try {
			// Carriage returns are dropped before splitting, so CRLF and LF files give the same
			// lines: the first is the game key, the second the secret key, the third the data API
			// key, and any further lines are ignored.
			string[] keysArray = ga_ProductionFile.text.Replace("\r", "").Split(new char[] { '\n' });
			
			for (int i = 0; i < keysArray.Length; i++) {
				if (i == 0) {
					gameKey = keysArray[0];
				}
				else if (i == 1) {
					secretKey = keysArray[1];
				}
				else if (i == 2) {
					dataApiKey = keysArray[2];
				}
			}
		}
		catch (UnityException e) {
			Debug.Log(e);
		}
		
		Debug.Log("In Production Mode!! Changing API Key");

		// Only the game and secret keys go to the settings; a key whose line is missing from the
		// file stays null here.
		GA.SettingsGA.SetKeys(gameKey, secretKey);
	}
	
	internal void SetMachine_Event () {
		// Posts one event for standalone Windows, macOS and Linux builds or the web player; any
		// other platform sends nothing.
		if (Application.platform == RuntimePlatform.WindowsPlayer) {
			SetMachinePlatformEvent("WindowsPC");
		}
		else if (Application.platform == RuntimePlatform.OSXPlayer) {
			SetMachinePlatformEvent("MacPC");
		}
		else if (Application.platform == RuntimePlatform.LinuxPlayer) {
			SetMachinePlatformEvent("LinuxPC");
		}
		else if (Application.platform == RuntimePlatform.OSXWebPlayer || Application.platform == RuntimePlatform.WindowsWebPlayer) {
			SetMachinePlatformEvent("WebPlayer");
		}
	}
	
	void Start () {
	}
	
	internal void SetUserCustomID (string unique_User_ID) {
		GA.SettingsGA.SetCustomUserID(unique_User_ID);
	}
	
	internal void SetDesignNewEvent (string eventName) {
		// Integer Random.Range excludes its upper bound, so the value and each coordinate of the
		// position fall in 0 to 99.
		GA.API.Design.NewEvent(eventName, Random.Range(0,100), new Vector3(Random.Range(0,100), Random.Range(0,100), Random.Range(0,100)));
	}
	
	internal void SetLoginPlatformEvent (string logInPlatform) {
		GA.API.Design.NewEvent("LogInPlatform:"+logInPlatform);
	}
	
	internal void SetGameModeEvent (string gameMode) {
		GA.API.Design.NewEvent("GameMode:"+gameMode);
	}
	
	internal void SetMachinePlatformEvent (string machinePlatform) {
		GA.API.Design.NewEvent("MachinePlatform:"+machinePlatform);
	}
}
