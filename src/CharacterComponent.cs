/// <summary>
/// A character's kind and data row.
/// </summary>
public class CharacterComponent : EntityComponentBase
{
    public CharacterComponent() { }

    /// <summary>
    /// The data row and uid are set separately from outside, and this class does not check that
    /// they match.
    /// </summary>
    public EntityVO CharacterRow { get; set; }
    public string CharacterUid { get; set; }
    public CharacterType CharacterType { get; private set; }
    public ProfessionType ProfessionType { get; private set; }

    /// <summary>
    /// The kind and profession change only through these setters.
    /// </summary>
    public void SetCharacterType(CharacterType characterType)
    {
        CharacterType = characterType;
    }

    public void SetProfessionType(ProfessionType professionType)
    {
        ProfessionType = professionType;
    }
}
