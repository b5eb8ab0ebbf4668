/*
 * Hub NPC that flags when any character has reached a punch card item that is still locked. At
 * start it hides itself in demo or showcase builds; otherwise it runs the check once and sets its
 * sprite and exclamation mark to match. Pressing interact while the punch card screen is closed
 * and the game is unpaused opens that screen for the pressing player.
 */
using UnityEngine;

public class PunchcardNPCController : InteractableBase
{
    [Header("Sprites")]
    [SerializeField] Sprite sprEmpty = null;
    [SerializeField] Sprite sprMessage = null;
    [SerializeField] SpriteRenderer srExclamationPoint = null;

    protected override void Awake()
    {
        base.Awake();
    }

    void Start()
    {
        // Disable for demo.
        if (Singleton<MainManager>.Instance.GetDemoOrShowcase())
        {
            // Returning here skips the message check for the hidden object.
            gameObject.SetActive(false);
            return;
        }

        bool cardUnlocked = CheckForMessage();
        // The check runs once at start; afterwards the mark changes only if something calls the
        // public SetMessage.
        SetMessage(cardUnlocked);
    }

    // Update is called once per frame.
    protected override void Update()
    {
        base.Update();
    }

    bool CheckForMessage()
    {
        // Iterate over each character.
        for (int i = 0; i < Singleton<ContentManager>.Instance.GetPunchCardCount(); i++)
        {
            PunchCardContentObject getCard = Singleton<ContentManager>.Instance.GetPunchCardContent(i);

            // Pairs card i with character i by index, so both lists are read in the same order.
            CharacterType getCharacterType = Singleton<ContentManager>.Instance.GetCharacter(i).Character;

            // Level L reaches the first L + 1 items, capped by the card's length. For example, a
            // level 2 character with a five-item card checks items 0, 1 and 2.
            int getCharacterLevel = Singleton<StatsManager>.Instance.GetCharacterLevel(getCharacterType);

            // Iterate over their punch card items.
            for (int j = 0; j < Mathf.Min(getCharacterLevel + 1, getCard.PunchCardItems.Count); j++)
            {
                ContentObject content = getCard.PunchCardItems[j];

                // Check if there is anything that has not been unlocked yet.
                if (content != null)
                {
                    // Empty slots are skipped. The first reached item that is not unlocked in its
                    // category ends the search with true.
                    if (!Singleton<ContentManager>.Instance.GetCategoryUnlocked(content))
                    {
                        // We've found something not unlocked, return true.
                        return true;
                    }
                }
            }
        }

        return false;
    }

    public void SetMessage(bool _on)
    {
        sr.sprite = _on ? sprMessage : sprEmpty;
        srExclamationPoint.enabled = _on;
    }

    public override void PressInteract(PlayerBase _playerBase)
    {
        base.PressInteract(_playerBase);

        bool paused = Singleton<PauseManager>.Instance.Paused;

        // If the Punchcard menu isn't already open.
        if (!HubManager.Instance.GetPunchCardScreenEnabled() && !paused)
        {
            Singleton<InputHandlerManager>.Instance.SetMenuPlayerInControl(_playerBase.GetLocalIndex());
            HubManager.Instance.TogglePunchcardScreen(true, _playerBase.GetPlayerIndex());
        }
    }
}
