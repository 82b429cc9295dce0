/// <summary>
/// The machines' tags; nameof gives the tag string.
/// </summary>
public enum TagName
{
    Player,
    NetworkPlayer,
    NPC,
}
