/// <summary>
/// How fast the player steps; the value indexes FootStepAudio's step periods (Walk 0.8 s, Run 0.5 s).
/// </summary>
public enum FootStepSpeed
{
	Walk,
	Run,
}
