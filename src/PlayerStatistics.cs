/*
 * Holds the player's profile and counters in one persistent object created on demand, and syncs
 * single columns with a web backend. LoggedIn fetches a fixed list of columns in turn, and each
 * fetch posts the player ID and column name, then parses the reply into the matching field. Points
 * feed the level table, whose result is posted back. Colors travel as six-digit hex strings.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PlayerStatistics : MonoBehaviour
{
	private GameAnalyticsSetup gameAnalyticsScript;
    private static PlayerStatistics m_instance = null;

    /// <summary>
    /// Creates the object on first access, so this never returns null, and Awake then keeps it
    /// across scene loads.
    /// </summary>
    public static PlayerStatistics instance
    {
        get
        {
            if(m_instance == null)
            {
                m_instance = new GameObject("PlayerStatisticsSingleton").AddComponent<PlayerStatistics>();
            }
            return m_instance;
        }
    }



	public float totalTimePlayed { get; set;}
	
	public int daysPlayed;
	public int hoursPlayed;
	public float minutesPlayed;
	public float secondsPlayed;
	
	public int timesHit;
	public int bulletsFired;
	public float kDRatio;
	public int grenadesUsed;
	public int c4Used;
	public int landMinesUsed;
	public string preferredWeapon;
	public int timesOut;
	public int playersOuted;
	
	public string playerName;
	public int playerID;
	public int pPoints;
	public int cPoints;
	public int level;
	public string levelTag;
	private Color m_paintballColor;
	public Color paintballColor
	{
		get{ return m_paintballColor;}
		set{ m_paintballColor = value;}
	}
	public string CostumeType { get; set; }
	public string HelmetType { get; set; }
	public string MaskType { get; set; }
	public bool member { get; set; }

	public bool demoAccount;

	public string motto;
	public int kills;
	public int deaths;

	public float currentLevelPercentage;

	/// <summary>
	/// Starting points of each level, paired by index with levelTags. Both arrays hold 20 entries,
	/// so 300 points begins level 2, Barrel cleaner.
	/// </summary>
	int[] levelPoints = new int[] {0,300,700,1200,2000,3000,4500,6500,8500,11000,14000,17000,20000,24000,28000,33000,38000,45000,53000,65000};
	string[] levelTags = new string[] {"Nobody","Barrel cleaner","Beginner","Trigger Happy","Paintball Player","Outfit Worthy","Upgraded Player","Armed Player","Semi-Pro","Pro","Semi-Specialist","Specialist","Marker Specialist","Field Specialist","Second Team Captain","Team Captain","Champion","Red Master","Blue Master","Paint King"};



    public static void Init()
    {
        if(m_instance == null)
        {
            m_instance = new GameObject("PlayerStatisticsSingleton").AddComponent<PlayerStatistics>();
        }
    }
	
	void Awake(){
		DontDestroyOnLoad(this);
	}
	
	/// <summary>
	/// Each request finishes before the next one starts. Deaths must follow Kills because it
	/// computes the ratio from the loaded kills, and total_pp also sets the level.
	/// </summary>
	public IEnumerator LoggedIn(int l_playerID)
	{
		playerID = l_playerID;
		
		yield return StartCoroutine(GetOrReloadData("name"));
		yield return StartCoroutine(GetOrReloadData("total_pp"));
		yield return StartCoroutine(GetOrReloadData("motto"));
		yield return StartCoroutine(GetOrReloadData("total_pc"));
		yield return StartCoroutine(GetOrReloadData("paintball_color"));
		yield return StartCoroutine(GetOrReloadData("Kills"));
		yield return StartCoroutine(GetOrReloadData("Deaths"));
		yield return StartCoroutine(GetOrReloadData("CostumeType"));
		yield return StartCoroutine(GetOrReloadData("HelmetType"));
		yield return StartCoroutine(GetOrReloadData("MaskType"));
	}

    /// <summary>
    /// Cosmetic types, paint color, time counters and usage counts keep their values.
    /// </summary>
    public void LoggedOut()
    {
		playerName = string.Empty;
        playerID = 0;
        pPoints = 0;
        cPoints = 0;
        kills = 0;
        deaths = 0;

        level = 0;
        levelTag = string.Empty;

        kDRatio = 0.0f;
        motto = string.Empty;
        demoAccount = false;
    }

	public void DemoLogin()
	{
		// Without a KongregateScript user name, the login menu name is used, or Guest plus a
		// number from 1 to 998 when that name is empty.
		if(KongregateScript.kongregateUserName == null)
		{
			if(string.IsNullOrEmpty(LoginMenuHUD.playerName))
			{ PhotonNetwork.player.name = "Guest" + Random.Range(1,999).ToString();}
			else{PhotonNetwork.player.name = LoginMenuHUD.playerName;}

		}
		else
		{
			PhotonNetwork.player.name = KongregateScript.kongregateUserName;
		}
		m_paintballColor  = new Color(235/255.0f,146/255.0f,14/255.0f);

		demoAccount = true;
		CostumeType = "Costume 0";
		MaskType = "Mask 0";
		HelmetType = "Helmet 0";
	}

	public void SetColor()
	{
		m_paintballColor  = new Color(235/255.0f,146/255.0f,14/255.0f);
	}
	
	/// <summary>
	/// Posts one column value for the player. For non-demo accounts with reloadData set, it then
	/// reads that column back so the local field matches the server.
	/// </summary>
	public IEnumerator SendData(string l_columnName, string l_value, bool reloadData)
	{
		WWWForm form = new WWWForm();
		form.AddField("playerID", instance.playerID);
		form.AddField("columnName", l_columnName);
		form.AddField("value", l_value);
		
		Hashtable postHeader = new Hashtable();
		postHeader.Add("Accept-Language","en-US,en;q=0.8");
		
		string url = "http://game.example/webplayer/datasend.php";
		
		WWW w = new WWW(url, form.data, postHeader);
		yield return w;
		Debug.Log(w.text);
		if(!instance.demoAccount && reloadData)
		{	StartCoroutine(instance.GetOrReloadData(l_columnName));}
	}

	/// <summary>
	/// Works like the string overload, but also asks for an unencoded reply and logs nothing.
	/// </summary>
	public IEnumerator SendData(string l_columnName, int l_value, bool reloadData)
	{
		WWWForm form = new WWWForm();
		form.AddField("playerID", instance.playerID);
		form.AddField("columnName", l_columnName);
		form.AddField("value", l_value);
		
		Hashtable postHeader = new Hashtable();
		postHeader.Add("Accept-Encoding","identity");
		postHeader.Add("Accept-Language","en-US,en;q=0.8");
		
		string url = "http://game.example/webplayer/datasend.php";
		
		WWW w = new WWW(url, form.data, postHeader);
		yield return w;
		
		if(!instance.demoAccount && reloadData)
		{	StartCoroutine(instance.GetOrReloadData(l_columnName));}
	}
	
	public IEnumerator GetOrReloadData(string l_columnName)
	{
		string url = "http://game.example/webplayer/datarequest.php";
		
		WWWForm form = new WWWForm();
		form.AddField("playerID", instance.playerID);
		form.AddField("columnName", l_columnName);
		
		WWW w = new WWW(url, form);
		yield return w;
		
		// On a request error the field keeps its previous value.
		if (w.error != null) 
		{	Debug.Log(w.error); yield break;}
		
		switch (l_columnName)
		{
		case "name":
			playerName = w.text;
			break;
		case "total_pp":
			pPoints = int.Parse(w.text);
			SetPlayerLevelAndTag(pPoints);
			break;
		case "motto":
			motto = w.text;
			break;
		case "total_pc":
			cPoints =int.Parse(w.text);
			break;
		case "paintball_color":
			paintballColor = HexToRGB(w.text);
			break;
		case "CostumeType":
			CostumeType = w.text;
			break;
		case "HelmetType":
			HelmetType = w.text;
			break;
		case "MaskType":
			MaskType = w.text;
			break;
		case "Kills":
			kills = int.Parse(w.text);
			break;
		case "Deaths":
			deaths = int.Parse(w.text);
			// With no deaths the ratio is the kill count, so 5 kills gives 5, while 5 kills and 2
			// deaths gives 2.5.
			kDRatio = deaths == 0 ? kills : (float)kills/(float)deaths;
			break;
		default:
			Debug.Log("NO Column Match,Invalid entry");
			break;
		}
	}

	/// <summary>
	/// Maps points to a 1-based level and its tag, then stores progress through that level as a
	/// fraction and posts the level without reloading.
	/// </summary>
	void SetPlayerLevelAndTag(int playerPoints)
	{
		for(int i = 0; i < levelPoints.Length; i++)
		{
			// This test comes first because at the last index the pair test below would read
			// levelPoints past its end.
			if(playerPoints >= levelPoints[levelPoints.Length-1])
			{
				level = levelPoints.Length;
				levelTag = levelTags[levelPoints.Length -1];
				break;
			}

			// For 1500 points the match is i = 3, between 1200 and 2000, giving level 4, Trigger
			// Happy.
			if(playerPoints >= levelPoints[i] && playerPoints < levelPoints[i+1])
			{
				level = i+1;
				levelTag = levelTags[i];
				break;
			}
		}

		if(level == 20)
		{
			currentLevelPercentage = 100f;
		}
		else
		{
			// Because level is 1-based, this indexes the next threshold. For 1500 points, progress
			// is 300 of 800, which is 0.375.
			int max = levelPoints[level]- levelPoints[level-1];
			int playerCurrentPoint = playerPoints - levelPoints[level-1];
			currentLevelPercentage = playerCurrentPoint/(float)max;
		}

		StartCoroutine(instance.SendData("current_level",level,false));
	}

	/// <summary>
	/// Carries full units upward, one step per call: 60 seconds become a minute, 60 minutes an hour
	/// and 24 hours a day. Seconds past 60 are lost because the counter is set to zero.
	/// </summary>
	public void TimePlayed()
	{
		if(secondsPlayed >= 60)
		{
			minutesPlayed++;
			secondsPlayed = 0;
			
			if(minutesPlayed >= 60)
			{
				hoursPlayed ++;
				minutesPlayed = 0;
				
				if (hoursPlayed >= 24)
				{
					hoursPlayed = 0;
					daysPlayed ++;
				}
			}
		}
	}


	/// <summary>
	/// Writes two uppercase hex digits for each clamped and rounded channel, with no leading #, so
	/// the demo color 235, 146, 14 becomes EB920E.
	/// </summary>
	public string RGBToHex(Color color)
	{
		float r = color.r * 255.0f;
		float g = color.g * 255.0f;
		float b = color.b * 255.0f;

		r = Mathf.Clamp(r, 0.0f, 255.0f);
		g = Mathf.Clamp(g, 0.0f, 255.0f);
		b = Mathf.Clamp(b, 0.0f, 255.0f);

		r = Mathf.Round(r);
		g = Mathf.Round(g);
		b = Mathf.Round(b);
		
		string hr = GetHex(Mathf.FloorToInt(r/16));
		string lr = GetHex(Mathf.RoundToInt(r%16));
		
		string hg = GetHex(Mathf.FloorToInt(g/16));
		string lg = GetHex(Mathf.RoundToInt(g%16));
		
		string hb = GetHex(Mathf.FloorToInt(b/16));
		string lb = GetHex(Mathf.RoundToInt(b%16));
		
		string build = hr + lr + hg + lg + hb + lb;
		return build;
	}
	
	private string GetHex(int n)
	{
		string chars = "0123456789ABCDEF";
		
		string build = "" +chars[n];
		return build;
		
	}


	/// <summary>
	/// Reads characters 0 to 5 as RR GG BB, high digit first. Only digits and uppercase A to F map;
	/// any other character yields 99, which gives a channel above 1.
	/// </summary>
	public Color HexToRGB(string color)
	{
		float valOne = (HexToInt(color[1]) + (HexToInt(color[0]) * 16))/255.0f;
		float valTwo = (HexToInt(color[3]) + (HexToInt(color[2]) * 16))/255.0f;
		float valThree = (HexToInt(color[5]) + (HexToInt(color[4]) * 16))/255.0f;
		
		Color build = new Color();
		build.r = valOne;
		build.g = valTwo;
		build.b = valThree;
		build.a = 1;
		
		return build;
	}
	
	private int HexToInt(char hexChar)
	{
		string val = "" + hexChar;
		
		switch(val)
		{
		case "0":
			return 0;
		case "1":
			return 1;
		case "2":
			return 2;
		case "3":
			return 3;
		case "4":
			return 4;
		case "5":
			return 5;
		case "6":
			return 6;
		case "7":
			return 7;
		case "8":
			return 8;
		case "9":
			return 9;
		case "A":
			return 10;											   
		case "B":
			return 11;
		case "C":
			return 12;
		case "D":
			return 13;
		case "E":
			return 14;
		case "F":
			return 15;
		default:
			return 99;
		}
	}	
}
