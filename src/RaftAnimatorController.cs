/*
 * Chooses each frame the sprites for one raft tile from its type, phase, health, build-UI state
 * and highlight. An empty tile (Null type) shows a helper or donter placeholder, or nothing, with
 * a smart variant when highlighted and the smart-build option is on. Metal and Flimsy rafts pick
 * their frame from health, while other types animate through the content object's frames. A second
 * renderer shows an optional extra sprite that can rotate with the facing angle, and an upgrade
 * indicator shows on highlighted built rafts. SetAniState resets animation when type or phase
 * changes and reloads the content object when the type changes.
 */
using UnityEngine;

public class RaftAnimatorController : DoubleAnimatorController
{
    /// <summary>
    /// Frame rate used while the content loops; GetAniSpeed returns 0 otherwise.
    /// </summary>
    private const float ANI_IDLE_SPEED = 8f;

    [Header("Values")]
    [ReadOnly]
    [SerializeField]
    private RaftType raftType;
    [ReadOnly]
    [SerializeField]
    private RaftPhase raftPhase;
    [ReadOnly]
    [SerializeField]
    private RaftUIState raftUIState;
    [ReadOnly]
    [SerializeField]
    private RaftBuildColorState buildColorState;
    /// <summary>
    /// Defaults to 1 so that the health-based frame index, health − 1, starts at 0.
    /// </summary>
    [ReadOnly]
    [SerializeField]
    private int health = 1;
    [Header("References")]
    [SerializeField]
    protected RaftContentObject raftContentObject;
    [SerializeField]
    protected SpriteRenderer raftUpgradeIndicator;
    [SerializeField]
    protected SpriteRenderer raftOutline;
    [Header("General Raft Sprites")]
    [SerializeField]
    private Sprite sprRaftHelper;
    [SerializeField]
    private Sprite sprRaftDonter;
    [SerializeField]
    private Sprite sprRaftUpgrade;
    [Header("Smart Raft Sprites")]
    [SerializeField]
    private Sprite sprRaftSmartHelper;
    [SerializeField]
    private Sprite sprRaftSmartDonter;
    [SerializeField]
    private Sprite sprRaftSmartUpgrade;

    /// <summary>
    /// Tint for the upgrade indicator; yellow until SetHighlightColor replaces it.
    /// </summary>
    private Color highlightColor = Color.yellow;

    private float facingAngle;
    private float raftProgress;

    protected override void Awake()
    {
        base.Awake();
    }

    protected override void AnimationLogic()
    {
        base.AnimationLogic();
    }

    protected override void SpriteLogic()
    {
        // Sprite
        if (raftType == RaftType.Null)
        {
            // Empty tiles have no outline.
            raftOutline.enabled = false;
            if (raftUIState == RaftUIState.Donter)
            {
                // The smart placeholder is used only when the tile is highlighted and the
                // smart-build option is on.
                if (buildColorState == RaftBuildColorState.Highlight && Singleton<OptionsManager>.Instance.GetSmartBuild())
                {
                    SetSprite(sprRaftSmartDonter);
                }
                else
                {
                    SetSprite(sprRaftDonter);
                }
            }
            else if (raftUIState == RaftUIState.Helper)
            {
                if (buildColorState == RaftBuildColorState.Highlight && Singleton<OptionsManager>.Instance.GetSmartBuild())
                {
                    SetSprite(sprRaftSmartHelper);
                }
                else
                {
                    SetSprite(sprRaftHelper);
                }
            }
            else
            {
                // Any other UI state leaves the empty tile blank.
                SetSprite(null);
            }
        }
        else if (raftType == RaftType.Metal || raftType == RaftType.Flimsy)
        {
            // The frame follows damage, not time: health 3 shows index 2, and health 1 shows index
            // 0.
            SetSprite(raftContentObject.GetSprite(raftPhase, health - 1));
            maxFrame = raftContentObject.GetSpriteLength(raftPhase);
            raftOutline.enabled = true;
        }
        else
        {
            // Every other built type animates through the phase's frames.
            SetSprite(raftContentObject.GetSprite(raftPhase, currentFrame));
            maxFrame = raftContentObject.GetSpriteLength(raftPhase);
            raftOutline.enabled = true;
        }

        // Extra Sprite
        if (raftContentObject.UseExtraSprite)
        {
            // The extra sprite's offset is reapplied from content every frame.
            DOUBLE_trans.localPosition = raftContentObject.ExtraSpriteOffset;
            if (raftType != RaftType.Computer)
            {
                SetDoubleSprite(raftContentObject.GetExtraSprite(raftPhase, DOUBLE_currentFrame));
            }
            else
            {
                // A Computer raft's extra frame tracks progress: the cast truncates, so 0.47 × 10
                // gives frame 4.
                SetDoubleSprite(raftContentObject.GetExtraSprite(raftPhase, (int)(raftProgress * 10)));
            }
            DOUBLE_maxFrame = raftContentObject.GetExtraSpriteLength(raftPhase);
            DOUBLE_sr.enabled = true;
            DOUBLE_sr.color = raftContentObject.ExtraSpriteColor;
        }
        else
        {
            DOUBLE_sr.enabled = false;
        }

        // Extra Sprite Rotate To Facing
        if (raftContentObject.FacingRotateExtraSprite)
        {
            // Turns the extra sprite to the facing angle around the z axis; otherwise it is reset
            // to no rotation.
            DOUBLE_trans.localEulerAngles = new Vector3(0, 0, facingAngle);
        }
        else
        {
            DOUBLE_trans.localEulerAngles = Vector3.zero;
        }

        // Raft Upgrade Indicator
        if (raftType != RaftType.Null && buildColorState == RaftBuildColorState.Highlight)
        {
            // The indicator uses the smart upgrade sprite when the smart-build option is on.
            if (Singleton<OptionsManager>.Instance.GetSmartBuild())
            {
                raftUpgradeIndicator.sprite = sprRaftSmartUpgrade;
            }
            else
            {
                raftUpgradeIndicator.sprite = sprRaftUpgrade;
            }
            raftUpgradeIndicator.color = highlightColor;
            raftUpgradeIndicator.enabled = true;
        }
        else
        {
            raftUpgradeIndicator.enabled = false;
        }
    }

    public override bool GetLoopingOn()
    {
        if (raftContentObject != null)
        {
            return raftContentObject.AnimateLoop;
        }
        
        // Animation loops by default when no content is assigned.
        return true;
    }

    protected override float GetAniSpeed()
    {
        if (!GetLoopingOn())
        {
            // A speed of 0 keeps non-looping content from advancing frames.
            return 0f;
        }

        return ANI_IDLE_SPEED;
    }

    // Getters

    public RaftUIState GetRaftUIState()
    {
        return raftUIState;
    }

    // Setters

    public void SetAniState(RaftType _raftType, RaftPhase _raftPhase, int _health)
    {
        // The frame restarts when type or phase changes, so the new sequence does not open mid-way
        // or past its end.
        if (_raftType != raftType || _raftPhase != raftPhase)
        {
            ResetFrame();
        }

        if (_raftType != raftType)
        {
            // The content lookup happens only when the type changes, not on every call.
            raftContentObject = Singleton<ContentManager>.Instance.GetRaftOfType(_raftType);
        }

        raftType = _raftType;
        raftPhase = _raftPhase;
        health = _health;
    }

    public void SetUIAniState(RaftUIState _raftUIState)
    {
        raftUIState = _raftUIState;
    }

    public void SetRaftBuildColorState(RaftBuildColorState _buildColorState)
    {
        buildColorState = _buildColorState;
    }

    public void SetHighlightColor(Color _color)
    {
        highlightColor = _color;
    }

    public void SetFacingAngle(float _angle)
    {
        facingAngle = _angle;
    }

    public void SetRaftProgress(float _progress)
    {
        raftProgress = _progress;
    }

    public void SetSprite(Sprite _sprite)
    {
        // Assigns only when the value differs, so repeated calls each frame leave the renderer
        // alone.
        if (sr.sprite != _sprite)
        {
            sr.sprite = _sprite;
        }
    }

    public void SetDoubleSprite(Sprite _sprite)
    {
        if (DOUBLE_sr.sprite != _sprite)
        {
            DOUBLE_sr.sprite = _sprite;
        }
    }

    public void SetSpriteColor(Color _color)
    {
        if (sr.color != _color)
        {
            sr.color = _color;
        }
    }
}
