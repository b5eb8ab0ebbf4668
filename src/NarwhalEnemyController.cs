/*
 * Raises a narwhal from the water after a warning. Activate hides the main sprites, turns off both
 * colliders and starts WarningFlash, which waits strikeTime in the Warning state. NarwhalStrike
 * then enables the hurtbox and hitbox, plays the sound and sets Rise. Half a second later, if
 * still active, the narwhal becomes Idle, starts moving with the base movement and begins a
 * repeating water effect. Update pushes narwhalState to the animator every frame, so each phase
 * only sets the field.
 */
using System.Collections;
using UnityEngine;

public class NarwhalEnemyController : EnemyController
{
    [Header("Narwhal References")]
    [SerializeField]
    private NarwhalAnimatorController narwhalAni;
    [SerializeField]
    private FMODAudio audioNarwhal;

    [Header("Narwhal Values")]
    [SerializeField]
    private NarwhalState narwhalState;

    private bool startMoving;

    public override void Activate()
    {
        base.Activate();
        startMoving = false;
        // Stops any water effect coroutine still running, so the only repeating effect is the one
        // BecomeRock starts.
        if (waterEffectCoroutine != null)
        {
            StopCoroutine(waterEffectCoroutine);
        }
        hurtbox.enabled = false;
        hitbox.enabled = false;
        narwhalAni.DisableMainSprites();
        StartCoroutine(WarningFlash());
    }

    protected override void Update()
    {
        base.Update();
        narwhalAni.SetAniState(narwhalState);
    }

    protected override void MovementLogic()
    {
        if (startMoving)
        {
            base.MovementLogic();
        }
    }

    private IEnumerator WarningFlash()
    {
        narwhalState = NarwhalState.Warning;
        yield return CoolFunctions.GetWait(strikeTime);
        NarwhalStrike();
    }

    private void NarwhalStrike()
    {
        hurtbox.enabled = true;
        hitbox.enabled = true;
        narwhalState = NarwhalState.Rise;
        audioNarwhal.PlaySpacialInstance(centerTransform, false);
        StartCoroutine(BecomeRock());
    }

    private IEnumerator BecomeRock()
    {
        yield return CoolFunctions.GetWait(0.5f);
        // If the object was disabled during the wait, it does not start moving or start the water
        // effect.
        if (gameObject.activeSelf)
        {
            narwhalState = NarwhalState.Idle;
            startMoving = true;
            SetupRepeatingWaterEffect(0.5f);
        }
    }

    [SerializeField]
    private float strikeTime = 0.33f;
}
