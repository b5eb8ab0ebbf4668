using System.Collections;
using Torrolin.Works;
using UnityEngine;

/// <summary>
/// Hub shopkeeper shown only once its NPC is unlocked; also base for the trinket shopkeeper.
/// </summary>
public class HubShopKeepController : InteractableBase
{
    [Header("Shopkeep")]
    [SerializeField] protected NPCContentObject npcContentObject = null;
    [SerializeField] protected NPCAnimatorController npcAnimator = null;
    [SerializeField] protected SpriteRenderer srShopStand = null;

    [Header("Sprites")]
    [SerializeField] protected Sprite openShopStandSprite = null;
    [SerializeField] protected Sprite closedShopStandSprite = null;

    protected override void Awake()
    {
        base.Awake();
        Setup();
    }

    protected override void Update()
    {
        base.Update();
    }

    /// <summary>
    /// Runs in Awake, so a locked shopkeeper deactivates itself before its first frame.
    /// </summary>
    protected virtual void Setup()
    {
        npcAnimator.SetNPCContent(npcContentObject);

        // Bool for if the shopkeep should be open.
        bool isOpen = npcContentObject.GetUnlocked();

        // Exception for demo and Showcase.
        if (Singleton<MainManager>.Instance.GetDemoOrShowcase())
        {
            // In demo or showcase builds the cosmetic shopkeeper is always closed and every other
            // shopkeeper always open, regardless of unlock state.
            if (GetComponent<CosmeticShopKeepController>() != null)
            {
                isOpen = false;
            } else
            {
                isOpen = true;
            }
        }

        if (srShopStand != null)
        {
            srShopStand.sprite = isOpen ? openShopStandSprite : closedShopStandSprite;
        }

        // If the shopkeep is locked, then disable self.
        if (!isOpen)
        {
            // Subclasses read activeSelf after base.Setup to tell whether the shop ended up open.
            gameObject.SetActive(false);
        } else
        {
            // If the rescue dialogue hasn't played.
            if (!Singleton<MainManager>.Instance.GetDemoOrShowcase() && !npcContentObject.GetHubRescueDialogueShown())
            {
                // Don't show to Showcase or Demo.
                // Delay reveal.
                StartCoroutine(RescueNPCCutscene());
            }
        }
    }

    /// <summary>
    /// Short delay so the cutscene is requested after scene startup rather than inside Awake.
    /// </summary>
    protected IEnumerator RescueNPCCutscene()
    {
        yield return CoolFunctions.GetWait(0.25f);

        Cutscene newCutscene = new Cutscene(CutsceneType.RescueNPC, npcContentObject, trans);

        Singleton<CutsceneManager>.Instance.CallRescueNPC(newCutscene);
    }

    public override void PressInteract(PlayerBase _playerBase)
    {
        // If the interactable button is pressed.
        base.PressInteract(_playerBase);

        // If the shop screen isn't already open.
        if (!HubManager.Instance.GetHubShopScreenEnabled() && !Singleton<PauseManager>.Instance.Paused)
        {
            // The pressing player gets menu control before the screen opens so its input drives
            // the shop.
            Singleton<InputHandlerManager>.Instance.SetMenuPlayerInControl(_playerBase.GetLocalIndex());

            HubManager.Instance.ToggleHubShopScreen(true, npcContentObject);

            // Special Showcase exception for trinkets.
            if (Singleton<MainManager>.Instance.GetDemoOrShowcase())
            {
                HubManager.Instance.GetHubShopMenuController().ToggleTrinketMenu();
            }
        }
    }
}
