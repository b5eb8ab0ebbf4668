/*
 * Runs timed status effects (burn, freeze, shock, shock stun, slow) on an entity, an enemy or a
 * player attack, each as a coroutine. InflictTimedStatusEffect starts the coroutine, stores it in
 * statusEffectDictionary under a key made unique by statusEffectCounter, and records the state
 * once in statusEffectList. Each coroutine calls RemoveStatusEffect when its time is up, and the
 * state leaves the list only when its last running instance ends. Update reads the list every
 * frame to show or hide a pooled particle per state and to repeat the shock stun while shocked.
 * Tinting and damage reach the parent through SetParentColor and DamageParent, chosen by
 * statusEffectParentType.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class StatusEffectController : MonoBehaviour {

    /// <summary>
    /// Burn damage arrives in 4 ticks half a second apart, so an enemy takes 4 x 0.5 = 2 and an
    /// entity 4 x 0.25 = 1 over two seconds.
    /// </summary>
    public const int STATUS_EFFECT_BURN_TICK_AMOUNT = 4;
    public const float STATUS_EFFECT_BURN_TICK_TIME = 0.5f;
    public const float STATUS_EFFECT_BURN_DAMAGE_ENTITY = 0.25f;
    public const float STATUS_EFFECT_BURN_DAMAGE_ENEMY = 0.5f;
    public const float STATUS_EFFECT_FREEZE_TIME = 0.75f;
    /// <summary>
    /// While a 4-second shock is listed, Update starts a 0.25-second shock stun each time shockTime
    /// reaches 1 second.
    /// </summary>
    public const float STATUS_EFFECT_SHOCK_TIME = 4f;
    public const float STATUS_EFFECT_SHOCK_INTERVAL = 1f;
    public const float STATUS_EFFECT_SHOCK_STUN_TIME = 0.25f;
    public const float STATUS_EFFECT_SLOW_TIME = 1.5f;
    public const float STATUS_EFFECT_SLOW_SLOW = 0.5f;
    public const float STATUS_EFFECT_STUN_DAMAGE = 0.5f; 
    
    [Header("Reference")] 
    public StatusEffectParentType statusEffectParentType = StatusEffectParentType.Enemy;
    public EntityBase entity;
    public EnemyController enemy;
    public PlayerAttackController playerAtack;
    
    [Header("Particles")] 
    [SerializeField] protected PoolParticleMaterialEditController burnParticleSystem;
    [SerializeField] protected PoolParticleMaterialEditController freezeParticleSystem;
    [SerializeField] protected PoolParticleMaterialEditController shockParticleSystem;
    [SerializeField] protected PoolParticleMaterialEditController slowParticleSystem;

    [Header("Audio")] 
    [SerializeField] protected FMODAudio audioBurn;
    [SerializeField] protected FMODAudio audioFreeze;
    [SerializeField] protected FMODAudio audioShock;
    [SerializeField] protected FMODAudio audioSlow;

    //Storing of status effects
    protected Dictionary<StatusEffectStruct, Coroutine> statusEffectDictionary = new Dictionary<StatusEffectStruct, Coroutine>();
    /// <summary>
    /// Distinct active states with no duplicates; CheckForStatus, GetStatusEffectCount and the
    /// particle sync read this list, not the dictionary.
    /// </summary>
    protected List<StatusEffectState> statusEffectList = new List<StatusEffectState>();
    /// <summary>
    /// Advances on every inflict call, even when no coroutine starts, and returns to 0 only in
    /// ClearStatusEffects, which empties the dictionary at the same time so reused numbers cannot
    /// collide.
    /// </summary>
    protected int statusEffectCounter;

    protected Transform trans;
    /// <summary>
    /// Seconds counted while shocked since the last shock stun began; ShockStunStatusEffect sets it
    /// back to 0.
    /// </summary>
    protected float shockTime;
    
    private void Awake() {
        trans = transform;
    }

    private void Update() {
        // Player attacks skip the particle sync.
        if (statusEffectParentType != StatusEffectParentType.PlayerAttack) {
            ParticleApperanceLogic();
        }

        // Because each stun resets shockTime when it starts, a 4-second shock stuns roughly once
        // per second; a stun inflict while one is still running starts nothing.
        if (CheckForStatus(StatusEffectState.Shock)) {
            shockTime += Time.deltaTime;

            if (shockTime >= STATUS_EFFECT_SHOCK_INTERVAL) {
                InflictTimedStatusEffect(StatusEffectState.ShockStun, true, -1);
            }
        }
    }

    /// <summary>
    /// Each block spawns the particle when its state is listed but the particle is missing or
    /// stopped, and removes it when the state is gone but the particle still plays; this is how
    /// particles disappear after ClearStatusEffects, which leaves them alone.
    /// </summary>
    private void ParticleApperanceLogic() {
        #region Burn
        if (statusEffectList.Contains(StatusEffectState.Burn) && (burnParticleSystem == null || !burnParticleSystem.GetIsPlaying())) {
            //Spawn particle
            ToggleStatusParticle(StatusEffectState.Burn, true);
        }
        else if (!statusEffectList.Contains(StatusEffectState.Burn) && burnParticleSystem != null && burnParticleSystem.GetIsPlaying()) {
            //Remove particle
            ToggleStatusParticle(StatusEffectState.Burn, false);
        }
        #endregion

        #region Freeze
        if (statusEffectList.Contains(StatusEffectState.Freeze) && (freezeParticleSystem == null || !freezeParticleSystem.GetIsPlaying())) {
            //Spawn particle
            ToggleStatusParticle(StatusEffectState.Freeze, true);
        }
        else if (!statusEffectList.Contains(StatusEffectState.Freeze) && freezeParticleSystem != null && freezeParticleSystem.GetIsPlaying()) {
            //Remove particle
            ToggleStatusParticle(StatusEffectState.Freeze, false);
        }
        #endregion

        #region Shock
        if (statusEffectList.Contains(StatusEffectState.Shock) && (shockParticleSystem == null || !shockParticleSystem.GetIsPlaying())) {
            //Spawn particle
            ToggleStatusParticle(StatusEffectState.Shock, true);
        }
        else if (!statusEffectList.Contains(StatusEffectState.Shock) && shockParticleSystem != null && shockParticleSystem.GetIsPlaying()) {
            //Remove particle
            ToggleStatusParticle(StatusEffectState.Shock, false);
        }
        #endregion
        
        #region Slow
        if (statusEffectList.Contains(StatusEffectState.Slow) && (slowParticleSystem == null || !slowParticleSystem.GetIsPlaying())) {
            //Spawn particle
            ToggleStatusParticle(StatusEffectState.Slow, true);
        }
        else if (!statusEffectList.Contains(StatusEffectState.Slow) && slowParticleSystem != null && slowParticleSystem.GetIsPlaying()) {
            //Remove particle
            ToggleStatusParticle(StatusEffectState.Slow, false);
        }
        #endregion
    }
    
    /// <summary>
    /// Turning on reuses the stored particle or spawns one from the pool, only when the options
    /// report status particles enabled, and _alpha is applied only as playback starts; turning off
    /// acts only on a playing particle.
    /// </summary>
    public void ToggleStatusParticle(StatusEffectState _status, bool _on, float _alpha = 1f) {

        var pSystem = GetStatusEffectParticleSystem(_status);
        
        if (_on && Singleton<OptionsManager>.Instance.GetStatusParticles()) {

            //fix particle position
            if (pSystem == null) {
                
                // Spawn receives this object's transform, and the local position is then zeroed so
                // the effect sits on the parent.
                pSystem = PoolManager.Instance.GetStatusEffectParticlePool(_status).Spawn(trans).GetComponent<PoolParticleMaterialEditController>();
                pSystem.GetTransform().localPosition = Vector3.zero;

                var _scale = Vector2.one;
            
                //Get scale of particle effect
                if (enemy != null && enemy.GetEnemyContentObject() != null) {
                    // Enemies scale by split scale times the content's StatusParticleScale; e.g.
                    // 0.5 and 2 give (1, 1).
                    _scale = Vector2.one * enemy.GetSplitScaleCalculated() * enemy.GetEnemyContentObject().StatusParticleScale;
                }
                
                pSystem.GetTransform().localScale = _scale;
                
                SetStatusEffectParticleSystem(_status, pSystem);
            }

            if (pSystem != null && !pSystem.GetIsPlaying()) {
                pSystem.PlayParticle();
                Color _color = CoolFunctions.ChangeColorAlpha(Color.white, _alpha);
                pSystem.SetParticleSystemColor(_color);
                return;
            }
            
            return;
        }

        if (!_on && pSystem != null && pSystem.GetIsPlaying()) {
            pSystem.StopParticle(ParticleSystemStopBehavior.StopEmittingAndClear);
            pSystem.Unspawn();
            // Clearing the slot makes the next turn-on spawn a fresh pooled particle.
            SetStatusEffectParticleSystem(_status, null);
        }
    }

    public void ToggleAllParticles(bool _on) {
        
        ToggleStatusParticle(StatusEffectState.Burn, _on);
        ToggleStatusParticle(StatusEffectState.Freeze, _on);
        ToggleStatusParticle(StatusEffectState.Shock, _on);
        ToggleStatusParticle(StatusEffectState.Slow, _on);
    }
    
    /// <summary>
    /// Burn and slow stack, each call starting another coroutine; freeze, shock and shock stun
    /// start only when not already listed, so repeating them neither restarts nor extends the
    /// running one. Of the optional inputs, _real matters only to burn damage and _customTime only
    /// to slow.
    /// </summary>
    public void InflictTimedStatusEffect(StatusEffectState _statusEffect, bool _real, int _playerIndex = -1, float _customTime = -1f) {

        Coroutine _currentCoroutine = null;
        statusEffectCounter++;

        StatusEffectStruct _statusEffectStruct = new StatusEffectStruct(_statusEffect, statusEffectCounter);
        
        switch (_statusEffect) { 
            case StatusEffectState.Burn : 
                // StartCoroutine runs the body up to its first yield at once, before the state is
                // added to the list below, so the first burn sees CheckForStatus false and plays
                // its sound while a stacked burn stays silent; the first damage tick also lands
                // now.
                _currentCoroutine = StartCoroutine(BurnStatusEffect(_statusEffectStruct, _real, _playerIndex));
                break;
            case StatusEffectState.Freeze :
                if (!CheckForStatus(StatusEffectState.Freeze)) {
                    _currentCoroutine = StartCoroutine(FreezeStatusEffect(_statusEffectStruct));
                }
                break;
            case StatusEffectState.Shock :
                if (!CheckForStatus(StatusEffectState.Shock)) {
                    // ShockStatusEffect inflicts a shock stun from within this call, so the stun's
                    // key enters the dictionary before the shock's own.
                    _currentCoroutine = StartCoroutine(ShockStatusEffect(_statusEffectStruct, true, _real));
                }
                break;
            case StatusEffectState.ShockStun : 
                if (!CheckForStatus(StatusEffectState.ShockStun)) {
                    _currentCoroutine = StartCoroutine(ShockStunStatusEffect(_statusEffectStruct));
                }
                break;
            case StatusEffectState.Slow :
                _currentCoroutine = StartCoroutine(SlowStatusEffect(_statusEffectStruct, _customTime));
                break;
        }

        // When freeze, shock or stun was already running nothing is stored, though the counter has
        // still advanced.
        if (_currentCoroutine != null) {
            statusEffectDictionary.Add(_statusEffectStruct, _currentCoroutine);
        }
        
        if (!statusEffectList.Contains(_statusEffect)) {
            statusEffectList.Add(_statusEffect);
        }
    }

    /// <summary>
    /// Stops every running effect coroutine without going through RemoveStatusEffect, then empties
    /// both collections and restores white; shockTime is kept.
    /// </summary>
    public void ClearStatusEffects() {
        
        foreach (Coroutine _coroutine in statusEffectDictionary.Values) {
            if (_coroutine != null) {
                StopCoroutine(_coroutine);
            }
        }
        
        statusEffectDictionary.Clear();
        statusEffectList.Clear();
        statusEffectCounter = 0;

        SetParentColor(Color.white);
    }

    /// <summary>
    /// With two burns running, the first to end counts 2 and keeps Burn listed, and the second
    /// counts 1 and removes it; with at most one dictionary entry the count stays 0 and the state
    /// is removed.
    /// </summary>
    public void RemoveStatusEffect(StatusEffectStruct _statusStruct) {

        int _foundStatusCounter = 0;
        
        if (statusEffectDictionary.Count > 1) {
            foreach (StatusEffectStruct structKey in statusEffectDictionary.Keys) {
                if (structKey.StatusEffect == _statusStruct.StatusEffect) {
                    _foundStatusCounter++;
                }
            }
        }

        if (_foundStatusCounter <= 1) {
            statusEffectList.Remove(_statusStruct.StatusEffect);
        }
        
        statusEffectDictionary.Remove(_statusStruct);

        // The tint returns to white only once no instance is left; until then it keeps whatever
        // color an effect last set.
        if (statusEffectDictionary.Count <= 0) {
            SetParentColor(Color.white);
        }
    }
    
    /// <summary>
    /// Damage comes before each wait, so ticks land at 0, 0.5, 1 and 1.5 seconds and the burn is
    /// removed at 2 seconds; with _real false it only tints and plays sound.
    /// </summary>
    protected IEnumerator BurnStatusEffect(StatusEffectStruct _statusStruct, bool _real, int _playerIndex) {
        
        SetParentColor(Singleton<OptionsManager>.Instance.GetStatusEffectColor(_statusStruct.StatusEffect));

        if (!CheckForStatus(StatusEffectState.Burn)) {
            audioBurn.PlayOneShot();
        }
        
        for (int i = 0; i < STATUS_EFFECT_BURN_TICK_AMOUNT; i++) {
            if (_real) {
                DamageParent(EnemyName.Burn, statusEffectParentType == StatusEffectParentType.Entity ? STATUS_EFFECT_BURN_DAMAGE_ENTITY : STATUS_EFFECT_BURN_DAMAGE_ENEMY, _playerIndex);
            }

            yield return CoolFunctions.GetWait(STATUS_EFFECT_BURN_TICK_TIME);
        }
        
        RemoveStatusEffect(_statusStruct);
    }

    protected IEnumerator FreezeStatusEffect(StatusEffectStruct _statusStruct) {
        
        SetParentColor(Singleton<OptionsManager>.Instance.GetStatusEffectColor(_statusStruct.StatusEffect));

        if (!CheckForStatus(StatusEffectState.Freeze)) {
            audioFreeze.PlayOneShot();
        }
        
        yield return CoolFunctions.GetWait(STATUS_EFFECT_FREEZE_TIME);
        
        RemoveStatusEffect(_statusStruct);
    }

    protected IEnumerator ShockStatusEffect(StatusEffectStruct _statusStruct, bool _spawnChain, bool _real) {
        
        // The stun comes first, so a shock opens with an immediate 0.25-second stun that also
        // resets shockTime.
        InflictTimedStatusEffect(StatusEffectState.ShockStun, true, -1);
        
        SetParentColor(Singleton<OptionsManager>.Instance.GetStatusEffectColor(_statusStruct.StatusEffect));

        if (!CheckForStatus(StatusEffectState.Shock)) {
            audioShock.PlayOneShot();
        }
        
        yield return CoolFunctions.GetWait(STATUS_EFFECT_SHOCK_TIME);
        
        RemoveStatusEffect(_statusStruct);
    }
    
    protected IEnumerator ShockStunStatusEffect(StatusEffectStruct _statusStruct) {

        shockTime = 0f;
        
        // This sound has no CheckForStatus gate, so each stun that starts plays it.
        audioShock.PlayOneShot();

        yield return CoolFunctions.GetWait(STATUS_EFFECT_SHOCK_STUN_TIME);
        
        RemoveStatusEffect(_statusStruct);
    }

    protected IEnumerator SlowStatusEffect(StatusEffectStruct _statusStruct, float _time = -1f) {
        
        SetParentColor(Singleton<OptionsManager>.Instance.GetStatusEffectColor(_statusStruct.StatusEffect));

        if (!CheckForStatus(StatusEffectState.Slow)) {
            audioSlow.PlayOneShot();
        }
        
        // -1 selects STATUS_EFFECT_SLOW_TIME of 1.5 seconds; any other value, 0 included, is the
        // duration, e.g. 3 gives a 3-second slow.
        if (_time == -1f) {
            yield return CoolFunctions.GetWait(STATUS_EFFECT_SLOW_TIME);
        }
        else {
            yield return CoolFunctions.GetWait(_time);
        }
        
        RemoveStatusEffect(_statusStruct);
    }

    /// <summary>
    /// Player attacks, and a null reference for the chosen type, get no tint.
    /// </summary>
    private void SetParentColor(Color _color) {
        if (statusEffectParentType == StatusEffectParentType.Entity) {
            if (entity != null)
                entity.SetEntityMatColor(_color);
        }
        else if (statusEffectParentType == StatusEffectParentType.Enemy) {
            if (enemy != null)
                enemy.SetEnemyMatColor(_color);
        }
    }
    
    /// <summary>
    /// Entities take the damage with EnemyType.Other and _enemyName; enemies take it as burn damage
    /// with _playerIndex passed along.
    /// </summary>
    private void DamageParent(EnemyName _enemyName, float _damage, int _playerIndex) {
        if (statusEffectParentType == StatusEffectParentType.Entity) {
            if (entity != null)
                entity.Damaged(EnemyType.Other, _enemyName, _damage);
        }
        else if (statusEffectParentType == StatusEffectParentType.Enemy) {
            if (enemy != null)
                enemy.Damaged(_damage, DamageNumberType.Burn, _playerIndex);
        }
    }

    public Transform GetTransform() {
        return trans;
    }
    
    /// <summary>
    /// A state counts as active from its first inflict until its last instance is removed.
    /// </summary>
    public bool CheckForStatus(StatusEffectState _status) {
        return statusEffectList.Contains(_status);
    }

    public int GetStatusEffectCount() {
        return statusEffectList.Count;
    }

    /// <summary>
    /// ShockStun and other states without a particle slot return null.
    /// </summary>
    public PoolParticleMaterialEditController GetStatusEffectParticleSystem(StatusEffectState _status) {
        switch (_status) {
            case StatusEffectState.Burn:
                return burnParticleSystem;
            case StatusEffectState.Shock:
                return shockParticleSystem;
            case StatusEffectState.Freeze:
                return freezeParticleSystem;
            case StatusEffectState.Slow:
                return slowParticleSystem;
            default:
                return null;
        }
    }

    /// <summary>
    /// States without a slot are ignored.
    /// </summary>
    public void SetStatusEffectParticleSystem(StatusEffectState _status, PoolParticleMaterialEditController _particle) {

        switch (_status) {
            case StatusEffectState.Burn:
                burnParticleSystem = _particle;
                break;
            case StatusEffectState.Shock:
                shockParticleSystem = _particle;
                break;
            case StatusEffectState.Freeze:
                freezeParticleSystem = _particle;
                break;
            case StatusEffectState.Slow:
                slowParticleSystem = _particle;
                break;
        }
    }
}
