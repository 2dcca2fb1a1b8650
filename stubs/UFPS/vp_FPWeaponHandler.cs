// Stand-in for UFPS's vp_FPWeaponHandler and vp_FPPlayerEventHandler: the handler wields one weapon of
// its list (1 = the first, 0 = none) by activating its object; the event handler keeps the set of
// states switched on by SetState. Not UFPS.
using System.Collections.Generic;
using UnityEngine;

public class vp_FPWeaponHandler : MonoBehaviour
{
    /// <summary>The weapon objects in order, as the scene lists them (UFPS finds them under the FP camera).</summary>
    public List<GameObject> weapons = new List<GameObject>();
    /// <summary>The wielded weapon: 1 for the first of the list, 0 for none.</summary>
    public int CurrentWeaponID;

    public void SetWeapon(int i)
    {
        if (i < 0 || (weapons.Count > 0 && i > weapons.Count))
        {
            Debug.LogWarning("vp_FPWeaponHandler: there is no weapon " + i + " (" + weapons.Count + " weapons).");
            return;
        }
        CurrentWeaponID = i;
        for (int k = 0; k < weapons.Count; k++)
            if (weapons[k] != null) weapons[k].SetActive(k == i - 1);
    }
}

public class vp_FPPlayerEventHandler : MonoBehaviour
{
    readonly HashSet<string> m_states = new HashSet<string>();

    /// <summary>Switches a named state (for example "Rifle_Zoom") on or off. The player here has no UFPS
    /// child components for recursive or includeDisabled to reach, so only this handler's set changes.</summary>
    public void SetState(string state, bool enabled = true, bool recursive = false, bool includeDisabled = false)
    {
        if (enabled) m_states.Add(state); else m_states.Remove(state);
    }

    /// <summary>Not UFPS API: whether SetState last switched the state on, for a test to read.</summary>
    public bool IsStateEnabled(string state) { return m_states.Contains(state); }
}
