/// <summary>
/// What a villager works at.
/// </summary>
public enum ProfessionType
{
    Nothing
}
