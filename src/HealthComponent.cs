/// <summary>
/// Health of an entity. At zero health EntityAboutToDie goes out first (a capture may refill the
/// health then); only if the health is still zero does the entity die.
/// </summary>
public class HealthComponent : EntityComponentBase
{
    public HealthComponent() { }

    public float CurHealth { get; private set; }
    public float MaxHealth { get; private set; }

    public void SetAllHealth(float health)
    {
        MaxHealth = health;
        CurHealth = health;
    }

    public void SetCurHealth(float health)
    {
        CurHealth = health;
    }

    public void TakeDamage(float amount, Entity attacker)
    {
        if (CurHealth <= 0)
        {
            return;
        }

        CurHealth = System.Math.Max(CurHealth - amount, 0f);
        Context.Me.EventManager.SendEvent(EventId.EntityDamaged, Entity);

        if (CurHealth <= 0)
        {
            DamageReceivedEvent args = new DamageReceivedEvent();
            args.Entity = Entity;
            args.Attacker = attacker;
            Context.Me.EventManager.SendEvent(EventId.EntityAboutToDie, args);

            if (CurHealth <= 0)
            {
                Die();
            }
        }
    }

    /// <summary>
    /// EntityDied goes out while the entity is still active; then it leaves its team and is
    /// deactivated.
    /// </summary>
    public void Die()
    {
        if (!Entity.IsActive)
        {
            return;
        }

        CurHealth = 0;
        Context.Me.EventManager.SendEvent(EventId.EntityDied, Entity);
        Context.Me.TeamManager.RemoveFromTeam(Entity);
        Entity.Deactivate();
    }
}
