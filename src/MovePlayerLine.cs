using UnityEngine;
/// <summary>
/// This is the MovePlayerLine script added on the PlayerRankLine which is a dynamic object that is positioned
/// by changing its' coordinates as the player gains in experience score and becomes ranked as an elite soldier
/// 
/// Location of sample reference game object asset is in the Menus/Menu/StartMenu/BottomMenu/RankingMenu/Inside/PlayerRankLine
///  This object is a slightly altered duplication of the Menus/Menu/StartMenu/BottomMenu/RankingMenu/PlayerRankLabel
/// </summary>
public class MovePlayerLine : MonoBehaviour {

	// Use this for initialization
    /// <summary>
    /// place object on rank indicator line
    /// </summary>
	void Start () 
	{
        // Runs once on Start: snaps the line to 35 units along its parent's negative local z, with
        // no rotation.
        this.gameObject.transform.localPosition = new Vector3(0, 0, -35);
        this.gameObject.transform.localRotation = Quaternion.identity;
	}
}
