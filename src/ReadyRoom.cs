/*
 * Declares ReadyRoom, an empty MonoBehaviour with no members.
 */
using UnityEngine;

public class ReadyRoom : MonoBehaviour {

}
