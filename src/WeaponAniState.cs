/// <summary>
/// Seven animation states: Idle and Shoot, Overheat, then heat-level variants.
/// </summary>
public enum WeaponAniState
{
    Idle,
    Shoot,
    Overheat,
    IdleMediumHeat,
    ShootMediumHeat,
    IdleHighHeat,
    ShootHighHeat
}
