/// <summary>
/// Three wave kinds; Default is 0, so unset values read as Default.
/// </summary>
public enum WaveType
{
    Default,
    Boss,
    Swarm
}
