/*
 * Shows the local player's money, coins and collected trinkets on top of the shared player
 * display. Update copies money and coins into text and scrolls the trinket strip each frame.
 * SlowUpdateActions refreshes the trinket icons on the slower cycle. Trinket display state is kept
 * in two lists: trinketsObtained records which types have been seen, and trinketsObtainedDisplays
 * holds one pooled display per type. TrinketScrollLogic and the TrinketScrollReverse coroutine
 * share the direction and moving flags, so the strip pauses at each end before turning around.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class LocalGamePlayerDisplayController : GamePlayerDisplayController
{
    #region Variables

    [Header("Local Display")]
    [SerializeField]
    private TMP_Text moneyText;
    [SerializeField]
    private TMP_Text coinText;
    [SerializeField]
    private InfoPopupController infoPopupController;

    #endregion

    #region Local Trinket Variables

    [SerializeField]
    private RectTransform trinketParent;
    [SerializeField]
    private RectTransform trinketMask;
    [Header("Local Trinket")]
    [SerializeField]
    private bool startTrinketScrollRight = true;

    /// <summary>
    /// Direction the strip is moving now. It is flipped by TrinketScrollReverse and seeded from
    /// startTrinketScrollRight in Start.
    /// </summary>
    private bool currentTrinketScrollRight = true;
    /// <summary>
    /// Cleared during the pause at each end, so TrinketScrollLogic neither moves the strip nor
    /// starts another reverse coroutine until the pause ends.
    /// </summary>
    private bool trinketScrollMoving = true;

    private const float TRINKET_SCROLL_SPEED = 15.0f;
    private const float TRINKET_SCROLL_PAUSE = 1.0f;

    /// <summary>
    /// Trinket types already handled by UpdateTrinketDisplay. Contains is used only to ask whether
    /// a type has a display yet, so repeated entries do no harm.
    /// </summary>
    private List<TrinketType> trinketsObtained = new List<TrinketType>();
    private List<TrinketObtainedDisplayController> trinketsObtainedDisplays = new List<TrinketObtainedDisplayController>();
    #endregion

    #region Start Update
    protected override void Start()
    {
        base.Start();

        // Copies the Inspector setting into the runtime direction, so the scroll bounds chosen in
        // TrinketScrollLogic match the first direction of travel.
        currentTrinketScrollRight = startTrinketScrollRight;

        StartCoroutine(SlowUpdate());
    }

    protected override void Update()
    {
        base.Update();

        // Until a player reference is assigned, the texts keep their old values and the trinket
        // strip does not scroll.
        if (gamePlayerRef != null)
        {
            moneyText.text = gamePlayerRef.GetCurrentMoney().ToString();
            coinText.text = gamePlayerRef.GetCurrentCoins().ToString();

            TrinketScrollLogic();
        }

    }
    #endregion

    #region Slow Update
    protected override void SlowUpdateActions()
    {
        base.SlowUpdateActions();

        // Trinkets are rebuilt on the slow cycle rather than every frame. This is because
        // RefreshTrinkets queries TrinketManager several times for each trinket.
        RefreshTrinkets();
    }
    #endregion

    #region Trinket Methods

    /// <summary>
    /// Moves the strip only when its width exceeds the mask's width, at 15 units per second. When
    /// startTrinketScrollRight is true, the position travels between 0 and the overflow. When it is
    /// false, it travels between minus the overflow and 0. Example: parent width 300 and mask width
    /// 200 give an overflow of 100. Starting right, the strip moves for about 6.7 seconds until x
    /// passes 100, pauses for 1 second, then moves left until x drops below 0.
    /// </summary>
    private void TrinketScrollLogic()
    {
        if (trinketScrollMoving)
        {
            if (trinketParent.rect.width > trinketMask.rect.width)
            {
                if (currentTrinketScrollRight)
                {
                    trinketParent.anchoredPosition += new Vector2((Time.deltaTime * TRINKET_SCROLL_SPEED), 0);
                    if (startTrinketScrollRight)
                    {
                        if (trinketParent.anchoredPosition.x > trinketParent.rect.width - trinketMask.rect.width)
                        {
                            StartCoroutine(TrinketScrollReverse());
                        }
                    }
                    else if (!startTrinketScrollRight)
                    {
                        if (trinketParent.anchoredPosition.x > 0)
                        {
                            StartCoroutine(TrinketScrollReverse());
                        }
                    }

                }
                else if (!currentTrinketScrollRight)
                {
                    trinketParent.anchoredPosition -= new Vector2((Time.deltaTime * TRINKET_SCROLL_SPEED), 0);
                    if (!startTrinketScrollRight)
                    {
                        if (trinketParent.anchoredPosition.x < -trinketParent.rect.width + trinketMask.rect.width)
                        {
                            StartCoroutine(TrinketScrollReverse());
                        }
                    }
                    else if (startTrinketScrollRight)
                    {
                        if (trinketParent.anchoredPosition.x < 0)
                        {
                            StartCoroutine(TrinketScrollReverse());
                        }
                    }
                }

            }

        }
    }

    /// <summary>
    /// The direction flips immediately, but movement waits for the pause. The next move therefore
    /// starts back inside the bounds, and the end check does not fire again.
    /// </summary>
    private IEnumerator TrinketScrollReverse()
    {
        trinketScrollMoving = false;
        currentTrinketScrollRight = !currentTrinketScrollRight;
        yield return CoolFunctions.GetWait(TRINKET_SCROLL_PAUSE);
        trinketScrollMoving = true;
    }

    /// <summary>
    /// Walks the manager's trinket list for this player. A type with no display yet gets one
    /// through UpdateTrinketDisplay. A type already shown has its count set from
    /// TrinketManager.GetTrinketCount. Example: the list [A, A, B] spawns a display for A, sets A's
    /// count on the second A, then spawns B. The guard skips the whole pass before setup or while
    /// the list is empty.
    /// </summary>
    private void RefreshTrinkets()
    {
        if (setup && !((TrinketManager.Instance.GetPlayerTrinkets(localIndex).Count <= 0)))
        {
            for (int i = 0; i < TrinketManager.Instance.GetPlayerTrinkets(localIndex).Count; i++)
            {
                TrinketContentObject trinketCon = ContentManager.Instance.GetTrinketOfType(TrinketManager.Instance.GetPlayerTrinkets(localIndex)[i]);

                if (!trinketsObtained.Contains(TrinketManager.Instance.GetPlayerTrinkets(localIndex)[i]))
                {
                    UpdateTrinketDisplay(trinketCon);
                }
                else
                {
                    TrinketObtainedDisplayController trinketObtainedDis = GetTrinketDisplayItem(trinketCon.Trinket);
                    if (trinketObtainedDis != null)
                    {
                        trinketObtainedDis.SetCount(TrinketManager.Instance.GetTrinketCount(localIndex, trinketCon.Trinket));
                    }
                }


            }
        }
    }

    private void UpdateTrinketDisplay(TrinketContentObject _trinket)
    {
        // A new type takes a display from the pool and parents it under trinketParent, which is
        // the rect that TrinketScrollLogic measures and moves.
        if (!trinketsObtained.Contains(_trinket.Trinket))
        {
            TrinketObtainedDisplayController newObj = PoolManager.Instance.GetTrinketObtainedDisplayPool().Spawn().GetComponent<TrinketObtainedDisplayController>();
            newObj.SetTrinketContent(_trinket);
            newObj.SetImage(_trinket.Icon);
            newObj.SetTransformParent(trinketParent);
            trinketsObtainedDisplays.Add(newObj);
        }
        else
        {
            for (int i = 0; i < trinketsObtainedDisplays.Count; i++)
            {
                if (trinketsObtainedDisplays[i].GetTrinketContent().Trinket == _trinket.Trinket)
                {
                    trinketsObtainedDisplays[i].IncrementCount();
                }
            }
        }

        // Runs in both branches, so a type's first appearance also marks it as handled for later
        // refreshes.
        trinketsObtained.Add(_trinket.Trinket);
    }

    /// <summary>
    /// Returns the first display whose content matches the type, or null when none exists.
    /// RefreshTrinkets checks for null before setting a count.
    /// </summary>
    public TrinketObtainedDisplayController GetTrinketDisplayItem(TrinketType _trinketType)
    {
        for (int i = 0; i < trinketsObtainedDisplays.Count; i++)
        {
            if (trinketsObtainedDisplays[i].GetTrinketContent().Trinket == _trinketType)
            {
                return trinketsObtainedDisplays[i];
            }
        }
        return null;
    }

    public InfoPopupController GetInfoPopupController()
    {
        return infoPopupController;
    }
    #endregion
}
