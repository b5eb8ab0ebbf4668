/*
 * Controls a diving enemy with three synced states. In Idle it follows the base movement and eases
 * its aim back to zero degrees. When the target comes within drill range, the server aims at the
 * target and dives. After drillToGlideTime it glides, turning toward the reverse heading, and
 * returns to Idle once within a degree of it. Every instance rotates the center transform by the
 * synced aim angle, and the hitbox is enabled only while drilling. Subclasses extend DrillAction.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Mirror;


public class SeagullEnemyController : EnemyController
{
    // Seagull Visual References
    [Header("Seagull References")]
    [SerializeField] private SeagullAnimatorController seagullAni;

    // Sqagull Values
    [Header("Seagull Values")]
    [SyncVar][SerializeField] protected SeagullState seagullState = SeagullState.Idle;
    /// <summary>
    /// Synced so clients can draw the server's dive rotation in MovementLogic.
    /// </summary>
    [SyncVar][SerializeField] protected float aimAngle = 0;
    /// <summary>
    /// The glide target heading, set on the server in DelayGlide.
    /// </summary>
    [SerializeField] protected float glideAngleTo = 0;

    // Sqagull Parameters
    [Header("Seagull Parameters")]
    [SerializeField] protected float glideTurnSpeed = 4f;
    [SerializeField] protected float drillToGlideTime = 1.25f;
    /// <summary>
    /// This range is compared squared, so 5 becomes 25.
    /// </summary>
    [SerializeField] protected float drillDistance = 5f;
    [SerializeField] protected float drillSpeedMultiplier = 1.75f;
    [SerializeField] protected float glideSpeedMultiplier = 2.5f;

    // Shadow
    [Header("Shadow")]
    [SerializeField] protected SpriteRenderer shadowSprite;
    [SerializeField] protected Transform shadowTrans;
    [SerializeField] protected Transform centerInSpriteTrans;

    // Audio
    [Header("Audio")]
    [SerializeField] protected FMODAudio audioDash;

    protected override void Update()
    {
        base.Update();

        // Animation Logics
        SeagullAniLogic();

        // Check To Draill
        CheckToDrill();
    }

    public override void Activate()
    {
        base.Activate();

        // Set Seagull State
        if (isServer)
        {
            CmdSetSeagullState(SeagullState.Idle);
        }
        shadowSprite.color = MainManager.Instance.GetShadowColor();
        centerTransform.localEulerAngles = Vector3.zero;
        // Clears any dive angle left over from the previous activation.
        aimAngle = 0;
    }

    protected override Transform GetThirdEyeParentTransform()
    {
        // The third eye is attached to the sprite's center rather than the rotating center
        // transform.
        return centerInSpriteTrans;
    }

    protected virtual void SeagullAniLogic()
    {
        seagullAni.SetAniState(seagullState);
    }

    protected override void SpriteFlipUpdate()
    {
        // Sprite Flip
        if (seagullState == SeagullState.Idle)
        {
            // While idle the sprite flips normally. During a drill the rotation carries the
            // direction, so the sprite stays unflipped. During a glide it keeps its last flip.
            base.SpriteFlipUpdate();
        }
        else if (seagullState == SeagullState.Drill)
        {
            sr.flipX = false;
        }
    }

    protected override void ShadowUpdate()
    {
        if(shadowSprite != null)
        {
            shadowSprite.sprite = sr.sprite;
            shadowSprite.flipX = sr.flipX;
            shadowSprite.sortingOrder = sortingGroup.sortingOrder - 1;
            shadowTrans.localEulerAngles = centerTransform.localEulerAngles;

            // The shadow drifts with the distance from the origin, in the same way as the other
            // flying enemies.
            float calcX = Mathf.Sqrt(CoolFunctions.SmartDistance(centerTransform.position, Vector2.zero)) * 0.025f;

            if (!float.IsNaN(calcX))
            {
                shadowTrans.localPosition = new Vector2(3 * calcX, -6.5f * calcX) + Vector2.up;
            }
        }
    }

    protected override void MovementLogic()
    {
        // Set Euler Angles
        centerTransform.localEulerAngles = new Vector3(0, 0, aimAngle);

        // Check if server is active and not stunned
        if (isServer && !CheckIfStunned())
        {
            // Check state
            if(seagullState == SeagullState.Idle)
            {
                // Base Movement Logic
                base.MovementLogic();

                // Turn To Real
                aimAngle = Mathf.LerpAngle(aimAngle, 0, 8 * Time.deltaTime);
                aimAngle = CoolFunctions.ClampAngle360(aimAngle);
            }
            else if (seagullState == SeagullState.Drill)
            {
                // Set velocity
                rb.velocity = GetFullSpeed(FullSpeedType.NoMod, speed * drillSpeedMultiplier) * CoolFunctions.DegreeToVector2(aimAngle) + GetKnockbackValue();
            }
            else if(seagullState == SeagullState.Glide)
            {
                // Set velocity
                rb.velocity = GetFullSpeed(FullSpeedType.NoMod, speed * glideSpeedMultiplier) * CoolFunctions.DegreeToVector2(aimAngle) + GetKnockbackValue();

                // Lerp Angle to glide angle
                aimAngle = Mathf.LerpAngle(aimAngle, glideAngleTo, glideTurnSpeed * Time.deltaTime);
                aimAngle = CoolFunctions.ClampAngle360(aimAngle);

                // Return to idle state
                if(Mathf.Abs(aimAngle - glideAngleTo) < 1)
                {
                    CmdSetSeagullState(SeagullState.Idle);
                }
            }
        }
    }

    protected void CheckToDrill()
    {
        // Set on every instance each frame, so only a diving gull can hit.
        hitbox.enabled = seagullState == SeagullState.Drill;

        // Check to draill
        if (isServer && seagullState == SeagullState.Idle && enemyTarget != null && CoolFunctions.SmartDistance(centerTransform.position, enemyTarget.position) < Mathf.Pow(drillDistance, 2))
        {
            // Drill Action
            DrillAction();

            // Glide
            StartCoroutine(DelayGlide());
        }
    }

    protected virtual IEnumerator DelayGlide()
    {
        yield return CoolFunctions.GetWait(drillToGlideTime);

        // Reverses the dive heading. For example, a dive at 45 glides toward 225.
        glideAngleTo = aimAngle + 180;
        glideAngleTo = CoolFunctions.ClampAngle360(glideAngleTo);
        CmdSetSeagullState(SeagullState.Glide);
    }

    protected virtual void DrillAction()
    {
        CmdSetSeagullState(SeagullState.Drill);
        // Aims straight at the target's position at the moment the dive starts.
        aimAngle = CoolFunctions.GetAngleBetweenTwoPoints(centerTransform.position, enemyTarget.position);
        aimAngle = CoolFunctions.ClampAngle360(aimAngle);
        audioDash.PlaySpacialInstance(centerTransform, false);
    }

    [Command(requiresAuthority = false)]
    protected void CmdSetSeagullState(SeagullState _state)
    {
        seagullState = _state;
    }

}
