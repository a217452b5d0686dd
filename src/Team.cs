using System.Collections.Generic;

/// <summary>
/// The living entities of one side.
/// </summary>
public class Team
{
    public Team()
    {
        EntityList = new List<Entity>();
    }

    public List<Entity> EntityList { get; private set; }
}
