/*
 * Flies a projectile entity toward its target and resolves the hit. StartMovingTo sets the flight
 * time from distance and Speed. Each DoUpdate then homes on a point one unit above the target
 * until that time runs out or the projectile comes close. On arrival it deals AttackPower damage
 * credited to Attacker and kills the projectile's own entity.
 */
using UnityEngine;
using DordeVo;

public class ProjectileMoveComponent : EntityComponentBase
{
    public ProjectileMoveComponent() { }

    public float Speed { get; set; }
    public float TurnSpeed { get; set; }

    public bool IsMoving { get; private set; }

    public Entity Attacker { get; set; }
    public Entity Target { get; set; }
    public float AttackPower { get; set; }

    private Vector3 fromPos;
    private Vector3 endPos;
    private float travelTime;

    public override void Destroy()
    {
        IsMoving = false;

        Attacker = null;
        Target = null;
    }

    public override void DoUpdate(float dt)
    {
        // This check comes before IsMoving, so a projectile whose target is gone dies even if it
        // was never started.
        if (!EntityUtils.IsValid(Target))
        {
            Entity.Get<HealthComponent>().Die();
            return;
        }

        // move to pos or enemy's pos
        if (IsMoving)
        {
            travelTime -= dt;

            // Hit happens when the flight time runs out or within about 0.45 units of the point it
            // homes on (0.2 squared distance), whichever comes first.
            if (travelTime <= 0.0f || (Target.Position + Vector3.up - Entity.Position).sqrMagnitude <= 0.2f)
            {
                IsMoving = false;

                // The target is checked again just before the blood effect and damage are applied.
                if(EntityUtils.IsValid(Target))
                {
                    Utils.PlayVFX("vfxBloodSplatter", Target.Position + Vector3.up, Quaternion.LookRotation((Target.Position - fromPos).normalized, Vector3.up));
                    Target.Get<HealthComponent>().TakeDamage(AttackPower, Attacker);
                }

                Entity.Get<HealthComponent>().Die();
            }
            else
            {
                // The projectile re-aims at the target's current position every frame and steps
                // Speed × dt forward, so it follows a moving target.
                Entity.GO.transform.LookAt(Target.Position + Vector3.up);
                Entity.GO.transform.Translate(Vector3.forward * Speed * dt);
            }
        }
    }

    public void StartMovingTo(Vector3 fromPos, Vector3 endPos)
    {
        this.fromPos = fromPos;
        this.endPos = endPos;
        IsMoving = true;

        Vector3 startPos = Entity.Position;
        float dist = (endPos - startPos).magnitude;
        // Speed must be set before this call. Example: 10 units at Speed 20 gives 0.5 seconds of
        // flight.
        travelTime = dist / Speed;
    }
}
