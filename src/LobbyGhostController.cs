/*
 * Hub ghosts that stand for public lobbies. Setters take a lobby ID and name plus string fields
 * that are parsed into a LobbyDisplayData, and Setup applies the character and skin to the ghost's
 * animator. Entering range shows this lobby on the shared LobbyGhostDisplayController. Leaving
 * range hides the display if it still shows this lobby, and releasing interact asks the display to
 * join.
 */
using UnityEngine;

public class LobbyGhostController : InteractableBase {
    [Header("Data")]
    [SerializeField] private ulong lobbyID;
    [SerializeField] private string lobbyName;
    private LobbyDisplayData lobbyDisplayData = new LobbyDisplayData();
    [Header("References")]
    [SerializeField] private LobbyGhostAnimatorController lobbyGhostAni;

    private LobbyGhostDisplayController ghostDisplay;

    #region MonoBehaviour
    private void Start() {
        // The display is shared and fetched here, so the range and interact handlers rely on Start
        // having run.
        ghostDisplay = HubManager.Instance.GetLobbyGhostDisplay();
    }
    #endregion

    #region LobbyGhost Controls
    public void Setup() {
        // The character and skin indexes go straight into the content lookups unchecked, so the
        // stored values must be valid for ContentManager.
        SkinContentObject skin = ContentManager.Instance.GetCharacter(lobbyDisplayData.GetCharacterIndex()).Skins[lobbyDisplayData.GetSkinIndex()];
        lobbyGhostAni.SetCharacterContent((CharacterType)lobbyDisplayData.GetCharacterIndex(), skin);
        // An open panel is refreshed only when a player is in range and the panel already shows
        // this lobby, so new data never takes over a panel for another lobby.
        if (playerInRange && ghostDisplay.CheckIfSameLobby(lobbyID)) {
            ghostDisplay.Setup(lobbyID, lobbyName, lobbyDisplayData, true);
        }
    }
    #endregion

    #region Raw Data
    public ulong GetLobbyID() {
        return lobbyID;
    }
    public void SetLobbyID(ulong _lobbyID) {
        lobbyID = _lobbyID;
        // A new ID resets all display fields to 0, so SetLobbyID should come before the field
        // setters, or their values are wiped.
        lobbyDisplayData.Clear();
    }
    public void SetLobbyName(string _name) {
        lobbyName = _name;
    }
    public void SetCharacter(string _characterIndex) {
        int characterIndex = -1;
        // TryParse writes 0 on failure, replacing the -1 start value, so text that won't parse
        // stores 0, the same value Clear sets.
        int.TryParse(_characterIndex, out characterIndex);
        lobbyDisplayData.SetCharacterIndex(characterIndex);
    }
    public void SetSkin(string _skinIndex) {
        int skinIndex = -1;
        int.TryParse(_skinIndex, out skinIndex);
        lobbyDisplayData.SetSkinIndex(skinIndex);
    }
    public void SetWeapon(string _weaponIndex) {
        int weaponIndex = -1;
        int.TryParse(_weaponIndex, out weaponIndex);
        lobbyDisplayData.SetWeaponIndex(weaponIndex);
    }
    public void SetBanner(string _bannerIndex) {
        int bannerIndex = -1;
        int.TryParse(_bannerIndex, out bannerIndex);
        lobbyDisplayData.SetBannerIndex(bannerIndex);
    }
    public void SetPartySize(string _partySize) {
        int partySize = -1;
        int.TryParse(_partySize, out partySize);
        lobbyDisplayData.SetPartySize(partySize);
    }
    #endregion

    #region InteractableBase
    public override void PlayerInsideRangeAction(PlayerBase _playerBase) {
        base.PlayerInsideRangeAction(_playerBase);
        // Setup is skipped when the display already shows this lobby, so the same panel isn't
        // reset.
        if (!ghostDisplay.CheckIfSameLobby(lobbyID)) {
            ghostDisplay.Setup(lobbyID, lobbyName, lobbyDisplayData, false);
        }
    }
    public override void PlayerOutsideRangeAction(PlayerBase _playerBase) {
        base.PlayerOutsideRangeAction(_playerBase);
        // The panel is hidden only if it still shows this lobby, so leaving one ghost doesn't
        // close a panel another ghost opened.
        if (ghostDisplay.CheckIfSameLobby(lobbyID)) {
            ghostDisplay.Hide();
        }
    }
    public override void ReleaseInteract(PlayerBase _playerBase) {
        base.ReleaseInteract(_playerBase);

        // CallLobbyJoin takes no lobby ID, so it acts on whatever lobby the display currently
        // holds.
        if (!PauseManager.Instance.Paused) {
            ghostDisplay.CallLobbyJoin();
        }
    }
    #endregion
}

/// <summary>
/// Holds the parsed fields of one lobby; Clear resets all five to 0.
/// </summary>
public class LobbyDisplayData {
    private int partySize;
    private int characterIndex;
    private int skinIndex;
    private int weaponIndex;
    private int bannerIndex;

    #region Control
    public void Clear() {
        partySize = 0;
        characterIndex = 0;
        skinIndex = 0;
        weaponIndex = 0;
        bannerIndex = 0;
    }
    #endregion

    #region Getters/Setters
    public int GetCharacterIndex() {
        return characterIndex;
    }
    public int GetSkinIndex() {
        return skinIndex;
    }
    public int GetWeaponIndex() {
        return weaponIndex;
    }
    public int GetBannerIndex() {
        return bannerIndex;
    }
    public int GetPartySize() {
        return partySize;
    }

    public void SetCharacterIndex(int _characterIndex) {
        characterIndex = _characterIndex;
    }
    public void SetSkinIndex(int _skinIndex) {
        skinIndex = _skinIndex;
    }
    public void SetWeaponIndex(int _weaponIndex) {
        weaponIndex = _weaponIndex;
    }
    public void SetBannerIndex(int _bannerIndex) {
        bannerIndex = _bannerIndex;
    }
    public void SetPartySize(int _partySize) {
        partySize = _partySize;
    }
    #endregion
}
