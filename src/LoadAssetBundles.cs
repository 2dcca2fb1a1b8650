/*
 * Declares LoadAssetBundles, a MonoBehaviour with no fields or methods.
 */
using UnityEngine;

public class LoadAssetBundles : MonoBehaviour {
}
