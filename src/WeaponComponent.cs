/// <summary>
/// Fires at the entity's target while it is valid and in range, once every CooldownTime: a melee
/// weapon hits at once, a ranged one asks the entity's script to shoot.
/// </summary>
public class WeaponComponent : EntityComponentBase
{
    private float cooldownTimer;

    public WeaponComponent() { }

    public WeaponType WeaponType { get; set; }
    public float AttackPower { get; set; }
    public float WeaponRange { get; set; }
    public float WeaponRangeSquared { get; set; }
    public float CooldownTime { get; set; }

    public override void Initialize()
    {
        cooldownTimer = 0;
    }

    public override void DoUpdate(float dt)
    {
        if (cooldownTimer > 0)
        {
            cooldownTimer -= dt;
            return;
        }

        Entity target = null;
        if (!EntityUtils.GetValidTarget(Entity, ref target) || !EntityUtils.IsTargetInWeaponRange(Entity, target))
        {
            return;
        }

        cooldownTimer = CooldownTime;
        Context.Me.EventManager.SendEvent(EventId.EntityWeaponReadyToFire, Entity);

        if (WeaponType == WeaponType.Melee)
        {
            target.Get<HealthComponent>().TakeDamage(AttackPower, Entity);
        }
        else
        {
            Context.Me.EventManager.SendEvent(EventId.ShootProjectileRequested, Entity);
        }
    }

    public void ShootProjectile(string projectileId)
    {
        Entity target = null;
        if (EntityUtils.GetValidTarget(Entity, ref target))
        {
            Context.Me.SpawnManager.SpawnProjectile(projectileId, Entity, target);
        }
    }
}
