// Stand-in for UFPS's vp_FPController and vp_FPInput: the input component reads the "Horizontal" and
// "Vertical" axes (none while the game's chat is open) and the controller walks the player through its
// CharacterController each fixed step. Not UFPS.
using UnityEngine;

public class vp_FPController : MonoBehaviour
{
    /// <summary>Walking speed in metres per second at full input.</summary>
    public float MoveSpeed = 4f;
    /// <summary>The wanted move, x sideways and y forward, each -1..1; set by vp_FPInput.</summary>
    public Vector2 InputMoveVector;

    // Moves on the ground plane of the player's own heading.
    void FixedUpdate()
    {
        CharacterController cc = GetComponent<CharacterController>();
        if (cc == null) return;
        Vector2 input = InputMoveVector.sqrMagnitude > 1f ? InputMoveVector.normalized : InputMoveVector;
        Vector3 forward = transform.forward, right = transform.right;
        forward.y = 0f; right.y = 0f;
        Vector3 direction = forward.normalized * input.y + right.normalized * input.x;
        cc.Move(direction * MoveSpeed * Time.deltaTime);
    }

    void OnDisable() { InputMoveVector = Vector2.zero; }
}

public class vp_FPInput : MonoBehaviour
{
    /// <summary>Added by the game: while its chat line is open, keys type text and do not move the player.</summary>
    public bool isChatActive;
    /// <summary>Added by the game: its PlayerUISetup (typed MonoBehaviour here, as the game's class is not visible to the stand-ins).</summary>
    public MonoBehaviour playerUISetupScript;

    void Update()
    {
        vp_FPController controller = GetComponent<vp_FPController>();
        if (controller == null) return;
        controller.InputMoveVector = isChatActive ? Vector2.zero
            : new Vector2(Input.GetAxis("Horizontal"), Input.GetAxis("Vertical"));
    }

    void OnDisable()
    {
        vp_FPController controller = GetComponent<vp_FPController>();
        if (controller != null) controller.InputMoveVector = Vector2.zero;
    }
}
