/*
 * Holds one player's statistics for a run as public fields; each counter starts at zero until game
 * code writes it.
 */
using UnityEngine;

public class PlayerRunStatEntry
{
    public string Weapon = "weapon";
    public CharacterType Character;
    public int Loops = 0;
    public int Kills = 0;
    public int Deaths = 0;
    public float DamageDealt = 0;
    public int RaftsBuilt = 0;
    public int SuperRaftsBuilt = 0;
    public int MoneySpent = 0;
    public int TrinketsCollected = 0;
}
