/*
 * Drives one player's banner in the UI: name, character portrait, weapon, banner art, levels,
 * ready and pause overlays, host and mute icons, kick and mute buttons, and network ping. Every
 * frame, Update runs RefreshLogic and then DisplayLogic. For GameRoom banners, RefreshLogic reads
 * the RoomPlayerProperties at localIndex from the assigned room player and pushes them through the
 * public setters. SetRoomPlayerRef raises the setup flag, which gates the index check, removal of
 * the banner and the forced portrait reload. SetupShopItemDisplay fills the same widgets once from
 * a given room player and sprite instead of the per-frame path.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using DG.Tweening;

public class BannerPlayerDisplayController : MonoBehaviour
{
    const string TERM_MUTE = "menu_player_mute";
    const string TERM_UNMUTE = "menu_player_unmute";

    [Header("Canvas Groups")]
    [SerializeField] private CanvasGroup masterCanvasGroup;
    [SerializeField] private CanvasGroup readyCanvasGroup;
    [SerializeField] private CanvasGroup pauseCanvasGroup;
    [SerializeField] private CanvasGroup mainDisplayCanvasGroup;
    [SerializeField] private CanvasGroup emptyJoinCanvasGroup;
    [SerializeField] private BannerNetworkPingDisplayController networkPingDisplay;

    [Header("Player References")]
    [SerializeField] private TMP_Text playerName;
    [SerializeField] private Image characterDisplay;
    [SerializeField] private Image banner;
    [SerializeField] private Image weaponDisplay;
    [SerializeField] private TMP_Text accountLevelText;
    [SerializeField] private TMP_Text characterLevelText;

    [Header("Option References")]
    [SerializeField] private Image hostIcon;
    [SerializeField] private Image muteIcon;
    [SerializeField] private GameObject kickButton;
    [SerializeField] private GameObject muteButton;

    [Header("Sprites")]
    [SerializeField] private Sprite sprMute;
    [SerializeField] private Sprite sprUnmute;

    [Header("Values")]
    [SerializeField] private PlayerBannerType playerBannerType;
    /// <summary>
    /// When true, RefreshLogic does not copy character, weapon, banner, ready or levels from the
    /// properties, reindexes instead of destroying on an index mismatch, and never destroys the
    /// banner when the reference is null; the pause overlay also stays hidden.
    /// </summary>
    [SerializeField] private bool theHostLocalPlayer;
    [SerializeField] private bool isLocalPlayer;

    [Header("Room Player")]
    [SerializeField] private SRBTNetworkRoomPlayer roomPlayerRef;
    /// <summary>
    /// roomIndex is the index this banner expects roomPlayerRef.index to have, while localIndex
    /// picks which properties and name entry of that room player are shown; seat 0 is the only one
    /// kept alive when not playing and the only one that can show kick and mute buttons.
    /// </summary>
    [SerializeField] private int roomIndex;
    [SerializeField] private int localIndex;

    /// <summary>
    /// Set only by SetRoomPlayerRef; until then the index-mismatch and null-reference destroy paths
    /// are skipped and SetCharacter always reloads the portrait.
    /// </summary>
    bool setup;
    Transform trans;
    RectTransform characterDisplayRectTrans;
    /// <summary>
    /// Cached together with the character field so SetCharacter reassigns sprites only when the
    /// pair changes.
    /// </summary>
    int skinIndex;

    [SerializeField] private bool canShowPauseDisplay = true;

    private void Awake()
    {
        trans = transform;
        // Cached once because SetCharacter rewrites its offsets, possibly every frame;
        // characterDisplay must be assigned in the inspector or Awake throws.
        characterDisplayRectTrans = characterDisplay.GetComponent<RectTransform>();
    }

    private void Update()
    {
        // Refresh runs first so the pause overlay is applied after any state changes in the same
        // frame.
        RefreshLogic();
        DisplayLogic();
    }

    void RefreshLogic()
    {
        if (playerBannerType == PlayerBannerType.GameRoom)
        {
            // Both checks must pass before indexing the properties with localIndex.
            if (roomPlayerRef != null && roomPlayerRef.GetRoomPlayerPropertiesCount() > 0)
            {
                RoomPlayerProperties _roomPlayerProperties = roomPlayerRef.GetRoomPlayerProperties(localIndex);

                if (!_roomPlayerProperties.IsPlaying)
                {
                    // A seat other than 0 that stops playing removes its banner, while seat 0
                    // stays and swaps the main display for the empty join panel.
                    if (localIndex != 0)
                        Destroy(gameObject);
                    else
                    {
                        CoolFunctions.DisplayCanvasGroup(mainDisplayCanvasGroup, false, true);
                        CoolFunctions.DisplayCanvasGroup(emptyJoinCanvasGroup, true, false);
                    }
                }
                else if (setup && roomPlayerRef.index != roomIndex)
                {
                    // Example: roomIndex 2 with roomPlayerRef.index 1 destroys a non-host-local
                    // banner, but a host-local one sets roomIndex to 1, so the next frame falls
                    // through to the display branch.
                    if (!theHostLocalPlayer)
                    {
                        Debug.Log("Room Player Ref index is " + roomPlayerRef.index + ". This banner should be set to " + roomIndex + ". Deleting banner cause you're not local!");
                        Destroy(gameObject);
                    }
                    else
                    {
                        Debug.Log("Room Player Ref index is " + roomPlayerRef.index + ". This banner should be set to " + roomIndex + ". Changing room player index cause you're local!");
                        SetRoomIndex(roomPlayerRef.index);
                    }
                }
                else
                {
                    CoolFunctions.DisplayCanvasGroup(mainDisplayCanvasGroup, true, true);
                    CoolFunctions.DisplayCanvasGroup(emptyJoinCanvasGroup, false, false);

                    SetPlayerName(roomPlayerRef.GetPlayerName(localIndex));

                    // Host-local banners keep whatever values were set on them directly; only the
                    // tutorial portrait override applies to them.
                    if (!theHostLocalPlayer)
                    {
                        CharacterType _character = Singleton<ContentManager>.Instance.GetCharacter(_roomPlayerProperties.CharacterIndex).Character;
                        int _skinIndex = _roomPlayerProperties.SkinIndex;

                        // During the tutorial run the portrait is forced to Human with skin 0,
                        // whatever character was chosen.
                        if (Singleton<OptionsManager>.Instance.GetTutorialRun())
                        {
                            _character = CharacterType.Human;
                            _skinIndex = 0;
                        }

                        SetCharacter(_character, _skinIndex);
                        SetWeaponImage(Singleton<ContentManager>.Instance.GetWeapon(_roomPlayerProperties.WeaponIndex).GetIcon(ContentIconType.WhiteOutline));
                        SetBannerImage(Singleton<ContentManager>.Instance.GetBanner(_roomPlayerProperties.BannerIndex).BannerSprite);
                        ReadyUp(_roomPlayerProperties.IsReady);
                        SetAccountLevel(roomPlayerRef.GetAccountLevel());
                        SetCharacterLevel(_roomPlayerProperties.CharacterLevel);
                    }
                    else if (Singleton<OptionsManager>.Instance.GetTutorialRun())
                        SetCharacter(CharacterType.Human, 0);

                    hostIcon.enabled = _roomPlayerProperties.IsHost && Singleton<MainManager>.Instance.CheckIfOnlineMultiplayer();
                    muteIcon.sprite = roomPlayerRef.GetIsMuted() ? sprUnmute : sprMute;

                    // Ping is shown only for non-host players in online multiplayer with the ping
                    // option on, and is hidden in every other case.
                    if (_roomPlayerProperties.IsHost == false && Singleton<MainManager>.Instance.CheckIfOnlineMultiplayer() && Singleton<OptionsManager>.Instance.GetShowNetworkPing())
                    {
                        networkPingDisplay.ToggleDisplay(true);
                        networkPingDisplay.SetPing(roomPlayerRef.GetNetworkPing());
                    }
                    else
                        networkPingDisplay.ToggleDisplay(false);

                    // When there is no local room player, the buttons on seat 0 keep their
                    // previous active state.
                    if (localIndex != 0)
                    {
                        kickButton.SetActive(false);
                        muteButton.SetActive(false);
                    }
                    else if (Singleton<MainManager>.Instance.GetLocalRoomPlayer() != null)
                    {
                        kickButton.SetActive(Singleton<MainManager>.Instance.GetLocalRoomPlayer().GetIsHost(0));
                        muteButton.SetActive(true);
                    }
                }

                // Evaluated after every branch above, so once the room is in the game state the
                // ready overlay is forced off each frame, overriding the ReadyUp call just made.
                if (Singleton<MainManager>.Instance.GetGameRoomStateIsGame())
                {
                    ReadyUp(false);
                    return;
                }
            }
            else if (setup && !theHostLocalPlayer && roomPlayerRef == null && !Singleton<MainManager>.Instance.GetGameRoomStateIsGame())
            {
                // Reached only after setup, for a non-host-local banner whose reference has become
                // null while the room is not in the game state.
                Destroy(gameObject);
                return;
            }
        }
    }

    void DisplayLogic()
    {
        // Shown only when allowed for this banner, the game is paused and this is not the
        // host-local banner.
        CoolFunctions.DisplayCanvasGroup(pauseCanvasGroup, canShowPauseDisplay && Singleton<PauseManager>.Instance.Paused && !theHostLocalPlayer, true);
    }

    public void ToggleMasterDisplay(bool _on)
    {
        CoolFunctions.DisplayCanvasGroup(masterCanvasGroup, _on);
    }
    /// <summary>
    /// Properties come from the menu player currently in control, while the name is read at
    /// localIndex; a null room player leaves every widget unchanged.
    /// </summary>
    public void SetupShopItemDisplay(SRBTNetworkRoomPlayer _roomPlayer, Sprite _bannerSprite)
    {
        if (_roomPlayer != null)
        {
            int _inControl = Singleton<InputHandlerManager>.Instance.GetMenuPlayerInControl();
            RoomPlayerProperties _roomPlayerProperties = _roomPlayer.GetRoomPlayerProperties(_inControl);

            SetPlayerName(_roomPlayer.GetPlayerName(localIndex));
            SetCharacter(Singleton<ContentManager>.Instance.GetCharacter(_roomPlayerProperties.CharacterIndex).Character, _roomPlayerProperties.SkinIndex);
            SetWeaponImage(Singleton<ContentManager>.Instance.GetWeapon(_roomPlayerProperties.WeaponIndex).GetIcon(ContentIconType.WhiteOutline));
            SetBannerImage(_bannerSprite);
            SetAccountLevel(_roomPlayer.GetAccountLevel());
            SetCharacterLevel(_roomPlayerProperties.CharacterLevel);
        }
    }

    public bool GetIsLocalPlayer()
    {
        return isLocalPlayer;
    }

    public bool GetSetup()
    {
        return setup;
    }

    public int GetRoomIndex()
    {
        return roomIndex;
    }

    public int GetLocalIndex()
    {
        return localIndex;
    }

    /// <summary>
    /// Starts as Loading, and SetCharacter also reloads whenever setup is false, so the first real
    /// call always assigns a portrait.
    /// </summary>
    CharacterType character = CharacterType.Loading;
    public void SetPlayerBannerType(PlayerBannerType _type)
    {
        playerBannerType = _type;
    }

    public void SetPlayerName(string _name)
    {
        playerName.text = _name;
    }

    public void SetCharacter(CharacterType _character, int _skinIndex)
    {
        // After setup, calling again with the same character and skin skips the content lookup and
        // sprite assignment entirely.
        if (_character != character || _skinIndex != skinIndex || !setup)
        {
            character = _character;
            skinIndex = _skinIndex;
            CharacterContentObject _characterObject = Singleton<ContentManager>.Instance.GetCharacter((int)character);
            characterDisplay.sprite = _characterObject.Skins[skinIndex].Portrait;
            // The Vector4 offset maps x to the left inset, w to the bottom, y negated to the right
            // edge and z as is to the top; for example, (10, 20, -5, 8) gives offsetMin (10, 8)
            // and offsetMax (-20, -5).
            characterDisplayRectTrans.offsetMin = new Vector2(_characterObject.BannerPortraitDisplayOffset.x, _characterObject.BannerPortraitDisplayOffset.w);
            characterDisplayRectTrans.offsetMax = new Vector2(-_characterObject.BannerPortraitDisplayOffset.y, _characterObject.BannerPortraitDisplayOffset.z);
        }
    }

    public void SetWeaponImage(Sprite _sprite)
    {
        weaponDisplay.sprite = _sprite;
    }

    public void SetBannerImage(Sprite _sprite)
    {
        banner.sprite = _sprite;
    }

    public void SetHost(bool _on)
    {
        // The icon appears only when more than one player is present, though RefreshLogic
        // overwrites hostIcon every frame for GameRoom banners with a valid reference.
        if (_on && Singleton<MainManager>.Instance.GetPlayerCount() > 1)
            hostIcon.enabled = true;
        else
            hostIcon.enabled = false;
    }

    public void ReadyUp(bool _ready)
    {
        CoolFunctions.DisplayCanvasGroup(readyCanvasGroup, _ready);
    }

    /// <summary>
    /// Assigning the reference also marks the banner as set up, which enables the destroy and
    /// reindex paths in RefreshLogic.
    /// </summary>
    public void SetRoomPlayerRef(SRBTNetworkRoomPlayer _roomPlayer)
    {
        roomPlayerRef = _roomPlayer;
        setup = true;
    }

    public void SetRoomIndex(int _roomIndex)
    {
        roomIndex = _roomIndex;
    }

    public void SetLocalIndex(int _localIndex)
    {
        localIndex = _localIndex;
    }

    public void SetTheHostLocalPlayer(bool _on)
    {
        theHostLocalPlayer = _on;
    }

    public void SetIsLocalPlayer(bool _on)
    {
        isLocalPlayer = _on;
    }

    public void SetScale(Vector3 _scale)
    {
        trans.localScale = _scale;
    }

    public void SetCharacterLevel(int _level)
    {
        characterLevelText.text = _level.ToString();
    }

    public void SetAccountLevel(float _level)
    {
        // The cast truncates toward zero, so 12.9 is shown as "12".
        int _levelInt = (int)_level;
        accountLevelText.text = _levelInt.ToString();
    }

    /// <summary>
    /// Does nothing without a room player reference.
    /// </summary>
    public void MutePlayer()
    {
        if (roomPlayerRef != null)
            roomPlayerRef.ToggleMute();
    }

    /// <summary>
    /// Does nothing without a room player reference; otherwise QueueManager is asked to make that
    /// room player leave the lobby.
    /// </summary>
    public void KickPlayer()
    {
        if (roomPlayerRef != null)
            Singleton<QueueManager>.Instance.CallLeaveLobby(roomPlayerRef);
    }
}
