/*
 * Animates a character's experience bar. Setup fills both bars to the current progress.
 * GainExperience then tweens the new-progress bar. When the target level is higher, it fills the
 * bar, runs the LevelUp coroutine to raise the level by one, checks for a punch-card unlock, and
 * calls GainExperience again until the level matches. The final partial fill stops the XP sound
 * and turns the game-over buttons back on. level and exp are shared across this whole chain.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using DG.Tweening;

public class ExperienceBarController : MonoBehaviour
{
    #region Private Variables
    #region Components
    [Header("References")]
    [SerializeField] private Image startFillBar = default;
    [SerializeField] private Image newFillBar = default;
    [SerializeField] private TMP_Text levelNumberText = default;
    [SerializeField] private RectTransform levelNumberBacking = default;
    [Header("Tweens")]
    [SerializeField] private Ease fillEase = default;
    [SerializeField] private float fillTime = 0.75f;
    [SerializeField] private float levelGainFillTime = 0.5f;
    [Header("Level Up Ease")]
    [SerializeField] private Ease levelUpEase = default;
    [SerializeField] private Ease levelUpReturnEase = default;
    [SerializeField] private float levelUpTime = 0.25f;
    [SerializeField] private float levelUpStayTime = 0.25f;
    [SerializeField] private float levelUpReturnTime = 0.5f;
    [SerializeField] private float levelUpSize = 1.25f;
    [Header("Colors")]
    [SerializeField] private Color startColor = Color.white;
    [SerializeField] private Color fillColor = Color.white;
    [SerializeField] private Color maxedColor = Color.white;
    [Header("Sounds")]
    [SerializeField] private FMODAudio audioLevelUp = default;
    [SerializeField] private FMODAudio audioXPGain = default;
    #endregion
    /// <summary>
    /// Cast to int to pick this character's punch-card content.
    /// </summary>
    private CharacterType character = default;
    private int level = default;
    private float exp = default;
    #endregion

    #region MonoBehaviour Functions
    private void Start()
    {
        
    }

    private void Update()
    {
        
    }
    #endregion

    #region Experience Functions
    public void Setup(CharacterType _character, int _level, float _exp)
    {
        character = _character;
        level = _level;
        exp = _exp;
        levelNumberText.text = _level.ToString() ?? "";

        // At the level cap the bar shows full in maxedColor and the gain bar is emptied.
        if (_level >= StatsManager.MAX_CHARACTER_LEVEL)
        {
            startFillBar.fillAmount = 1f;
            newFillBar.fillAmount = 0f;
            startFillBar.color = maxedColor;
            newFillBar.color = maxedColor;
        } 
        else
        {
            // Progress is exp divided by the amount the level needs, capped at 1. For example, 30
            // of 120 gives 0.25.
            startFillBar.fillAmount = Mathf.Min(_exp / StatsManager.GetLevelToExp(_level), 1f);
            newFillBar.fillAmount = Mathf.Min(_exp / StatsManager.GetLevelToExp(_level), 1f);
            startFillBar.color = startColor;
            newFillBar.color = fillColor;
        }
    }

    public void GainExperience(int _newLevel, float _newExp)
    {
        // Non-positive values keep the stored exp. PunchCardUnlock passes -1 to continue a
        // level-up chain without changing it.
        if(_newExp > 0f)
        {
            exp = _newExp;
        }

        // Restarting the sound on each call lets every step of a chained level-up replay the gain
        // sound.
        audioXPGain.StopInstance();
        audioXPGain.PlayInstance(false);



        // Example: at level 3 with target 5 and exp 40, the bar fills to full twice, raising the
        // level to 4 and then 5. The third call then fills to 40 over the level-5 requirement.
        if (_newLevel > level)
        {
            newFillBar.DOFillAmount(1f, levelGainFillTime).SetEase(fillEase).OnComplete(() => 
            {
                CallLevelUp(_newLevel);
            });
        }
        else
        {
            // Uses the stored exp and level, so after a chain of level-ups the bar ends at the
            // leftover progress of the final level.
            float _amount = Mathf.Min(exp / StatsManager.GetLevelToExp(level), 1f);
            newFillBar.DOFillAmount(_amount, fillTime).SetEase(fillEase).OnComplete(() =>
            {
                StopXPSound();
            });

            // Controls come back only once the final partial fill starts, not during the level-up
            // steps.
            if(GameManager.Instance != null)
            {
                GameManager.Instance.GetGameCanvas().GetGameOverDisplay().ToggleButtonControls(true);
            }
        }
    }

    private void CallLevelUp(int _newLevel)
    {
        StartCoroutine(LevelUp(_newLevel));
    }

    private IEnumerator LevelUp(int _newLevel)
    {
        StopXPSound();
        audioLevelUp.PlayOneShot();

        yield return CoolFunctions.GetWait(0.25f);

        // Raises the level by exactly one per call whatever the target is; looping back through
        // GainExperience handles gains of several levels.
        level += 1;
        levelNumberText.text = level.ToString() ?? "";
        newFillBar.fillAmount = 0f;

        if (level >= StatsManager.MAX_CHARACTER_LEVEL)
        {
            startFillBar.color = maxedColor;
            startFillBar.fillAmount = 1f;
        }  
        else
        {
            startFillBar.fillAmount = 0f;
        }

        // Resetting the scale after DOKill gives each pulse a fixed start even when an earlier
        // pulse was cut short.
        levelNumberBacking.DOKill();
        levelNumberBacking.localScale = Vector3.one;
        levelNumberBacking.DOScale(levelUpSize, levelUpTime).SetEase(levelUpEase);

        // The wait covers the grow tween plus the hold time before the label shrinks back.
        yield return CoolFunctions.GetWait(levelUpStayTime + levelUpTime);

        levelNumberBacking.DOKill();
        levelNumberBacking.localScale = Vector3.one * levelUpSize;
        levelNumberBacking.DOScale(1f, levelUpReturnTime).SetEase(levelUpReturnEase);

        //check for a punchcard unlock
        PunchCardUnlock(level, _newLevel);
    }

    private void PunchCardUnlock(int _currentLevel, int _newLevel)
    {
        ContentObject _contentObject = null;

        // The new level indexes the character's punch-card items. A level past the end of the list
        // means no unlock.
        if(_currentLevel < Singleton<ContentManager>.Instance.GetPunchCardContent((int)character).PunchCardItems.Count)
        {
            _contentObject = Singleton<ContentManager>.Instance.GetPunchCardContent((int)character).PunchCardItems[_currentLevel];
        }

        if (_contentObject != null)
        {
            // When a popup is shown, this method does not call GainExperience again, so the chain
            // stops here.
            Singleton<MainManager>.Instance.CallUnlockPopup(_contentObject, GameManager.Instance.GetGameCanvas().GetGameOverDisplay().GetCanvasGroup(), true);
        }
        else
        {
            GainExperience(_newLevel, -1f);
        }
    }

    private void StopXPSound()
    {
        audioXPGain.StopInstance();
    }
    #endregion

    #region Level handling
    public int GetLevel()
    {
        return level;
    }
    #endregion
}
