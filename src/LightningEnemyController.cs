/*
 * Runs a lightning strike enemy that flashes a warning, strikes once and then fades out and dies.
 * Activate starts the WarningFlash coroutine with the hitbox off and the raft checker running.
 * While that checker reports a locked-on raft, MovementLogic moves toward that raft and sets
 * robotoRaftLockedOn. Update, GetLightningColor, LightningStrike and ToggleHitbox read that flag
 * to choose the happy sprites, colour and shake, and to make the strike harmless. After the
 * flashes, the hitbox opens for 0.2 seconds, and 0.5 seconds after the strike FadeAway fades the
 * sprite and calls EnemyDie.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;

public class LightningEnemyController : EnemyController
{
    /// <summary>
    /// ToggleHitbox compares SmartDistance against the square of this value, 3.5 × 3.5 = 12.25, to
    /// decide whether a locked-on strike is harmless.
    /// </summary>
    private const float MAX_COMPUTER_RAFT_DISTANCE = 3.5f;

    [Header("Lightning References")]
    [SerializeField]
    private SpriteRenderer srWarningOutline;
    [SerializeField]
    private RaftCheckerController raftChecker;

    [Header("Sprites")]
    [SerializeField]
    private Sprite sprWarning;
    [SerializeField]
    private Sprite sprWarningOutline;
    [SerializeField]
    private Sprite sprLightning;
    [SerializeField]
    private Sprite sprWarningHappy;
    [SerializeField]
    private Sprite sprWarningHappyOutline;
    [SerializeField]
    private Sprite sprLightningHappy;

    [Header("FMOD Audio")]
    [SerializeField]
    private FMODAudio audioThunder;

    private bool lightningActive;
    /// <summary>
    /// This is refreshed on every MovementLogic call, so it drops back to false as soon as the
    /// checker loses its lock.
    /// </summary>
    private bool robotoRaftLockedOn;

    public override void Activate()
    {
        base.Activate();
        // Clears the strike state and keeps both damage and the hitbox off during the warning. The
        // raft checker is re-enabled and cleared before the flash coroutine starts.
        lightningActive = false;
        robotoRaftLockedOn = false;
        canDamagePlayers = false;
        hitbox.enabled = false;
        raftChecker.SetActive(true);
        raftChecker.ResetCurrentRaft();
        StartCoroutine(WarningFlash());
    }

    protected override void Update()
    {
        // base.Update is not called here. The sprite swap only matches while a warning sprite
        // shows, because after LightningStrike sr.sprite is a lightning sprite and neither branch
        // applies.
        if (robotoRaftLockedOn && sr.sprite == sprWarning)
        {
            sr.sprite = sprWarningHappy;
            srWarningOutline.sprite = sprWarningHappyOutline;
            return;
        }
        if (!robotoRaftLockedOn && sr.sprite == sprWarningHappy)
        {
            sr.sprite = sprWarning;
            srWarningOutline.sprite = sprWarningOutline;
        }
    }

    protected override void MovementLogic()
    {
        // While locked on, the enemy moves toward the raft by GetFullSpeed(Slow, 8) per step.
        // Otherwise it is held still, and the lock flag is cleared.
        if (raftChecker.GetLockOnCheckCurrentRaft() && raftChecker.GetCurrentRaft() != null)
        {
            float speed = GetFullSpeed(FullSpeedType.Slow, 8f);
            Vector2 newPos = Vector2.MoveTowards(trans.position, raftChecker.GetCurrentRaft().transform.position, speed);
            rb.MovePosition(newPos);
            robotoRaftLockedOn = true;
            return;
        }
        rb.velocity = Vector2.zero;
        robotoRaftLockedOn = false;
    }

    protected override void OnTriggerStay2D(Collider2D _other)
    {
        // Only contacts that the hitbox collider itself touches are forwarded, so other colliders
        // on this object cannot trigger a raft hit.
        if (hitbox != null && hitbox.IsTouching(_other))
        {
            TriggerCollisionDetected(_other);
        }
    }

    protected override void TriggerCollisionDetected(Collider2D _other)
    {
        CheckForRaftCollide(_other);
    }

    protected override void RaftCollide(RaftController _raft)
    {
        if (isServer && lightningActive && enemyContentObject.DestroyRafts)
        {
            // An idle-phase computer raft is shocked instead of destroyed, even when
            // canDamageRafts is false.
            if (_raft.GetRaftType() == RaftType.Computer && _raft.GetRaftPhase() == RaftPhase.Idle)
            {
                _raft.CallRobotoShocked();
                return;
            }
            // Computer rafts outside the Idle phase pass both checks and are left untouched. Other
            // raft types are destroyed and counted only while canDamageRafts is true.
            if (canDamageRafts && _raft.GetRaftType() != RaftType.Computer)
            {
                _raft.DestroyRaft(this, enemyContentObject.FullDestroyMetalRaft);
                raftsDestroyed++;
            }
        }
    }

    private IEnumerator WarningFlash()
    {
        sr.sprite = sprWarning;
        srWarningOutline.sprite = sprWarningOutline;
        // With the defaults, four flashes each hold full and half alpha for 0.33 seconds, so the
        // warning lasts 4 × 2 × 0.33 = 2.64 seconds. The colour is re-read on every flash, so
        // gaining a lock turns it colorHappy.
        for (int i = 0; i < flashAmount; i++)
        {
            sr.color = GetLightningColor();
            srWarningOutline.color = Singleton<OptionsManager>.Instance.GetColorWhite();
            yield return CoolFunctions.GetWait(flashTime);
            sr.color = CoolFunctions.ChangeColorAlpha(GetLightningColor(), 0.5f);
            srWarningOutline.color = CoolFunctions.ChangeColorAlpha(Singleton<OptionsManager>.Instance.GetColorWhite(), 0.5f);
            yield return CoolFunctions.GetWait(flashTime);
        }
        LightningStrike();
    }

    private void FadeAway()
    {
        sr.DOFade(0f, fadeTime).SetEase(fadeEase).OnComplete(() => EnemyDie(true, -1));
    }

    private Color GetLightningColor()
    {
        if (robotoRaftLockedOn)
        {
            return colorHappy;
        }
        return Singleton<MainManager>.Instance.GetUIColor();
    }

    private void LightningStrike()
    {
        // StartCoroutine runs ToggleHitbox up to its first wait immediately. The damage flags,
        // lightningActive and the hitbox are therefore set before the sprite and shake below are
        // chosen.
        StartCoroutine(ToggleHitbox());
        sr.color = Color.white;
        srWarningOutline.sprite = null;
        if (robotoRaftLockedOn)
        {
            sr.sprite = sprLightningHappy;
        }
        else
        {
            sr.sprite = sprLightning;
        }
        audioThunder.PlaySpacialInstance(centerTransform, false);
        if (robotoRaftLockedOn)
        {
            GameManager.Instance.GetMainCamera().CameraShake(cameraShakeHappy);
        }
        else
        {
            GameManager.Instance.GetMainCamera().CameraShake(cameraShake);
        }
        // Called by name 0.5 seconds after the strike, after the 0.2 second hitbox window has
        // closed.
        Invoke("FadeAway", 0.5f);
    }

    private IEnumerator ToggleHitbox()
    {
        raftChecker.SetActive(false);
        // The strike deals no damage only when a raft is still locked on and lies within range. In
        // every other case it can hit both players and rafts.
        if (robotoRaftLockedOn && raftChecker.GetCurrentRaft() != null
            && CoolFunctions.SmartDistance(trans.position, raftChecker.GetCurrentRaft().transform.position) < Mathf.Pow(MAX_COMPUTER_RAFT_DISTANCE, 2f))
        {
            canDamagePlayers = false;
            canDamageRafts = false;
        }
        else
        {
            canDamagePlayers = true;
            canDamageRafts = true;
        }
        lightningActive = true;
        hitbox.enabled = true;
        // The hitbox stays on for 0.2 seconds. lightningActive stays true afterwards, but
        // RaftCollide is only reached through hitbox contacts.
        yield return CoolFunctions.GetWait(0.2f);
        hitbox.enabled = false;
    }

    [Header("Lightning Values")]
    [SerializeField]
    private Color colorHappy = Color.green;
    [SerializeField]
    [Tooltip("Tecnically double flashes cause it goes through red and white.")]
    private int flashAmount = 4;
    [SerializeField]
    private float flashTime = 0.33f;
    [SerializeField]
    private Ease fadeEase = Ease.OutBack;
    [SerializeField]
    private float fadeTime = 0.25f;
    [SerializeField]
    private float cameraShake = 0.75f;
    [SerializeField]
    private float cameraShakeHappy = 0.75f;
}
