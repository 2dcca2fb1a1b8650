using UnityEngine;

public class TwistController : MonoBehaviour {

	public Transform m_hips;
	public Transform[] m_spineBones;

	public float m_twist;

	void Start () {
	}
	
	/// <summary>
	/// Runs after animation each frame, so the twist lands on top of the animated pose.
	/// </summary>
	void LateUpdate () {
		m_hips.rotation *= Quaternion.AngleAxis(m_twist, Vector3.up); //Rotate the hips around the up (y) axis.
		float degrees = m_twist / m_spineBones.Length; //Spread the twist evenly across all of the spine bones.
		for(int i=0; i<m_spineBones.Length; i++) {
			// Shares grow from zero; with 30 degrees over 3 bones they get 0, 10 and 20.
			m_spineBones[i].rotation *= Quaternion.AngleAxis(degrees*i, Vector3.forward);
		}
	}
}
