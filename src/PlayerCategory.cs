/*
 * Marks an object as Human or Robot; Player equals Human.
 */
using UnityEngine;

public class PlayerCategory : MonoBehaviour {

	public enum PlayerType
	{
		Human,
		Robot,
		Player = Human,
	}
	
	public PlayerType playerType;
	
	void Start () {
	
	}
}
