/*
 * Rock enemy whose health scales with the number of real players and whose sprite changes through
 * four damage stages every frame.
 */
using UnityEngine;

public class RockEnemyController : EnemyController
{
    [Header("Rock Damaged Sprites")]
    [SerializeField] private Sprite rockFull;
    [SerializeField] private Sprite rockDamaged1;
    [SerializeField] private Sprite rockDamaged2;
    [SerializeField] private Sprite rockDamaged3;

    protected override void Update()
    {
        base.Update();
        RockDamageApperance();
    }

    public override void Activate()
    {
        base.Activate();

        // Adds 2 health for each real player beyond the first, for example 10 with three players
        // becomes 14.
        health = health + ((GameManager.Instance.GetRealGamePlayersCount() - 1) * 2);
        healthMax = health;
        SetupRepeatingWaterEffect(0.5f);
    }

    /// <summary>
    /// Uses quarter thresholds of max health; with a max of 14, a health of 6 is below 7 but not
    /// below 3.5, so it shows the second damaged sprite.
    /// </summary>
    private void RockDamageApperance()
    {
        if (health < healthMax * 0.25f)
        {
            sr.sprite = rockDamaged3;
        }
        else if (health < healthMax * 0.5f)
        {
            sr.sprite = rockDamaged2;
        }
        else if (health < healthMax * 0.75f)
        {
            sr.sprite = rockDamaged1;
        }
        else
        {
            sr.sprite = rockFull;
        }
    }
}
