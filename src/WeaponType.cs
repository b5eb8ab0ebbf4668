/// <summary>
/// Names 29 weapon kinds valued 0 to 28 in declaration order; the values are implicit, so inserting
/// a member mid-list shifts every later one, such as Blank from 25.
/// </summary>
public enum WeaponType
{
    Pistol,
    MachineGun,
    Shotgun,
    Slugger,
    Minigun,
    Sniper,
    GrenadeLauncher,
    RocketLauncher,
    BetaBump,
    PlayerExplosion,
    RobotoElectricExplode,
    ChauncyChomp,
    Debug,
    RustyNail,
    LuckyNail,
    BoomFishExplosion,
    ShockSpark,
    GhostFlintlock,
    GhostPortal,
    EnemyWiper,
    RobotoDeathExplosion,
    SodaExplosion,
    MiniSodaExplosion,
    DeadMansSwitch,
    MisfireMantle,
    Blank,
    PowerBetaBump,
    BetaHiFive,
    BoomBloomExplosion
}
