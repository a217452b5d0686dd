/// <summary>
/// The resource a villager works on; Nothing while idle.
/// </summary>
public class CharacterResourceComponent : EntityComponentBase
{
    public CharacterResourceComponent() { }

    public ResourceType ResourceType { get; private set; }

    public void SetResourceType(ResourceType resourceType)
    {
        ResourceType = resourceType;
    }
}
