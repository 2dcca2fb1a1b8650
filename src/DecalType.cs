using UnityEngine;

/// <summary>
/// One kind of paint splat, set up in the inspector: the material its decals are drawn with.
/// </summary>
[System.Serializable]
public class DecalType
{
    public Material i_material;
}
