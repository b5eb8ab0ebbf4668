/*
 * Runs the punch card menu. It lays out one raft per punch card slot for a chosen character and
 * places that character's figure on the raft for its current level. Opening calls SetupPunchCard,
 * which reads the hub player's character, rebuilds the rafts through ChooseCharacter and then
 * applies the player's skin. The first open hides the raft strip until a short coroutine resets
 * the scrollbar, shows the strip and marks setup done. It also schedules TryAvailableUnlocks,
 * which opens the first pending unlock popup it finds.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class PunchCardMenuController : MenuBase
{
	[Header("References")]
    [SerializeField]
    private GameObject firstSelectedButton = null;

    [SerializeField]
    private CanvasGroup punchCardRaftCanvasGroup = null;

    [SerializeField]
    private Transform punchCardRaftParent = null;

    [SerializeField]
    private ScrollRect punchRaftScrollRect = null;

    [SerializeField]
    private PunchcardNPCController punchCardNPC = null;

    [Header("Player")]
    [SerializeField]
    private PunchCardController punchCard = null;

    [SerializeField]
    private Transform punchCardPlayerHolder = null;

    [SerializeField]
    private ImagePlayerAnimatorController punchCardPlayer = null;

    [Header("Swapping")]
    [SerializeField]
    private GameObject swapButtonGameObject = null;

    [SerializeField]
    private Image swapButtonCharacterIcon = null;

    [SerializeField]
    private CanvasGroup swapButtonsCanvasGroup = null;

    [Header("Values")]
    [SerializeField]
    private Vector2 playerOnRaftOffset = Vector2.zero;

    [Header("Punch Card Content")]
    [SerializeField]
    private GameObject punchCardRaftPrefab = null;

    [Header("Bottle Sprites")]
    [SerializeField]
    private Sprite sprBottleCommon = null;
    [SerializeField]
    private Sprite sprBottleRare = null;
    [SerializeField]
    private Sprite sprBottleEpic = null;
    [SerializeField]
    private Sprite sprBottleCursed = null;

    [Header("Raft Sprites")]
    [SerializeField]
    private Sprite sprRaftDefault = null;
    [SerializeField]
    private Sprite sprRaftGrey = null;

    /// <summary>
    /// Holds the spawned rafts in slot order, so a list index equals a level. SetupPunchCardPlayer
    /// relies on this to pick the player's raft.
    /// </summary>
    private List<PunchCardRaftController> punchCardRaftList = new List<PunchCardRaftController>();

    private CharacterType currentCharacter;
    /// <summary>
    /// Matches the character index given to ChooseCharacter and is used as both the punch card
    /// index and the character content index.
    /// </summary>
    private int currentPunchCardIndex;
    /// <summary>
    /// Set by SetupExperienceBar. Raft locking and player placement both read it.
    /// </summary>
    private int currentLevel;
    private int currentPunchCardAmountOfItems;

    private CanvasGroup cg = null;

    /// <summary>
    /// Becomes true only when the first scrollbar coroutine finishes. Until then ChooseCharacter
    /// always rebuilds and each open starts with the raft strip hidden.
    /// </summary>
    private bool setup = false;

    private void Awake()
    {
        cg = GetComponent<CanvasGroup>();
    }

	private void Update()
	{
        if (GetMenuEnabled())
        {
            CheckForCancel();
        }
	}

	public void ToggleMenu(bool _on, int _playerIndex)
    {
        DelayToggleMenu(_on, cg, firstSelectedButton, false);
        MainManager.Instance.SetInMenu(_on);

        // The player index is only read when opening, which is why close paths pass -1.
        if (_on)
        {
            if (!setup)
            {
                CoolFunctions.DisplayCanvasGroup(punchCardRaftCanvasGroup, false, true);
            }
            // Each open starts with the swap buttons hidden and the single swap button shown.
            ToggleSwapMenu(false);
            SetupPunchCard(_playerIndex);
        }
    }

    public void CallBack()
    {
        ToggleMenu(false, -1);
    }

    private void CheckForCancel()
    {
        if (InputHandlerManager.Instance.GetInputPressed_MenuCancel())
        {
            ToggleMenu(false, -1);
        }
    }

    public override void SetFirstSelectedButtonToEvent(bool _override = false)
    {
        MainManager.Instance.SetEventSystemButton(firstSelectedButton, true);
    }

    public bool GetMenuEnabled()
    {
        return cg.interactable;
    }

    public Sprite GetBottleOfRarity(RarityType _rarity)
    {
        switch (_rarity)
        {
            case RarityType.Rare:       return sprBottleRare;
            case RarityType.Cursed:     return sprBottleCursed;
            case RarityType.Epic:       return sprBottleEpic;

            // Any rarity other than Rare, Cursed and Epic gets the common bottle.
            default:                    return sprBottleCommon;
        }
    }

    public void SetupPunchCard(int _playerIndex)
    {
        HubPlayer hubPlayer = HubManager.Instance.TryGetHubPlayer(_playerIndex);
        if (!setup)
        {
            // The unlock check runs after the UNLOCK_WAIT_TIME delay, and only while the first
            // setup has not finished.
            Invoke(nameof(TryAvailableUnlocks), UNLOCK_WAIT_TIME);
        }
        // With no hub player at that index, the card keeps whatever it showed before.
        if (hubPlayer != null)
        {
            // ChooseCharacter shows the character with its first skin, and the call below replaces
            // it with the skin the hub player wears. The skin is applied even when ChooseCharacter
            // skips the rebuild because that card is already shown.
            int characterIndex = (int)hubPlayer.GetCharacterContentObject().Character;

            //setup character's punch card
            ChooseCharacter(characterIndex);

            //Save current menu character
            SetupPunchCardPlayer(currentCharacter, hubPlayer.GetSkinContentObject());
        }
    }

    public void ChooseCharacter(int _characterIndex)
    {
        // Rebuilds before the first setup completes, or when a different card is picked. Choosing
        // the card already shown after setup does nothing.
        if (!setup || (setup && currentPunchCardIndex != _characterIndex))
        {
            // Indices outside the punch card count are ignored.
            if (_characterIndex >= 0 && _characterIndex < ContentManager.Instance.GetPunchCardCount())
            {
                currentCharacter = (CharacterType)_characterIndex;
                currentPunchCardIndex = _characterIndex;
                // Must run before GeneratePunchRafts, because it sets currentLevel, which raft
                // locking reads.
                SetupExperienceBar();
                GeneratePunchRafts(currentPunchCardIndex);
                SetupPunchCardPlayer(currentCharacter, ContentManager.Instance.GetCharacter(currentPunchCardIndex).Skins[0]);
            }
        }
    }

    public void GeneratePunchRafts(int _punchCardIndex)
    {
        // Old rafts are destroyed first. The player figure is moved to its holder before that, so
        // it is not destroyed along with the raft it sits on.
        ClearPunchRafts();
        PunchCardContentObject punchCardContent = ContentManager.Instance.GetPunchCardContent(_punchCardIndex);
        currentPunchCardAmountOfItems = punchCardContent.PunchCardItems.Count;

        for (int i = 0; i < currentPunchCardAmountOfItems; i++)
        {
            PunchCardRaftController punchCardRaft = Instantiate(punchCardRaftPrefab, punchCardRaftParent).GetComponent<PunchCardRaftController>();
            // Every raft except the last draws a line, colored as unlocked once the next level is
            // reached. At level 3, for example, the lines on rafts 0 to 2 are unlocked.
            punchCardRaft.ToggleLine(i < currentPunchCardAmountOfItems - 1, currentLevel >= i + 1);
            //set unlocked
            if (currentLevel >= i)
            {
                punchCardRaft.SetRaftImage(sprRaftDefault);
                // A null item leaves the slot with neither a reward icon nor a bottle.
                if (i >= 0 && punchCardContent.PunchCardItems[i] != null)
                {
                    punchCardRaft.SetUnlockImage(punchCardContent.PunchCardItems[i].GetIcon(ContentIconType.Default), Color.white);
                    punchCardRaft.SetBottleImage(null);
                }
                else
                {
                    punchCardRaft.SetBlankReward();
                }
            }
            //set locked
            else
            {
                punchCardRaft.SetRaftImage(sprRaftGrey);
                if (i >= 0 && punchCardContent.PunchCardItems[i] != null)
                {
                    punchCardRaft.SetUnlockImage(punchCardContent.PunchCardItems[i].GetIcon(ContentIconType.Default), Color.black);
                    punchCardRaft.SetBottleImage(GetBottleOfRarity(punchCardContent.PunchCardItems[i].UnlockRarity));
                }
                else
                {
                    punchCardRaft.SetBlankReward();
                }
            }
            // The number shown is the slot index, so the first raft reads 0.
            punchCardRaft.SetNumberText(i);
            punchCardRaftList.Add(punchCardRaft);
        }

        SetScrollbarValueToZero();
    }

    private void ClearPunchRafts()
    {
        //Move Player to Holder
        punchCardPlayer.GetRectTransform().SetParent(punchCardPlayerHolder);

        for (int i = 0; i < punchCardRaftList.Count; i++)
        {
            Destroy(punchCardRaftList[i].gameObject);
        }
        punchCardRaftList.Clear();
    }

    private void SetupExperienceBar()
    {
        // Uses a local character type from content, not the currentCharacter field.
        CharacterType currentCharacter = ContentManager.Instance.GetCharacter(currentPunchCardIndex).Character;
        currentLevel = StatsManager.Instance.GetCharacterLevel(currentCharacter);
        punchCard.GetExperienceBar().Setup(currentCharacter, currentLevel,
            StatsManager.Instance.GetCharacterExperience(currentCharacter));
    }

    public void ToggleSwapMenu(bool _on)
    {
        // The swap buttons and the single swap button are always in opposite states.
        CoolFunctions.DisplayCanvasGroup(swapButtonsCanvasGroup, _on, true);
        swapButtonGameObject.SetActive(!_on);
    }

    public void SetupPunchCardPlayer(CharacterType _characterType, SkinContentObject _skinContent)
    {
        //punch card
        punchCard.SetCharacter(_characterType, _skinContent);

        //player
        punchCardPlayer.SetCharacterContent(_characterType, _skinContent);
        punchCardPlayer.SetAniState(PlayerAniState.Idle);

        //swap button icon
        swapButtonCharacterIcon.sprite = _skinContent.Icon;

        // The player is parented to the raft for its level, clamped to the last raft; level 12 on
        // a 10-slot card uses raft 9. This requires GeneratePunchRafts to have filled the list.
        punchCardPlayer.GetRectTransform().SetParent(punchCardRaftList[Mathf.Clamp(currentLevel, 0, currentPunchCardAmountOfItems - 1)].transform);
        punchCardPlayer.GetRectTransform().localPosition = playerOnRaftOffset;
    }

    public void SetScrollbarValueToZero()
    {
        StartCoroutine(SetScrollbarValueCoroutine());
    }

    private IEnumerator SetScrollbarValueCoroutine()
    {
        // After 0.125 seconds, and only on the first run, the scrollbar is reset to the start and
        // the raft strip is shown. Later calls leave the scroll position alone.
        yield return CoolFunctions.GetWait(0.125f);
        if (!setup)
        {
            //set scrollbar value
            punchRaftScrollRect.horizontalScrollbar.value = 0;

            //display raft
            CoolFunctions.DisplayCanvasGroup(punchCardRaftCanvasGroup, true, true);
            setup = true;
        }
    }

    public void TryAvailableUnlocks()
    {
        for (int i = 0; i < ContentManager.Instance.GetPunchCardCount(); i++)
        {
            PunchCardContentObject punchCardContent = ContentManager.Instance.GetPunchCardContent(i);

            //go through all rewards
            CharacterType characterType = ContentManager.Instance.GetCharacter(i).Character;
            // For each card, checks slots 0 through the character's level, capped at the item
            // count. Level 3 on a 10-slot card checks slots 0 to 3.
            for (int t = 0, l = Mathf.Min(StatsManager.Instance.GetCharacterLevel(characterType) + 1,
                punchCardContent.PunchCardItems.Count); t < l; t++)
            {
                ContentObject content = punchCardContent.PunchCardItems[t];
                if (content != null && !ContentManager.Instance.GetCategoryUnlocked(content))
                {
                    // Opens the popup for the first reached reward that is not yet unlocked, then
                    // stops. The NPC message and button selection below run only when nothing is
                    // pending.
                    MainManager.Instance.CallUnlockPopup(content, cg, true);
                    return;
                }
            }
        }
        if (punchCardNPC != null)
        {
            punchCardNPC.SetMessage(false);
        }
        SetFirstSelectedButtonToEvent();
    }
}
