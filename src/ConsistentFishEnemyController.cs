/*
 * Runs a fish enemy whose jumps repeat the same speed, rotation speed and jump rates instead of
 * varying from hop to hop. Activate fixes these values once per activation. Each range is reduced
 * to its midpoint, and the rotation speed is drawn at random just once. SetJump then reuses them
 * on every hop. It aims each hop at the target, or at randomGameOverDirection once the game is
 * over.
 */
using UnityEngine;

public class ConsistentFishEnemyController : FishEnemyController
{
    protected float consistentJumpSpeed;
    protected float consistentRotSpeed;
    protected float consistentJumpRateWater;
    protected float consistentJumpRateRaft;

    public override void Activate()
    {
        base.Activate();

        // Midpoint of the speed range: a range of (2, 4) gives a jump speed of 3 on every hop.
        consistentJumpSpeed = (fishMovementObject.GetJumpSpeedRange().x + fishMovementObject.GetJumpSpeedRange().y) * 0.5f;
        // Drawn once here, so the fish keeps this rotation speed for every jump until it is
        // activated again.
        consistentRotSpeed = fishMovementObject.GetRandomRotationSpeed();
        consistentJumpRateWater = (fishMovementObject.GetJumpRateWater().x + fishMovementObject.GetJumpRateWater().y) * 0.5f;
        consistentJumpRateRaft = (fishMovementObject.GetJumpRateRaft().x + fishMovementObject.GetJumpRateRaft().y) * 0.5f;
    }

    protected override void SetJump()
    {
        // The previous destination becomes the new start point, so consecutive hops chain end to
        // end.
        pos = posTo;

        targetPosition = enemyTarget.position;

        if (GameManager.Instance.GetGameOver())
        {
            currentJumpDirection = CoolFunctions.GetAngleBetweenTwoPoints(fishTrans.position, randomGameOverDirection);
        }
        else
        {
            currentJumpDirection = CoolFunctions.GetAngleBetweenTwoPoints(fishTrans.position, targetPosition);
        }

        currentJumpSpeed = consistentJumpSpeed;
        // The destination is offset from the start by currentJumpSpeed along currentJumpDirection,
        // split into x and y parts.
        posTo.x = pos.x + CoolFunctions.LengthDirX(currentJumpSpeed, currentJumpDirection);
        posTo.y = pos.y + CoolFunctions.LengthDirY(currentJumpSpeed, currentJumpDirection);
        rotSpeed = consistentRotSpeed;

        if (underWater)
        {
            jumpRate = consistentJumpRateWater;
        }
        else
        {
            jumpRate = consistentJumpRateRaft;
            // The flop sound plays only for hops that start out of the water, which use the raft
            // jump rate.
            audioFishFlop.PlaySpacialInstance(centerTransform, false);
        }
    }
}
