/// <summary>
/// The kind of match a new room is created for.
/// </summary>
public enum NetGameType
{
    FreeForAll,
}
