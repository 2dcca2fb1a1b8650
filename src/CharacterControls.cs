using UnityEngine;

/// <summary>
/// Marks the third-person character; MovementAnimationSetup only looks it up.
/// </summary>
public class CharacterControls : MonoBehaviour
{
}
