/// <summary>
/// Three token modes: Manual is 0, Infinite 1, Equation 2.
/// </summary>
public enum WaveTokenType
{
    Manual,
    Infinite,
    Equation
}
