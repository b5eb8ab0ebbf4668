/*
 * Lets players view and buy a mercenary through their own info popup. Entering range shows the
 * popup, leaving fades it, and interacting buys the mercenary. All three are ignored once the
 * mercenary is bought.
 */
using UnityEngine;

//MERC CONTROLLER USE
public class MercenaryNPCController : InteractableBase
{
    [Header("Values")]
    [SerializeField]
    private MercenaryController merc;

    protected override void Awake()
    {
        base.Awake();
    }

    public void Setup()
    {
        SetAvailable(_on: true);

        playerInRange = false;

        // Every real player's popup is loaded with this mercenary's values, so it is ready before
        // any range event.
        for (int i = 0; i < GameManager.Instance.GetRealGamePlayersCount(); i++)
        {
            GameManager.Instance.GetGameCanvas().GetInfoPopup(i).SetMercPopupValues(merc);
        }
    }

    public override void PlayerInsideRangeAction(PlayerBase _playerBase)
    {
        if (CanAction())
        {
            base.PlayerInsideRangeAction(_playerBase);

            GameManager.Instance.GetGameCanvas().GetInfoPopup(_playerBase.GetLocalIndex()).Show(InfoPopupType.Mercenary);
        }
    }

    //Server
    public override void PlayerOutsideRangeAction(PlayerBase _playerBase)
    {
        if (CanAction())
        {
            base.PlayerOutsideRangeAction(_playerBase);

            GameManager.Instance.GetGameCanvas().GetInfoPopup(_playerBase.GetLocalIndex()).Fade(InfoPopupType.Mercenary);
        }
    }

    //Server
    public override void PressInteract(PlayerBase _playerBase)
    {
        if (CanAction())
        {
            base.PressInteract(_playerBase);

            // The popup is chosen by local index, while the purchase is made for the player index.
            if (_playerBase != null)
                GameManager.Instance.GetGameCanvas().GetInfoPopup(_playerBase.GetLocalIndex()).BuyMerc(_playerBase.GetPlayerIndex());
        }
    }

    private bool CanAction()
    {
        return !merc.GetMercBought();
    }
}
