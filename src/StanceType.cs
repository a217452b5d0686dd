/// <summary>
/// Aggressive units chase what they see; StandGround units hold the place they were sent to.
/// </summary>
public enum StanceType
{
    Aggressive,
    StandGround
}
