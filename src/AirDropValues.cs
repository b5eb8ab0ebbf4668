using System;
using UnityEngine;

/// <summary>
/// Air drop settings and the current drop of one entity or pickup. The holder adds
/// DropHeightRate to its air height each frame and lands at 1; the point styles move towards the
/// target in GetAirDropDirection, Random moves along it.
/// </summary>
[Serializable]
public class AirDropValues
{
    [SerializeField] protected float airTime = 1f; // seconds from launch to landing
    [SerializeField] protected float airDropSpeed = 10f; // units per second towards a target point
    [SerializeField] protected float randomDropSpeed = 2f; // units per second for a Random drop
    [SerializeField] protected float raftUpOffset = 1f; // ClosestRaftUpOffset lands this far above the raft
    [SerializeField] protected float rotateSpeed = 720f; // degrees per second
    [SerializeField] protected FMODAudio audioAirThud = new FMODAudio();

    public bool AirDropRotate = true;
    public bool AirDropRotateReset = true;

    protected SpawnDropStyle spawnDropStyle = SpawnDropStyle.Simple;
    protected SpawnDropObjectStyle spawnDropObjectStyle = SpawnDropObjectStyle.Default;
    protected Vector3 airDropDirection;
    protected Vector3 srLocalPosStart;
    protected float airRotate;
    protected float rotateSign = 1f;

    // Pickups fall quicker than entities.
    public AirDropValues(AirDropType _airDropType)
    {
        airTime = _airDropType == AirDropType.Pickup ? 0.75f : 1f;
    }

    // Clears the last drop, so a pooled object starts fresh.
    public void Setup()
    {
        spawnDropStyle = SpawnDropStyle.Simple;
        spawnDropObjectStyle = SpawnDropObjectStyle.Default;
        airDropDirection = Vector3.zero;
        airRotate = 0f;
    }

    /// <summary>
    /// Point lands on _direction as a point; AvailableRaft on a random raft; ClosestRaft(UpOffset)
    /// on the raft closest to _direction; Random flies along _direction, or a random direction when
    /// it is zero, at a random share of the speed so that drops spread.
    /// </summary>
    public void AirDrop(SpawnDropStyle _dropStyle, Vector2 _direction, SpawnDropObjectStyle _speedType)
    {
        spawnDropStyle = _dropStyle;
        spawnDropObjectStyle = _speedType;
        rotateSign = CoolFunctions.Choose(-1, 1);
        airRotate = 0f;

        switch (_dropStyle)
        {
            case SpawnDropStyle.Point:
                airDropDirection = _direction;
                break;
            case SpawnDropStyle.AvailableRaft:
                airDropDirection = RaftManager.Instance.GetRandomAvailableRaftPosition();
                break;
            case SpawnDropStyle.ClosestRaft:
            case SpawnDropStyle.ClosestRaftUpOffset:
                airDropDirection = RaftManager.Instance.GetClosestRaftTransform(_direction).position;
                if (_dropStyle == SpawnDropStyle.ClosestRaftUpOffset)
                    airDropDirection += Vector3.up * raftUpOffset;
                break;
            case SpawnDropStyle.Random:
                Vector2 dir = _direction == Vector2.zero ? CoolFunctions.DegreeToVector2(UnityEngine.Random.Range(0f, 360f)) : _direction.normalized;
                airDropDirection = dir * UnityEngine.Random.Range(0.25f, 1f);
                break;
            default:
                airDropDirection = Vector3.zero;
                break;
        }
    }

    public SpawnDropStyle GetSpawnDropStyle()
    {
        return spawnDropStyle;
    }

    public SpawnDropObjectStyle GetSpawnDropObjectStyle()
    {
        return spawnDropObjectStyle;
    }

    public Vector3 GetAirDropDirection()
    {
        return airDropDirection;
    }

    // The step for this frame.
    public float GetAirDropSpeed()
    {
        return (spawnDropStyle == SpawnDropStyle.Random ? randomDropSpeed : airDropSpeed) * Time.deltaTime;
    }

    // Bumps are short low hops; the others last airTime (a spawn well launch half as long again).
    public float DropHeightRate()
    {
        float time = spawnDropObjectStyle == SpawnDropObjectStyle.Bump || spawnDropObjectStyle == SpawnDropObjectStyle.EggBump ? airTime * 0.5f
            : spawnDropObjectStyle == SpawnDropObjectStyle.SpawnWell ? airTime * 1.5f : airTime;
        return Time.deltaTime / time;
    }

    public float DropHeightMultiplier()
    {
        return spawnDropObjectStyle == SpawnDropObjectStyle.Bump ? 0.25f : 1f;
    }

    public void DropRotate()
    {
        airRotate = rotateSign * rotateSpeed * Time.deltaTime;
    }

    // The rotation about z to add this frame, in degrees.
    public float GetAirRotate()
    {
        return airRotate;
    }

    public void PlayAirThud()
    {
        audioAirThud.PlayOneShot();
    }

    public void SetSRLocalPosStart(Vector3 _pos)
    {
        srLocalPosStart = _pos;
    }

    public Vector3 GetSRLocalPosStart()
    {
        return srLocalPosStart;
    }
}
