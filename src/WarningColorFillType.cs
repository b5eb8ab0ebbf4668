/// <summary>
/// Five fill choices, from Full at 0 to Neutral at 4.
/// </summary>
public enum WarningColorFillType
{
    Full,
    Thirty,
    Fifty,
    Clear,
    Neutral
}
