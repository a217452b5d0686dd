/*
 * Builds projectile entities in two steps: SetupNewEntity adds the health, view and
 * projectile-move components, and ConfigureProjectileEntity must follow, since it gets those
 * components and fills them from the EntityVO row found by uid before playing the spawn sound.
 */
using DordeVo;

public class EntityProjectileFactory : EntityFactory
{
    public EntityProjectileFactory() : base() { }

    public static void SetupNewEntity(Entity entity, string uid, TeamID teamId)
    {
        entity.Add<HealthComponent>();
        entity.Add<ViewComponent>();
        entity.Add<ProjectileMoveComponent>();
    }

    public static void ConfigureProjectileEntity(Entity entity, string uid, TeamID teamId)
    {
        EntityVO vo = BaseVO.GetVO<EntityVO>(uid);

        entity.Get<ViewComponent>().SetView(vo);
        entity.Get<HealthComponent>().SetAllHealth(vo.Health);

        ProjectileMoveComponent moveComp = entity.Get<ProjectileMoveComponent>();
        moveComp.Speed = vo.Speed;
        moveComp.TurnSpeed = vo.TurnSpeed;

        Context.Me.EventManager.SendEvent(EventId.PlaySFX, entity.AudioSource, vo.SpawnSound);
    }
}
