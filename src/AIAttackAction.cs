using UnityEngine;

/// <summary>
/// Attack: keeps a valid target, or picks the nearest hostile entity within vision range, and
/// walks toward it until it is in weapon range.
/// </summary>
public class AIAttackAction : AIActionBase
{
    private const float COOLDOWN = 1f;
    /// <summary>
    /// Share of the weapon range the unit closes to, so it stops inside it.
    /// </summary>
    private const float APPROACH_RANGE = 0.8f;

    private Entity chosen;

    public AIAttackAction(Entity entity) : base(entity, COOLDOWN) { }

    public override void Evaluate(out float score, out float scoreMultiplier)
    {
        score = 0;
        scoreMultiplier = 1;
        chosen = null;

        if (!EntityUtils.IsValidAndAlive(Entity))
        {
            return;
        }

        TargetComponent targetComponent = Entity.Get<TargetComponent>();
        chosen = EntityUtils.IsTargetValid(Entity) ? targetComponent.Target : targetComponent.FindNearestHostile();
        if (chosen != null)
        {
            // Nearer targets score higher.
            score = 1f / (1f + (chosen.Position - Entity.Position).magnitude);
        }
    }

    public override void Execute()
    {
        base.Execute();

        Entity.Get<TargetComponent>().Target = chosen;
        if (!EntityUtils.IsTargetInWeaponRange(Entity, chosen))
        {
            Vector3 fromTarget = (Entity.Position - chosen.Position).normalized;
            float range = Entity.Get<WeaponComponent>().WeaponRange * APPROACH_RANGE;
            Entity.Get<MoveComponent>().StartMovingTo(chosen.Position + fromTarget * range);
        }
    }
}
