/*
 * Animates a shark's body and foam from a SharkState and calls the shark controller at set frames:
 * a chomp sound on reaching frame 3 and the raft call on reaching frame 4, in every state. With a
 * warning renderer assigned, a full warning fill is requested on reaching frame 1 of Idle, and on
 * every call outside Idle. A thirty fill is requested when an Idle loop ends. Every loop end also
 * calls CallAniChompOver, whatever the state.
 */
using UnityEngine;

public class SharkAnimatorController : GeneralAnimatorController
{
    protected const int WARNING_FLASH_FRAME = 1;
    private const int CHOMP_SOUND_FRAME = 3;
    private const int CHOMP_FRAME = 4;
    protected const float IDLE_SPEED = 6f;
    protected const float CHOMP_SPEED = 8f;

    [Header("References")]
    [SerializeField] private SharkEnemyController sharkEnemyRef;
    [SerializeField] private SharkSpriteContentObject sharkSpriteContent;
    [SerializeField] protected SpriteRenderer foamSR;
    [SerializeField] protected SpriteRenderer warningSR;
    [ReadOnly]
    [SerializeField] protected SharkState aniState;
    
    // -------------------------------------------

    protected override void Update()
    {
        base.Update();
    }

    // ------------------ SETTING STATES -------------
    public void SetAniState(SharkState _aniState)
    {
        if (_aniState != aniState) ResetFrame();

        aniState = _aniState;
    }

    protected override void SpriteLogic()
    {
        sr.sprite = sharkSpriteContent.GetSprite(aniState, currentFrame);
        foamSR.sprite = sharkSpriteContent.GetFoamSprite(aniState, currentFrame);
        maxFrame = sharkSpriteContent.GetSpriteLength(aniState);
    }

    protected override void AnimationLogicActions(int _prevFrame)
    {
        // chomp sound and chomp frame change
        if (currentFrame == CHOMP_SOUND_FRAME && _prevFrame != currentFrame)
        {
            sharkEnemyRef.CallChompSound();
        }
        else if (currentFrame == CHOMP_FRAME && _prevFrame != currentFrame)
        {
            sharkEnemyRef.CallAniDestroyRaft();
        }

        // only for warning flash, and should only trigger if this animator is the currently selected animator
        if (warningSR != null)
        {
            if (aniState == SharkState.Idle && currentFrame == WARNING_FLASH_FRAME && _prevFrame != currentFrame)
            {
                sharkEnemyRef.WarningFlashColor(WarningColorFillType.Full);
            }
            else if (aniState != SharkState.Idle)
            {
                sharkEnemyRef.WarningFlashColor(WarningColorFillType.Full);
            }
        }
    }

    protected override float GetAniSpeed()
    {
        if (aniState == SharkState.Chomp)
        {
            return CHOMP_SPEED;
        }
        else
        {
            return IDLE_SPEED;
        }
    }

    protected override void EndOfAnimationActions()
    {
        // This runs for every state, Idle included, before the warning check.
        sharkEnemyRef.CallAniChompOver();

        // only for warning flash, and should only trigger if this animator is the currently selected animator
        if (warningSR != null && aniState == SharkState.Idle)
        {
            sharkEnemyRef.WarningFlashColor(WarningColorFillType.Thirty);
        }
    }
}
