/// <summary>
/// Melee hits the target itself; Ranged asks the entity's script to shoot.
/// </summary>
public enum WeaponType
{
    Melee,
    Ranged
}
