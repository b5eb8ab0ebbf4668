using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;

public class PlayerEffectSpriteIconHandler : MonoBehaviour
{
    [Header("References")]
    [SerializeField] private PlayerEffectSpriteIconController breathEffectIcon;

    [Header("Prefabs")]
    [SerializeField] private GameObject playerEffectIconPrefab;

    [Header("Tweens")]
    [SerializeField] private Ease hideEase;

    [SerializeField] private List<PlayerEffectSpriteIconController> playerEffectIcons = new();
    [SerializeField] private float hideTime = 0.25f;
    [SerializeField] private float offsetBetweenIcons = 2.5f;
    [SerializeField] private float fullIconSize = 0.65f;
    [Header("Values")]
    [SerializeField] private int fullIconCount = 0;

    // Local
    private int prevFullIconCount = -1;
    private bool breathSetup = false;
    private Transform trans;

    // Start is called before the first frame update
    void Start()
    {
        trans = transform;
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    /// <summary>
    /// Returns the breath icon controller if it exists, otherwise null
    /// </summary>
    public PlayerEffectSpriteIconController GetBreathIcon() { return breathEffectIcon; }

    /// <summary>
    /// Adds an effect icon to the player effect list and activates it along with setting the fill amount
    /// </summary>
    public void AddPlayerEffectIcon(PlayerEffectIconType _iconType, float _fillValue = -1)
    {
        // While the UI is hidden, icons are neither shown nor counted.
        if (!Singleton<OptionsManager>.Instance.GetDisplayUI())
        {
            return;
        }

        bool foundInList = false;

        for (int i = 0; i < playerEffectIcons.Count; i++)
        {
            if (_iconType == playerEffectIcons[i].GetPlayerEffectIconType())
            {
                foundInList = true;

                // Counted only when the icon goes from hidden to shown, so repeated adds of one
                // type keep fullIconCount equal to the number shown.
                if (!playerEffectIcons[i].gameObject.activeSelf)
                {
                    playerEffectIcons[i].gameObject.SetActive(true);
                    fullIconCount++;
                }

                // A fill of -1 means keep the current fill.
                if (_fillValue != -1)
                {
                    playerEffectIcons[i].SetFill(_fillValue);
                }

                break;
            }
        }

        if (!foundInList)
        {
            fullIconCount++;

            var newIcon = Instantiate(playerEffectIconPrefab, trans);
            var effectIcon = newIcon.GetComponent<PlayerEffectSpriteIconController>();
            effectIcon.SetPlayerEffectIconType(_iconType);
            playerEffectIcons.Add(effectIcon);
        }

        PlayerEffectIconReorganize();
    }

    /// <summary>
    /// Deactivates the given effect icon
    /// </summary>
    public void RemovePlayerEffectIcon(PlayerEffectIconType _iconType)
    {
        for (int i = 0; i < playerEffectIcons.Count; i++)
        {
            if (_iconType == playerEffectIcons[i].GetPlayerEffectIconType())
            {
                // This has no break, so every entry of this type is hidden, and each is counted
                // down only if it was shown.
                if (playerEffectIcons[i].gameObject.activeSelf)
                {
                    playerEffectIcons[i].gameObject.SetActive(false);
                    fullIconCount--;
                }
            }
        }
        PlayerEffectIconReorganize();
    }

    /// <summary>
    /// Organizes the player effect icons when a change is made
    /// </summary>
    public void PlayerEffectIconReorganize()
    {
        // Only a change in the visible count moves icons, so a fill-only update does not restart
        // tweens. prevFullIconCount starts at -1, so the first call always lays icons out.
        if (prevFullIconCount == fullIconCount)
        {
            return;
        }

        bool isChanged = false;
        int counter = 0;

        for (int i = 0; i < playerEffectIcons.Count; i++)
        {
            if (playerEffectIcons[i] != null)
            {
                if (playerEffectIcons[i].gameObject.activeSelf)
                {
                    counter++;

                    var effectTransform = playerEffectIcons[i].GetTransform();

                    // Kill existing tween
                    effectTransform.DOKill();

                    playerEffectIcons[i].SetLocalScale(Vector3.one * fullIconSize);
                    // Centres the row around x = 0. With offset 2.5 and three visible icons,
                    // counters 1, 2 and 3 give x = -2.5, 0 and 2.5.
                    effectTransform.DOLocalMoveX(offsetBetweenIcons * (counter - ((float)fullIconCount + 1) / 2), hideTime).SetEase(hideEase);

                    isChanged = true;
                }
            }
        }

        // With no visible icons the previous count is recorded as zero, so the next icon shown is
        // laid out.
        if (isChanged || fullIconCount == 0)
        {
            prevFullIconCount = fullIconCount;
        }
    }

    /// <summary>
    /// Sets up the breath icon, including color and sprite
    /// NOTE: This only needs to be called ONCE per player as it will be placed in the effect handler and correctly organized permanently
    /// </summary>
    public void SetupBreathIcon(CharacterType _character, Sprite _icon, Color _color)
    {
        if (!breathSetup)
        {
            breathEffectIcon.SetIcon(_icon);
            breathEffectIcon.SetFillColor(_color);

            // A Penguin's breath icon stays out of the list, so the layout never positions it.
            if (_character != CharacterType.Penguin)
            {
                playerEffectIcons.Add(breathEffectIcon);
            }

            breathSetup = true;
        }
    }

}
