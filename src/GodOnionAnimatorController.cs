/*
 * Animates the god onion boss's body, foam and hat from a GodOnionState at a fixed speed, moving
 * the hat to a per-frame offset so it follows the body. FullSetAniState pushes the state to the
 * boss controller, with false as its second argument, before setting the animator. The getters
 * hand out the foam and hat renderers to callers.
 */
using UnityEngine;

public class GodOnionAnimatorController : GeneralAnimatorController
{
    protected const float IDLE_SPEED = 6f;

    [Header("References")]
    [ReadOnly]
    [SerializeField] protected GodOnionState aniState;
    [SerializeField] private GodOnionBossController godOnionEnemyRef;
    [SerializeField] private GodOnionSpriteContentObject godOnionSpriteContent;
    [SerializeField] private SpriteRenderer foamSR;
    [SerializeField] private SpriteRenderer hatSR;

    private Transform hatTrans;

    // -------------------------------------------

    protected override void Awake()
    {
        base.Awake();

        // set references
        hatTrans = hatSR.transform;
    }

    protected override void Update()
    {
        base.Update();
    }

    // ------------------ SETTING STATES -------------
    public void SetAniState(GodOnionState _aniState)
    {
        if (_aniState != aniState) ResetFrame();

        aniState = _aniState;
    }

    protected override void SpriteLogic()
    {
        maxFrame = godOnionSpriteContent.GetSpriteLength(aniState);

        sr.sprite = godOnionSpriteContent.GetSprite(aniState, currentFrame);
        foamSR.sprite = godOnionSpriteContent.GetFoamSprite(aniState, currentFrame);

        // The offset is applied as localPosition, so it is relative to the hat's parent transform
        // rather than world space.
        hatTrans.localPosition = godOnionSpriteContent.GetHatOffset(aniState, currentFrame);
    }

    protected override void AnimationLogicActions(int _prevFrame)
    {
    }

    protected override float GetAniSpeed()
    {
        return IDLE_SPEED;
    }

    protected override void EndOfAnimationActions()
    {
    }

    // ----------
    public SpriteRenderer GetFoamSprite()
    {
        return foamSR;
    }

    public SpriteRenderer GetHatSprite()
    {
        return hatSR;
    }

    public void FullSetAniState(GodOnionState _aniState)
    {
        godOnionEnemyRef.SetGodOnionState(_aniState, false);
        SetAniState(_aniState);
    }
}
