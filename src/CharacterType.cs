/// <summary>
/// A character's kind, parsed from the SubType column.
/// </summary>
public enum CharacterType
{
    Nothing,
    Villager,
    Warrior,
    Enemy,
    BountyHunter,
    Monster
}
