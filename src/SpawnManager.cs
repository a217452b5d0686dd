using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Creates entities through the factories and keeps them pooled: a deactivated entity is spawned
/// again for the next request of the same uid. A new entity is set up once; every spawn configures
/// and initializes it.
/// </summary>
public class SpawnManager : ManagerBase
{
    private List<Entity> entities = new List<Entity>();

    public SpawnManager() { }

    #region Spawn
    public Entity SpawnCharacter(string uid, Vector3 pos, TeamID team = TeamID.Friendly)
    {
        Entity entity = Spawn(uid, pos, Quaternion.identity, team, EntityCharacterFactory.SetupNewEntity, EntityCharacterFactory.ConfigureCharacterEntity);
        Context.Me.TeamManager.AddToTeam(entity);
        Context.Me.EventManager.SendEvent(EventId.EntityInitialized, entity);
        return entity;
    }

    public Entity SpawnEnemy(string uid, Vector3 pos)
    {
        return SpawnCharacter(uid, pos, TeamID.Enemy);
    }

    /// <summary>
    /// A placeholder (an empty building site) is neither announced nor targetable.
    /// </summary>
    public Entity SpawnBuilding(string uid, Vector3 pos, float rotation, bool isPlaceholder, TeamID team = TeamID.Friendly)
    {
        // rotation is in degrees around the vertical axis.
        float angle = rotation / Mathf.Rad2Deg;
        Quaternion rot = Quaternion.LookRotation(new Vector3(Mathf.Sin(angle), 0f, Mathf.Cos(angle)), Vector3.up);
        Entity entity = Spawn(uid, pos, rot, team, EntityBuildingFactory.SetupNewEntity, EntityBuildingFactory.ConfigureBuildingEntity);
        Context.Me.TeamManager.AddToTeam(entity);
        if (!isPlaceholder)
        {
            Context.Me.EventManager.SendEvent(EventId.EntityInitialized, entity);
        }
        return entity;
    }

    public Entity SpawnVFX(string uid, Vector3 pos, Quaternion rot)
    {
        return Spawn(uid, pos, rot, TeamID.FriendlyNeutral, EntityVFXFactory.SetupNewEntity, EntityVFXFactory.ConfigureVFXEntity);
    }

    /// <summary>
    /// The projectile leaves from above the attacker and flies at the target with the attacker's
    /// attack power.
    /// </summary>
    public Entity SpawnProjectile(string uid, Entity attacker, Entity target)
    {
        Entity entity = Spawn(uid, attacker.Position + Vector3.up, Quaternion.identity, attacker.TeamId, EntityProjectileFactory.SetupNewEntity, EntityProjectileFactory.ConfigureProjectileEntity);

        ProjectileMoveComponent moveComp = entity.Get<ProjectileMoveComponent>();
        moveComp.Attacker = attacker;
        moveComp.Target = target;
        moveComp.AttackPower = attacker.Get<WeaponComponent>().AttackPower;
        moveComp.StartMovingTo(entity.Position, target.Position);
        return entity;
    }

    private Entity Spawn(string uid, Vector3 pos, Quaternion rot, TeamID team, Action<Entity, string, TeamID> setup, Action<Entity, string, TeamID> configure)
    {
        Entity entity = entities.Find(e => !e.IsActive && e.TypeId == uid);
        if (entity == null)
        {
            entity = new Entity(uid);
            setup(entity, uid, team);
            foreach (EntityComponentBase component in entity.Components)
            {
                component.RegisterEvents();
            }
            entities.Add(entity);
        }

        entity.TeamId = team;
        entity.GO.transform.position = pos;
        entity.GO.transform.rotation = rot;
        configure(entity, uid, team);
        foreach (EntityComponentBase component in entity.Components)
        {
            component.Initialize();
        }
        entity.Activate();
        return entity;
    }
    #endregion

    public override void DoUpdate(float dt)
    {
        foreach (Entity entity in entities.ToArray())
        {
            if (entity.IsActive)
            {
                entity.DoUpdate(dt);
            }
        }
    }

    /// <summary>
    /// Removes every entity for good.
    /// </summary>
    public override void Destroy()
    {
        foreach (Entity entity in entities)
        {
            entity.Destroy();
        }
        entities.Clear();
    }
}
