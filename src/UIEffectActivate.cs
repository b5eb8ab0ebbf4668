/// <summary>
/// Four activation modes; On is 0 and thus the default value.
/// </summary>
public enum UIEffectActivate
{
    On,
    Off,
    OverrideOn,
    OverrideOff
}
