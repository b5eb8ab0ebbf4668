/*
 * Holds tuning values for fish jumps and returns either the raw ranges or random picks from them.
 * Each Vector2 range keeps its minimum in x and its maximum in y. The random getters draw a fresh
 * value on every call from Unity's shared random state.
 */
using UnityEngine;

[CreateAssetMenuAttribute(fileName = "Fish Movement Object", menuName = "Scriptable Utility/Fish Movement Object")]
public class FishMovementObject : ScriptableObject
{
    #region VARIABLES
    [Header("Fish Movement Values")]
    [SerializeField] protected AnimationCurve movementCurve;
    [SerializeField] protected Vector2 jumpSpeedRange = new Vector2(0.4f, 1.06f);
    [SerializeField] protected Vector2 jumpRateWater = new Vector2(0.66f, 1.33f);
    [SerializeField] protected Vector2 jumpRateRaft = new Vector2(0.5f, 1f);
    [SerializeField] protected float heightMultiplier = 1;
    [SerializeField] protected float speedMultiplier = 1;
    /// <summary>
    /// Serves as both ends of a symmetric range, so it needs to be zero or negative to give any
    /// spread.
    /// </summary>
    [SerializeField] protected float rotationMinMax = -10;
    #endregion

    #region GETTERS
    public AnimationCurve GetMovementCurve()
    {
        return movementCurve;
    }
    public Vector2 GetJumpSpeedRange()
    {
        return jumpSpeedRange;
    }
    public Vector2 GetJumpRateWater()
    {
        return jumpRateWater;
    }
    public Vector2 GetJumpRateRaft()
    {
        return jumpRateRaft;
    }
    public float GetRandomJumpSpeed()
    {
        return Random.Range(jumpSpeedRange.x, jumpSpeedRange.y);
    }
    public float GetRandomJumpRateWater()
    {
        return Random.Range(jumpRateWater.x, jumpRateWater.y);
    }
    public float GetRandomJumpRateRaft()
    {
        return Random.Range(jumpRateRaft.x, jumpRateRaft.y);
    }
    public float GetHeightMultiplier()
    {
        return heightMultiplier;
    }
    public float GetSpeedMultiplier()
    {
        return speedMultiplier;
    }
    public float GetRandomRotationSpeed()
    {
        // The range runs from the value to its absolute value: the default -10 gives a float from
        // -10 to 10, while a positive 10 gives Range(10, 10), which is always 10.
        return Random.Range(rotationMinMax, Mathf.Abs(rotationMinMax));
    }
    public float GetRotationMinMax()
    {
        return rotationMinMax;
    }
    #endregion
}
