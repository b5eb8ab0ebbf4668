/*
 * Runs story cutscenes one at a time from a queue. A Call method appends a cutscene unless that
 * instance is already queued. Each frame, Update advances the hub tour and then starts the
 * coroutine for the front entry when no cutscene is running and no popup is open. The coroutines
 * set the running flag and type, wait out pause and popups, and show dialogue; some also move the
 * camera or record progress in StatsManager. Most end in FinishCutscene, which clears the flag and
 * dequeues the entry; the game intro instead stays running until TutorialPathCompleted or
 * SkipTutorial ends it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Torrolin.Works;

public class CutsceneManager : Singleton<CutsceneManager>
{
    [Header("Cutscenes")]
    [SerializeField] private Cutscene gameTutorialCutscene;
    [SerializeField] private Cutscene hubTourCutscene;
    [SerializeField] private Cutscene rescueAnnouncementCutscene;
    [SerializeField] private Cutscene krakenFirstWinCutscene;
    [SerializeField] private Cutscene krakenLastWinCutscene;

    [Header("Values")]
    [SerializeField] private CutsceneType currentCutsceneType;
    /// <summary>
    /// True from a coroutine's first step until FinishCutscene; while it is true, the queue starts
    /// nothing new.
    /// </summary>
    [SerializeField] private bool inCutscene;
    // Queue of Cutscenes waiting to be played. When a Cutscene finishes it is removed, then the next is "played".
    [SerializeField] private List<Cutscene> cutsceneQueue = new List<Cutscene>();
    [Header("Prefabs")]
    [SerializeField] GameObject tutorialPromptPopup;
    // Temp ints etc for certain Cutscenes
    int tutorialTourPointIndex;
    /// <summary>
    /// Read through GetTutorialPlayerPath; set while the player should follow the tutorial path,
    /// and cleared when TutorialPathCompleted runs.
    /// </summary>
    bool tutorialPlayerPath = false;
    /// <summary>
    /// Makes the dock dialogue, movement prompt and dock blocker in TutorialPathCompleted happen
    /// only the first time.
    /// </summary>
    bool tutorialDockArrived = false;
    /// <summary>
    /// Gate for HubTutorialLogic: true only while a tour dialogue has been shown, so the next step
    /// may start once its popup closes.
    /// </summary>
    bool canContinueHubTutorialCamera = false;
    Transform cutsceneCameraSpot;
    /// <summary>
    /// Seconds before the hub tour's first dialogue; ResetValues sets it back to 3.
    /// </summary>
    private float preHubTourWaitTime = 3;

    void Start()
    {
        
    }

    void Update()
    {
        HubTutorialLogic();
        CutsceneQueueLogic();
    }

    public void ResetValues()
    {
        // Clears the running flag and all tutorial progress, but leaves the queue, the current
        // type and the camera spot as they are.
        SetInCutscene(false);
        tutorialTourPointIndex = 0;
        tutorialPlayerPath = false;
        tutorialDockArrived = false;
        canContinueHubTutorialCamera = false;
        preHubTourWaitTime = 3;
    }

    public bool GetInCutscene()
    {
        return inCutscene;
    }

    public CutsceneType GetCurrentCutsceneType()
    {
        return currentCutsceneType;
    }

    public Transform GetCutsceneCameraSpot()
    {
        return cutsceneCameraSpot;
    }

    public bool GetTutorialPlayerPath()
    {
        return tutorialPlayerPath;
    }

    public int GetTutorialTourPointIndex()
    {
        return tutorialTourPointIndex;
    }

    public void SetCutsceneCameraSpot(Transform _spot)
    {
        cutsceneCameraSpot = _spot;
    }

    public void SetInCutscene(bool _on)
    {
        inCutscene = _on;
    }

    public void SetCurrentCutsceneType(CutsceneType _cutsceneType)
    {
        currentCutsceneType = _cutsceneType;
    }

    public void AddCutscene(Cutscene _cutscene)
    {
        // Cutscene defines no equality of its own, so Contains compares references: the same
        // instance is never queued twice, but separate instances of one type can be.
        if (!cutsceneQueue.Contains(_cutscene))
        {
            cutsceneQueue.Add(_cutscene);
        }
    }

    public void RemoveCutscene(Cutscene _cutscene)
    {
        // Remove takes out only the first occurrence; the duplicate check in AddCutscene keeps it
        // at most one.
        if (cutsceneQueue.Contains(_cutscene))
        {
            cutsceneQueue.Remove(_cutscene);
        }
    }

    // Check if the game has requred that a cutscene be called
    public void CheckForCutscenes()
    {
        // If the Kraken First Dialogue has not been shown, and the player has won once aginst it on a swarm, make the call
        if (!Singleton<StatsManager>.Instance.GetKrakenFirstWinDialogueShown() && Singleton<StatsManager>.Instance.GetKrakenSwarmWins() > 0)
        {
            // Because of the else-if, each call queues at most one Kraken cutscene. Example: with
            // 3 wins, 3 needed and neither dialogue shown, the first-win cutscene is queued; the
            // last-win one is queued only after the first-win flag is set when that cutscene
            // plays. Repeat calls in between are dropped by AddCutscene.
            CallKrakenFirstWin();
        }
        // If there are more than or equal to the required wins to fight it, accept the call
        else if (!Singleton<StatsManager>.Instance.GetKrakenLastWinDialogueShown() && Singleton<StatsManager>.Instance.GetKrakenSwarmWins() >= Singleton<StatsManager>.Instance.GetPathToKrakenWinsNeeded())
        {
            CallKrakenLastWin();
        }
    }

    // Cutscene Qeueue Logic. Goes through the Cutscenes within the Queuem, and will begin them as possible
    void CutsceneQueueLogic()
    {
        // If Cutscene Queue is empty, do nothing, also if another cutscene is running currently
        if (cutsceneQueue.Count > 0 && cutsceneQueue[0] != null && !GetInCutscene() && Singleton<PopupManager>.Instance.GetCurrentPopup() == null)
        {
            // Only the front entry is looked at; while it is null or of a type not listed here,
            // nothing further starts.
            switch (cutsceneQueue[0].GetCutsceneType())
            {
                case CutsceneType.GameIntroTutorial:
                    // StartCoroutine runs each coroutine up to its first yield at once, so
                    // inCutscene is already true by the next frame and the same entry is not
                    // started twice.
                    StartCoroutine(StartGameTutorialCutscene());
                    break;
                case CutsceneType.HubTourTutorial:
                    StartCoroutine(StartHubTour());
                    break;
                case CutsceneType.RescueAnnouncement:
                    StartCoroutine(StartRescueAnnouncement());
                    break;
                case CutsceneType.KrakenWinFirst:
                    StartCoroutine(StartKrakenFirstWin());
                    break;
                case CutsceneType.KrakenWinLast:
                    StartCoroutine(StartKrakenLastWin());
                    break;
                case CutsceneType.RescueNPC:
                    StartCoroutine(StartRescueNPC());
                    break;
            }
        }
    }

    /// <summary>
    /// This will remove the cutscene from the queue, and begin the next cutscene if able.
    /// </summary>
    public void FinishCutscene(CutsceneType _type)
    {
        // The running state is reset first, so the queue can start its next entry on the following
        // frame. Only the first entry of the given type is removed; if no entry matches, only the
        // state is reset.
        SetInCutscene(false);
        SetCurrentCutsceneType(CutsceneType.Blank);
        for (int i = 0; i < cutsceneQueue.Count; i++)
        {
            if (cutsceneQueue[i].GetCutsceneType() == _type)
            {
                RemoveCutscene(cutsceneQueue[i]);
                return;
            }
        }
    }

    // 1/5 CUTSCENES STARTS BELOW
    #region Game Tutorial

    public void CallGameTutorial()
    {
        AddCutscene(gameTutorialCutscene);
    }

    IEnumerator StartGameTutorialCutscene()
    {
        SetInCutscene(true);
        SetCurrentCutsceneType(CutsceneType.GameIntroTutorial);

        // Fixed 3-second lead-in, then polling every 0.1 s until the game is unpaused.
        yield return CoolFunctions.GetWait(3);

        while (Singleton<PauseManager>.Instance.Paused)
        {
            yield return CoolFunctions.GetWait(0.1f);
        }

        // Play dialogue
        gameTutorialCutscene.DialoguePopup(PortraitDialogueType.Tutorial, 0);

        // The loop below holds the tutorial prompt back until the dialogue popup has closed and
        // the game is unpaused.
        yield return CoolFunctions.GetWait(0.2f);

        while (Singleton<PopupManager>.Instance.GetCurrentPopup() != null || Singleton<PauseManager>.Instance.Paused)
        {
            yield return CoolFunctions.GetWait(0.1f);
        }

        // Setup is reached through PopupManager's current popup, so this relies on CreatePopup
        // making the prompt current. No FinishCutscene is called here; the intro stays running
        // until TutorialPathCompleted or SkipTutorial.
        Singleton<MainManager>.Instance.CreatePopup(tutorialPromptPopup);
        Singleton<PopupManager>.Instance.GetCurrentPopup().GetComponent<TutorialPromptPopupController>().Setup();
    }

    /// <summary>
    /// Progress the game tutorial
    /// </summary>
    public void ProceedWithTutorial()
    {
        // Switches the run mod type to Tutorial and starts the path stage that
        // GetTutorialPlayerPath reports.
        Singleton<OptionsManager>.Instance.SetRunModType(RunModType.Tutorial);
        tutorialPlayerPath = true;
    }

    public void TutorialPathCompleted()
    {
        // Finishes whichever cutscene type is current when this is called, before the dock step
        // plays.
        FinishCutscene(currentCutsceneType);
        tutorialPlayerPath = false;

        // If not previously arrived to dock, play dialogue for this point
        if (!tutorialDockArrived)
        {
            // Set first so that later completions skip the dock dialogue, the movement prompt and
            // the blocker.
            tutorialDockArrived = true;

            // Dialogue 2
            gameTutorialCutscene.DialoguePopup(PortraitDialogueType.Tutorial, 1);
            Singleton<MainManager>.Instance.GetTutorialInfoController().TutorialPrompt_Movement();

            // Activate dock blocker
            HubManager.Instance.GetTutorialDockBlocker().SetActive(true);
        }
    }

    /// <summary>
    /// Shows the intro's third dialogue (index 2) and sets the path flag again; together with
    /// TutorialPathCompleted, this needs the intro cutscene to hold at least three dialogues.
    /// </summary>
    public void TutorialDockBlocked()
    {
        // Dialogue 3
        gameTutorialCutscene.DialoguePopup(PortraitDialogueType.Tutorial, 2);
        tutorialPlayerPath = true;
    }

    /// <summary>
    /// Skip the tutorial.
    /// </summary>
    public void SkipTutorial()
    {
        // Marks both the game and hub tutorials complete, then dequeues the intro and clears the
        // running state.
        Singleton<StatsManager>.Instance.SetGameTutorialCompleted(true);
        Singleton<StatsManager>.Instance.SetHubTutorialCompleted(true);

        FinishCutscene(CutsceneType.GameIntroTutorial);
    }

    #endregion

    #region Hub Tour

    public void CallHubTour()
    {
        AddCutscene(hubTourCutscene);
    }

    IEnumerator StartHubTour()
    {
        SetInCutscene(true);
        SetCurrentCutsceneType(CutsceneType.HubTourTutorial);

        yield return CoolFunctions.GetWait(preHubTourWaitTime);

        while (Singleton<PauseManager>.Instance.Paused)
        {
            yield return CoolFunctions.GetWait(0.1f);
        }

        // Starts at -1 so that the increment in HubTutorialDialogueContinue lands on point 0; the
        // flag is cleared so HubTutorialLogic waits for that first step.
        tutorialTourPointIndex = -1;
        canContinueHubTutorialCamera = false;
        StartCoroutine(HubTutorialDialogueContinue(0.25f));
    }

    IEnumerator HubTutorialDialogueContinue(float _time)
    {
        // Each call advances one tour point, and the point index doubles as the dialogue index, so
        // the hub tour cutscene needs one dialogue per point. Example with three points: calls
        // show dialogues 0, 1 and 2, and the fourth call reaches 3, ends the tour and finishes the
        // cutscene.
        tutorialTourPointIndex++;

        // If index is matching the points, then the tour has finished.
        if (tutorialTourPointIndex >= HubManager.Instance.GetHubTourPointLength())
        {
            Singleton<MainManager>.Instance.GetMainCamera().SetCameraTargetType(CameraTargetType.Players);
            canContinueHubTutorialCamera = false;
            Singleton<StatsManager>.Instance.SetHubTutorialCompleted(true);
            FinishCutscene(CutsceneType.HubTourTutorial);
        }
        else
        {
            // Cleared before the wait, so HubTutorialLogic, which checks it every frame, cannot
            // start another step during the delay.
            canContinueHubTutorialCamera = false;
            yield return CoolFunctions.GetWait(_time);
            hubTourCutscene.DialoguePopup(PortraitDialogueType.Tutorial, tutorialTourPointIndex);
            Singleton<MainManager>.Instance.GetMainCamera().SetCameraTargetType(CameraTargetType.HubTutorial);
            // From here, HubTutorialLogic waits for this dialogue's popup to close, then starts
            // the next step after 1.5 s.
            canContinueHubTutorialCamera = true;
        }
    }

    void HubTutorialLogic()
    {
        if (HubManager.Instance != null)
        {
            if (currentCutsceneType == CutsceneType.HubTourTutorial)
            {
                if (canContinueHubTutorialCamera && Singleton<PopupManager>.Instance.GetCurrentPopup() == null)
                {
                    // The index check stops a new step from starting once every point has been
                    // visited.
                    if (tutorialTourPointIndex < HubManager.Instance.GetHubTourPointLength()) StartCoroutine(HubTutorialDialogueContinue(1.5f));
                }
            }
        }
    }

    #endregion

    #region Kraken

    #region First Dialogue

    public void CallKrakenFirstWin()
    {
        AddCutscene(krakenFirstWinCutscene);
    }

    // Moves the camera to the kraken statue and plays each dialogue in turn, with a short delay before the second one
    IEnumerator StartKrakenFirstWin()
    {
        SetInCutscene(true);
        SetCurrentCutsceneType(CutsceneType.KrakenWinFirst);
        // Wait the period of time for the hub to spawn
        yield return CoolFunctions.GetWait(1.5f);

        // Start first camera movement
        SetCutsceneCameraSpot(HubManager.Instance.GetKrakenStatueTransform());
        Singleton<MainManager>.Instance.GetMainCamera().SetCameraTargetType(CameraTargetType.CutsceneSpot);
        // Show first dialogue
        int _dialogueCount = 0;
        // Each dialogue waits until the game is unpaused and no popup is open, which includes the
        // previous dialogue. Index 1 gets an extra 1.25 s first; later indices get none.
        while (_dialogueCount < krakenFirstWinCutscene.GetDialogueCount())
        {
            while (Singleton<PauseManager>.Instance.Paused || Singleton<PopupManager>.Instance.GetCurrentPopup() != null)
            {
                yield return CoolFunctions.GetWait(0.1f);
            }

            if (_dialogueCount == 1)
            {
                yield return CoolFunctions.GetWait(1.25f);
            }
            
            krakenFirstWinCutscene.DialoguePopup(PortraitDialogueType.Tutorial, _dialogueCount);
            _dialogueCount++;
        }

        // The camera returns to the players as soon as the last dialogue opens, since nothing
        // waits for that popup to close.
        Singleton<MainManager>.Instance.GetMainCamera().SetCameraTargetType(CameraTargetType.Players);
        // Setting this flag stops CheckForCutscenes from queuing the first-win cutscene again and
        // lets its last-win branch be reached.
        Singleton<StatsManager>.Instance.SetKrakenFirstWinDialogueShown(true);
        
        FinishCutscene(CutsceneType.KrakenWinFirst);
    }

    #endregion
    #region Last Dialogue

    public void CallKrakenLastWin()
    {
        AddCutscene(krakenLastWinCutscene);
    }

    // Will be just 1 dialogue
    IEnumerator StartKrakenLastWin()
    {
        SetInCutscene(true);
        SetCurrentCutsceneType(CutsceneType.KrakenWinLast);
        // Wait the period of time for the hub to spawn
        yield return CoolFunctions.GetWait(1.5f);

        // Move Camera to position
        SetCutsceneCameraSpot(HubManager.Instance.GetKrakenStatueTransform());
        Singleton<MainManager>.Instance.GetMainCamera().SetCameraTargetType(CameraTargetType.CutsceneSpot);

        // Show first dialogue
        yield return CoolFunctions.GetWait(1.25f);
        // The 1.25 s delay comes before this wait, so the dialogue opens only once the game is
        // unpaused and no popup is open.
        while (Singleton<PauseManager>.Instance.Paused || Singleton<PopupManager>.Instance.GetCurrentPopup() != null)
        {
            yield return CoolFunctions.GetWait(0.1f);
        }
        krakenLastWinCutscene.DialoguePopup(PortraitDialogueType.Tutorial, 0);
        
        // Return control to camera
        Singleton<MainManager>.Instance.GetMainCamera().SetCameraTargetType(CameraTargetType.Players);
        // Stops CheckForCutscenes from queuing the last-win cutscene again.
        Singleton<StatsManager>.Instance.SetKrakenLastWinDialogueShown(true);

        FinishCutscene(CutsceneType.KrakenWinLast);
    }

    #endregion

    #endregion

    #region Rescue

    public void CallRescueAnnouncement()
    {
        AddCutscene(rescueAnnouncementCutscene);
    }

    IEnumerator StartRescueAnnouncement()
    {
        SetInCutscene(true);
        SetCurrentCutsceneType(CutsceneType.RescueAnnouncement);

        yield return CoolFunctions.GetWait(1.5f);

        // Waits only for the game to be unpaused, not for an open popup, before the announcement
        // dialogue.
        while (Singleton<PauseManager>.Instance.Paused)
        {
            yield return CoolFunctions.GetWait(0.1f);
        }

        rescueAnnouncementCutscene.DialoguePopup(PortraitDialogueType.Tutorial, 0);
        Singleton<StatsManager>.Instance.SetHubRescueIntroCompleted(true, true);

        FinishCutscene(CutsceneType.RescueAnnouncement);
    }

    public void CallRescueNPC(Cutscene _cutscene)
    {
        AddCutscene(_cutscene);
    }

    IEnumerator StartRescueNPC()
    {
        // Read before the first yield, while the rescue cutscene that started this coroutine is
        // still at the front of the queue.
        Cutscene _currentCutscene = cutsceneQueue[0];

        SetInCutscene(true);
        // The type comes from the queued cutscene itself, so FinishCutscene below removes the
        // first queued entry of that same type.
        SetCurrentCutsceneType(_currentCutscene.GetCutsceneType());

        yield return CoolFunctions.GetWait(1.25f);

        // The pause-and-popup wait runs twice, before and after the camera move, so both the move
        // and the dialogue happen only while unpaused with no popup open.
        while (Singleton<PauseManager>.Instance.Paused || Singleton<PopupManager>.Instance.GetCurrentPopup() != null)
        {
            yield return CoolFunctions.GetWait(0.1f);
        }

        SetCutsceneCameraSpot(_currentCutscene.GetCutsceneTransform());
        Singleton<MainManager>.Instance.GetMainCamera().SetCameraTargetType(CameraTargetType.CutsceneSpot);

        while (Singleton<PauseManager>.Instance.Paused || Singleton<PopupManager>.Instance.GetCurrentPopup() != null)
        {
            yield return CoolFunctions.GetWait(0.1f);
        }

        yield return CoolFunctions.GetWait(1.25f);
        // Uses the Rescue portrait style, then marks the left NPC's hub rescue dialogue as shown.
        _currentCutscene.DialoguePopup(PortraitDialogueType.Rescue, 0);
        _currentCutscene.GetLeftNPC().SetHubRescueDialogueShown(true);

        Singleton<MainManager>.Instance.GetMainCamera().SetCameraTargetType(CameraTargetType.Players);
        FinishCutscene(_currentCutscene.GetCutsceneType());
    }

    #endregion
}
