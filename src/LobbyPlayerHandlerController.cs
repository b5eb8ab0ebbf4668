/*
 * Keeps one banner display for each active player input in the network room. While the game is in
 * the room state and the first listed banner reports it is set up, Update runs
 * RefreshPlayerDisplays every REFRESH_RATE seconds. Each refresh walks every room slot and every
 * input of that slot's player, and skips inputs that are not playing or already have a banner with
 * the same room index and local index. Each remaining input gets a new banner instantiated from
 * the prefab, and AddPlayerDisplay adds it to the shared list.
 */
using Steamworks;
using System.Collections.Generic;
using UnityEngine;

public class LobbyPlayerHandlerController : MonoBehaviour
{
    /// <summary>
    /// At 0.125 seconds, the scan runs about eight times per second.
    /// </summary>
    private const float REFRESH_RATE = 0.125f;

    [Header("References")]
    [SerializeField] Transform squadPlayerParent = null;
    [SerializeField] List<BannerPlayerDisplayController> lobbyPlayers = null;

    [Header("Prefabs")]
    [SerializeField] GameObject lobbyPlayerDisplay = null;

    float refreshRate = 0;

    void Start()
    {
        
    }

    void Update()
    {
        // Scans start only after the first list entry exists and reports it is set up, so an empty
        // or unready list never creates banners.
        if(MainManager.Instance.GetGameRoomStateIsRoom() && lobbyPlayers.Count > 0 && CheckLocalLobbyRefSetup(0))
        {
            // Time builds up every frame, and a refresh runs once the total passes the rate, after
            // which the total is reset.
            if(refreshRate > REFRESH_RATE)
            {
                RefreshPlayerDisplays();
                refreshRate = 0;
            }
            refreshRate += Time.deltaTime;
        }
    }

    private void RefreshPlayerDisplays()
    {
        //What is the general approach here
        //Go through every slot in the room
        //Then go through every refs local index
        //Then compare the refs to every local ref

        //Go through every slot in the room
        for(int i = 0; i < SRBTNetworkRoomManager.Instance.roomSlots.Count; i++)
        {
            SRBTNetworkRoomPlayer roomPlayer = SRBTNetworkRoomManager.Instance.roomSlots[i].GetComponent<SRBTNetworkRoomPlayer>();
            if(roomPlayer != null)
            {
                //Go through every player input (including phantom)
                for(int j = 0; j < roomPlayer.GetRoomPlayerPropertiesCount(); j++)
                {
                    bool display = true;
                    //Check if its the host
                    if(roomPlayer.isOwned && j == 0)
                    {
                        display = false;
                    }
                    else
                    {
                        //Check if disconnected
                        if(roomPlayer.GetRoomPlayerProperties(j).IsPlaying == false)
                        {
                            display = false;
                        }
                        else
                        {
                            //Go through each local player ref
                            for(int k = 0; k < lobbyPlayers.Count; k++)
                            {
                                // A destroyed entry is removed from the list, and no banner is
                                // created for this input on this pass. The next refresh checks it
                                // again.
                                if(lobbyPlayers[k] == null)
                                {
                                    lobbyPlayers.Remove(lobbyPlayers[k]);
                                    display = false;
                                    continue;
                                }

                                //Check for duplication                            
                                if(roomPlayer.index == lobbyPlayers[k].GetRoomIndex() && roomPlayer.GetRoomPlayerProperties(j).LocalIndex == lobbyPlayers[k].GetLocalIndex())
                                {
                                    display = false;
                                    break;
                                }
                            }
                        }
                    }

                    //Create display
                    if(display)
                    {
                        
                        CreatePlayerDisplay(roomPlayer, roomPlayer.index, j);
                    }
                }
            }
        }
    }



    /// <summary>
    /// Creates a banner under squadPlayerParent. It marks the banner as not the host and as a local
    /// player only when the local index is above 0. It stores the room index and local index that
    /// the duplicate check compares.
    /// </summary>
    public void CreatePlayerDisplay(SRBTNetworkRoomPlayer _roomPlayer, int _roomIndex, int _localIndex)
    {
        //Create panel
        BannerPlayerDisplayController playerDisplay = Instantiate(lobbyPlayerDisplay, squadPlayerParent).GetComponent<BannerPlayerDisplayController>();

        //Setup panel refs
        playerDisplay.SetTheHostLocalPlayer(false);
        playerDisplay.SetIsLocalPlayer(_localIndex > 0);
        playerDisplay.SetLocalIndex(_localIndex);
        playerDisplay.SetRoomIndex(_roomIndex);

        playerDisplay.SetRoomPlayerRef(_roomPlayer);

        AddPlayerDisplay(playerDisplay);
    }

    /// <summary>
    /// Ignores a banner that is already in the list, so it is never added twice.
    /// </summary>
    public void AddPlayerDisplay(BannerPlayerDisplayController _lobbyPlayer)
    {
        if(!lobbyPlayers.Contains(_lobbyPlayer))
        {
            lobbyPlayers.Add(_lobbyPlayer);
        }
    }

    private bool CheckLocalLobbyRefSetup(int _localIndex)
    {
        // Checks the count before indexing, so an index past the end returns false instead of
        // throwing.
        return lobbyPlayers.Count > _localIndex && lobbyPlayers[_localIndex] != null && lobbyPlayers[_localIndex].GetSetup();
    }

    public int GetLobbyPlayerCount()
    {
        return lobbyPlayers.Count;
    }

    public BannerPlayerDisplayController GetPlayerBanner(int _index)
    {
        // Returns null when the index is at or past the end of the list.
        if(lobbyPlayers.Count > _index)
        {
            return lobbyPlayers[_index];
        }
        return null;
    }
}
