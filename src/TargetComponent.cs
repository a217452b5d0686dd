using System;
using System.Collections.Generic;

/// <summary>
/// What the entity attacks; every change of target is sent as EntityTargetSet.
/// </summary>
public class TargetComponent : EntityComponentBase
{
    private Entity target;

    public TargetComponent() { }

    public float VisionRange { get; set; }

    public Entity Target
    {
        get { return target; }
        set
        {
            if (target == value)
            {
                return;
            }
            target = value;

            TargetSetEvent args = new TargetSetEvent();
            args.Entity = Entity;
            args.Target = value;
            Context.Me.EventManager.SendEvent(EventId.EntityTargetSet, args);
        }
    }

    public override void Initialize()
    {
        target = null;
    }

    public override void RegisterEvents()
    {
        ObserveEvent(EventId.EntityDied);
    }

    /// <summary>
    /// A target that dies stops being the target, so its respawn in the same object is not attacked.
    /// </summary>
    public override void OnEvent(EventId eventId, GameEvent args)
    {
        if (args.Entity == target)
        {
            Target = null;
        }
    }

    /// <summary>
    /// The nearest targetable hostile entity within VisionRange, or null.
    /// </summary>
    public Entity FindNearestHostile()
    {
        Entity nearest = null;
        float nearestSqr = VisionRange * VisionRange;

        foreach (TeamID teamId in Enum.GetValues(typeof(TeamID)))
        {
            List<Entity> entities = Context.Me.TeamManager.GetTeam(teamId).EntityList;
            for (int i = 0; i < entities.Count; i++)
            {
                Entity other = entities[i];
                if (EntityUtils.IsHostile(Entity, other) && EntityUtils.IsTargetable(other))
                {
                    float sqr = (other.Position - Entity.Position).sqrMagnitude;
                    if (sqr <= nearestSqr)
                    {
                        nearestSqr = sqr;
                        nearest = other;
                    }
                }
            }
        }
        return nearest;
    }
}
