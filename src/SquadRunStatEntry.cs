/*
 * Holds squad-wide counters for a run as public fields, each starting at zero.
 */
using UnityEngine;

public class SquadRunStatEntry
{
    public int Loops = 0;
    public int MoneyCollected = 0;
    public int EggsRescued = 0;
    public int SailorsRescued = 0;
    public int BossKills = 0;
    public int RaftsLost = 0;
}
