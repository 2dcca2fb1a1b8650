using UnityEngine;

public class DestroySplat : MonoBehaviour {
    public GameObject splat;
    /// <summary>
    /// Seconds until the splat is destroyed. This component is destroyed one second later.
    /// </summary>
    public float timeTillDead;
	// Use this for initialization
	void Start () {
        // destroy splat after amount of time
        Destroy(splat, timeTillDead);

        // destroy script after object is deleted, so a script isn't running without an object
        Destroy(this, timeTillDead + 1f);
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
