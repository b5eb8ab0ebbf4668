/*
 * Lists every trinket in the content list as a pooled display tile, with trinkets not yet unlocked
 * marked as locked, and fades a detail panel in or out as the highlighted trinket changes. The
 * list is built once, half a second after Start, and built again each time ToggleMenu opens the
 * menu. Each build first calls ResetTrinketHudDisplay and then spawns one tile per trinket.
 * SetHighlightedTrinketInfo stores the current trinket in the inherited highlightedTrinketInfo,
 * and Update reads that value and the panel's alpha each frame to decide whether the header is
 * shown.
 */
using UnityEngine;
using DG.Tweening;
using System.Collections.Generic;

public class AllTrinketScreenController : TrinketScreenBase
{
    #region Variables

    #region References

    [Header("References")]
    [SerializeField] private CanvasGroup canvasGroup;
    [SerializeField] private Transform trinketDisplayParent;
    [SerializeField] private GameObject headerObject;
    [SerializeField] private GameObject firstSelectedButton;
    [SerializeField] private OptionScrollParentController optionScrollParent;
    [SerializeField] private CanvasGroup highlightTrinketCanvasGroup;

    #endregion

    #endregion

    #region Start/update methods

    // Start is called before the first frame update
    private void Start()
    {
        // Invoke counts scaled time, so this first build is held back while Time.timeScale is
        // zero.
        Invoke(nameof(SetupAllTrinkets), .5f);
    }

    // Update is called once per frame
    private void Update()
    {
        // The header shows only when nothing is highlighted and the panel has faded to 0.1 alpha
        // or less, so it never overlaps a panel that is still fading out.
        bool headerOn = highlightedTrinketInfo == TrinketType.BLANK && highlightTrinketCanvasGroup.alpha <= 0.1f;
        headerObject.SetActive(headerOn);
    }

    #endregion

    public bool GetEnabled()
    {
        // The menu counts as enabled exactly when its canvas group is interactable.
        return canvasGroup.interactable;
    }

    public override void SetHighlightedTrinketInfo(TrinketType _trinketType, Vector2 _pos, TrinketHighlightPointType _highlightPointType)
    {
        // Going from a real trinket to BLANK fades the panel out from full alpha and leaves its
        // text in place, so the text stays readable during the fade.
        if (_trinketType == TrinketType.BLANK && highlightedTrinketInfo != TrinketType.BLANK)
        {
            // DOKill stops any running fade so only one tween drives alpha, and SetUpdate(true)
            // runs the fade on unscaled time.
            highlightTrinketCanvasGroup.DOKill();
            highlightTrinketCanvasGroup.alpha = 1f;
            highlightTrinketCanvasGroup.DOFade(0, unhighlightTrinketTime).SetEase(unhighlightTrinketEase).SetUpdate(true);
        }
        else if (highlightedTrinketInfo != _trinketType)
        {
            // Any other change, either BLANK to a trinket or one trinket to another, refills the
            // panel and fades it in from zero. Passing the same value again, BLANK included, does
            // nothing.
            TrinketContentObject contentObject = Singleton<ContentManager>.Instance.GetTrinketOfType(_trinketType);
            highlightedTrinketTitleText.text = contentObject.GetName();
            highlightedTrinketInfoText.text = contentObject.GetTrinketInfo();
            if (highlightedTrinketInfoImage != null)
            {
                highlightedTrinketInfoImage.sprite = contentObject.GetIcon(ContentIconType.Default);
            }
            highlightTrinketCanvasGroup.DOKill();
            highlightTrinketCanvasGroup.alpha = 0;
            highlightTrinketCanvasGroup.DOFade(1, highlightTrinketTime).SetEase(highlightTrinketEase).SetUpdate(true);
        }

        // This is stored last so both checks above compare against the previous value.
        highlightedTrinketInfo = _trinketType;
    }

    public void ToggleMenu(bool _on)
    {
        CoolFunctions.DisplayCanvasGroup(canvasGroup, _on, true);
        if (_on)
        {
            optionScrollParent.Setup(Singleton<InputHandlerManager>.Instance.GetMenuPlayerInControl());
            SetupAllTrinkets();
            Singleton<MainManager>.Instance.SetEventSystemButton(firstSelectedButton, true);
        }
    }

    private void SetupAllTrinkets()
    {
        ResetTrinketHudDisplay();
        List<TrinketContentObject> trinkets = Singleton<ContentManager>.Instance.GetAllTrinketList();
        for (int i = 0; i < trinkets.Count; i++)
        {
            // Locked trinkets are still listed; passing true makes their tile show as locked.
            if (trinkets[i].GetUnlocked())
            {
                AddTrinket(trinkets[i], false);
            }
            else
            {
                AddTrinket(trinkets[i], true);
            }
        }
    }

    private void AddTrinket(TrinketContentObject _trinket, bool _locked)
    {
        if (_trinket != null)
        {
            // Tiles come from a shared pool, and each one is recorded in trinketsObtainedDisplays
            // with a count of 1 and the NotSquad highlight point.
            var newTrinket = PoolManager.Instance.GetTrinketObtainedDisplayPool().Spawn().GetComponent<TrinketObtainedDisplayController>();
            newTrinket.SetCount(1);
            newTrinket.SetTrinketContent(_trinket);
            newTrinket.SetTransformParent(trinketDisplayParent);
            newTrinket.SetImage(_trinket.Icon);
            newTrinket.SetTrinketScreen(this);
            newTrinket.SetHighlightPointType(TrinketHighlightPointType.NotSquad);
            newTrinket.SetLocked(_locked);
            trinketsObtainedDisplays.Add(newTrinket);
        }
    }
}
