/*
 * Drives an overlay that shows the stats of the menu player's current character, weapon and super
 * raft. Each frame, Update decides whether info-screen input is accepted. It lets InputLogic open
 * or close the overlay through ToggleInfoScreen, and has SetupLogic redraw only the sections whose
 * content changed. While the overlay is open, CheckForCancel closes it on a popup, the connecting
 * screen, a cancel press, game over or loss of control. The CanvasGroup's interactable flag serves
 * as the open state, and ToggleInfoScreen also drives the shared fade, blur, back button and
 * loadout menu.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Torrolin.Works;

public class CharacterInfoScreenController : MonoBehaviour
{
    #region Variables

    /// <summary>
    /// Localization term; the raft cost is inserted into its formatted text.
    /// </summary>
    private const string TERM_RAFT_COST = "game_raft_cost_show";

    public const float MAX_DAMAGE = 65;
    private const float BLUR_NORMAL = 10;
    private const float BLUR_LOADOUT = 20;
    /// <summary>
    /// Seconds that GetWasTurningOff keeps reporting true after the overlay closes.
    /// </summary>
    private const float TIME_LAST_ON_MAX = 0.1f;

    [Header("Text References")]
    [SerializeField] private TMP_Text characterName;
    [SerializeField] private TMP_Text abilityName;
    [SerializeField] private TMP_Text abilityInfo;
    [SerializeField] private TMP_Text superRaftName;
    [SerializeField] private TMP_Text superRaftInfo;
    [SerializeField] private TMP_Text superRaftCost;
    [SerializeField] private TMP_Text passiveName;
    [SerializeField] private TMP_Text passiveInfo;
    [SerializeField] private TMP_Text breathName;
    [SerializeField] private TMP_Text breathInfo;
    [SerializeField] private TMP_Text weaponName;
    [SerializeField] private TMP_Text weaponInfo;

    [Header("Image References")]
    [SerializeField] private Image characterIcon;
    [SerializeField] private Image abilityIcon;
    [SerializeField] private Image superRaftIcon;
    [SerializeField] private Image passiveIcon;
    [SerializeField] private Image breathIcon;
    [SerializeField] private Image weaponIcon;
    [SerializeField] private Image damageBar;
    [SerializeField] private Image rateBar;
    [SerializeField] private Image rangeBar;

    [Header("Image List References")]
    [SerializeField] private Image[] difficultyStars = new Image[3];
    [SerializeField] private Image[] health = new Image[5];
    [SerializeField] private Image[] rafts = new Image[5];
    [SerializeField] private Image[] landSpeed = new Image[5];
    [SerializeField] private Image[] waterSpeed = new Image[5];

    [Header("Other References")]
    [SerializeField] private GameObject backButton = null;

    [Header("Sprites")]
    [SerializeField] private Sprite sprStarFilled;
    [SerializeField] private Sprite sprStarEmpty;

    /// <summary>
    /// The content drawn last. Refresh compares these with the current selection to skip sections
    /// that have not changed.
    /// </summary>
    private CharacterContentObject characterContent = null;
    private WeaponContentObject weaponContent = null;
    private RaftContentObject raftContent = null;

    private CanvasGroup canvasGroup;
    private float timeWasLastOn = 0.0f;

    #endregion

    private void Awake()
    {
        canvasGroup = this.GetComponent<CanvasGroup>();
        backButton.SetActive(false);
    }

    #region Updating
    void Update()
    {
        // inControl turns false only outside a safe biome, in local multiplayer, when neither the
        // loadout nor the pause menu is active. In every other case it stays true.
        bool inControl = true;

        if (GameManager.Instance != null && GameManager.Instance.IsSafeBiome())
        {
            inControl = true;
        }
        else if (MainManager.Instance.CheckIfLocalMultiplayer())
        {
            if (!GetMenuIsActive())
            {
                inControl = false;
            }
        }

        bool trinketMenuEnabled = false;

        if (TrinketManager.Instance != null)
        {
            trinketMenuEnabled = TrinketManager.Instance.GetTrinketSquadScreen().GetEnabled();
        }

        // Input and redraws run whenever a menu is active. Otherwise they run only in the game or
        // room state, with the trinket squad screen closed, the player in control, no popup
        // showing and MainManager not in a menu.
        if (GetMenuIsActive() || ((MainManager.Instance.GetGameRoomStateIsGame() || MainManager.Instance.GetGameRoomStateIsRoom()) && !trinketMenuEnabled && inControl
            && PopupManager.Instance.GetCurrentPopup() == null && MainManager.Instance.GetInMenu() == false))
        {
            InputLogic();
            SetupLogic();
        }

        if(GetMenuEnabled())
        {
            CheckForCancel(inControl);
        }

        // Counts down the grace window that is set when the overlay closes.
        if(timeWasLastOn > 0.0f)
        {
            timeWasLastOn -= Time.deltaTime;
        }
    }

    private void CheckForCancel(bool _localCheckToUse)
    {
        if(MainManager.Instance.GetInMenu())
        {
            // A cancel press only closes the overlay while MainManager reports being in a menu.
            if (InputHandlerManager.Instance.GetInputPressed_MenuCancel() && GetMenuEnabled())
            {
                ToggleInfoScreen(false);
            }

            // Game over closes the overlay without touching fade, blur or the back button.
            if (GameManager.Instance != null && GameManager.Instance.GetGameOver())
            {
                ToggleInfoScreen(false, false);
            }
        }

        if (PopupManager.Instance.GetCurrentPopup() != null || MainManager.Instance.GetConnectingScreen().GetActive())
        {
            ToggleInfoScreen(false);
        }

        // The flag comes from Update. Losing control, as in local multiplayer outside a menu,
        // forces the overlay shut.
        if(!_localCheckToUse)
        {
            ToggleInfoScreen(false);
        }
    }
    #endregion

    #region Player Inputs

    public void InputLogic()
    {
        {
            // In menus, or when input is not from keyboard or mouse, each press flips the open
            // state read from canvasGroup.interactable.
            if (GetMenuIsActive() || !(InputHandlerManager.Instance.GetKeyboardOrMouseActiveMenu()))
            {
                if (InputHandlerManager.Instance.GetInput_InfoScreen(InputPressType.Pressed, InputHandlerManager.Instance.GetMenuPlayerInControl()))
                {
                    ToggleInfoScreen(!canvasGroup.interactable);
                }
            }
            else
            {
                // Outside menus with keyboard or mouse, the overlay shows only while the button is
                // held: it opens on press and closes on release.
                if (InputHandlerManager.Instance.GetInput_InfoScreen(InputPressType.Pressed, InputHandlerManager.Instance.GetMenuPlayerInControl()))
                {
                    ToggleInfoScreen(true);
                }
                else if (InputHandlerManager.Instance.GetInput_InfoScreen(InputPressType.Released, InputHandlerManager.Instance.GetMenuPlayerInControl()))
                {
                    ToggleInfoScreen(false);
                }
            }
        }
    }

    public void ToggleInfoScreen(bool _on, bool _toggleUIEffects = true)
    {
        CoolFunctions.DisplayCanvasGroup(canvasGroup, _on);

        if (_on)
        {
            // Opening forces a full redraw even when the cached content matches.
            Refresh(true);
        }
        else
        {
            // Starts the grace window that GetWasTurningOff reports and Update counts down.
            timeWasLastOn = TIME_LAST_ON_MAX;
        }

        // Callers that pass false only show or hide the canvas group; the fade, blur, loadout menu
        // and back button stay as they were.
        if (_toggleUIEffects)
        {
            UIEffectManager.Instance.ToggleFade(_on ? UIEffectActivate.On : UIEffectActivate.Off);

            // In the loadout or pause menu the blur never turns off: it is 20 while the overlay is
            // open and drops back to 10 when it closes. An open loadout menu is hidden while the
            // overlay is up.
            if (GetMenuIsActive())
            {
                UIEffectManager.Instance.ToggleBlur(UIEffectActivate.On, BLUR_LOADOUT);

                if (MainManager.Instance.GetLoadoutScreenEnabled())
                {
                    MainManager.Instance.GetLoadoutMenuController().SimpleToggleMenu(!(_on));
                }

                if (_on)
                {
                    UIEffectManager.Instance.ToggleBlur(UIEffectActivate.On, BLUR_LOADOUT);
                }
                else
                {
                    UIEffectManager.Instance.ToggleBlur(UIEffectActivate.On, BLUR_NORMAL);
                }
            }
            else if (_on)
            {
                UIEffectManager.Instance.ToggleBlur(UIEffectActivate.On, BLUR_NORMAL);
            }
            else
            {
                UIEffectManager.Instance.ToggleBlur(UIEffectActivate.Off, 0);
            }

            // The back button shows only while the overlay is open over a menu.
            backButton.SetActive(GetMenuIsActive() && _on);
        }
    }

    public void CallToggleInfoScreen(bool _on)
    {
        ToggleInfoScreen(_on);
    }
    #endregion

    #region Runtime Logic

    private void SetupLogic()
    {
        if (MainManager.Instance.GetLocalRoomPlayer() != null)
        {
            Refresh();
        }
    }

    private void Refresh(bool _override = false)
    {
        int menuPlayerIndex = InputHandlerManager.Instance.GetMenuPlayerInControl();

        if(_override || characterContent != ContentManager.Instance.GetCurrentCharacter(menuPlayerIndex))
        {
            SetCharacter(ContentManager.Instance.GetCurrentCharacter(menuPlayerIndex));
        }

        if (_override || weaponContent != ContentManager.Instance.GetCurrentWeapon(menuPlayerIndex))
        {
            SetWeapon(ContentManager.Instance.GetCurrentWeapon(menuPlayerIndex));
        }

        // This runs after SetCharacter because SetRaft reads characterContent to choose between
        // the character's super raft text and the raft's own text.
        if (_override ||raftContent != ContentManager.Instance.GetCurrentRaft(menuPlayerIndex))
        {
            SetRaft(ContentManager.Instance.GetCurrentRaft(menuPlayerIndex));
        }
    }
    #endregion

    #region GET/SET
    public bool GetMenuEnabled()
    {
        return canvasGroup.interactable;
    }

    private bool GetMenuIsActive()
    {
        return MainManager.Instance.GetLoadoutScreenEnabled() || PauseManager.Instance.Paused;
    }

    public bool GetWasTurningOff()
    {
        return timeWasLastOn > 0.0f;
    }

    //Set
    private void SetCharacter(CharacterContentObject _characterContent)
    {
        // Null content leaves the previous display and cache untouched, so Refresh tries again on
        // later frames.
        if(_characterContent != null)
        {
            characterContent = _characterContent;

            characterIcon.sprite = characterContent.Skins[0].Icon;
            characterName.text = characterContent.GetCharacterName();

            abilityIcon.sprite = characterContent.GetAbilityIcon();
            passiveIcon.sprite = characterContent.GetPassiveIcon();
            breathIcon.sprite = characterContent.GetBreathIcon();

            abilityName.text = characterContent.GetAbilityName();
            abilityInfo.text = characterContent.GetAbilityInfo();
            passiveName.text = characterContent.GetPassiveName();
            passiveInfo.text = characterContent.GetPassiveInfo();
            breathName.text = characterContent.GetBreathName();
            breathInfo.text = characterContent.GetBreathInfo();

            float fullHealth = characterContent.Health;

            for (int i = 0; i < health.Length; i++)
            {
                // Health 3 enables the first three pips; values above health.Length enable every
                // pip.
                health[i].enabled = i < fullHealth;
            }

            float rStock = characterContent.RaftStock;

            for (int i = 0; i < rafts.Length; i++)
            {
                rafts[i].enabled = i < rStock;
            }

            // Maps speed to half a bar per unit. Speed 5 gives 2.0, so bars 0 and 1 are full, bar
            // 2 (i == 2.0) is half and the rest are empty, showing 2.5 bars. Speed 4 gives 1.5,
            // which no index equals, so it shows exactly two full bars.
            float newLand = (characterContent.GroundSpeed * 0.5f) - 0.5f;

            for (int i = 0; i < landSpeed.Length; i++)
            {
                float value = i < newLand ? 1 : i == newLand ? 0.5f : 0;

                landSpeed[i].fillAmount = value;
            }

            // Same mapping as land speed, applied to swim speed.
            float newWater = (characterContent.SwimSpeed * 0.5f) - 0.5f;

            for (int i = 0; i < waterSpeed.Length; i++)
            {
                float value = i < newWater ? 1 : i == newWater ? 0.5f : 0;

                waterSpeed[i].fillAmount = value;
            }

            float difficulty = characterContent.Difficulty;

            for (int i = 0; i < difficultyStars.Length; i++)
            {
                // Stars below the difficulty value are filled; difficulty 2 fills the first two of
                // three.
                difficultyStars[i].sprite = i < difficulty ? sprStarFilled : sprStarEmpty;
            }
        }
    }

    private void SetWeapon(WeaponContentObject _weaponContent)
    {
        if (_weaponContent != null)
        {
            weaponContent = _weaponContent;

            weaponIcon.sprite = weaponContent.WeaponUISprite;
            weaponName.text = weaponContent.GetName();
            weaponInfo.text = weaponContent.GetWeaponInfo();

            // Damage per shot is bullet damage times bullet count, plus any explosion damage; for
            // example 0.5 × 6 + 0.25 gives 3.25.
            float dmg = weaponContent.BulletDamage * weaponContent.BulletAmount;

            if (weaponContent.ExplosionContent != null)
            {
                dmg += weaponContent.ExplosionContent.BulletDamage;
            }

            // The damage is scaled by 10 and truncated. Damage 3.25
            // gives 32, so the fill is 32/65 ≈ 0.49. Values over 6.5 go past a full bar.
            damageBar.fillAmount = ((int)(dmg * 10)) / MAX_DAMAGE;
            // Rate and range are used directly as fill amounts from 0 to 1.
            rateBar.fillAmount = weaponContent.InfoRate;
            rangeBar.fillAmount = weaponContent.InfoRange; 
        }
    }
    public void SetRaft(RaftContentObject _raftContent)
    {
        if (_raftContent != null)
        {
            raftContent = _raftContent;

            string content = CoolFunctions.GetFormatedLocalizedText(TERM_RAFT_COST, _raftContent.RaftCost.ToString());

            superRaftIcon.sprite = _raftContent.GetIcon(ContentIconType.Default);
            superRaftName.text = _raftContent.GetName();
            superRaftCost.text = content;

            // When the raft is the character's default super raft, the character's own description
            // replaces the raft's generic one.
            if (characterContent != null && characterContent.DefaultSuperRaft == _raftContent)
            {
                superRaftInfo.text = characterContent.GetSuperRaftInfo();
            }
            else
            {
                superRaftInfo.text = _raftContent.GetRaftInfo();
            }
        }
    }
    #endregion
}
