/// <summary>
/// Squad sizes whose values match their counts, Solo 1 to Quartet 4.
/// </summary>
public enum WaveSquadType
{
    Blank,
    Solo,
    Duo,
    Trio,
    Quartet
}
