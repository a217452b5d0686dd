/// <summary>
/// What a villager works at.
/// </summary>
public enum ProfessionType
{
    Nothing,
    Farmer,
    Woodcutter,
    Miner
}
