/*
 * Static helpers that read or compare typed entries in Photon custom properties of a player, the
 * joined room or a given RoomInfo. All but the RoomInfo readers first ask
 * PhotonHelper.CanInteractWithProperties and return false if it refuses; the by-name overloads
 * find the player in PhotonNetwork.playerList and delegate to the PhotonPlayer versions. Every
 * method returns false on a missing key and leaves any ref argument unchanged, but only some log
 * an error. Values are cast straight from the property table, so a stored value of another type
 * throws rather than returning false.
 */
using UnityEngine;

public class PropertyHandler {
	
	public PropertyHandler() {
	}
	
	/// <summary>
	/// Returns true only when the key exists and its bool equals compareTo; false covers a refused
	/// check, a missing key and a different value alike.
	/// </summary>
	public static bool ComparePlayerBool(PhotonPlayer player, string propertyName, bool compareTo)
	{
		// The gate comes first so no property table is touched while it refuses.
		if(!PhotonHelper.CanInteractWithProperties())
		{
			return false;
		}
		
		// A missing key is reported as no match, without logging, so it cannot be told apart from
		// a different value.
		if(player.customProperties.ContainsKey(propertyName))
		{
			// The unbox throws InvalidCastException if the property holds anything other than a
			// bool.
			bool val = (bool)player.customProperties[propertyName];
			
			if(val == compareTo) {
				return true;
			}
		}
		
		return false;
	}
	
	public static bool ComparePlayerString(PhotonPlayer player, string propertyName, string compareTo)
	{
		if(!PhotonHelper.CanInteractWithProperties())
		{
			return false;
		}
		
		if(player.customProperties.ContainsKey(propertyName))
		{
			string val = (string)player.customProperties[propertyName];
			
			// String == compares contents, so a stored null only matches a null compareTo.
			if(val == compareTo) {
				return true;
			}
		}
		
		return false;
	}
	
	public static bool ComparePlayerInt(PhotonPlayer player, string propertyName, int compareTo)
	{
		if(!PhotonHelper.CanInteractWithProperties())
		{
			return false;
		}
		
		if(player.customProperties.ContainsKey(propertyName))
		{
			// Unboxing to int needs an int stored; a boxed long or short throws even when its
			// number matches.
			int val = (int)player.customProperties[propertyName];
			
			if(val == compareTo) {
				return true;
			}
		}
		
		return false;
	}
	
	public static bool ComparePlayerBool(string player, string propertyName, bool compareTo)
	{
		if(!PhotonHelper.CanInteractWithProperties())
		{
			return false;
		}
		
		// Linear search by name; with duplicate names the first player in the list wins, and a
		// missing player logs a warning and returns false.
		for(int i = 0; i < PhotonNetwork.playerList.Length; i++) {
			
			if(PhotonNetwork.playerList[i].name == player) {
				return ComparePlayerBool(PhotonNetwork.playerList[i], propertyName, compareTo);
			}
		}
		
		Debug.LogWarning("Player + '" + player + "' doesn't exist");
		return false;
	}
	
	public static bool ComparePlayerString(string player, string propertyName, string compareTo)
	{
		if(!PhotonHelper.CanInteractWithProperties())
		{
			return false;
		}
		
		for(int i = 0; i < PhotonNetwork.playerList.Length; i++) {
			
			if(PhotonNetwork.playerList[i].name == player) {
				return ComparePlayerString(PhotonNetwork.playerList[i], propertyName, compareTo);
			}
		}
		
		Debug.LogWarning("Player + '"+player+"' doesn't exist");
		return false;
	}
	
	public static bool ComparePlayerInt(string player, string propertyName, int compareTo)
	{
		if(!PhotonHelper.CanInteractWithProperties())
		{
			return false;
		}
		
		for(int i = 0; i < PhotonNetwork.playerList.Length; i++) {
			
			if(PhotonNetwork.playerList[i].name == player) {
				return ComparePlayerInt(PhotonNetwork.playerList[i], propertyName, compareTo);
			}
		}
		
		Debug.LogWarning("Player + '" + player + "' doesn't exist");
		return false;
	}
	
	/// <summary>
	/// On success writes the value into val; on failure val keeps the caller's value, so initialise
	/// it as a default.
	/// </summary>
	public static bool GetPlayerBool(PhotonPlayer player, string propertyName, ref bool val)
	{
		if(!PhotonHelper.CanInteractWithProperties())
		{
			return false;
		}
		
		// Unlike the string and int player getters, a missing key here returns false without
		// logging.
		if(player.customProperties.ContainsKey(propertyName))
		{
			val = (bool)player.customProperties[propertyName];
			return true;
		}
		
		return false;
	}
	
	public static bool GetPlayerString(PhotonPlayer player, string propertyName, ref string val)
	{
		if(!PhotonHelper.CanInteractWithProperties())
		{
			return false;
		}
		
		if(player.customProperties.ContainsKey(propertyName))
		{
			val = (string)player.customProperties[propertyName];
			return true;
		}
		
		// Missing keys in the string and int player getters are logged as errors naming the
		// property and the player.
		Debug.LogError("Property '" + propertyName + "' doesn't exist in the player: " + player.name);
		return false;
	}
	
	public static bool GetPlayerInt(PhotonPlayer player, string propertyName, ref int val)
	{
		if(!PhotonHelper.CanInteractWithProperties())
		{
			return false;
		}
		
		if(player.customProperties.ContainsKey(propertyName))
		{
			val = (int)player.customProperties[propertyName];
			return true;
		}
		
		Debug.LogError("Property '" + propertyName + "' doesn't exist in the player: " + player.name);
		return false;
	}
	
	/// <summary>
	/// Room comparisons read PhotonNetwork.room, and unlike the player comparisons they log an
	/// error when the key is missing.
	/// </summary>
	public static bool CompareRoomBool(string propertyName, bool compareTo)
	{
		if(!PhotonHelper.CanInteractWithProperties())
		{
			return false;
		}
		
		if(PhotonNetwork.room.customProperties.ContainsKey(propertyName))
		{
			bool val = (bool)PhotonNetwork.room.customProperties[propertyName];
			
			if(val == compareTo) {
				return true;
			}
		}
		else {
			Debug.LogError("Property '" + propertyName + "' doesn't exist in the room");	
		}
		
		return false;
	}
	
	public static bool CompareRoomString(PhotonPlayer player, string propertyName, string compareTo)
	{
		if(!PhotonHelper.CanInteractWithProperties())
		{
			return false;
		}
		
		if(PhotonNetwork.room.customProperties.ContainsKey(propertyName))
		{
			string val = (string)PhotonNetwork.room.customProperties[propertyName];
			
			if(val == compareTo) {
				return true;
			}
		}
		else {
			Debug.LogError("Property '" + propertyName + "' doesn't exist in the room");	
		}
		
		return false;
	}
	
	public static bool CompareRoomInt(PhotonPlayer player, string propertyName, int compareTo)
	{
		if(!PhotonHelper.CanInteractWithProperties())
		{
			return false;
		}
		
		if(PhotonNetwork.room.customProperties.ContainsKey(propertyName))
		{
			int val = (int)PhotonNetwork.room.customProperties[propertyName];
			
			if(val == compareTo) {
				return true;
			}
		}
		else {
			Debug.LogError("Property '" + propertyName + "' doesn't exist in the room");	
		}
		
		return false;
	}
	
	public static bool GetRoomBool(string propertyName, ref bool val)
	{
		if(!PhotonHelper.CanInteractWithProperties())
		{
			return false;
		}
		
		if(PhotonNetwork.room.customProperties.ContainsKey(propertyName))
		{
			val = (bool)PhotonNetwork.room.customProperties[propertyName];
			return true;
		}
		
		Debug.LogError("Property '" + propertyName + "' doesn't exist in the room");
		return false;
	}
	
	/// <summary>
	/// Returns false silently on a missing key, unlike the bool and int room getters.
	/// </summary>
	public static bool GetRoomString(string propertyName, ref string val)
	{
		if(!PhotonHelper.CanInteractWithProperties())
		{
			return false;
		}
		
		if(PhotonNetwork.room.customProperties.ContainsKey(propertyName))
		{
			val = (string)PhotonNetwork.room.customProperties[propertyName];
			return true;
		}
		
		return false;
	}
	
	public static bool GetRoomInt(string propertyName, ref int val)
	{
		if(!PhotonHelper.CanInteractWithProperties())
		{
			return false;
		}
		
		if(PhotonNetwork.room.customProperties.ContainsKey(propertyName))
		{
			val = (int)PhotonNetwork.room.customProperties[propertyName];
			return true;
		}
		
		Debug.LogError("Property '" + propertyName + "' doesn't exist in the room");
		return false;
	}
	
	/// <summary>
	/// The RoomInfo readers skip the CanInteractWithProperties gate and read whatever room object
	/// is passed in.
	/// </summary>
	public static bool GetRoomInfoInt(RoomInfo room, string propertyName, ref int val)
	{
		if(room.customProperties.ContainsKey(propertyName))
		{
			// Same unboxing rule: a value stored as another numeric type, such as a byte or long,
			// throws instead of converting.
			val = (int)room.customProperties[propertyName];
			return true;
		}
		
		Debug.LogError("Property '" + propertyName + "' doesn't exist in the room");
		return false;
	}
	
	public static bool GetRoomInfoString(RoomInfo room, string propertyName, ref string val)
	{
		if(room.customProperties.ContainsKey(propertyName))
		{
			val = (string)room.customProperties[propertyName];
			return true;
		}
		
		Debug.LogError("Property '" + propertyName + "' doesn't exist in the room");
		return false;
	}
	
	public static bool GetRoomInfoBool(RoomInfo room, string propertyName, ref bool val)
	{
		if(room.customProperties.ContainsKey(propertyName))
		{
			val = (bool)room.customProperties[propertyName];
			return true;
		}
		
		Debug.LogError("Property '" + propertyName + "' doesn't exist in the room");
		return false;
	}
}
