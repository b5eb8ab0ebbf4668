/*
 * Builds one heart object per unit of maximum health and spreads current and maximum health across
 * them, one unit per heart. SetupHearts creates the hearts only once per setup cycle. SetHealthMax
 * destroys and rebuilds them, then restores the health that SetupHearts overwrote. SetHealth only
 * refreshes the fills.
 */
using System.Collections.Generic;
using UnityEngine;

public class PlayerHealthController : MonoBehaviour
{
    [SerializeField]
    private List<PlayerHeartController> hearts = new List<PlayerHeartController>();

    [Header("Prefabs")]
    [SerializeField]
    private GameObject heartPrefab;

    [Header("Values")]
    [SerializeField]
    private float health = 3;
    [SerializeField]
    private float healthMax = 3;

    [SerializeField]
    private bool reverseHeartFill;

    private bool setup;

    /// <summary>
    /// The loop runs while i is below the float maximum, so a maximum of 2.5 creates hearts for i =
    /// 0, 1 and 2, which is three hearts.
    /// </summary>
    public void SetupHearts(float _startingHP)
    {
        if (!setup)
        {
            setup = true;

            health = _startingHP;
            healthMax = health;

            for (int i = 0; i < healthMax; i++)
            {
                GameObject heart = Instantiate(heartPrefab, transform);
                PlayerHeartController heartCont = heart.GetComponent<PlayerHeartController>();
                heartCont.SetClockwise(reverseHeartFill);
                hearts.Add(heartCont);
            }
        }
    }

    /// <summary>
    /// Each heart takes one unit of health in turn, clamped to 0..1. Example: health 2.5 with
    /// maximum 3 fills the hearts at 1, 1 and 0.5, and their max fills at 1, 1 and 1.
    /// </summary>
    private void UpdateHeartDisplay()
    {
        float tempHealth = health;
        float tempHealthMax = healthMax;
        for (int i = 0; i < healthMax; i++)
        {
            hearts[i].SetHeartSize(Mathf.Clamp(tempHealth, 0, 1));
            hearts[i].SetHeartMaxSize(Mathf.Clamp(tempHealthMax, 0, 1));
            tempHealth--;
            tempHealthMax--;
        }
    }

    private void ResetHearts()
    {
        for (int i = 0; i < hearts.Count; i++)
        {
            if (hearts[i] != null)
            {
                Destroy(hearts[i].gameObject);
            }
        }

        hearts.Clear();

        // Clearing the flag is what lets SetupHearts build again inside SetHealthMax.
        setup = false;
    }

    public float GetHealth()
    {
        return health;
    }

    public float GetHealthMax()
    {
        return healthMax;
    }

    public void SetHealth(float _health)
    {
        health = _health; UpdateHeartDisplay();
    }

    public void SetHealthMax(float _healthMax)
    {
        // SetupHearts sets health to the new maximum, so the current value is saved here and
        // restored after the rebuild.
        float currentHealth = health;
        healthMax = _healthMax;
        ResetHearts();
        SetupHearts(healthMax);
        health = currentHealth;
        UpdateHeartDisplay();
    }
}
