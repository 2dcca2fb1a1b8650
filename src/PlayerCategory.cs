using UnityEngine;

public class PlayerCategory : MonoBehaviour {

	public enum PlayerType
	{
		Human,
		Robot,
	}
	
	public PlayerType playerType;
	
	void Start () {
	
	}
}
