/*
 * Plays a single looping sprite sequence for a non-player character from a content object. The
 * speed is fixed at 8. Footstep sounds are turned off by an empty override. Nothing plays until a
 * content object is assigned.
 */
using UnityEngine;

public class NPCAnimatorController : EntityAnimatorController
{
    [Header("References")]
    [SerializeField] private NPCContentObject npcContentObject = default;
    private float npcAniSpeed = 8f;

    protected override void Awake()
    {
        base.Awake();
    }

    protected override void AnimationLogic()
    {
        // The guard keeps SpriteLogic from reading a null content object before SetNPCContent is
        // called.
        if (npcContentObject != null)
        {
            base.AnimationLogic();
        }
    }

    protected override void FootstepLogic()
    {

    }

    protected override void SpriteLogic()
    {
        // The sprite lookup takes only the frame, so an NPC has one sequence and no states.
        sr.sprite = npcContentObject.GetSprite(currentFrame);
        maxFrame = npcContentObject.GetSpriteLength();
    }

    protected override float GetAniSpeed()
    {
        return npcAniSpeed;
    }

    public void SetNPCContent(NPCContentObject _npcContent)
    {
        npcContentObject = _npcContent;
    }
}
