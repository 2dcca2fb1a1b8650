/*
 * Manages the current player's custom maps on a web service through coroutines built on WWW
 * requests. It can list map names, delete a map, save a bunker layout and load one map's bunkers.
 * Most results come back through callbacks, but SetMapElements fills the static bunker arrays,
 * which other code reads once the coroutine ends. Every request is keyed by
 * PlayerStatistics.instance.playerID. Each JSON reply is parsed with LitJson, and keys are checked
 * with KeyExists before they are read.
 */
using UnityEngine;
using System;
using System.Collections;
using LitJson;
using System.Collections.Specialized;

public class CustomMapEditor : MonoBehaviour
{
	/// <summary>
	/// Set by SetMapElements. The three arrays below share this length, and index j in each of them
	/// describes the same bunker.
	/// </summary>
	public static int bunkersCount = 0;
	public static string[] bunkerNamesArray;
	public static Vector3[] bunkerPositionsArray;
	public static Vector3[] bunkerRotationsArray;

	/// <summary>
	/// Calls result once the request has finished. The list is empty when the reply is empty or has
	/// no "data" key. The "count" key decides how many entries are read, so without it count stays
	/// 0 and the list is empty even if "data" holds items. Example: {"count":2,"data":["a","b"]}
	/// gives ["a","b"].
	/// </summary>
	public static IEnumerator GetMapNames(Action<ArrayList> result) 
	{
		WWW response = new WWW ("http://game.example/webplayer/view_map_name.php?userid=" + PlayerStatistics.instance.playerID);
		Debug.Log ("http://game.example/webplayer/view_map_name.php?userid=" + PlayerStatistics.instance.playerID);
		yield return response;
		ArrayList elementList = new ArrayList ();
		if (!string.IsNullOrEmpty (response.text)) {
			Debug.Log(response.text);
			JsonData data = JsonMapper.ToObject (response.text);
			int count = 0;
			if (KeyExists (data, "count")) {
				count = int.Parse (data ["count"].ToString ());
			}

			if (KeyExists (data, "data")) {
				for (int i = 0; i < count; i++) {
					elementList.Add (data ["data"] [i].ToString ());
				}
				result (elementList);
				yield break;
			}
		}
		result (elementList);	
	}

	/// <summary>
	/// Passes true only when the reply's "message" matches the deletion text exactly, and false for
	/// any other message. An empty reply, or one without "message", calls no callback, so the
	/// caller's flag keeps its starting value.
	/// </summary>
	public static IEnumerator DeleteMap(string mapName, Action<bool> result)
	{
		WWW response = new WWW ("http://game.example/webplayer/delete_map.php?name=" + mapName + "&userid=" + PlayerStatistics.instance.playerID);
		Debug.Log ("http://game.example/webplayer/delete_map.php?name=" + mapName + "&userid=" + PlayerStatistics.instance.playerID);
		yield return response;
		if (!string.IsNullOrEmpty (response.text)) {
			JsonData data = JsonMapper.ToObject (response.text);
			
			if (KeyExists (data, "message")) {
				if (data ["message"].ToString () == "deleted successfully") {
					result (true);
				}else {
					result (false);
				}
			}
		}
	}
	
	/// <summary>
	/// Fetches all of the player's maps and uses only the entry whose "name" equals customMapName.
	/// If several entries match, the last one's bunkers replace the earlier ones. If none match,
	/// the static arrays keep their previous contents.
	/// </summary>
	public static IEnumerator SetMapElements(string customMapName)
	{
		Debug.Log("customMapName   " + customMapName);
		WWW response = new WWW ("http://game.example/webplayer/view_map.php?userid=" + PlayerStatistics.instance.playerID);
		Debug.Log ("http://game.example/webplayer/view_map.php?userid=" + PlayerStatistics.instance.playerID);
		yield return response;
		if (!string.IsNullOrEmpty (response.text)) {
			Debug.Log(response.text);
			JsonData data = JsonMapper.ToObject (response.text);
			int dataCount = 0;
			// The string form of "data" must be longer than two characters before its Count is
			// read.
			if(KeyExists (data, "data") && data ["data"].ToString().Length > 2)
			{
				dataCount = data ["data"].Count;
				if (KeyExists (data, "data")) {
					for (int i = 0; i < dataCount; i++) {
						JsonData newData = data ["data"] [i];
						if (KeyExists(newData, "name")) {
							
							if(customMapName == newData ["name"].ToString())
							{
								bunkersCount = newData ["bunkers"].Count;
								Debug.Log("bunkersCount   " + bunkersCount);
								bunkerNamesArray = new string[bunkersCount];
								bunkerPositionsArray = new Vector3[bunkersCount];
								bunkerRotationsArray = new Vector3[bunkersCount];
								
								if (KeyExists (newData, "bunkers")) {
									for (int j = 0; j < bunkersCount; j++) {
										Debug.Log (newData ["bunkers"] [j] ["type"].ToString ());
										Debug.Log (newData ["bunkers"] [j] ["position"].ToString ());
										Debug.Log (newData ["bunkers"] [j] ["rotation"].ToString ());
										
										bunkerNamesArray[j] = newData ["bunkers"] [j] ["type"].ToString ();
										
										string tempPos = newData ["bunkers"] [j] ["position"].ToString ();
										// Positions and rotations are stored as "x,y,z" strings.
										// For example, "1.5,0,-3" splits into three parts and
										// becomes Vector3(1.5, 0, -3).
										string[] positionParts = tempPos.Split (',');
										
										string tempRot = newData ["bunkers"] [j] ["rotation"].ToString ();
										string[] rotationParts = tempRot.Split (',');
										bunkerPositionsArray[j] = new Vector3(float.Parse (positionParts[0]), float.Parse (positionParts[1]), float.Parse (positionParts[2]));
										bunkerRotationsArray[j] = new Vector3(float.Parse (rotationParts[0]), float.Parse (rotationParts[1]), float.Parse (rotationParts[2]));
									}
								}
							}
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Sends the layout in the query string: the first length entries of the three arrays become
	/// percent-encoded JSON objects, joined by commas and wrapped in brackets. result gets true
	/// when the server reports failure with the name-uniqueness message, and false when it reports
	/// success. For any other failure message, result is not called.
	/// </summary>
	public static IEnumerator SaveCustomMap(string mapName, Vector3[] position, Vector3[] rotation, string[] bunkerType, int length, Action<bool> result)
	{
		string API = "http://game.example/webplayer/post_map.php?name=" + mapName + "&userid=" + PlayerStatistics.instance.playerID;
		Debug.Log (API);
		string[] bunkers = null;
		bunkers = new string[length];
		string encodedBunkers = string.Empty;
		// For position (1,0,2), rotation (0,90,0) and type "A", this appends
		// {"position":"1,0,2","rotation":"0,90,0","type":"A"}, written with %7B, %22 and %7D and
		// followed by a comma.
		for(int i = 0; i < length; i++)
		{
			Debug.Log(position[i]);
			Debug.Log(rotation[i]);
			bunkers[i] = "%7B%22position%22:%22" + position[i].x + "," + position[i].y + "," + position[i].z + "%22,%22rotation%22:%22" + rotation[i].x + "," + rotation[i].y + "," + rotation[i].z + "%22,%22type%22:%22" + bunkerType[i] + "%22%7D,";
			encodedBunkers += bunkers[i];
		}
		
		Debug.Log(encodedBunkers);
		// TrimEnd drops the comma left after the last object, and %5B and %5D make the list a JSON
		// array. With length 0 the array is empty.
		WWW response = new WWW ("http://game.example/webplayer/post_map.php?name=" + mapName + "&userid=" + PlayerStatistics.instance.playerID + "&bunkers=%5B" + encodedBunkers.TrimEnd(',') + "%5D");
		yield return response;
		Debug.Log (response.text);
		JsonData data = JsonMapper.ToObject (response.text);
		string success = data ["success"].ToString ();
		// Both capitalisations are accepted because the success value is compared by its string
		// form.
		if (success == "False" || success == "false") {
			if (data ["message"].ToString () == "map name must be uniqe") {
				result (true);
			}
		}
		else if (success == "True" || success == "true") {
			result (false);
		} 
	}

	/// <summary>
	/// Treats the JsonData as an ordered dictionary and compares each key's string form with
	/// variable, returning at the first match. A null object, or a null or empty name, gives false.
	/// </summary>
	protected static bool KeyExists(JsonData data, string variable)
	{
		bool keyExists = false;
		if (data == null || variable == null || variable == string.Empty) {
			return keyExists;
		}

		foreach(DictionaryEntry de in (IOrderedDictionary)data)
		{		
			object key = de.Key;
			if (variable == key.ToString()) {
				keyExists = true;
				return keyExists;
			}
		}
		return keyExists;
	}
}
