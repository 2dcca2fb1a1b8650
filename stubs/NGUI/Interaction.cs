// Stand-in for NGUI's interaction pieces and helpers: UICamera (its settings; a click is the host's
// SendMessage("OnClick") on the button's GameObject), UIButton, UIButtonMessage (with this game's added
// isParameterized/parameter), UIGrid (lays its children out in cells) and NGUITools. Not NGUI.
using System.Collections.Generic;
using UnityEngine;

public class UICamera : MonoBehaviour
{
    public bool useMouse = true;
}

/// <summary>A button's colours and enabled state; a disabled button takes no clicks (its collider is off).</summary>
public class UIButton : MonoBehaviour
{
    public Color defaultColor = Color.white;
    public Color hover = new Color(0.88f, 0.88f, 0.88f, 1f);
    public Color pressed = new Color(0.72f, 0.72f, 0.72f, 1f);
    [SerializeField] bool mEnabled = true;

    public bool isEnabled
    {
        get { Collider c = collider; return c != null ? c.enabled : mEnabled; }
        set { mEnabled = value; Collider c = collider; if (c != null) c.enabled = value; }
    }
}

/// <summary>On its trigger, sends functionName to target (this object when unset), with the game's
/// parameter string when isParameterized, else with this button's GameObject.</summary>
public class UIButtonMessage : MonoBehaviour
{
    public enum Trigger { OnClick, OnMouseOver, OnMouseOut, OnPress, OnRelease, OnDoubleClick }

    public GameObject target;
    public string functionName;
    public Trigger trigger = Trigger.OnClick;
    public bool isParameterized;
    public string parameter;

    void OnClick() { if (trigger == Trigger.OnClick) Send(); }
    void OnDoubleClick() { if (trigger == Trigger.OnDoubleClick) Send(); }
    void OnHover(bool isOver) { if (trigger == (isOver ? Trigger.OnMouseOver : Trigger.OnMouseOut)) Send(); }
    void OnPress(bool isPressed) { if (trigger == (isPressed ? Trigger.OnPress : Trigger.OnRelease)) Send(); }

    void Send()
    {
        if (!enabled || string.IsNullOrEmpty(functionName)) return;
        UIButton button = GetComponent<UIButton>();
        if (button != null && !button.isEnabled) return;
        GameObject to = target != null ? target : gameObject;
        to.SendMessage(functionName, isParameterized ? (object)parameter : gameObject, SendMessageOptions.DontRequireReceiver);
    }
}

/// <summary>Lays its active children out in cells, row by row (Horizontal) or column by column (Vertical),
/// maxPerLine to a line (0: one line), in child order or by name when sorted; z is kept.</summary>
public class UIGrid : MonoBehaviour
{
    public enum Arrangement { Horizontal, Vertical }

    public Arrangement arrangement = Arrangement.Horizontal;
    public int maxPerLine;
    public float cellWidth = 200f, cellHeight = 200f;
    public bool sorted;
    /// <summary>Set to reposition in the grid's next Update.</summary>
    public bool repositionNow;
    bool mStarted;

    void Start() { mStarted = true; Reposition(); }

    void Update()
    {
        if (!repositionNow) return;
        repositionNow = false;
        Reposition();
    }

    public void Reposition()
    {
        // Before its Start (inactive or just made) the grid lays out when it starts.
        if (!mStarted) { repositionNow = true; return; }
        var children = new List<Transform>();
        foreach (Transform t in transform) if (t.gameObject.activeSelf) children.Add(t);
        if (sorted) children.Sort((a, b) => string.CompareOrdinal(a.name, b.name));
        int x = 0, y = 0;
        foreach (Transform t in children)
        {
            float z = t.localPosition.z;
            t.localPosition = arrangement == Arrangement.Horizontal
                ? new Vector3(cellWidth * x, -cellHeight * y, z)
                : new Vector3(cellWidth * y, -cellHeight * x, z);
            if (++x >= maxPerLine && maxPerLine > 0) { x = 0; ++y; }
        }
    }
}

public static class NGUITools
{
    /// <summary>Activates or deactivates the object. Activating also activates its children, all the way
    /// down, where none of an object's children is active (a panel that was switched off whole).</summary>
    public static void SetActive(GameObject go, bool state)
    {
        if (go == null) return;
        if (!state) { go.SetActive(false); return; }
        Activate(go.transform);
    }

    static void Activate(Transform t)
    {
        t.gameObject.SetActive(true);
        foreach (Transform child in t) if (child.gameObject.activeSelf) return;
        foreach (Transform child in t) Activate(child);
    }

    /// <summary>A new empty object under parent, placed at its origin, on its layer.</summary>
    public static GameObject AddChild(GameObject parent)
    {
        GameObject go = new GameObject("GameObject");
        Place(go, parent);
        return go;
    }

    /// <summary>A copy of prefab under parent, placed at its origin, on its layer.</summary>
    public static GameObject AddChild(GameObject parent, GameObject prefab)
    {
        GameObject go = Object.Instantiate(prefab) as GameObject;
        if (go != null) Place(go, parent);
        return go;
    }

    static void Place(GameObject go, GameObject parent)
    {
        if (parent == null) return;
        Transform t = go.transform;
        t.parent = parent.transform;
        t.localPosition = Vector3.zero;
        t.localRotation = Quaternion.identity;
        t.localScale = Vector3.one;
        go.layer = parent.layer;
    }

    public static AudioSource PlaySound(AudioClip clip) { return PlaySound(clip, 1f, 1f); }
    public static AudioSource PlaySound(AudioClip clip, float volume) { return PlaySound(clip, volume, 1f); }

    /// <summary>Plays the clip once on an AudioSource beside the scene's AudioListener (one is put on the
    /// main camera, or any camera, when the scene has none); null when nothing can hear it.</summary>
    public static AudioSource PlaySound(AudioClip clip, float volume, float pitch)
    {
        if (clip == null || volume <= 0.01f) return null;
        AudioListener listener = Object.FindObjectOfType(typeof(AudioListener)) as AudioListener;
        if (listener == null)
        {
            Camera cam = Camera.main;
            if (cam == null) cam = Object.FindObjectOfType(typeof(Camera)) as Camera;
            if (cam == null) return null;
            listener = cam.gameObject.AddComponent<AudioListener>();
        }
        if (!listener.enabled || !listener.gameObject.activeInHierarchy) return null;
        AudioSource source = listener.audio;
        if (source == null) source = listener.gameObject.AddComponent<AudioSource>();
        source.pitch = pitch;
        source.PlayOneShot(clip, volume);
        return source;
    }

    /// <summary>A random integer from min to max, both included.</summary>
    public static int RandomRange(int min, int max)
    {
        if (min >= max) return min;
        return UnityEngine.Random.Range(min, max + 1);
    }
}
