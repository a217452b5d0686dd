/// <summary>
/// Phases of a session: main menu, game running, game ended.
/// </summary>
public enum GameState
{
    MainMenu,
    GameStarted,
    GameEnded
}
