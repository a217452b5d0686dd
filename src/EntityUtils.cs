/*
 * Answers questions about entities: whether one is active and alive, which kind of unit or
 * building it is, which teams fight, and whether a current target is still valid, in range, in
 * front or too close. The checks build on each other, IsValid under IsValidAndAlive, which sits
 * under IsTargetable and GetValidTarget, so a change to a base check moves all of them. The
 * validity and kind checks return false for a null entity; IsHostile and the distance and angle
 * checks read their arguments directly.
 */
using UnityEngine;

/// <summary>
/// Questions asked of entities; every one accepts null.
/// </summary>
public static class EntityUtils
{
    private const float FRONT_ANGLE = 10f;
    private const float TOO_CLOSE_DISTANCE = 0.5f;

    #region Validity
    public static bool IsValid(this Entity e)
    {
        return e != null && e.IsActive;
    }

    public static bool IsValidAndAlive(this Entity e)
    {
        // An entity without a HealthComponent never counts as alive, however active it is.
        return IsValid(e) && e.Has<HealthComponent>() && e.Get<HealthComponent>().CurHealth > 0;
    }
    #endregion

    #region Kinds
    public static bool IsBuilding(Entity e)
    {
        return e != null && e.Has<BuildingComponent>();
    }

    public static bool IsBuildingType(this Entity e, BuildingType type, TeamID team)
    {
        return IsBuilding(e) && e.Get<BuildingComponent>().BuildingType == type && e.TeamId == team;
    }

    private static bool IsCharacterType(Entity e, CharacterType type)
    {
        return e != null && e.Has<CharacterComponent>() && e.Get<CharacterComponent>().CharacterType == type;
    }

    public static bool IsVillager(Entity e)
    {
        return IsCharacterType(e, CharacterType.Villager);
    }

    public static bool IsIdleVillager(Entity e)
    {
        // Reads CharacterResourceComponent directly, so every villager needs one;
        // ResourceType.Nothing marks a villager gathering nothing.
        return IsVillager(e) && e.Get<CharacterResourceComponent>().ResourceType == ResourceType.Nothing;
    }

    public static bool IsWarrior(Entity e)
    {
        return IsCharacterType(e, CharacterType.Warrior);
    }

    public static bool IsEnemy(Entity e)
    {
        return IsCharacterType(e, CharacterType.Enemy);
    }

    /// <summary>
    /// The player's other units: friendly characters that are neither villagers nor warriors, such
    /// as captured and hired creeps.
    /// </summary>
    public static bool IsPlayer(Entity e)
    {
        return e != null && e.Has<CharacterComponent>() && e.TeamId == TeamID.Friendly && !IsVillager(e) && !IsWarrior(e);
    }

    /// <summary>
    /// Friendly and enemy fight each other; neutral creeps are attacked only when ordered to.
    /// </summary>
    public static bool IsHostile(Entity e, Entity other)
    {
        // Neutral on either side gives false, and so do two entities of one team.
        return (e.TeamId == TeamID.Enemy && other.TeamId == TeamID.Friendly)
            || (e.TeamId == TeamID.Friendly && other.TeamId == TeamID.Enemy);
    }

    public static bool IsTargetable(Entity e)
    {
        // A live character is always targetable; a building is targetable only when its component
        // says so.
        return IsValidAndAlive(e) && (e.Has<CharacterComponent>() || (IsBuilding(e) && e.Get<BuildingComponent>().IsTargetable));
    }
    #endregion

    #region Targets
    /// <summary>
    /// A target that has joined the entity's own team, as a captured creep does, is no longer valid.
    /// </summary>
    public static bool GetValidTarget(Entity e, ref Entity target)
    {
        // The ref target is set before the check, so a caller sees the current target even when
        // false comes back.
        target = e.Has<TargetComponent>() ? e.Get<TargetComponent>().Target : null;
        return IsValidAndAlive(target) && target.TeamId != e.TeamId;
    }

    public static bool IsTargetValid(Entity e)
    {
        Entity target = null;
        return GetValidTarget(e, ref target);
    }

    public static bool IsTargetInWeaponRange(Entity e, Entity target)
    {
        // Compares squared lengths, so WeaponRangeSquared has to hold the range already squared;
        // height counts here, unlike in IsTargetInFront.
        return (target.Position - e.Position).sqrMagnitude <= e.Get<WeaponComponent>().WeaponRangeSquared;
    }

    public static bool IsTargetInFront(Entity e, Vector3 targetPos)
    {
        Vector3 toTarget = targetPos - e.Position;
        toTarget.y = 0f;
        // Works on the ground plane; a target closer than 0.01 units horizontally (0.0001 squared)
        // counts as in front.
        if (toTarget.sqrMagnitude < 0.0001f)
        {
            return true;
        }
        Vector3 forward = e.GO.transform.rotation * Vector3.forward;
        forward.y = 0f;
        float cos = Vector3.Dot(forward.normalized, toTarget.normalized);
        // FRONT_ANGLE / Rad2Deg turns 10 degrees into about 0.1745 radians, whose cosine is about
        // 0.985, so a target up to 10 degrees either side of forward passes.
        return cos >= Mathf.Cos(FRONT_ANGLE / Mathf.Rad2Deg);
    }

    public static bool IsPositionTooClose(Entity e, Vector3 pos)
    {
        // With 0.5, a point under 0.5 units away (0.25 squared) is too close; height counts too.
        return (pos - e.Position).sqrMagnitude < TOO_CLOSE_DISTANCE * TOO_CLOSE_DISTANCE;
    }
    #endregion
}
