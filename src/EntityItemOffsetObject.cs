/*
 * Stores where a held item sits relative to an entity for each animation frame or pose. Content
 * assets read these offsets alongside their own sprite frames. The default array lengths of 8, 6
 * and 2 match the idle, run and swim sprite arrays of MercenaryContentObject, so one frame index
 * serves both.
 */
using System;
using UnityEngine;

[CreateAssetMenuAttribute(fileName = "Entity Item Offset Object", menuName = "Scriptable Utility/Entity Item Offset Object")]
public class EntityItemOffsetObject : ScriptableObject
{
    #region VARIABLES
    [Header("Animations")]
    [SerializeField] private Vector2[] offsetIdle = new Vector2[8];
    [SerializeField] private Vector2[] offsetRun = new Vector2[6];
    [SerializeField] private Vector2[] offsetSwim = new Vector2[2];
    [SerializeField] private Vector2 offsetGhostRun = Vector2.zero;
    [SerializeField] private Vector2 offsetDead = Vector2.zero;
    [SerializeField] private Vector2 offsetStunned = Vector2.zero;

    [Header("Character Specific")]
    [SerializeField] private Vector2 offsetHelvetiRoll = Vector2.zero;
    [SerializeField] private Vector2 offsetRobotoAngry = Vector2.zero;
    #endregion

    #region GETTERS
    public Vector2 GetOffsetIdle(int _frame)
    {
        // Out-of-range frames clamp to the last entry: frame 9 on eight idle offsets reads index
        // 7. The array must not be empty, and frames must not be negative.
        return offsetIdle[Mathf.Min(offsetIdle.Length - 1, _frame)];
    }
    public Vector2 GetOffsetRun(int _frame)
    {
        return offsetRun[Mathf.Min(offsetRun.Length - 1, _frame)];
    }
    public Vector2 GetOffsetSwim(int _frame)
    {
        return offsetSwim[Mathf.Min(offsetSwim.Length - 1, _frame)];
    }
    public Vector2 GetOffsetGhostRun()
    {
        return offsetGhostRun;
    }
    public Vector2 GetOffsetDead()
    {
        return offsetDead;
    }
    public Vector2 GetOffsetStunned()
    {
        return offsetStunned;
    }
    public Vector2 GetOffsetHelvetiRoll()
    {
        return offsetHelvetiRoll;
    }
    public Vector2 GetOffsetRobotoAngry()
    {
        return offsetRobotoAngry;
    }
    #endregion
}
