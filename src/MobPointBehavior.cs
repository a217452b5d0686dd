using UnityEngine;

/// <summary>
/// A place in the level where CreepManager keeps one creep of EntityTypeId; premium points stay
/// empty in the free version.
/// </summary>
public class MobPointBehavior : MonoBehaviour
{
    public string EntityTypeId;
    public TeamID TeamId;
    public bool isPremium;
    public bool isBuilding;
    public float respawnTimeMultiplier;
    public float respawnTimer;

    public Entity Entity { get; set; }
}
