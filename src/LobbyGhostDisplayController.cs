/*
 * Shows one lobby as a card that fades in and out. Setup fills in the name, character icon, banner
 * and crew icons, and fades the card in unless it is already showing. Show and Hide tween the
 * alpha with DOTween and switch interaction on or off. The on flag records the intended state, so
 * Update can hide the card while paused and bring it back afterwards. Hide resets the ID to 0,
 * which CallLobbyJoin treats as no lobby.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using TMPro;

public class LobbyGhostDisplayController : MonoBehaviour
{
    [Header("Tweens")]
    [SerializeField] Ease showEase = Ease.Linear;
    [SerializeField] float showTime = 0.25f;
    [SerializeField] Ease hideEase = Ease.Linear;
    [SerializeField] float hideTime = 0.25f;

    [Header("References")]
    [SerializeField] TMP_Text lobbyText = null;
    [SerializeField] Image characterIcon = null;
    [SerializeField] Image bannerImage = null;
    [SerializeField] Image[] crewMateIcons = null;

    CanvasGroup canvasGroup = null;

    ulong lobbyID;

    LobbyDisplayData lobbyDisplayData = new LobbyDisplayData();

    bool on = false;

    void Start()
    {
        canvasGroup = GetComponent<CanvasGroup>();
    }

    

    void Update()
    {
        // While paused, the card is hidden every frame. After the pause ends, the non-interactable
        // group triggers Show once, which replays the fade-in.
        if(on)
        {
            if(PauseManager.Instance.Paused)
            {
                CoolFunctions.DisplayCanvasGroup(canvasGroup, false);
            }
            else
            {
                //For when the game unpauses
                if(canvasGroup.interactable == false)
                {
                    Show();
                }
            }
        }
    }

    public void Setup(ulong _lobbyID, string _name, LobbyDisplayData _lobbyDisplayData, bool _alreadyShowing = false)
    {
        lobbyID = _lobbyID;
        lobbyText.text = _name;
        lobbyDisplayData = _lobbyDisplayData;

        characterIcon.sprite = ContentManager.Instance.GetCharacter(_lobbyDisplayData.GetCharacterIndex()).Skins[_lobbyDisplayData.GetSkinIndex()].GetIcon();

        //banners

        bannerImage.sprite = ContentManager.Instance.GetBanner(_lobbyDisplayData.GetBannerIndex()).BannerSprite;

        // Icon i is visible only when i is below the party size. For example, a party of 3 shows
        // the first three icons.
        int partySize = lobbyDisplayData.GetPartySize();
        for(int i = 0; i < crewMateIcons.Length; i++)
        {
            crewMateIcons[i].color = (i < partySize) ? Color.white : Color.clear;
        }

        if(_alreadyShowing == false)
        {
            Show();
        }
        
    }

    public void Show()
    {
        on = true;
        // Stops any running fade first, so an unfinished hide cannot fight the new fade-in. The
        // alpha is then reset to the tween's start value.
        canvasGroup.DOKill();
        canvasGroup.alpha = 0;
        canvasGroup.DOFade(1, showTime).SetEase(showEase);
        canvasGroup.interactable = true;
        canvasGroup.blocksRaycasts = true;
    }

    public void Hide()
    {
        // An ID of 0 makes CallLobbyJoin do nothing and means CheckIfSameLobby matches only 0.
        lobbyID = 0;
        on = false;
        canvasGroup.DOKill();
        canvasGroup.alpha = 1;
        canvasGroup.DOFade(0, hideTime).SetEase(hideEase);
        canvasGroup.interactable = false;
        canvasGroup.blocksRaycasts = false;
    }

    public void CallLobbyJoin()
    {
        if(lobbyID != 0)
        {
            QueueManager.Instance.RequestJoinLobbyFromList(lobbyID);
        }
    }

    public bool CheckIfSameLobby(ulong _otherLobby)
    {
        return lobbyID == _otherLobby;
    }
}
