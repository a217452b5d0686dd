/// <summary>
/// A row of the Entities sheet: characters, buildings and projectiles.
/// </summary>
public class EntityVO : BaseVO
{
    public EntityVO() : base() { }

    public string Prefab { get; private set; }
    /// <summary>
    /// Empty means EntityFactory.SetupBehaviourTreeAndScript adds no script; otherwise it names an
    /// asset under Resources/FlowScripts/.
    /// </summary>
    public string FlowScript { get; private set; }
    public string SubType { get; private set; }
    public string CostId { get; private set; }
    public string HireCostId { get; private set; }
    public bool IsHireable { get; private set; }
    public bool IsCapturable { get; private set; }
    public bool IsTargetable { get; private set; }
    public string ResourceType { get; private set; }
    public bool IsResourceStorage { get; private set; }
    public int ResourceCapacity { get; private set; }
    public string WeaponType { get; private set; }
    public float Attack { get; private set; }
    /// <summary>
    /// For a projectile, SetAllHealth makes this both the maximum and the current health.
    /// </summary>
    public float Health { get; private set; }
    public float WeaponRange { get; private set; }
    public float WeaponCooldown { get; private set; }
    public float TargetVisionRange { get; private set; }
    /// <summary>
    /// Speed and TurnSpeed are copied onto ProjectileMoveComponent when a projectile is configured.
    /// </summary>
    public float Speed { get; private set; }
    public float TurnSpeed { get; private set; }
    /// <summary>
    /// Sent with PlaySFX when ConfigureProjectileEntity runs.
    /// </summary>
    public string SpawnSound { get; private set; }
    public int PopulationCapacity { get; private set; }
    public int PopulationSpace { get; private set; }

    /// <summary>
    /// base.ParseRow reads the shared fields first; each property then comes from the column of the
    /// same name.
    /// </summary>
    public override void ParseRow(Row row)
    {
        base.ParseRow(row);

        Prefab = row.GetString("Prefab");
        FlowScript = row.GetString("FlowScript");
        SubType = row.GetString("SubType");
        CostId = row.GetString("CostId");
        HireCostId = row.GetString("HireCostId");
        IsHireable = row.GetBool("IsHireable");
        IsCapturable = row.GetBool("IsCapturable");
        IsTargetable = row.GetBool("IsTargetable");
        ResourceType = row.GetString("ResourceType");
        IsResourceStorage = row.GetBool("IsResourceStorage");
        // Counts are read as floats and cast, which drops any fraction, so 2.9 becomes 2; the same
        // holds for the population columns.
        ResourceCapacity = (int)row.GetFloat("ResourceCapacity");
        WeaponType = row.GetString("WeaponType");
        Attack = row.GetFloat("Attack");
        Health = row.GetFloat("Health");
        WeaponRange = row.GetFloat("WeaponRange");
        WeaponCooldown = row.GetFloat("WeaponCooldown");
        TargetVisionRange = row.GetFloat("TargetVisionRange");
        Speed = row.GetFloat("Speed");
        TurnSpeed = row.GetFloat("TurnSpeed");
        SpawnSound = row.GetString("SpawnSound");
        PopulationCapacity = (int)row.GetFloat("PopulationCapacity");
        PopulationSpace = (int)row.GetFloat("PopulationSpace");
    }
}
