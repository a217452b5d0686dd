/// <summary>
/// Zen is the peaceful mode.
/// </summary>
public enum GameMode
{
    FixedDays,
    Infinite,
    Zen
}
