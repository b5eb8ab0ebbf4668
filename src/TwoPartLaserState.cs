/// <summary>
/// Names four laser states; Flash is 0 and thus the default.
/// </summary>
public enum TwoPartLaserState
{
    Flash,
    Start,
    Idle,
    End
}
