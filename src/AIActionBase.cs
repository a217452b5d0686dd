/// <summary>
/// One thing a brain can choose to do. Evaluate scores it; the brain runs the best with Execute,
/// after which the action rests for CooldownTime.
/// </summary>
public class AIActionBase : GameComponentBase
{
    private float cooldownTimer;

    public AIActionBase(Entity entity, float cooldownTime)
    {
        Entity = entity;
        CooldownTime = cooldownTime;
    }

    public Entity Entity { get; private set; }
    public float CooldownTime { get; private set; }

    public bool IsInCooldown
    {
        get { return cooldownTimer > 0; }
    }

    public virtual void Evaluate(out float score, out float scoreMultiplier)
    {
        score = 0;
        scoreMultiplier = 0;
    }

    public virtual void Execute()
    {
        cooldownTimer = CooldownTime;
    }

    public override void DoUpdate(float dt)
    {
        if (cooldownTimer > 0)
        {
            cooldownTimer -= dt;
        }
    }
}
