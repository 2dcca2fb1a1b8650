// Stand-in for NGUI's widgets (UIWidget, UILabel, UISprite, UISlicedSprite, UIFilledSprite, UITexture) and
// data controls (UIInput, UIPopupList, UITextList): components that keep the data the scripts set and read,
// and send their NGUI messages (input submit, popup selection change). Nothing is drawn. Not NGUI.
using System;
using System.Collections.Generic;
using UnityEngine;

public class UIWidget : MonoBehaviour
{
    [SerializeField] Color mColor = Color.white;

    public Color color { get { return mColor; } set { mColor = value; } }
    public float alpha { get { return mColor.a; } set { mColor.a = value; } }
}

public class UILabel : UIWidget
{
    [SerializeField] string mText = "";
    /// <summary>Glyph height in pixels; a glyph is taken to advance half of it (a monospaced measure).</summary>
    public int fontSize = 16;

    public string text { get { return mText; } set { mText = value ?? ""; } }

    /// <summary>The label fits its text (NGUI 3's "resize freely"): the longest line's length in pixels.</summary>
    public int width
    {
        get
        {
            int longest = 0;
            foreach (string line in mText.Split('\n')) longest = Math.Max(longest, line.Length);
            return Math.Max(2, Mathf.CeilToInt(longest * fontSize * 0.5f));
        }
    }
}

public class UISprite : UIWidget
{
    [SerializeField] string mSpriteName = "";
    public string spriteName { get { return mSpriteName; } set { mSpriteName = value; } }
}

public class UISlicedSprite : UISprite { }

public class UIFilledSprite : UISprite
{
    [SerializeField] float mFillAmount = 1f;
    public float fillAmount { get { return mFillAmount; } set { mFillAmount = Mathf.Clamp01(value); } }
}

public class UITexture : UIWidget
{
    [SerializeField] Texture mTexture;
    [SerializeField] Material mMaterial;

    public Material material { get { return mMaterial; } set { mMaterial = value; } }
    public Texture mainTexture
    {
        get { return mTexture != null ? mTexture : (mMaterial != null ? mMaterial.mainTexture : null); }
        set { mTexture = value; if (mMaterial != null) mMaterial.mainTexture = value; }
    }
}

/// <summary>A text field. Submit() is what pressing Enter in it does: functionName goes to eventReceiver with the text.</summary>
public class UIInput : MonoBehaviour
{
    static UIInput s_selected;

    [SerializeField] string mText = "";
    public GameObject eventReceiver;
    public string functionName = "OnSubmit";

    public string value { get { return mText; } set { mText = value ?? ""; } }
    public string text { get { return value; } set { this.value = value; } }

    /// <summary>One input has the keyboard focus at a time; OnSelect(bool) goes to the input losing it and the one taking it.</summary>
    public bool isSelected
    {
        get { return s_selected == this && s_selected != null; }
        set
        {
            if (value == isSelected) return;
            UIInput previous = s_selected;
            s_selected = value ? this : null;
            if (previous != null && previous != this) previous.SendMessage("OnSelect", false, SendMessageOptions.DontRequireReceiver);
            SendMessage("OnSelect", value, SendMessageOptions.DontRequireReceiver);
        }
    }

    /// <summary>The user pressed Enter: sends functionName(text) to eventReceiver (this object when unset).</summary>
    public void Submit()
    {
        if (string.IsNullOrEmpty(functionName)) return;
        GameObject target = eventReceiver != null ? eventReceiver : gameObject;
        target.SendMessage(functionName, mText, SendMessageOptions.DontRequireReceiver);
    }
}

/// <summary>A drop-down list. Changing the selection sends functionName(selection) to eventReceiver.</summary>
public class UIPopupList : MonoBehaviour
{
    public List<string> items = new List<string>();
    public GameObject eventReceiver;
    public string functionName = "OnSelectionChange";
    [SerializeField] string mSelectedItem;

    public string selection
    {
        get { return mSelectedItem; }
        set
        {
            if (mSelectedItem == value) return;
            mSelectedItem = value;
            if (eventReceiver != null && !string.IsNullOrEmpty(functionName))
                eventReceiver.SendMessage(functionName, mSelectedItem, SendMessageOptions.DontRequireReceiver);
        }
    }
    public string value { get { return selection; } set { selection = value; } }

    // On start the list announces its selection, the first item when none is set.
    void Start()
    {
        string initial = string.IsNullOrEmpty(mSelectedItem) ? (items.Count > 0 ? items[0] : null) : mSelectedItem;
        mSelectedItem = null;
        if (initial != null) selection = initial;
    }
}

/// <summary>A scrolling text list: the last maxEntries lines, shown one per line in the UILabel on this object.</summary>
public class UITextList : MonoBehaviour
{
    public int maxEntries = 50;
    /// <summary>The lines held, oldest first.</summary>
    public List<string> lines = new List<string>();

    public void Add(string text)
    {
        lines.Add(text);
        while (maxEntries > 0 && lines.Count > maxEntries) lines.RemoveAt(0);
        Show();
    }

    public void Clear()
    {
        lines.Clear();
        Show();
    }

    void Show()
    {
        UILabel label = GetComponent<UILabel>();
        if (label != null) label.text = string.Join("\n", lines.ToArray());
    }
}
