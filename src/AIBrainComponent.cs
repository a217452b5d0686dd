using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Queues the entity's brain in AIBrainManager every think interval; the best scored action runs.
/// </summary>
public class AIBrainComponent : EntityComponentBase, IAIBrainComponent
{
    private const float THINK_INTERVAL = 0.5f;

    private List<GameComponentBase> actions;
    private float thinkTimer;

    public AIBrainComponent() { }

    public override void Initialize()
    {
        if (actions == null)
        {
            actions = new List<GameComponentBase> { new AIAttackAction(Entity) };
        }
        // Spread the brains over the interval so they do not all think in the same frame.
        thinkTimer = Random.Range(0f, THINK_INTERVAL);
    }

    public override void DoUpdate(float dt)
    {
        for (int i = 0; i < actions.Count; i++)
        {
            actions[i].DoUpdate(dt);
        }

        thinkTimer -= dt;
        if (thinkTimer <= 0)
        {
            thinkTimer = THINK_INTERVAL;
            Context.Me.AIBrainManager.QueueBrain(this);
        }
    }

    public List<GameComponentBase> GetComponents()
    {
        return actions;
    }

    public void OnActionFound(AIActionBase action)
    {
        action.Execute();
    }
}
