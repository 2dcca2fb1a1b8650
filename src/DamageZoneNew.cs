/// <summary>
/// The body zone a chararacterHitReceiver collider stands for, chosen in the inspector.
/// </summary>
public enum DamageZoneNew
{
}
