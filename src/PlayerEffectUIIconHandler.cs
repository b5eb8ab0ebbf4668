/*
 * Keeps a row of player-effect icons, at most one per icon type, and fades the whole row in and
 * out. Adding a type either re-enables and updates its existing icon or instantiates a new one
 * from the prefab. Removing a type only deactivates its icon, so later adds reuse it. Show and
 * Hide tween the CanvasGroup cached in Start, so that component must sit on the same object and
 * Start must run before either is called.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;

public class PlayerEffectUIIconHandler : MonoBehaviour
{
    #region Variables

    [Header("References")]
    [SerializeField]
    private List<PlayerEffectUIIconController> playerEffectIcons = new List<PlayerEffectUIIconController>();

    [Header("Prefabs")]
    [SerializeField]
    private GameObject playerEffectIconPrefab;

    [Header("Tweens")]
    [SerializeField]
    private Ease hideEase;
    [SerializeField]
    private Ease showEase;

    [SerializeField]
    private float hideTime = 0.25f;

    [SerializeField]
    private float showTime = 0.25f;


    private Transform trans;
    private CanvasGroup canvasGroup;

    #endregion

    #region Start Update

    private void Start()
    {
        trans = transform;
        canvasGroup = GetComponent<CanvasGroup>();
    }

    private void Update()
    {

    }

    #endregion

    #region Player Effect
    /// <summary>
    /// A fill value of -1 means leave the fill unchanged. The fill is applied only to an icon that
    /// already exists, not to a newly created one.
    /// </summary>
    public void AddPlayerEffectIcon(PlayerEffectIconType _iconType, float _fillValue = -1)
    {
        bool alrExists = false;
        for (int i = 0; i < playerEffectIcons.Count; i++)
        {
            if (_iconType == playerEffectIcons[i].GetPlayerEffectIconType())
            {
                alrExists = true;
                if (!playerEffectIcons[i].gameObject.activeSelf)
                {
                    playerEffectIcons[i].gameObject.SetActive(true);
                }
                if (_fillValue != -1)
                {
                    playerEffectIcons[i].SetFill(_fillValue);
                }
                // Stops at the first match, which keeps one icon per type.
                break;
            }
        }

        if (!alrExists)
        {
            GameObject newIcon = Instantiate(playerEffectIconPrefab, trans);
            PlayerEffectUIIconController newIconController = newIcon.GetComponent<PlayerEffectUIIconController>();
            newIconController.SetPlayerEffectIconType(_iconType);
            playerEffectIcons.Add(newIconController);
        }
    }

    /// <summary>
    /// Loops without stopping early, so every icon of the type is deactivated. Icons stay in the
    /// list for reuse.
    /// </summary>
    public void RemovePlayerEffectIcon(PlayerEffectIconType _iconType)
    {
        for (int i = 0; i < playerEffectIcons.Count; i++)
        {
            if (_iconType == playerEffectIcons[i].GetPlayerEffectIconType())
            {
                if (playerEffectIcons[i].gameObject.activeSelf)
                {
                    playerEffectIcons[i].gameObject.SetActive(false);
                }
            }
        }
    }
    #endregion

    #region Show/Hide

    public void Show()
    {
        // Killing running tweens first stops an unfinished Hide fade from competing with this one.
        canvasGroup.DOKill();
        canvasGroup.alpha = 0;
        canvasGroup.DOFade(1, showTime).SetEase(showEase);
    }

    public void Hide()
    {
        canvasGroup.DOKill();
        // Starting from full alpha means Hide always plays a full fade, even if the group was
        // partly faded.
        canvasGroup.alpha = 1;
        canvasGroup.DOFade(0, hideTime).SetEase(hideEase);
    }

    #endregion
}
