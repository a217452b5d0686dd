/// <summary>
/// Which side an entity fights for; captured creeps join the side of their captor.
/// </summary>
public enum TeamID
{
    Enemy,
    Friendly,
    FriendlyNeutral
}
