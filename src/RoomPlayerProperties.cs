/// <summary>
/// One local player's lobby state, an element of SRBTNetworkRoomPlayer's SyncList: copy it, change
/// it and write it back. Sent over the network in this field order.
/// </summary>
[System.Serializable]
public struct RoomPlayerProperties
{
    public bool IsPlaying;
    public bool IsHost;
    public bool IsReady;
    public int PlayerIndex;
    public int LocalIndex;
    public string PlayerName;
    public bool CreatingHubPlayer;
    public int CharacterLevel;
    public int CharacterIndex;
    public int SkinIndex;
    public int WeaponIndex;
    public int HammerIndex;
    public int BannerIndex;
    public int[] EmoteIndexes;

    // Every other value starts at zero, false or empty; the emote array has a slot per emote.
    public RoomPlayerProperties(bool _isPlaying, int _localIndex)
    {
        IsPlaying = _isPlaying;
        IsHost = false;
        IsReady = false;
        PlayerIndex = 0;
        LocalIndex = _localIndex;
        PlayerName = "";
        CreatingHubPlayer = false;
        CharacterLevel = 0;
        CharacterIndex = 0;
        SkinIndex = 0;
        WeaponIndex = 0;
        HammerIndex = 0;
        BannerIndex = 0;
        EmoteIndexes = new int[ContentManager.MAX_EMOTES];
    }
}
