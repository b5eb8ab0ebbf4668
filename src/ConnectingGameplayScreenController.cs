/*
 * Shows a loading overlay while players connect to a match. It fills a pool of banner displays
 * from the room manager's slots and fades a CanvasGroup in and out with DOTween.
 * ShowConnectingScreen raises the active flag, refills the banners and fades in.
 * HideConnectingScreen fades out, or snaps to invisible, and then clears the flag. The flag is
 * only a value read through GetActive and does not toggle the GameObject.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class ConnectingGameplayScreenController : MonoBehaviour
{
    [Header("References")]
    [SerializeField] bool active = false;
    [SerializeField] TipTextController tipTextController = null;
    /// <summary>
    /// Playing entries are packed into consecutive displays from 0, but a room slot with no player
    /// hides display i by slot index.
    /// </summary>
    [SerializeField] List<BannerPlayerDisplayController> connectingPlayers = new List<BannerPlayerDisplayController>();
    [SerializeField] CanvasGroup canvasGroup = null;
    [SerializeField] float connectingScreenShowTime = 0.25f;
    [Header("Tweens")]
    [SerializeField] Ease connectingScreenShowEase;
    [SerializeField] float connectingScreenHideTime = 0.25f;
    [SerializeField] Ease connectingScreenHideEase;

    int connectingPlayersAdded = 0;

    void Start()
    {
        canvasGroup.alpha = 0;
    }

    void Update()
    {
        
    }

    /// <summary>
    /// Example: slot 0 has two playing entries and slot 1 is empty; they fill displays 0 and 1, and
    /// at i=1 display 1 stays visible because 1 &lt; 2.
    /// </summary>
    public void SetupPlayers()
    {
        connectingPlayersAdded = 0;
        for(int i = 0; i < connectingPlayers.Count; i++)
        {
            SRBTNetworkRoomPlayer roomPlayer = null;
            if(i < SRBTNetworkRoomManager.Instance.roomSlots.Count)
            {
                roomPlayer = SRBTNetworkRoomManager.Instance.roomSlots[i].GetComponent<SRBTNetworkRoomPlayer>();
            }
            if(roomPlayer != null)
            {
                for(int j = 0; j < roomPlayer.GetRoomPlayerPropertiesCount(); j++)
                {
                    if (roomPlayer.GetRoomPlayerProperties(j).IsPlaying)
                    {
                        int index = connectingPlayersAdded;
                        connectingPlayers[index].gameObject.SetActive(true);
                        connectingPlayers[index].SetCharacter(Singleton<ContentManager>.Instance.GetCharacter(roomPlayer.GetCharacterIndex(j)).Character, roomPlayer.GetSkinIndex(j));
                        connectingPlayers[index].SetWeaponImage(Singleton<ContentManager>.Instance.GetWeapon(roomPlayer.GetWeaponIndex(j)).GetIcon(ContentIconType.WhiteOutline));
                        connectingPlayers[index].SetBannerImage(Singleton<ContentManager>.Instance.GetBanner(roomPlayer.GetBannerIndex(j)).BannerSprite);
                        connectingPlayers[index].SetAccountLevel(roomPlayer.GetAccountLevel());
                        connectingPlayers[index].SetCharacterLevel(roomPlayer.GetCharacterLevel(j));
                        connectingPlayers[index].SetPlayerName(roomPlayer.GetPlayerName(j));
                        connectingPlayers[index].SetHost(roomPlayer.GetIsHost(j));
                        connectingPlayersAdded++;
                    }
                }
            }
            else
            {
                if(i >= connectingPlayersAdded)
                {
                    connectingPlayers[i].gameObject.SetActive(false);
                }
            }
        }
    }

    public void ShowConnectingScreen()
    {
        Debug.Log("Showing connecting screen.");
        tipTextController.ShowNewTip();
        SetActive(true);
        SetupPlayers();
        // Killing without completing drops a running hide, so its callback cannot clear the active
        // flag after this show.
        canvasGroup.DOKill();
        canvasGroup.alpha = 0;
        canvasGroup.DOFade(1, connectingScreenShowTime).SetEase(connectingScreenShowEase);
        canvasGroup.blocksRaycasts = true;
        canvasGroup.interactable = true;
    }

    public void HideConnectingScreen(bool _fade = true)
    {
        Debug.Log("Removing connecting screen.");
        if (_fade)
        {
            // Fade-out always restarts from full opacity, even if a show fade was only partway.
            canvasGroup.DOKill(false);
            canvasGroup.alpha = 1;
            canvasGroup.DOFade(0, connectingScreenHideTime).SetEase(connectingScreenHideEase).OnComplete(() =>
            {
                SetActive(false);
            });
        }
        else
        {
            canvasGroup.DOKill(false);
            canvasGroup.alpha = 0;
            SetActive(false);
        }
        // Input blocking is released at once in both paths, even while the fade-out is still
        // visible.
        canvasGroup.blocksRaycasts = false;
        canvasGroup.interactable = false;
    }

    public float GetConnectingScreenShowTime()
    {
        return connectingScreenShowTime;
    }

    public bool GetActive()
    {
        return active;
    }

    public void SetActive(bool _active)
    {
        active = _active;
    }
}
