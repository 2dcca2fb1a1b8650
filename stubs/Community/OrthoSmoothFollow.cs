// Stand-in for the community OrthoSmoothFollow camera script (the minimap camera): in LateUpdate it
// eases toward its target's x and z and keeps its own height. Not the community script.
using UnityEngine;

public class OrthoSmoothFollow : MonoBehaviour
{
    public Transform target;
    /// <summary>How fast it catches up: each frame it closes smoothing x deltaTime of the gap.</summary>
    public float smoothing = 5f;

    void LateUpdate()
    {
        if (target == null) return;
        Vector3 goal = new Vector3(target.position.x, transform.position.y, target.position.z);
        transform.position = Vector3.Lerp(transform.position, goal, smoothing * Time.deltaTime);
    }
}
