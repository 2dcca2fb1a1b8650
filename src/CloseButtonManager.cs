using UnityEngine;

/// <summary>
/// The close button of a map-name row in the field editor's map list.
/// </summary>
public class CloseButtonManager : MonoBehaviour
{
    public string MapName;

    void OnClick()
    {
        ((FieldEditor)FindObjectOfType(typeof(FieldEditor))).StartCoroutine("DeleteRespectiveMap", MapName);
    }
}
