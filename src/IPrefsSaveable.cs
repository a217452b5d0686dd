/// <summary>
/// Settings kept in preferences, apart from the game save.
/// </summary>
public interface IPrefsSaveable
{
    void LoadPrefs();
    void SavePrefs();
}
