/// <summary>
/// Marks an entity whose model plays animations.
/// </summary>
public class AnimationComponent : EntityComponentBase
{
    public AnimationComponent() { }
}
