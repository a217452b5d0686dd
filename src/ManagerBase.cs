/// <summary>
/// Base of the managers Context creates and drives.
/// </summary>
public class ManagerBase : GameComponentBase
{
    public ManagerBase() { }
}
