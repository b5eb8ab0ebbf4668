/// <summary>
/// Three wave spawn modes numbered 0 to 2; ManualValue is the default.
/// </summary>
public enum WaveSpawnType
{
    ManualValue,
    ScaledValue,
    Equation
}
