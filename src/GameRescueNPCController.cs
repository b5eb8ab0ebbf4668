/*
 * Brings a rescued NPC into view and plays its rescue dialogue. Setup looks up the content for the
 * given NPC type and hands it to the animator. It plays a poof effect and grows the object from
 * zero scale, then starts a coroutine. That coroutine waits, unlocks the content, shows the rescue
 * dialogue and points the camera at the players. PressInteract reads npcContentObject, which Setup
 * fills, for its ship-talk line.
 */
using System.Collections;
using DG.Tweening;
using Torrolin.Works;
using Torrolin.Works.Spawnables;
using UnityEngine;

public class GameRescueNPCController : InteractableBase
{
    [Header("Shopkeep")]
    [SerializeField] NPCContentObject npcContentObject = null;
    [SerializeField] NPCAnimatorController npcAnimator = null;
    [SerializeField] float growTime = 0.5f;

    [Header("Tweens")]
    [SerializeField] Ease growEase = Ease.Linear;

    protected override void Awake()
    {
        base.Awake();
    }

    protected override void Update()
    {
        base.Update();
    }

    /// <summary>
    /// Sets up the Rescue NPC properties.
    /// </summary>
    public void Setup(NPCType _npc)
    {
        // Setup NPC content, their apperance and their unlocked state.
        npcContentObject = Singleton<ContentManager>.Instance.GetNPC(_npc);
        npcAnimator.SetNPCContent(npcContentObject);

        // Effects and Animation
        PoolManager.Instance.SpawnDeathPoofEffect(trans.position, 3f, false);
        // Killing any running scale tween first stops an earlier grow from fighting this one if
        // Setup is called again. Zeroing the scale makes the grow start from nothing.
        trans.DOKill(false); // Scale
        trans.localScale = Vector3.zero;
        trans.DOScale(Vector3.one, growTime).SetEase(growEase);

        // Dialogue
        StartCoroutine(RescueDialogue());
    }

    IEnumerator RescueDialogue()
    {
        // Waits twice the grow time (1 second with the default 0.5), so the grow has finished
        // before the content unlocks and the dialogue appears.
        yield return CoolFunctions.GetWait(growTime * 2f);
        // Reveal NPC and play dialogue.
        npcContentObject.UnlockContent();
        Singleton<MainManager>.Instance.QuickDialoguePopup(PortraitDialogueType.Rescue, npcContentObject.TermRescueInitial, npcContentObject, null, Singleton<MainManager>.Instance.GetPlayerDialogueName());
        GameManager.Instance.SetCameraTargetType(CameraTargetType.Players);
    }

    public override void PressInteract(PlayerBase _playerBase)
    {
        base.PressInteract(_playerBase);

        bool paused = Singleton<PauseManager>.Instance.Paused;

        PopupBase getPopup = Singleton<PopupManager>.Instance.GetCurrentPopup();

        // The ship-talk line is skipped while the game is paused or while another popup is already
        // showing.
        if (!paused && getPopup == null)
        {
            Singleton<MainManager>.Instance.QuickDialoguePopup(PortraitDialogueType.Rescue, npcContentObject.TermRescueShipTalk, npcContentObject, null, Singleton<MainManager>.Instance.GetPlayerDialogueName());
        }
    }
}
