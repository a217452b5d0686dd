/*
 * Builds VFX entities in two steps: SetupNewEntity adds a VFXComponent, then ConfigureVFXEntity
 * has it load the effect for the uid.
 */
using UnityEngine;
using DordeVo;

public class EntityVFXFactory : EntityFactory
{
    public EntityVFXFactory() : base() { }

    public static void SetupNewEntity(Entity entity, string uid, TeamID teamId)
    {
        entity.Add<VFXComponent>();
    }

    public static void ConfigureVFXEntity(Entity entity, string uid, TeamID teamId)
    {
        entity.Get<VFXComponent>().Setup(uid);
    }
}
