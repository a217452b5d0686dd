/*
 * Steers a unit by setting its NavMeshAgent's speed and destination; Initialize aims it at its own
 * position, and a Speed change only takes effect at the next StartMovingTo.
 */
using UnityEngine;
using UnityEngine.AI;

/// <summary>
/// Walks the entity through its NavMeshAgent.
/// </summary>
public class MoveComponent : EntityComponentBase
{
    public MoveComponent() { }

    public float Speed { get; set; }
    public float TurnSpeed { get; set; }
    public Vector3 Destination { get; private set; }

    public override void Initialize()
    {
        StartMovingTo(Entity.Position);
    }

    public void StartMovingTo(Vector3 pos)
    {
        NavMeshAgent agent = Entity.GO.GetComponent<NavMeshAgent>();
        Destination = pos;
        agent.speed = Speed;
        agent.destination = pos;
    }
}
