using System;
using UnityEngine;
using Torrolin.Works;

public class RandomSeedManager : Singleton<RandomSeedManager>
{
    /// <summary>
    /// Size of the offset table; every RandomSeedOffsetType value must be below 16 or it indexes
    /// past the array.
    /// </summary>
    private const int RANDOM_SEED_OFFSET_TYPE_COUNT = 16;

    [Header("Values")]

    // What mode is turned on
    [SerializeField]
    private static ChallengeType challengeActive = ChallengeType.None;

    // The seed set
    [SerializeField]
    private static int baseSeed = 0;

    // The seed offsets
    private static int[] randomSeedOffsets = new int[RANDOM_SEED_OFFSET_TYPE_COUNT];

    // ========== SEED HANDLERS ========== //

    /// <summary>
    /// Gets a random seed
    /// </summary>
    public void SetBaseRandomSeed()
    {
        // A new random seed is drawn first and only kept when no challenge is active.
        baseSeed = new System.Random().Next();

        // Check if dailys are currently on
        if (OptionsManager.Instance.GetDailyActive())
        {
            Debug.Log("We're using the daily seed!");
            // Daily runs seed from the date, so every player gets the same sequence that day.
            baseSeed = APIManager.Instance.GetAPIHandlerModule().GetComponent<SRBTAPIHandlerModuleBase>().GetDateAsInt();
            challengeActive = ChallengeType.Daily;

            // Reset seed offsets
            for (int i = 0; i < randomSeedOffsets.Length; i++)
            {
                randomSeedOffsets[i] = 0;
            }
        }

        // Run a weekly instead
        else if (OptionsManager.Instance.GetWeeklyActive())
        {
            Debug.Log("We're using the weekly seed!");
            baseSeed = APIManager.Instance.GetAPIHandlerModule().GetComponent<SRBTAPIHandlerModuleBase>().GetWeekAsInt();
            challengeActive = ChallengeType.Weekly;

            // Reset seed offsets
            for (int i = 0; i < randomSeedOffsets.Length; i++)
            {
                randomSeedOffsets[i] = 0;
            }
        }

        // Nothing is turned
        else
        {
            challengeActive = ChallengeType.None;
        }

        UnityEngine.Random.InitState(baseSeed);
    }


    /// <summary>
    /// Used in weekly challenge, sets the base offset
    /// </summary>
    public void SetWeeklySeed(int _offset)
    {
        // Each weekly offset step moves the seed by 4; for example offset 2 gives week value plus
        // 8.
        baseSeed = APIManager.Instance.GetAPIHandlerModule().GetComponent<SRBTAPIHandlerModuleBase>().GetWeekAsInt() + (_offset * 4);

        // Reset seed offsets
        for (int i = 0; i < randomSeedOffsets.Length; i++)
        {
            randomSeedOffsets[i] = 0;
        }

        UnityEngine.Random.InitState(baseSeed);
    }

    // ========== RANDOM UTILS ========== //

    /// <summary>
    /// Gets seed offsetter based on offset type, an easy prebaked explicit automatic integer generator!
    /// </summary>
    /// <param name="_offsetType"></param>
    /// <param name="_min"></param>
    /// <param name="_max"></param>
    /// <returns></returns>
    public static int GetRandomInt(RandomSeedOffsetType _offsetType, int _min, int _max, bool _overrideUseSeed = false)
    {
        CheckToChangeSeed(_offsetType, _overrideUseSeed);
        // The int Range is max exclusive, so GetRandomInt(t, 0, 3) returns 0, 1 or 2.
        return UnityEngine.Random.Range(_min, _max);
    }

    /// <summary>
    /// Does the same thing as the above but with floats
    /// </summary>
    /// <param name="_offsetType"></param>
    /// <param name="_min"></param>
    /// <param name="_max"></param>
    /// <returns></returns>
    public static float GetRandomFloat(RandomSeedOffsetType _offsetType, float _min, float _max)
    {
        CheckToChangeSeed(_offsetType);
        return UnityEngine.Random.Range(_min, _max);
    }

    /// <summary>
    /// Does the same thing as the above but with true / false!
    /// </summary>
    /// <param name="_offsetType"></param>
    /// <param name="_extraOffset"></param>
    /// <returns></returns>
    public static bool RandomBoolean(RandomSeedOffsetType _offsetType, float _extraOffset = 1)
    {
        // Unlike GetRandomInt, the float and bool calls cannot force seeding, so outside
        // challenges they are unseeded.
        CheckToChangeSeed(_offsetType);
        float offset = 0.5f * _extraOffset;

        // With the default extra offset of 1 the chance of true is about a half; an extra offset
        // of 1.5 lowers it to about a quarter.
        return (UnityEngine.Random.value > offset);
    }

    // ========== HELPERS ========== //

    /// <summary>
    /// Called by the internal variables. Offsets the seed but keeps the main seed the same.
    /// </summary>
    /// <param name="_offsetType"></param>
    public static void SetOffsetRandomSeed(RandomSeedOffsetType _offsetType)
    {
        // Increment seed offset
        randomSeedOffsets[(int)_offsetType]++;

        // Set the random init seed to the offset
        UnityEngine.Random.InitState(randomSeedOffsets[(int)_offsetType] + baseSeed);
    }

    /// <summary>
    /// Offsets the seed if the challenge mode (daily, weekly) is on or if seeding is forced
    /// </summary>
    public static void CheckToChangeSeed(RandomSeedOffsetType _offsetType, bool _overrideUseSeed = false)
    {
        if (challengeActive != ChallengeType.None || _overrideUseSeed)
        {
            SetOffsetRandomSeed(_offsetType);
        }
    }

    /// <summary>
    /// Returns the INT based on the seed
    /// Uses RAW seeding, usually used for non standard randoming
    /// </summary>
    /// <param name="_seed"></param>
    /// <returns></returns>
    public static int GetRandomIntRaw(int _seed, int _min, int _max)
    {
        // A seed of -1 skips reseeding and continues the current sequence.
        if (_seed != -1)
        {
            UnityEngine.Random.InitState(_seed);
        }

        return UnityEngine.Random.Range(_min, _max);
    }
}
