/*
 * Game event naming a stance type and its entity, both set together through SetParams.
 */
using UnityEngine;
using DordeVo;

public class StanceChangeEvent : GameEvent
{
    public StanceChangeEvent() { }

    public StanceType StanceType { get; private set; }

    public void SetParams(StanceType stanceType, Entity entity)
    {
        StanceType = stanceType;
        Entity = entity;
    }
}
