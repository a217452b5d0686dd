/*
 * Holds a unit's stance and the point it guards: Initialize resets the stance to Aggressive at the
 * unit's current position, and StandGroundAt switches to StandGround at a given point.
 */
using UnityEngine;

/// <summary>
/// Whether the unit holds a place, and which.
/// </summary>
public class StanceComponent : EntityComponentBase
{
    public StanceComponent() { }

    public StanceType StanceType { get; private set; }
    public Vector3 StandGroundPosition { get; private set; }

    public override void Initialize()
    {
        SetStance(StanceType.Aggressive);
    }

    public void SetStance(StanceType stanceType)
    {
        StanceType = stanceType;
        // The current position is recorded whatever stance is set.
        StandGroundPosition = Entity.Position;
    }

    public void StandGroundAt(Vector3 pos)
    {
        StanceType = StanceType.StandGround;
        StandGroundPosition = pos;
    }
}
