/*
 * Declares a MonoBehaviour whose Awake and Update methods are both empty and add no behaviour.
 */
using UnityEngine;

public class PaintBallBullet_Local : MonoBehaviour {

	void Awake () {
	}
	
	void Update () {
	}
}
