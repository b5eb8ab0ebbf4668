/*
 * Serializable description of one cutscene: its type, the dialogues it can show, up to two NPC
 * portraits and a transform for the camera to target. CutsceneManager reads these through the
 * getters and calls DialoguePopup, which passes one dialogue, both NPCs and the player's dialogue
 * name to MainManager's popup.
 */
using UnityEngine;
using Rewired;

[System.Serializable]
public class Cutscene
{
    [SerializeField] private CutsceneType SceneType = CutsceneType.GameIntroTutorial;
    [SerializeField] private Dialogue[] Dialogues = new Dialogue[1];
    [SerializeField] private NPCContentObject LeftNPC;
    [SerializeField] private NPCContentObject RightNPC;
    [SerializeField] private Transform CutsceneTransform;

    /// <summary>
    /// Builds a two-NPC cutscene that holds exactly one dialogue, so index 0 is the only valid
    /// index afterwards.
    /// </summary>
    public Cutscene(CutsceneType _cutsceneType, Dialogue _dialogue, NPCContentObject _leftNpc, NPCContentObject _rightNpc, Transform _cutsceneTrans)
    {
        SceneType = _cutsceneType;
        LeftNPC = _leftNpc;
        RightNPC = _rightNpc;
        CutsceneTransform = _cutsceneTrans;
        Dialogues = new Dialogue[1];
        Dialogues[0] = _dialogue;
    }

    /// <summary>
    /// Builds a one-NPC cutscene whose only dialogue is that NPC's TermRescueHubReturn; RightNPC
    /// stays null, and _npcContent must not be null because it is read here.
    /// </summary>
    public Cutscene(CutsceneType _cutsceneType, NPCContentObject _npcContent, Transform _cutsceneTrans)
    {
        SceneType = _cutsceneType;
        LeftNPC = _npcContent;
        RightNPC = null;
        CutsceneTransform = _cutsceneTrans;
        Dialogues = new Dialogue[1];
        Dialogues[0] = _npcContent.TermRescueHubReturn;
    }

    public NPCContentObject GetLeftNPC()
    {
        return LeftNPC;
    }

    public Dialogue GetDialogue(int _index)
    {
        return Dialogues[_index];
    }

    public CutsceneType GetCutsceneType()
    {
        return SceneType;
    }

    public int GetDialogueCount()
    {
        return Dialogues.Length;
    }

    public Transform GetCutsceneTransform()
    {
        return CutsceneTransform;
    }

    /// <summary>
    /// _index must be below GetDialogueCount or the array access throws; the player's dialogue name
    /// is fetched from MainManager on every call.
    /// </summary>
    public void DialoguePopup(PortraitDialogueType _portraitDialogueType, int _index)
    {
        Singleton<MainManager>.Instance.QuickDialoguePopup(_portraitDialogueType, Dialogues[_index], LeftNPC, RightNPC, Singleton<MainManager>.Instance.GetPlayerDialogueName());
    }
}
