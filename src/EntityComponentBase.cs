/// <summary>
/// Base of the components an Entity holds; Entity is the owner.
/// </summary>
public class EntityComponentBase : GameComponentBase
{
    public EntityComponentBase() { }

    public Entity Entity { get; internal set; }
}
