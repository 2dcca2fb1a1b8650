using UnityEngine;

/// <summary>
/// The Hold To Repeat script resolves the frame rate dependency issue of each player having a different frame rate and
/// allows clicking buttons as fast as possible by simply holding down buttons.
/// </summary>
/// 
public class UIRepeatButton : MonoBehaviour
{
    private float mNextUpdate = 0f;
    private bool mIsPressed = false;

    public GameObject objectToRotate;
    public float repeatInterval = 0.01f;
    public float rotateSpeed = 60f;

    public bool left;
    public bool right;

    /// <summary>
    /// NGUI calls this on press and release; the flag holds while the button is down.
    /// </summary>
    private void OnPress(bool val) { mIsPressed = val; }

    void Update()
    {
        if (left)
        {
            // Real time ignores Time.timeScale, while the rotation uses deltaTime: at 60 degrees
            // per second and 60 fps one step turns about 1 degree.
            if (mIsPressed && mNextUpdate < Time.realtimeSinceStartup)
            {
                mNextUpdate = Time.realtimeSinceStartup + repeatInterval;
                SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
                objectToRotate.transform.Rotate(0f, rotateSpeed * Time.deltaTime, 0f);
            }
        }

        if (right)
        {
            // When left and right are both set, the left block pushes mNextUpdate ahead first, so
            // only left fires.
            if (mIsPressed && mNextUpdate < Time.realtimeSinceStartup)
            {
                mNextUpdate = Time.realtimeSinceStartup + repeatInterval;
                SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
                objectToRotate.transform.Rotate(0f, (-rotateSpeed) * Time.deltaTime, 0f);
            }
        } 
    }
}
