/*
 * Runs a step-by-step tutorial keyed on currentTutorialPromptType. Each TutorialPrompt_ method
 * builds a localized hint, usually holding the bound input's icon, sets the panel height and
 * passes it to ShowTutorialPrompt, which records the new type only while CanShowTutorialPrompt
 * allows. Every frame Update calls TutorialScoreLogic, which reads counters from the stat managers
 * and the player, refreshes the score panel and fires the next Event_ method once a goal is met.
 * The chain runs Build, SuperBuild, CommandSwap, Shoot, Ability, Breath, then chest rounds until
 * any trinket is held, which ends the tutorial.
 */
using System.Collections;
using Rewired;
using Torrolin.Works;
using Steamworks;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class TutorialInfoController : MonoBehaviour
{
    //Private constants
    private const string TERM_INTERACT   			= "tutorial_interact";
	private const string TERM_OPEN_CHEST 			= "tutorial_open_chest";
	private const string TERM_SHOP_ITEM  			= "tutorial_shop_item";
	private const string TERM_CAPSTAN    			= "tutorial_capstan";
    
	private const string TERM_MOVEMENT   			= "tutorial_movement";
	private const string TERM_AIM        			= "tutorial_aim";
	private const string TERM_BUILDING   			= "tutorial_building";
	private const string TERM_SUPER_BUILDING 		= "tutorial_super_building";
	private const string TERM_COMMAND_SWAP  		= "tutorial_command_swap";
	private const string TERM_SHOOT		 			= "tutorial_shoot";
	private const string TERM_BREATH	 			= "tutorial_breath";
	private const string TERM_ABILITY	 			= "tutorial_ability";
	private const string TERM_FLOATING_OBJECTS 	 	= "tutorial_floating_objects";
	private const string TERM_FLOATING_OBJECTS_REPEAT = "tutorial_floating_objects_repeat";
	private const string TERM_GAME_END 	= "tutorial_game_end";
	
	/// <summary>
	/// Anchored y positions for the prompt panel. Most prompts use the low one; only the shop item
	/// prompt uses 272.
	/// </summary>
	private const float TUTORIAL_POS_BOTTOM = 68.0f;
	private const float TUTORIAL_POS_ABOVE_POPUP = 272.0f;
	/// <summary>
	/// Goals shown on the right side of the score counter, for example "4/6" while building rafts.
	/// The chest value is the seconds without a trinket before another chest spawns.
	/// </summary>
	private const int TUTORIAL_RAFTS_TO_BUILD = 6;
	private const int TUTORIAL_SUPER_RAFTS_TO_BUILD = 2;
	private const int TUTORIAL_DUMMIES_TO_SHOOT = 6;
	private const int TUTORIAL_ABILITY_USE = 3;
	private const float TUTORIAL_CHEST_TIME_UNTIL_NEW_SPAWN = 12.0f;

    //References
    [Header("Values")]
    [SerializeField] private TutorialPromptType currentTutorialPromptType;
    /// <summary>
    /// Marks whether a prompt should be on screen. Update uses it to bring the panel back after a
    /// pause or popup has hidden it.
    /// </summary>
    [SerializeField] private bool tutorialPromptActive = false;

    [Header("References")]
    [SerializeField] private CanvasGroup tutorialPromptCanvasGroup;
    [SerializeField] private CanvasGroup scoreCounterCanvasGroup;
    [SerializeField] private TMP_Text tutorialPromptText;
    [SerializeField] private TMP_Text scoreCounterText;
    [SerializeField] private Image scoreCounterIcon;

    [Header("Sprites")]
    [SerializeField] private Sprite sprBuild;
    [SerializeField] private Sprite sprSuperBuild;
    [SerializeField] private Sprite sprShoot;
    [SerializeField] private Sprite sprAbility;
    
	//Private variables
	RectTransform tutorialPromptRectTrans;
	private int score;
	private bool canCommandSwap = false;
	private bool canBreathe = false;
	/// <summary>
	/// Seconds spent in the chest steps since the last respawn. It is compared against
	/// TUTORIAL_CHEST_TIME_UNTIL_NEW_SPAWN.
	/// </summary>
	private float timeSinceLastChestSpawn;
	/// <summary>
	/// Seconds spent in the Breath step, giving a 15 second fallback for moving on when breath has
	/// not run out.
	/// </summary>
	private float timeSinceBreathEvent;
	
	/// <summary>
	/// Set through SetPlayerRef. While it is null, the Ability and Breath steps never advance and
	/// the player-based resets are skipped.
	/// </summary>
	private PlayerBase playerRef;

    #region Unity Functions 
    /// <summary>
    /// Start is called on the frame when a script is enabled just before
    /// any of the Update methods is called the first time.
    /// </summary>
    private void Start()
    {
        // Cached here because every TutorialPrompt_ method dereferences it, so prompts must not be
        // requested before Start has run.
        tutorialPromptRectTrans = tutorialPromptCanvasGroup.GetComponent<RectTransform>();
    }

    /// <summary>
    /// Update is called every frame, if the MonoBehaviour is enabled.
    /// </summary>
    private void Update()
    {
		// Visibility is reapplied each frame. When blocked the panel is hidden; otherwise it is
		// shown only if a prompt is active, so a pause hides the prompt without losing it.
		if (!CanShowTutorialPrompt())
		{
			CoolFunctions.DisplayCanvasGroup(tutorialPromptCanvasGroup, false, false);
		}
		else if (tutorialPromptActive)
		{
			CoolFunctions.DisplayCanvasGroup(tutorialPromptCanvasGroup, true, false);
		}

		// Runs even while prompts are blocked. A step whose goal is met then re-fires its event
		// every frame, because ShowTutorialPrompt leaves the type unchanged until prompts can show
		// again.
		TutorialScoreLogic();

		// The CommandSwap step has no counter. It ends when the player's command state becomes
		// Shoot, which starts the shooting step and spawns the dummies.
		if (currentTutorialPromptType == TutorialPromptType.CommandSwap && playerRef != null && playerRef.GetCommandState() == CommandState.Shoot && CanShowTutorialPrompt())
		{
			Event_Shoot();
		}
	}
    #endregion

    #region Public Functions 
    #region Setters
	public void TutorialPrompt_Interact()
	{
		string button = Singleton<ControllerIconManager>.Instance.GetBindingIconText(InputActionType.Interact);
		// The icon text for the Interact binding is inserted into the localized term. The other
		// input-based prompts below follow the same pattern with their own binding.
		string text = CoolFunctions.GetFormatedLocalizedText(TERM_INTERACT, button);

		// Only the y of the anchored position changes, so the panel keeps its horizontal
		// placement.
		tutorialPromptRectTrans.anchoredPosition = new Vector2(tutorialPromptRectTrans.anchoredPosition.x, TUTORIAL_POS_BOTTOM);
		
		ShowTutorialPrompt(TutorialPromptType.Interact, text);
	}

	public void TutorialPrompt_OpenChest()
	{
		string button = Singleton<ControllerIconManager>.Instance.GetBindingIconText(InputActionType.Interact);
		string text = CoolFunctions.GetFormatedLocalizedText(TERM_OPEN_CHEST, button);

		tutorialPromptRectTrans.anchoredPosition = new Vector2(tutorialPromptRectTrans.anchoredPosition.x, TUTORIAL_POS_BOTTOM);
		
		ShowTutorialPrompt(TutorialPromptType.OpenChest, text);
	}

	public void TutorialPrompt_Capstan()
	{
		string button = Singleton<ControllerIconManager>.Instance.GetBindingIconText(InputActionType.Interact);
		string text = CoolFunctions.GetFormatedLocalizedText(TERM_CAPSTAN, button);

		tutorialPromptRectTrans.anchoredPosition = new Vector2(tutorialPromptRectTrans.anchoredPosition.x, TUTORIAL_POS_BOTTOM);
		
		ShowTutorialPrompt(TutorialPromptType.Capstan, text);
	}

	public void TutorialPrompt_ShopItem()
	{
		string button = Singleton<ControllerIconManager>.Instance.GetBindingIconText(InputActionType.Interact);
		string text = CoolFunctions.GetFormatedLocalizedText(TERM_SHOP_ITEM, button);
		
		tutorialPromptRectTrans.anchoredPosition = new Vector2(tutorialPromptRectTrans.anchoredPosition.x, TUTORIAL_POS_ABOVE_POPUP);
		
		ShowTutorialPrompt(TutorialPromptType.ShopItem, text);
	}
	
	
	public void TutorialPrompt_Movement()
	{
		string button;

		// With keyboard or mouse, the four direction bindings are joined in up, left, down, right
		// order. Otherwise the single Move binding icon is used.
		if (Singleton<InputHandlerManager>.Instance.GetKeyboardOrMouseActiveMenu())
		{
			button = Singleton<ControllerIconManager>.Instance.GetBindingIconText(InputActionType.MoveUp) + 
			         Singleton<ControllerIconManager>.Instance.GetBindingIconText(InputActionType.MoveLeft) +
			         Singleton<ControllerIconManager>.Instance.GetBindingIconText(InputActionType.MoveDown) + 
			         Singleton<ControllerIconManager>.Instance.GetBindingIconText(InputActionType.MoveRight);
		}
		else
		{
			button = Singleton<ControllerIconManager>.Instance.GetBindingIconText(InputActionType.Move);
		}

		string text = CoolFunctions.GetFormatedLocalizedText(TERM_MOVEMENT, button);
		
		tutorialPromptRectTrans.anchoredPosition = new Vector2(tutorialPromptRectTrans.anchoredPosition.x, TUTORIAL_POS_BOTTOM);
		
		ShowTutorialPrompt(TutorialPromptType.Movement, text);
	}
	
	public void TutorialPrompt_Aim()
	{
		string button = Singleton<ControllerIconManager>.Instance.GetBindingIconText(InputActionType.Aim);
		string text = CoolFunctions.GetFormatedLocalizedText(TERM_AIM, button);
		
		tutorialPromptRectTrans.anchoredPosition = new Vector2(tutorialPromptRectTrans.anchoredPosition.x, TUTORIAL_POS_BOTTOM);
		
		ShowTutorialPrompt(TutorialPromptType.Aim, text);
	}
	
	public void TutorialPrompt_Build()
	{
		string button = Singleton<ControllerIconManager>.Instance.GetBindingIconText(InputActionType.Build);
		string text = CoolFunctions.GetFormatedLocalizedText(TERM_BUILDING, button);
		
		tutorialPromptRectTrans.anchoredPosition = new Vector2(tutorialPromptRectTrans.anchoredPosition.x, TUTORIAL_POS_BOTTOM);
		
		ShowTutorialPrompt(TutorialPromptType.Build, text);
	}
	
	public void TutorialPrompt_SuperBuild()
	{
		string button = Singleton<ControllerIconManager>.Instance.GetBindingIconText(InputActionType.SuperBuild);
		string text = CoolFunctions.GetFormatedLocalizedText(TERM_SUPER_BUILDING, button);
		
		tutorialPromptRectTrans.anchoredPosition = new Vector2(tutorialPromptRectTrans.anchoredPosition.x, TUTORIAL_POS_BOTTOM);
		
		ShowTutorialPrompt(TutorialPromptType.SuperBuild, text);
	}
	
	public void TutorialPrompt_CommandSwap()
	{
		string button = Singleton<ControllerIconManager>.Instance.GetBindingIconText(InputActionType.CommandSwap);
		string text = CoolFunctions.GetFormatedLocalizedText(TERM_COMMAND_SWAP, button);
		
		tutorialPromptRectTrans.anchoredPosition = new Vector2(tutorialPromptRectTrans.anchoredPosition.x, TUTORIAL_POS_BOTTOM);
		
		ShowTutorialPrompt(TutorialPromptType.CommandSwap, text);
	}
	
	public void TutorialPrompt_Shoot()
	{
		string button = Singleton<ControllerIconManager>.Instance.GetBindingIconText(InputActionType.Fire);
		string text = CoolFunctions.GetFormatedLocalizedText(TERM_SHOOT, button);
		
		tutorialPromptRectTrans.anchoredPosition = new Vector2(tutorialPromptRectTrans.anchoredPosition.x, TUTORIAL_POS_BOTTOM);
		
		ShowTutorialPrompt(TutorialPromptType.Shoot, text);
	}
	
	public void TutorialPrompt_Ability()
	{
		string button = Singleton<ControllerIconManager>.Instance.GetBindingIconText(InputActionType.ActiveAbility);
		string text = CoolFunctions.GetFormatedLocalizedText(TERM_ABILITY, button);
		
		tutorialPromptRectTrans.anchoredPosition = new Vector2(tutorialPromptRectTrans.anchoredPosition.x, TUTORIAL_POS_BOTTOM);
		
		ShowTutorialPrompt(TutorialPromptType.Ability, text);
	}
	
	public void TutorialPrompt_Breath()
	{
		// No input binding appears in this hint, so the term is translated directly rather than
		// formatted.
		string text = I2.Loc.LocalizationManager.GetTermTranslation(TERM_BREATH, true, 0, true);
		
		tutorialPromptRectTrans.anchoredPosition = new Vector2(tutorialPromptRectTrans.anchoredPosition.x, TUTORIAL_POS_BOTTOM);
		
		ShowTutorialPrompt(TutorialPromptType.Breath, text);
	}
	
	public void TutorialPrompt_FloatingObjects()
	{
		string text = I2.Loc.LocalizationManager.GetTermTranslation(TERM_FLOATING_OBJECTS, true, 0, true);
		
		tutorialPromptRectTrans.anchoredPosition = new Vector2(tutorialPromptRectTrans.anchoredPosition.x, TUTORIAL_POS_BOTTOM);
		
		ShowTutorialPrompt(TutorialPromptType.FloatingObjects, text);
	}
	
	public void TutorialPrompt_FloatingObjectsRepeat()
	{
		string text = I2.Loc.LocalizationManager.GetTermTranslation(TERM_FLOATING_OBJECTS_REPEAT, true, 0, true);
		
		tutorialPromptRectTrans.anchoredPosition = new Vector2(tutorialPromptRectTrans.anchoredPosition.x, TUTORIAL_POS_BOTTOM);
		
		ShowTutorialPrompt(TutorialPromptType.FloatingObjectsRepeat, text);
	}
	
	public void TutorialPrompt_GameEnd()
	{
		string text = I2.Loc.LocalizationManager.GetTermTranslation(TERM_GAME_END, true, 0, true);
		
		tutorialPromptRectTrans.anchoredPosition = new Vector2(tutorialPromptRectTrans.anchoredPosition.x, TUTORIAL_POS_BOTTOM);
		
		ShowTutorialPrompt(TutorialPromptType.GameEnd, text);
	}

    public void ShowTutorialPrompt(TutorialPromptType _promptType, string _text)
    {
	    // When blocked, the call changes nothing: text, type and active flag stay as they were, so
	    // the step logic must try again later.
	    if (CanShowTutorialPrompt())
	    {
		    tutorialPromptActive = true;
		    tutorialPromptText.text = _text;

		    SetTutorialPromptType(_promptType);
		    
		    CoolFunctions.DisplayCanvasGroup(tutorialPromptCanvasGroup, true, false);
	    }
    }

    public void HideTutorialPrompt(TutorialPromptType _promptType)
    {
	    // Hides only when asked for the currently recorded prompt, so a late hide for an older
	    // step cannot remove a newer prompt. Null hides whatever is shown.
	    if (_promptType == currentTutorialPromptType || _promptType == TutorialPromptType.Null)
	    {
		    CoolFunctions.DisplayCanvasGroup(tutorialPromptCanvasGroup, false, false);
		    tutorialPromptActive = false;

		    // Null also clears the type. No branch in TutorialScoreLogic matches it, so step logic
		    // stops.
		    if (_promptType == TutorialPromptType.Null)
		    {
			    SetTutorialPromptType(TutorialPromptType.Null);
		    }

	    }
    }

	public void Event_Build()
	{
		TutorialPrompt_Build();

		// Unlike the later steps, the raft count is read without a reset, so rafts built before
		// this point count toward the goal.
		score = GameStatsManager.Instance.GetRaftsBuilt();
		
		scoreCounterText.text = score.ToString() + "/" + TUTORIAL_RAFTS_TO_BUILD.ToString();
		scoreCounterIcon.sprite = sprBuild;
		
		CoolFunctions.DisplayCanvasGroup(scoreCounterCanvasGroup, true, false);
	}
	
	public void Event_SuperBuild()
	{
		TutorialPrompt_SuperBuild();

		// The counter is zeroed both here and in GameStatsManager, so only super rafts built from
		// now on count. TutorialScoreLogic rereads the count every frame.
		score = 0;
		GameStatsManager.Instance.SetSuperRaftsBuilt(0);
		
		scoreCounterText.text = score.ToString() + "/" + TUTORIAL_SUPER_RAFTS_TO_BUILD.ToString();
		scoreCounterIcon.sprite = sprSuperBuild;
		
		CoolFunctions.DisplayCanvasGroup(scoreCounterCanvasGroup, true, false);
	}
	
	public void Event_CommandSwap()
	{
		CoolFunctions.DisplayCanvasGroup(scoreCounterCanvasGroup, false, false);

		TutorialPrompt_CommandSwap();
		
		// Read through GetCanCommandSwap, and this class never sets it back to false.
		canCommandSwap = true;
	}
	
	public void Event_Shoot()
	{
		TutorialPrompt_Shoot();

		score = 0;
		GameStatsManager.Instance.SetKills(0);

		scoreCounterText.text = score.ToString() + "/" + TUTORIAL_DUMMIES_TO_SHOOT.ToString();
		scoreCounterIcon.sprite = sprShoot;
		
		CoolFunctions.DisplayCanvasGroup(scoreCounterCanvasGroup, true, false);

		// Spawns one dummy per spawn index from 0 to 5, so the kill goal equals the number of
		// dummies spawned.
		for (int i = 0; i < TUTORIAL_DUMMIES_TO_SHOOT; i++)
		{
			Vector3 pos = GameManager.Instance.GetTutorialDummySpawnPoint(i);
			GameManager.Instance.GetEnemySpawnController().SpawnEnemy(EnemyName.TutorialDummy, pos, i);
		}
	}

	public void Event_Ability()
	{
		TutorialPrompt_Ability();

		score = 0;

		// Ability uses are counted on the player, so without a player reference the count is not
		// reset.
		if (playerRef != null)
		{
			playerRef.SetAbilityUsedCount(0);
		}

		scoreCounterText.text = score.ToString() + "/" + TUTORIAL_ABILITY_USE.ToString();
		scoreCounterIcon.sprite = sprAbility;

		CoolFunctions.DisplayCanvasGroup(scoreCounterCanvasGroup, true, false);
	}

	/// <summary>
	/// Coroutine that shows the breath prompt and hides the counter at once. After 1.5 seconds it
	/// destroys all rafts and turns on the flag read by GetCanBreathe.
	/// </summary>
	public IEnumerator Event_Breath()
	{
		TutorialPrompt_Breath();

		CoolFunctions.DisplayCanvasGroup(scoreCounterCanvasGroup, false, false);

		yield return CoolFunctions.GetWait(1.5f);
		
		RaftManager.Instance.CmdDestroyAllRafts();

		canBreathe = true;
	}

	public void Event_ChestSpawn()
	{
		TutorialPrompt_FloatingObjects();
		
		// Resets the rafts, spawns a chest trinket and moves the player to the world origin, which
		// starts the first chest round.
		RaftManager.Instance.CmdResetRafts();
		PoolManager.Instance.CmdSpawnChestTrinket(true);
		
		if (playerRef != null)
		{
			playerRef.SetPosition(Vector3.zero);
		}
	}

	public void Event_ChestRespawn()
	{
		// Does nothing after game over. Otherwise the timer restarts even when the repeat prompt
		// is blocked from showing.
		if (GameManager.Instance != null && !GameManager.Instance.GetGameOver())
		{
			timeSinceLastChestSpawn = 0.0f;

			TutorialPrompt_FloatingObjectsRepeat();

			PoolManager.Instance.CmdSpawnChestTrinket(true);
		}
	}

	public IEnumerator Event_EndTutorial()
	{
		// The enemy spawner is reactivated, the end prompt shown and completion recorded before
		// the wait, so completion is set even if the coroutine stops during the wait.
		GameManager.Instance.GetEnemySpawnController().SetActive(true);
		TutorialPrompt_GameEnd();
		Singleton<StatsManager>.Instance.SetGameTutorialCompleted(true);

		yield return CoolFunctions.GetWait(5.0f);
		
		HideTutorialPrompt(TutorialPromptType.GameEnd);
		
		// After five seconds the end prompt is hidden, and a run started in Tutorial mode is
		// switched back to Default.
		if (Singleton<OptionsManager>.Instance.GetRunModType() == RunModType.Tutorial)
		{
			Singleton<OptionsManager>.Instance.SetRunModType(RunModType.Default);
		}
	}
	#endregion
    #region Getters
	public void TutorialScoreLogic()
	{
		// Each branch handles one step: counted steps refresh the counter text and move on at
		// their goal, so 6 rafts built starts SuperBuild. Types without a branch, such as
		// CommandSwap, GameEnd or Null, do nothing here.
		if (currentTutorialPromptType == TutorialPromptType.Build)
		{
			score = GameStatsManager.Instance.GetRaftsBuilt();
			scoreCounterText.text = score.ToString() + "/" + TUTORIAL_RAFTS_TO_BUILD.ToString();

			if (score >= TUTORIAL_RAFTS_TO_BUILD)
			{
				Event_SuperBuild();
			}
		}
		else if (currentTutorialPromptType == TutorialPromptType.SuperBuild)
		{
			score = GameStatsManager.Instance.GetSuperRaftsBuilt();
			scoreCounterText.text = score.ToString() + "/" + TUTORIAL_SUPER_RAFTS_TO_BUILD.ToString();

			if (score >= TUTORIAL_SUPER_RAFTS_TO_BUILD)
			{
				Event_CommandSwap();
			}
		}
		else if (currentTutorialPromptType == TutorialPromptType.Shoot)
		{
			score = GameStatsManager.Instance.GetKills();
			scoreCounterText.text = score.ToString() + "/" + TUTORIAL_DUMMIES_TO_SHOOT.ToString();
			
			if (score >= TUTORIAL_DUMMIES_TO_SHOOT)
			{
				Event_Ability();
			}
		}
		else if (currentTutorialPromptType == TutorialPromptType.Ability)
		{
			if (playerRef != null)
			{
				score = playerRef.GetAbilityUsedCount();
				scoreCounterText.text = score.ToString() + "/" + TUTORIAL_ABILITY_USE.ToString();
                
				// The type changes to Breath inside the coroutine once prompts can show, so this
				// starts only once.
				if (score >= TUTORIAL_ABILITY_USE && CanShowTutorialPrompt())
				{
					StartCoroutine(Event_Breath());
				}
			}
		}
		else if (currentTutorialPromptType == TutorialPromptType.Breath)
		{
			if (playerRef != null)
			{
				timeSinceBreathEvent += Time.deltaTime;
				
				if ((playerRef.GetBreathLeft() <= 0.0f || timeSinceBreathEvent > 15.0f) && CanShowTutorialPrompt())
				{
					Event_ChestSpawn();	
				}
			}
		}
		else if (currentTutorialPromptType == TutorialPromptType.FloatingObjects || 
		         currentTutorialPromptType == TutorialPromptType.OpenChest ||
		         currentTutorialPromptType == TutorialPromptType.FloatingObjectsRepeat)
		{
			// Accumulates while any chest prompt is current. After more than 12 seconds with no
			// trinket held, another chest spawns and the timer restarts.
			timeSinceLastChestSpawn += Time.deltaTime;

			// Picking up any trinket ends the tutorial once prompts can show; the game end prompt
			// then changes the type, so this coroutine starts only once.
			if (TrinketManager.Instance.GetTrinketTotalCount() > 0)
			{
				if (CanShowTutorialPrompt())
				{
					StartCoroutine(Event_EndTutorial());
				}
			}
			else
			{
				if (timeSinceLastChestSpawn > TUTORIAL_CHEST_TIME_UNTIL_NEW_SPAWN)
				{
					Event_ChestRespawn();	
				} 
			}
		}
	}

    public TutorialPromptType GetTutorialPromptType()
    {
        return currentTutorialPromptType;
    }

    /// <summary>
    /// Prompts are blocked while the game is paused, the character info screen is open or any popup
    /// is current.
    /// </summary>
    public bool CanShowTutorialPrompt()
    {
	    return (!Singleton<PauseManager>.Instance.Paused && 
	            !Singleton<MainManager>.Instance.GetCharacterInfoScreenEnabled() &&
	            Singleton<Torrolin.Works.PopupManager>.Instance.GetCurrentPopup() == null);
    }

    public bool GetCanCommandSwap()
    {
	    return canCommandSwap;
    }

    public bool GetCanBreathe()
    {
	    return canBreathe;
    }
    #endregion
	#region Setters
    public void SetPlayerRef(PlayerBase _playerRef)
    {
	    playerRef = _playerRef;
    }

    /// <summary>
    /// Sets only the type and neither shows nor hides the panel. The next TutorialScoreLogic call
    /// acts on the new type.
    /// </summary>
    public void SetTutorialPromptType(TutorialPromptType _tutorialPromptType)
    {
	    currentTutorialPromptType = _tutorialPromptType;
    }
    #endregion
    #endregion
}
