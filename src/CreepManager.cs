/*
 * Manages creep spawn points. The first Initialize collects every MobPointBehavior child of the
 * level's creep root and caches them; each point tracks one spawned entity and a respawn
 * countdown. After a start-up delay, DoUpdate counts down every point's timer and spawns at empty
 * points whose timer has expired, stopping after the first spawn that returns an entity. A death
 * event empties the matching point and rolls a new random timer. Save and Load write and read
 * per-point records in list order, so restoring depends on the spawn points keeping the same
 * order.
 */
using System.Collections.Generic;
using UnityEngine;

public class CreepManager : ManagerBase, ISaveable
{
    /// <summary>
    /// The list is cached across Initialize calls, so the level hierarchy is scanned only once.
    /// </summary>
    List<MobPointBehavior> mobPoints;
    /// <summary>
    /// A delay in seconds before any spawning begins, reset to 3 on every Initialize.
    /// </summary>
    float initialSpawnTimer;

    public CreepManager()
        : base()
    {
    }

    public override void RegisterEvents()
    {
        Context.Me.EventManager.RegisterObserver(EventId.GameStarted, OnEvent);
        Context.Me.EventManager.RegisterObserver(EventId.EntityDied, OnEvent);
        Context.Me.EventManager.RegisterObserver(EventId.GameOver, OnEvent);
    }

    public override void OnEvent(EventId eventid, GameEvent args)
    {
        switch (eventid)
        {
            case EventId.GameStarted:
            case EventId.GameOver:
                {
                    // These events are registered but handled as no-ops.
                    break;
                }
            case EventId.EntityDied:
                {
                    if (args.Entity != null)
                    {
                        ResetDeadCreepSite(args.Entity);
                    }
                    break;
                }
        }
    }

    public override void Initialize()
    {
        initialSpawnTimer = 3;
        // Later Initialize calls reuse the cached points and only clear their entities and timers.
        if (mobPoints == null)
        {
            mobPoints = new List<MobPointBehavior>();

            var root = Context.Me.LevelManager.CreepSpawnRoot;
            for (int i = 0; i < root.transform.childCount; i++)
            {
                var child = root.transform.GetChild(i);
                if (child != null)
                {
                    var mobPoint = child.GetComponent<MobPointBehavior>();
                    if (mobPoint != null)
                    {
                        mobPoints.Add(mobPoint);
                        mobPoint.Entity = null;
                        mobPoint.respawnTimer = GetRespawnTime(mobPoint);
                    }
                }
            }
        }
        else  // Game Over triggered before and creeps are already cached
        {
            for (int i = 0; i < mobPoints.Count; i++)
            {
                var mobPoint = mobPoints[i];
                mobPoint.Entity = null;
                mobPoint.respawnTimer = GetRespawnTime(mobPoint);
            }
        }
    }

    public override void DoUpdate(float dt)
    {
        // The second check is not an else, so spawning can start in the same frame the delay runs
        // out.
        if (initialSpawnTimer > 0)
        {
            initialSpawnTimer -= dt;
        }

        if (initialSpawnTimer <= 0)
        {
            CheckEmptySitesAndSpawnMobs(dt);
        }
    }

    private float GetRespawnTime(MobPointBehavior mob)
    {
        // For example, a min of 10, a max of 20 and a multiplier of 2 give 20 to 40 seconds; a
        // multiplier of 0 or below falls back to 1.
        return Random.Range(DebugEngine.Instance.creepRespawnTimeMin, DebugEngine.Instance.creepRespawnTimeMax)
            * (mob.respawnTimeMultiplier > 0 ? mob.respawnTimeMultiplier : 1f);
    }

    private void ResetDeadCreepSite(Entity entity)
    {
        for (int i = 0; i < mobPoints.Count; i++)
        {
            var mobPoint = mobPoints[i];
            // Matched by reference; only the first matching point is reset.
            if (mobPoint.Entity == entity)
            {
                mobPoint.Entity = null;
                mobPoint.respawnTimer = GetRespawnTime(mobPoint);
                break;
            }
        }
    }

    private void CheckEmptySitesAndSpawnMobs(float dt)
    {
        // Update spawn timers first
        for (int i = 0; i < mobPoints.Count; i++)
        {
            var mobPoint = mobPoints[i];
            if (mobPoint.respawnTimer > 0)
            {
                // Timers may end slightly below zero; the spawn check treats any value at or below
                // zero as expired.
                mobPoint.respawnTimer -= dt;
            }
        }

        // Respawn expired timers empty MobPoints
        for (int i = 0; i < mobPoints.Count; ++i)
        {
            var mobPoint = mobPoints[i];
            if (mobPoint.Entity == null && mobPoint.respawnTimer <= 0)
            {
                SpawnMob(mobPoint);
                // A premium point that is skipped, or a spawn that returned null, doesn't end the
                // loop, so the next expired point is tried in the same frame.
                if (mobPoint.Entity != null) break;  // Spawn only 1 mob per frame
            }
        }
    }

    private void SpawnMob(MobPointBehavior mob)
    {
        // This allows non-premium points always and premium points only when DebugEngine reports
        // an unlocked version.
        if (!mob.isPremium || (mob.isPremium && DebugEngine.Instance.IsUnlockedVersion()))
        {
            var entity = mob.isBuilding
            ? Context.Me.SpawnManager.SpawnBuilding(mob.EntityTypeId, mob.transform.position, 0, false, mob.TeamId)
            : Context.Me.SpawnManager.SpawnCharacter(mob.EntityTypeId, mob.transform.position, mob.TeamId);

            mob.Entity = entity;  // may null if no more creeps available
        }
    }

    /// <summary>
    /// The field order here is exactly what Load reads back.
    /// </summary>
    private void SaveEntity(ES2Writer writer, Entity entity)
    {
        writer.Write<string>(entity.TypeId);
        writer.Write<int>((int)entity.TeamId);
        writer.Write<float>(entity.Get<HealthComponent>().CurHealth);
        writer.Write<Vector3>(entity.Position);
        writer.Write<bool>(EntityUtils.IsBuilding(entity));
    }

    public void Load(ES2Reader reader)
    {
        int count = reader.Read<int>();

        // Reads at most as many records as both the saved count and the current spawn points
        // allow.
        for (int i = 0; i < mobPoints.Count && i < count; i++)
        {
            var mobPoint = mobPoints[i];
            bool isValidMob = reader.Read<bool>();
            if (isValidMob)
            {
                string typeId = reader.Read<string>();
                var teamId = (TeamID)reader.Read<int>();
                float health = reader.Read<float>();
                var pos = reader.Read<Vector3>();
                bool isBuilding = reader.Read<bool>();

                Entity entity = null;
                if (isBuilding)
                {
                    entity = Context.Me.SpawnManager.SpawnBuilding(typeId, pos, 0, false, teamId);
                }
                else
                {
                    entity = Context.Me.SpawnManager.SpawnCharacter(typeId, pos, teamId);
                }

                if (entity != null)
                {
                    var healthComponent = entity.Get<HealthComponent>();
                    healthComponent.SetCurHealth(health);
                }

                mobPoint.Entity = entity;
                mobPoint.isBuilding = isBuilding;
                // The timer is read after the entity fields, matching Save, which writes it after
                // SaveEntity.
                mobPoint.respawnTimer = reader.Read<float>();
            }
        }
    }

    public void Save(ES2Writer writer)
    {
        writer.Write<int>(mobPoints.Count);

        for (int i = 0; i < mobPoints.Count; i++)
        {
            var mobPoint = mobPoints[i];
            // This uses IsValid rather than the IsValidAndAlive check used elsewhere.
            var isValidMob = EntityUtils.IsValid(mobPoint.Entity);
            writer.Write<bool>(isValidMob);
            if (isValidMob)
            {
                SaveEntity(writer, mobPoint.Entity);
                writer.Write<float>(mobPoint.respawnTimer);
            }
        }
    }
}
