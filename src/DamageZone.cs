/// <summary>
/// The body zone a CharDamageReceiver collider stands for, chosen in the inspector.
/// </summary>
public enum DamageZone
{
}
