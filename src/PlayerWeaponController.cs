/*
 * Chooses the weapon's animation state each frame and passes it to the weapon animator. SetWeapon
 * installs new content and resets to idle. Shoot switches to the shoot state and starts a
 * countdown of the weapon's animation time. Each Update, CheckAniState runs that timer down and
 * returns to idle once the owning entity stops shooting. It also tints the sprite while quickdraw
 * cola is active, and for overheat weapons swaps in a heat-level variant of the state.
 */
using System.Collections;
using UnityEngine;

public enum WeaponState { Idle, Shoot };
public enum WeaponAniState {
    Idle, IdleMediumHeat, IdleHighHeat, IdleNoAmmo, Shoot, ShootMediumHeat, ShootHighHeat, Reload, ReloadLowAmmo, NoAmmoFiring, Overheat, Dash, Eat
}

public class PlayerWeaponController : MonoBehaviour {
    #region Inspector

    [Header("References")]
    [SerializeField]
    SpriteRenderer sr;

    [SerializeField]
    Color quickdrawColaColor = Color.white;

    [SerializeField]
    WeaponAnimatorController weaponAnimator;

    [SerializeField]
    ParticleSystem overheatParticleSystem;

    [Header("User")]
    [SerializeField]
    EntityBase entity;

    [Header("Weapon Values")]
    [SerializeField]
    WeaponContentObject weapon;

    WeaponState state;
    WeaponAniState aniState;

    /// <summary>
    /// Seconds left of the current shot animation; CheckAniState counts it down.
    /// </summary>
    float timeTillShotDone;
    bool doneShooting = true;

    #endregion

    #region Engine Functions

    void Start() {

    }

    void Update() {
        CheckAniState();
    }

    #endregion

    #region Public Functions

    /// <summary>
    /// _weapon must not be null, because its sprite content is read straight away.
    /// </summary>
    public void SetWeapon(WeaponContentObject _weapon) {
        //Set
        weapon = _weapon;

        //Animator
        weaponAnimator.SetWeaponSpriteContent(_weapon.WeaponSpriteContent);

        //State
        SetWeaponState(WeaponState.Idle);
        SetAniState(WeaponAniState.Idle);
    }

    public void Shoot() {
        //Shoot state but do not override Overheat State
        SetWeaponState(WeaponState.Shoot);

        //Animation
        weaponAnimator.ResetFrame();
        // The countdown restarts on every shot, so rapid shots keep doneShooting false until a
        // full WeaponAniTime has passed since the last one.
        timeTillShotDone = weapon.WeaponAniTime;
        doneShooting = false;
    }

    #endregion

    #region Helper Functions

    /// <summary>
    /// Overheat weapons skip this mapping because SetOverHeatAnimation picks their state each
    /// frame; weapons without WeaponShootAni keep whatever animation state was set last.
    /// </summary>
    void SetWeaponState(WeaponState _state) {
        state = _state;

        if (weapon.WeaponShootAni) {
            if (!weapon.Overheat) {
                if (state == WeaponState.Idle) {
                    SetAniState(WeaponAniState.Idle);
                } else if (state == WeaponState.Shoot) {
                    SetAniState(WeaponAniState.Shoot);
                }
            }
        }
    }

    void CheckAniState() {
        if(weapon != null) {
            if (timeTillShotDone > 0) {
                timeTillShotDone -= Time.deltaTime;
                doneShooting = false;
            } else {
                doneShooting = true;
            }

            if(entity != null) {
                // Returns to idle when the command is not Shoot, or when the shot animation has
                // finished and the entity has stopped shooting; a held trigger keeps the shoot
                // state past the timer.
                if (entity.GetCommandState() != CommandState.Shoot || (doneShooting && !entity.GetIsShooting())) {
                    SetWeaponState(WeaponState.Idle);
                }

                if (entity.GetQuickDrawColaActive()) {
                    sr.color = quickdrawColaColor;
                } else {
                    //White should make it original color regardless
                    sr.color = Color.white;
                }
            }
            
            // Runs after the idle check, so the heat variant reflects this frame's weapon state.
            SetOverHeatAnimation();

            //Send animation to animator
            weaponAnimator.SetAniState(aniState);
        }
    }

    void SetAniState(WeaponAniState _ani) {
        aniState = _ani;
    }

    void SetOverHeatAnimation() {
        if (weapon.Overheat && entity != null) {
            // Negating the weapon's local rotation on the particles cancels the weapon's turn when
            // the weapon rotates only around z.
            overheatParticleSystem.transform.localEulerAngles = -transform.localEulerAngles;
            
            float overheatMeter = entity.GetOverheatMeter();
            if (entity.GetOverheated()) {
                SetAniState(WeaponAniState.Overheat);
            } else if (overheatMeter > 0.66f) {
                if(state == WeaponState.Idle) {
                    SetAniState(WeaponAniState.IdleHighHeat);
                } else if (state == WeaponState.Shoot) {
                    SetAniState(WeaponAniState.ShootHighHeat);
                }
            } else if (overheatMeter > 0.33f) {
                if (state == WeaponState.Idle) {
                    SetAniState(WeaponAniState.IdleMediumHeat);
                } else if (state == WeaponState.Shoot) {
                    SetAniState(WeaponAniState.ShootMediumHeat);
                }
            } else {
                if (state == WeaponState.Idle) {
                    SetAniState(WeaponAniState.Idle);
                } else if (state == WeaponState.Shoot) {
                    SetAniState(WeaponAniState.Shoot);
                }
            }
        }
    }

    public void PlayOverheatParticle() {
        // Emits a single burst of 20 particles.
        overheatParticleSystem.Emit(20);
    }

    IEnumerator BackToIdle() {
        yield return CoolFunctions.GetWait(weapon.WeaponAniTime);
        if (entity != null) {
            if (!entity.GetIsShooting() || entity.GetCommandState() != CommandState.Shoot) {
                SetWeaponState(WeaponState.Idle);
            }
        }
    }

    #endregion
}
