/*
 * Holds body, helmet and helmet-mask texture arrays; its Start does nothing.
 */
using UnityEngine;

public class PlayerSkinnedMesh : MonoBehaviour {
	
	//assigned_Textures for the 4 teams
	public Texture[] tps_Body_Textures;
	public Texture[] tps_Helmet_Textures;
	public Texture[] tps_HelmetMask_Textures;
	

	
	void Start () {
		
	}

	
}
