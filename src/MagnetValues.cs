/*
 * Holds one object's magnet target and pull strength: the kind of source attracting it, the target
 * transform and an index identifying that source. TrySetupNewTarget lets a different source take
 * over only when CheckMagnetPriority allows it, while a call with the stored index always updates
 * or releases the target. ResetMagnetValues restores strength from magnetStrengthStart, so
 * SetupMagnetStrengthStart must run first or strength resets to zero.
 */
using System;
using UnityEngine;

[Serializable]
public class MagnetValues
{
    [SerializeField] protected float magnetStrength = 5f;
    [SerializeField] protected float magnetStrentghMax = 10f;
    /// <summary>
    /// The fractional growth applied by each MagnetStrengthLogic call; 0 leaves strength unchanged.
    /// </summary>
    [SerializeField, Range(0,0.5f)] protected float magnetAcceleration;
    [SerializeField, Range(0,1)] protected float magnetRadiusDistance = 1f;

    protected MagnetType currentMagnetType = MagnetType.Blank;
    protected float magnetStrengthStart;
    protected Transform magnetTargetTrans;

    /// <summary>
    /// -1 means no indexed source; it returns to -1 whenever the target is turned off or reset.
    /// </summary>
    protected int magnetIndex = -1;

    public bool GetHasMagnetTarget()
    {
        return currentMagnetType != MagnetType.Blank && magnetTargetTrans != null;
    }

    public Vector3 GetMagnetTargetPosition()
    {
        return magnetTargetTrans.position;
    }

    public int GetMagnetIndex()
    {
        return magnetIndex;
    }

    public float GetMagnetStrength()
    {
        return magnetStrength;
    }

    public float GetMagnetStrengthMax()
    {
        return magnetStrentghMax;
    }

    public float GetMagnetRadiusDistance()
    {
        return magnetRadiusDistance;
    }

    /// <summary>
    /// Priority rules: any non-Blank type wins when nothing is targeted, Player replaces any other
    /// non-Blank type, and GhostPortal replaces any type except Player and GhostPortal. A Blank
    /// request never wins.
    /// </summary>
    public bool CheckMagnetPriority(MagnetType _newMagnetType)
    {
        if(GetHasMagnetTarget() == false && _newMagnetType != MagnetType.Blank)
        {
            return true;
        }

        if(currentMagnetType != MagnetType.Player && currentMagnetType != MagnetType.Blank && _newMagnetType == MagnetType.Player)
        {
            return true;
        }

        if(currentMagnetType != MagnetType.GhostPortal
           && currentMagnetType != MagnetType.Blank && currentMagnetType != MagnetType.Player
           && _newMagnetType == MagnetType.GhostPortal) 
        {
            return true;
        }

        return false;
    }

    public void MagnetStrengthLogic()
    {
        if(magnetStrength < magnetStrentghMax)
        {
            // The check runs before multiplying, so the last step can exceed the max. Example:
            // with strength 5, acceleration 0.2 and max 10, calls give 6, 7.2, 8.64 and 10.368,
            // then stop.
            magnetStrength *= magnetAcceleration + 1;
        }
    }

    public void SetupMagnetStrengthStart()
    {
        magnetStrengthStart = magnetStrength;
    }

    public void SetupMagnetStrength()
    {
        magnetStrength = magnetStrengthStart;
    }

    public bool TrySetupNewTarget(MagnetType _magnetType, Transform _targetTrans, bool _on, int _magnetIndex = -1)
    {
        bool sameIndexFound = GetMagnetIndex() == _magnetIndex;
        bool tryNewTarget = (!sameIndexFound && _on && _targetTrans != null && CheckMagnetPriority(_magnetType));

        if(sameIndexFound || tryNewTarget)
        {
            SetupNewTarget(_magnetType, _targetTrans, _on, _magnetIndex);
        }
        
        // The result is true only when a different source won priority; an update for the same
        // index returns false even though it changes the target.
        return tryNewTarget;
    }

    public void SetupNewTarget(MagnetType _magnetType, Transform _targetTrans, bool _on, int _magnetIndex = -1)
    {
        // A missing transform forces the off path, so the type becomes Blank and the index -1,
        // while the null transform is stored.
        if(_targetTrans == null)
        {
            _on = false;
        }

        currentMagnetType = _on ? _magnetType : MagnetType.Blank;
        magnetIndex = _on ? _magnetIndex : -1;
        magnetTargetTrans = _targetTrans;
    }

    public void RemoveIndexAsTarget(MagnetType _magnetType, int _magnetIndex)
    {
        if(currentMagnetType == _magnetType && GetMagnetIndex() == _magnetIndex)
        {
            ResetMagnetValues();
        }
    }

    public void ResetMagnetValues()
    {
        currentMagnetType = MagnetType.Blank;
        magnetStrength = magnetStrengthStart;

        magnetIndex = -1;
        magnetTargetTrans = null;
    }
}
