/*
 * Entity component that adds nothing beyond what EntityComponentBase provides.
 */
using UnityEngine;
using DordeVo;

public class EntityDebugInfoComponent : EntityComponentBase
{
    public EntityDebugInfoComponent() { }
}
