/// <summary>
/// Two weapon states; Idle is 0 and thus the default.
/// </summary>
public enum WeaponState
{
    Idle,
    Shoot
}
