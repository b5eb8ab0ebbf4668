/*
 * Drives the locker/loadout menu, where the player in control of the menu browses content
 * categories and equips characters, skins, weapons, hammers, banners and emotes. While the menu is
 * on, Update reads the controlling player each frame and redraws the preview from either the
 * highlighted option or the equipped value. ChangeLoadoutCategory fills the inventory list with
 * pooled buttons, and the Select methods write the choice to MainManager, refresh the look, play a
 * sound and store it in the game save file. The emoteSpotIndex and loadoutHighlightIndex fields
 * are shared state that several of these methods read.
 */
using Torrolin.Works;
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class LoadoutMenuController : MenuBase
{
    public const string TUTORIAL_CHARACTER_INFO = "tutorial_character_info";

    /// <summary>
    /// Index of the option currently hovered in the list, or -1 when nothing is hovered;
    /// RefreshLoadoutDisplay shows the equipped content whenever this is -1.
    /// </summary>
    [SerializeField] private int loadoutHighlightIndex = -1;
    /// <summary>
    /// Invoked in ChangeLoadoutCategory before the list for the new category is filled.
    /// </summary>
    public Action OnChangeCategory;

    [Header("Main References")]
    [SerializeField] private TMP_Text headerName;
    [SerializeField] private TMP_Text flavorText;
    [SerializeField] private Transform inventoryParent;
    [SerializeField] private OptionScrollParentController optionScrollParent;
    [SerializeField] private GameObject firstSelectedButton;
    [Header("Item References")]
    [SerializeField] private Image characterImage;
    [SerializeField] private Image itemImage;
    [SerializeField] private CanvasGroup bannerCanvasGroup;
    [SerializeField] private Image bannerImage;
    [Header("Weapon References")]
    [SerializeField] private CanvasGroup weaponCanvasGroup;
    [SerializeField] private Image weaponImage;
    [SerializeField] private Image damageBar;
    [SerializeField] private Image rateBar;
    [SerializeField] private Image rangeBar;
    [Header("Category Button References")]
    [SerializeField] private GameObject skinButton;
    [SerializeField] private GameObject hammerButton;
    [SerializeField] private GameObject bannerButton;
    [SerializeField] private GameObject emoteButton;
    [Header("Other")]
    [SerializeField] private EmoteLoadoutController emoteLoadoutController;
    [SerializeField] private LockerCategoryButtonController lockerCharacterButtonController;
    [Header("FMOD Audio")]
    [SerializeField] private FMODAudio audioSkinSelect;
    [SerializeField] private FMODAudio audioEmoteSelect;
    [SerializeField] private FMODAudio audioEmoteWheelSelect;
    [SerializeField] private FMODAudio audioCategorySelect;
    [Header("Values")]
    [SerializeField] private ContentCategoryType loadoutCatergory;
    /// <summary>
    /// Emote wheel slot that SelectEmote writes to and that RefreshLoadoutDisplay reads in the
    /// Emotes category; set only through SelectEmoteSpot.
    /// </summary>
    [SerializeField] private int emoteSpotIndex;

    /// <summary>
    /// Cached in Awake so the portrait can be moved each frame without GetComponent calls.
    /// </summary>
    private RectTransform characterImageRectTrans;
    private CanvasGroup loadoutCanvasGroup;
    /// <summary>
    /// Anchored position of the portrait as laid out in the scene; each portrait offset is added to
    /// this base, so offsets never accumulate from frame to frame.
    /// </summary>
    private Vector2 characterImageStartPos = Vector2.zero;
    /// <summary>
    /// Player index for the menu, refreshed in Update only while the menu is on, so it can be stale
    /// while the menu is hidden.
    /// </summary>
    private int localIndex;

    private void Awake()
    {
        loadoutCanvasGroup = GetComponent<CanvasGroup>();

        characterImageRectTrans = characterImage.GetComponent<RectTransform>();
        // Must be read before anything moves the portrait, or later offsets would be added to a
        // shifted base.
        characterImageStartPos = characterImageRectTrans.anchoredPosition;
        CoolFunctions.DisplayCanvasGroup(loadoutCanvasGroup, false);
    }
    private void Start()
    {
        // Disable all Categories that shouldn't be accessible in showcase
        if (ConfigManager.Instance.GetMode() == ConfigManager.ConfigMode.Showcase)
        {
            skinButton.SetActive(false);
            hammerButton.SetActive(false);
            emoteButton.SetActive(false);
            bannerButton.SetActive(false);
        }
    }
    private void Update()
    {
        if (!GetMenuOn())
            return;

        // Read before the refresh so the display and the cancel check act for whoever holds the
        // menu this frame.
        localIndex = InputHandlerManager.Instance.GetMenuPlayerInControl();

        RefreshLoadoutDisplay();

        CheckForCancel();
    }

    /// --- Loadout Menu ToggleMenu Functions ---
    // Checks if canceling with either mouse or controller
    private void CheckForCancel()
    {
        // A cancel is ignored while the character info screen reports it was turning off, and only
        // closes this menu while it is on.
        if (InputHandlerManager.Instance.GetInputPressed_MenuCancel() && 
            !MainManager.Instance.GetCharacterInfoScreen().GetWasTurningOff() && 
            GetMenuOn())
        {
            ToggleLoadoutMenu(false);
        }
    }

    // Toggles loadout menu on and off
    public void ToggleLoadoutMenu(bool _on)
    {
        DelayToggleMenu(_on, loadoutCanvasGroup, firstSelectedButton);

        if (_on)
        {
            // Set up Content Spawning List
            optionScrollParent.Setup(InputHandlerManager.Instance.GetMenuPlayerInControl());

            // Clearing the highlight makes the first refresh show equipped content rather than a
            // stale hovered option.
            SetContentHighlightIndex(-1);

            MainManager.Instance.SetupEmoteLoadout(InputHandlerManager.Instance.GetMenuPlayerInControl(), false);
            // Starts on wheel slot 0; this also plays the emote wheel sound each time the menu
            // opens.
            SelectEmoteSpot(0);

            lockerCharacterButtonController.ChangeCategory(true);

            // Ready state is set to false for the controlling player while they edit their
            // loadout.
            MainManager.Instance.CallReadyUp(false, InputHandlerManager.Instance.GetMenuPlayerInControl());
        }
        else
        {
            // Return Content display to normal
            optionScrollParent.Reset();

            // Hide banner and item image
            characterImage.enabled = false;
            itemImage.enabled = false;
            emoteLoadoutController.DisplayCanvasGroup(false);
            CoolFunctions.DisplayCanvasGroup(weaponCanvasGroup, false);
        }
    }

    // Toggles loadout menu without animation
    public void SimpleToggleMenu(bool _on)
    {
        Debug.Log("Simple loadout toggle");
        // Shows or hides at once, unlike ToggleLoadoutMenu, and skips list setup and emote wheel
        // setup.
        CoolFunctions.DisplayCanvasGroup(loadoutCanvasGroup, _on);
        if (_on)
        {
            MainManager.Instance.SetEventSystemButton(firstSelectedButton);
        }
    }

    /// --- Loadout Menu Call Functions ---
    public void CallToggleInfoScreen()
    {
        MainManager.Instance.ToggleCharacterInfoScreen(true, true);
    }
    /// <summary>
    /// Picks one category index and then draws the name and image for the current category. The
    /// index comes from the hover highlight first, then the emote slot, the equipped skin, the
    /// weekly character or weapon when weekly is active, and otherwise MainManager. A highlight
    /// therefore wins over the weekly override. For example, hovering option 3 in Characters gives
    /// categoryIndex 3 and skinIndex set to the skin equipped for character 3.
    /// </summary>
    public void RefreshLoadoutDisplay()
    {
        bool weeklyActive = OptionsManager.Instance.GetWeeklyActive();

        // Define index to used based on if hovering over an option or not
        int categoryIndex = 0;
        // Character and skin of the player's current character are the defaults; skinIndex is
        // reused as the third selector value for several image lookups below.
        int characterIndex = ContentManager.Instance.GetCurrentCharacter(localIndex).CharacterOrder;
        int skinIndex = ContentManager.Instance.GetSkinIndexEquippedForCharacter(localIndex, characterIndex);

        if (loadoutHighlightIndex != -1)
        {
            categoryIndex = loadoutHighlightIndex; // Set indexes to option highlight

            // Only override skin setting if in Character/Skins category
            if (loadoutCatergory == ContentCategoryType.Characters)
                skinIndex = ContentManager.Instance.GetSkinIndexEquippedForCharacter(localIndex, loadoutHighlightIndex);
        }
        else if (loadoutCatergory == ContentCategoryType.Emotes)
        {
            // Emotes read the emote in the selected wheel slot, not a category-wide index.
            categoryIndex = MainManager.Instance.GetEmoteIndex(localIndex, emoteSpotIndex);
        }
        else if (loadoutCatergory == ContentCategoryType.Skins)
        {
            // Since Skins doesn't have config options - the skin setting is used as index value
            categoryIndex = skinIndex;
        }
        else if (weeklyActive && loadoutCatergory == ContentCategoryType.Characters)
        {
            categoryIndex = ContentManager.Instance.GetWeeklyCharacter().CharacterOrder;
        }
        else if (weeklyActive && loadoutCatergory == ContentCategoryType.Weapons)
        {
            categoryIndex = ContentManager.Instance.GetWeeklyWeapon().WeaponOrder;
        }
        else // Normal category index is grabbed
        {
            categoryIndex = MainManager.Instance.GetCategoryIndex(loadoutCatergory, localIndex);
        }

        // Display Name
        ContentSelectValues tempContentSelect = new ContentSelectValues(loadoutCatergory, categoryIndex, characterIndex);
        // The name lookup always passes the current character as its third value, even when a
        // different character is hovered.
        headerName.text = ContentManager.Instance.GetCategoryIndexName(tempContentSelect);

        // Display the correct image
        ContentSelectValues tempContentSelect2;
        Vector2 contentOffset;
        // Skins preview on the character portrait, so both categories show the Characters image
        // group.
        if (loadoutCatergory == ContentCategoryType.Characters || loadoutCatergory == ContentCategoryType.Skins)
        {
            DisplayCategoryImage(ContentCategoryType.Characters);

            if (loadoutCatergory == ContentCategoryType.Characters) // Character portrait uses index as Portrait Array
            {
                tempContentSelect2 = new ContentSelectValues(loadoutCatergory, categoryIndex, skinIndex);
                // A hovered character uses its own offset and its equipped skin, so the preview
                // matches the character being hovered.
                contentOffset = ContentManager.Instance.GetCharacter(categoryIndex).PortraitDisplayOffset;
            }
            else // Skin Index can also be found to show skin over character index base
            {
                tempContentSelect2 = new ContentSelectValues(loadoutCatergory, categoryIndex, characterIndex);
                // Skins keep the current character's offset, because the skin list belongs to that
                // character.
                contentOffset = ContentManager.Instance.GetCurrentCharacter(localIndex).PortraitDisplayOffset;
            }

            characterImage.sprite = ContentManager.Instance.GetCategoryIndexPortrait(tempContentSelect2);
            // Offset is applied to the stored start position, so switching between characters
            // moves the portrait to each one's own spot.
            characterImageRectTrans.anchoredPosition = (characterImageStartPos + contentOffset);
        }
        else if (loadoutCatergory == ContentCategoryType.Emotes)
        {
            DisplayCategoryImage(ContentCategoryType.Emotes);
        }
        else if (loadoutCatergory == ContentCategoryType.Weapons)
        {
            DisplayCategoryImage(ContentCategoryType.Weapons);

            // Find the weapon image
            ContentSelectValues tempContentSelect3 = new ContentSelectValues(loadoutCatergory, categoryIndex, skinIndex);
            weaponImage.sprite = ContentManager.Instance.GetCategoryIndexPortrait(tempContentSelect3);

            // update weapon info
            WeaponContentObject wco = ContentManager.Instance.GetWeapon(categoryIndex);

            // Total damage per shot is bullet damage times bullets per shot, plus the explosion
            // damage when the weapon has one. For example, 2.5 damage and 3 bullets with a 1.25
            // explosion gives 8.75.
            float damage = wco.BulletDamage * wco.BulletAmount;
            if (wco.ExplosionContent != null)
                damage += wco.ExplosionContent.BulletDamage;

            // Weapon Damage bar must convert dumb numbers ranging (0 to 65) to be (0.0 to 1.0).. so ya.. thank you dumb
            damageBar.fillAmount = (int)(damage * 10f) / CharacterInfoScreenController.MAX_DAMAGE;

            // Rate and range come in innocent, so all is well
            rateBar.fillAmount = wco.InfoRate;
            // Rate and range are used as fill amounts directly, so they are expected to be within
            // 0..1.
            rangeBar.fillAmount = wco.InfoRange;
        }
        else if (loadoutCatergory == ContentCategoryType.Banners)
        {
            DisplayCategoryImage(ContentCategoryType.Banners);

            // Find the item image
            ContentSelectValues tempContentSelect3 = new ContentSelectValues(loadoutCatergory, categoryIndex, skinIndex);
            bannerImage.sprite = ContentManager.Instance.GetCategoryIndexPortrait(tempContentSelect3);
        }
        else
        {
            // Any category not matched above falls back to the Hammers item image.
            DisplayCategoryImage(ContentCategoryType.Hammers);

            // Find the item image
            ContentSelectValues tempContentSelect3 = new ContentSelectValues(loadoutCatergory, categoryIndex, skinIndex);
            itemImage.sprite = ContentManager.Instance.GetCategoryIndexPortrait(tempContentSelect3);
        }
    }
    /// <summary>
    /// Rebuilds the inventory list only when the category changes or _override is true. The sound
    /// plays on every call without _override, even if the category is unchanged.
    /// </summary>
    public void ChangeLoadoutCategory(ContentCategoryType _category, bool _override = false)
    {
        if (_category != loadoutCatergory || _override)
        {
            loadoutCatergory = _category;

            // Runs after loadoutCatergory is updated, so listeners that read GetContentCatergory
            // see the new category.
            OnChangeCategory?.Invoke(); // Cancel any info button selection before move to new category

            int charId = ContentManager.Instance.GetCurrentCharacter(InputHandlerManager.Instance.GetMenuPlayerInControl()).CharacterOrder;

            // Fill out contets in category
            for (int i = -1; i < ContentManager.Instance.GetCategoryCount(_category, localIndex); i++)
            {
                ContentSelectValues tempContentSelect = new ContentSelectValues(_category, i, charId);

                if (i == -1) // Always display a -1 or 'None' unlockable
                {
                    // Buttons come from the pool and are parented to inventoryParent; Activate
                    // gives each one its category and index.
                    LockerInventoryButtonController tempOption = PoolManager.Instance.GetLockerInventoryButtonPool().Spawn(inventoryParent).GetComponent<LockerInventoryButtonController>();
                    tempOption.Activate(_category, i);
                }
                else if (ContentManager.Instance.GetCategoryUnlocked(tempContentSelect)) // Only show unlocked contents
                {
                    LockerInventoryButtonController tempOption = PoolManager.Instance.GetLockerInventoryButtonPool().Spawn(inventoryParent).GetComponent<LockerInventoryButtonController>();
                    tempOption.Activate(_category, i);
                }
            }
        }

        if (!_override) // Only play sound if not override call
            audioCategorySelect.PlayOneShot();
    }
    public void SelectCategoryIndex(ContentCategoryType _category, int _localIndex, int _index)
    {
        // Maps a list choice to its Select method. Characters, Weapons, Hammers and Banners ask
        // for a sound, while Skins and Emotes always play one. A category with no case does
        // nothing.
        switch (_category)
        {
            case ContentCategoryType.Characters:
                SelectCharacter(_localIndex, _index, true);
                break;
            case ContentCategoryType.Weapons:
                SelectWeapon(_localIndex, _index, true);
                break;
            case ContentCategoryType.Skins:
                SelectSkin(_localIndex, _index);
                break;
            case ContentCategoryType.Hammers:
                SelectHammerSkin(_localIndex, _index, true);
                break;
            case ContentCategoryType.Emotes:
                SelectEmote(_localIndex, _index);
                break;
            case ContentCategoryType.Banners:
                SelectBanner(_localIndex, _index, true);
                break;
        }
    }
    /// <summary>
    /// Sets the character and resets the raft to that character's default super raft. It then
    /// updates the flavor text and saved character content, and redraws the character, hammer and
    /// weapon using the skin, hammer and weapon indices already stored in MainManager.
    /// </summary>
    public void SelectCharacter(int _localIndex, int _characterIndex, bool _playSound = false, bool _save = true)
    {
        // Update data for main manager
        MainManager.Instance.SetCharacterIndex(_localIndex, _characterIndex);

        // _characterIndex must be a valid index into GetAllCharacters, or the indexer throws
        // before anything else below runs.
        CharacterContentObject characterContent = ContentManager.Instance.GetAllCharacters()[_characterIndex];
        MainManager.Instance.SetRaftIndex(_localIndex, characterContent.DefaultSuperRaft.RaftOrder);

        if (_playSound) // To avoid weird sounds when loading, only play sound if want
            characterContent.AudioChoose.PlayOneShot();

        // Update flavor text
        flavorText.text = characterContent.GetFlavorText();

        // Update saed data
        MainManager.Instance.SetSavedCharacterContent(_localIndex, _characterIndex);

        // Update appearance
        int skinIndex = MainManager.Instance.GetSkinIndex(_localIndex);
        MainManager.Instance.RefreshCharacterAppearance(_localIndex, _characterIndex, skinIndex);
        MainManager.Instance.RefreshHammerAppearance(_localIndex, MainManager.Instance.GetHammerIndex(_localIndex));
        MainManager.Instance.RefreshWeaponAppearance(_localIndex, MainManager.Instance.GetWeaponIndex(_localIndex));

        // Update save
        SavingManager.Instance.SetData(StatsManager.Instance.GetGameSaveFile(), StatsManager.GetSaveLocalIndex(_localIndex) + ContentManager.GetCharacterSaveTitle(), _characterIndex);
        if (_save) SavingManager.Instance.Save(StatsManager.Instance.GetGameSaveFile());
    }
    /// <summary>
    /// Unlike the other Select methods, this one always plays its sound and always saves.
    /// </summary>
    public void SelectSkin(int _localIndex, int _skinIndex)
    {
        // Update data for main manager
        MainManager.Instance.SetSkinIndex(_localIndex, _skinIndex);

        // Update appearance
        MainManager.Instance.RefreshSkinAppearance(_localIndex, _skinIndex);

        // Update saed data
        audioSkinSelect.PlayOneShot();

        // Update save
        int charIndex = ContentManager.Instance.GetCurrentCharacter(_localIndex).CharacterOrder;
        // Key includes the current character's order, so each character keeps its own skin for
        // each player.
        SavingManager.Instance.SetData(StatsManager.Instance.GetGameSaveFile(), StatsManager.GetSaveLocalIndex(_localIndex) + charIndex + "skinIndex", _skinIndex);
        SavingManager.Instance.Save(StatsManager.Instance.GetGameSaveFile());
    }
    /// <summary>
    /// Weapon choice is stored in MainManager first, so the appearance refresh and the save key
    /// both see the new value.
    /// </summary>
    public void SelectWeapon(int _localIndex, int _weaponIndex, bool _playSound = false, bool _save = true)
    {
        // Update data for main manager
        MainManager.Instance.SetWeaponIndex(_localIndex, _weaponIndex);

        // Update appearance
        MainManager.Instance.RefreshWeaponAppearance(_localIndex, _weaponIndex);

        // Update saed data
        if (_playSound)
            ContentManager.Instance.GetWeapon(_weaponIndex).AudioSwap.PlayOneShot();

        // Update save
        SavingManager.Instance.SetData(StatsManager.Instance.GetGameSaveFile(), StatsManager.GetSaveLocalIndex(_localIndex) + MainManager.Instance.GetCharacterIndex(_localIndex).ToString() + ContentManager.GetWeaponSaveTitle(), _weaponIndex);
        if (_save) SavingManager.Instance.Save(StatsManager.Instance.GetGameSaveFile());
    }
    public void SelectHammerSkin(int _localIndex, int _index, bool _playSound = false, bool _save = true)
    {
        // Update data for main manager
        MainManager.Instance.SetHammerIndex(_localIndex, _index);

        // Update appearance
        MainManager.Instance.RefreshHammerAppearance(_localIndex, _index);

        // Update saed data
        if (_playSound)
            ContentManager.Instance.GetHammer(_index).HammerSound.PlayOneShot();

        // Update save
        SavingManager.Instance.SetData(StatsManager.Instance.GetGameSaveFile(), StatsManager.GetSaveLocalIndex(_localIndex) + MainManager.Instance.GetCharacterIndex(_localIndex).ToString() + "hammerIndex", _index);
        if (_save) SavingManager.Instance.Save(StatsManager.Instance.GetGameSaveFile());
    }
    public void SelectBanner(int _localIndex, int _index, bool _playSound = false, bool _save = true)
    {
        // Update data for main manager
        MainManager.Instance.SetBannerIndex(_localIndex, _index);

        // Update appearance
        MainManager.Instance.RefreshBannerAppearance(_localIndex, _index);

        // Update saed data
        if (_playSound)
            audioSkinSelect.PlayOneShot();

        // Update save
        SavingManager.Instance.SetData(StatsManager.Instance.GetGameSaveFile(), StatsManager.GetSaveLocalIndex(_localIndex) + "bannerIndex", _index);
        if (_save) SavingManager.Instance.Save(StatsManager.Instance.GetGameSaveFile());
    }
    /// <summary>
    /// Changes which wheel slot later SelectEmote calls and the Emotes display use; it also moves
    /// the highlight and plays the wheel sound.
    /// </summary>
    public void SelectEmoteSpot(int _emoteSpot)
    {
        emoteSpotIndex = _emoteSpot;
        emoteLoadoutController.SetEmoteHighlight(emoteSpotIndex);

        audioEmoteWheelSelect.PlayOneShot();
    }
    public void SelectEmote(int _localIndex, int _emoteIndex)
    {
        // Update data to main manager
        MainManager.Instance.SetEmoteIndex(_localIndex, emoteSpotIndex, _emoteIndex);

        // Update appearance in menu only
        emoteLoadoutController.SetEmoteImage(emoteSpotIndex, ContentManager.Instance.GetEmote(_emoteIndex).EmoteSprite);

        // Update sound
        audioEmoteSelect.PlayOneShot();

        // Update save
        SavingManager.Instance.SetData(StatsManager.Instance.GetGameSaveFile(), StatsManager.GetSaveLocalIndex(_localIndex) + "emoteIndex_" + emoteSpotIndex.ToString(), _emoteIndex);
        SavingManager.Instance.Save(StatsManager.Instance.GetGameSaveFile());
    }
    /// <summary>
    /// True if the emote sits in any of the five wheel slots, 0 to 4, for that player. The same
    /// slot count is used in ResetLoadout.
    /// </summary>
    public bool GetEmoteEquipped(int _localIndex, int _emoteIndex)
    {
        // Loop through all possible emoteSpots
        for (int i = 0; i < 5; i++)
        {
            int curEmote = MainManager.Instance.GetEmoteIndex(_localIndex, i);
            if (_emoteIndex == curEmote)
                return true;
        }

        return false;
    }
    public ContentCategoryType GetContentCatergory()
    {
        return loadoutCatergory;
    }
    public EmoteLoadoutController GetEmoteLoadoutController()
    {
        return emoteLoadoutController;
    }
    public void SetContentHighlightIndex(int _index)
    {
        // Pass -1 to clear the hover so the display falls back to equipped content.
        loadoutHighlightIndex = _index;
    }

    // Use content category to know what image should be displayed
    private void DisplayCategoryImage(ContentCategoryType _contentCategory)
    {
        // Display Character Portrait
        characterImage.enabled = (_contentCategory == ContentCategoryType.Characters || _contentCategory == ContentCategoryType.Skins);

        // Display Hammer Banner
        itemImage.enabled = (_contentCategory == ContentCategoryType.Hammers);

        // Display Weapon Image
        CoolFunctions.DisplayCanvasGroup(weaponCanvasGroup, (_contentCategory == ContentCategoryType.Weapons));

        // Display Banner
        CoolFunctions.DisplayCanvasGroup(bannerCanvasGroup, (_contentCategory == ContentCategoryType.Banners));

        // Display Emote selection
        emoteLoadoutController.DisplayCanvasGroup(_contentCategory == ContentCategoryType.Emotes);
    }
    /// <summary>
    /// For each hub slot that has a player, this equips character 0, banner 0 and hammer 0 without
    /// sound, then puts emote k into wheel slot k for slots 0 to 4. Every Select call writes the
    /// save file, so one reset saves several times per player. Emote and wheel sounds still play,
    /// and emoteSpotIndex is left at 4 when the loop ends.
    /// </summary>
    public void ResetLoadout()
    {
        Debug.Log("Loadout has been reset!");

        for (int i = 0; i < HubManager.Instance.GetHubPlayersCount(); i++)
        {
            // Slots with no player are skipped, so their saved loadout is left as is.
            if (HubManager.Instance.TryGetHubPlayer(i) != null) // Only Reset Loadout if there was a player at that position
            {
                // Runs first so the hammer key below uses character 0's index.
                SelectCharacter(i, 0, false);
                SelectBanner(i, 0, false);
                SelectHammerSkin(i, 0, false);

                for (int k = 0; k < 5; k++)
                {
                    // The slot has to be set before SelectEmote, because SelectEmote writes to
                    // emoteSpotIndex.
                    SelectEmoteSpot(k);
                    SelectEmote(i, k);
                }
            }
        }
    }
}
