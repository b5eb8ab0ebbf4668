/*
 * Shows one of the two compass signs placed with a bird: it displays the biome it leads to, tints
 * its arrow in that biome's water color, and opens or fades a per-player info popup as players
 * come and go. Pressing interact passes the sign's choice to that player's popup.
 */
using UnityEngine;

public class CompassSignController : InteractableBase
{
    [SerializeField]
    private SpriteRenderer coloredArrow = null;
    [SerializeField]
    private BubbleDialogueController bubbleDialogue = null;

    [Header("References")]
    [SerializeField]
    private CompassChoiceState compassChoiceState = CompassChoiceState.Default;

    private CompassBirdController compassBirdRef = null;
    
    private BiomeType biomeType = BiomeType.PalmWaves;

    private InfoPopupType infoPopupType = InfoPopupType.Compass1;

    private void Start()
    {
        
    }
    protected override void Update()
    {
        base.Update();
    }
    public void SetupCompassSign(CompassBirdController _bird)
    {
        compassBirdRef = _bird;

        bubbleDialogue.Disappear();

        // Both signs read biome choice 1; the inspector value of compassChoiceState decides
        // whether this sign takes the default or alternate biome and which popup type it opens.
        if (compassChoiceState == CompassChoiceState.Default)
        {
            biomeType = GameManager.Instance.GetBiomeChoice(1).biomeDefault.Biome;
            coloredArrow.color = GameManager.Instance.GetBiomeChoice(1).biomeDefault.GetWaterColor();

            infoPopupType = InfoPopupType.Compass1;
        }
        else
        {
            biomeType = GameManager.Instance.GetBiomeChoice(1).biomeAlternate.Biome;
            coloredArrow.color = GameManager.Instance.GetBiomeChoice(1).biomeAlternate.GetWaterColor();

            infoPopupType = InfoPopupType.Compass2;
        }
    }

    public override void PlayerInsideRangeAction(PlayerBase _playerBase)
    {
        base.PlayerInsideRangeAction(_playerBase);
        //Indicate the biome so you know what you're choosing
        bubbleDialogue.ShowBiomeIcon(biomeType);
        
        // Popups are looked up by the player's local index, so each player in range gets their
        // own.
        GameManager.Instance.GetGameCanvas().GetInfoPopup(_playerBase.GetLocalIndex()).SetCompassPopupValues(biomeType, 1);
        GameManager.Instance.GetGameCanvas().GetInfoPopup(_playerBase.GetLocalIndex()).Show(infoPopupType);
    }

    public override void PlayerOutsideRangeAction(PlayerBase _playerBase)
    {
        base.PlayerOutsideRangeAction(_playerBase);

        // The icon is hidden only if playerInRange is false after the base handler runs, while the
        // leaving player's popup fades either way.
        if (!playerInRange)
        {
            //Remove the biome icon
            bubbleDialogue.Disappear();
        }

        GameManager.Instance.GetGameCanvas().GetInfoPopup(_playerBase.GetLocalIndex()).Fade(infoPopupType);
    }

    public override void PressInteract(PlayerBase _playerBase)
    {
        base.PressInteract(_playerBase);

        // Sends this sign's choice and the player's index to that player's popup, which
        // CompassBirdController.Setup linked to the bird.
        if (_playerBase != null)
        {
            GameManager.Instance.GetGameCanvas().GetInfoPopup(_playerBase.GetLocalIndex()).CompassChoice(compassChoiceState, _playerBase.GetPlayerIndex());
        }
    }
}
