/*
 * Draws the event ship's anchor each frame. A displayed lift value eases toward the last value
 * received, and a sprite is chosen from the two values. Full lift shows the top sprite, and zero
 * or below shows the bottom sprite and asks the ship to shake. In between, the eased value picks
 * anchor frames above the ship's show threshold and repeating chain frames below it.
 */
using UnityEngine;

public class EventShipAnchorController : MonoBehaviour
{
    [Header("References")]
    [SerializeField] private SpriteRenderer sr = default;
    [SerializeField] private EventShipController eventShipController = default;
    [Header("Sprites")]
    [SerializeField] private Sprite topSprite = default;
    [SerializeField] private Sprite bottomSprite = default;
    [Header("Values")]
    [SerializeField] private float lerpSpeed = 0.5f;
    [SerializeField] private Sprite[] chainSprites = new Sprite[5];
    [SerializeField] private Sprite[] anchorSprites = new Sprite[16];
    private float anchorLiftValue = 0.0f;
    private float serverLiftValue = 0.0f;

    public void SetAnchorLiftValue(float _liftValue)
    {
        serverLiftValue = _liftValue;
    }
    void Update()
    {
        // A fixed factor of 0.5 per frame closes half the remaining gap each frame, so the easing
        // speed depends on frame rate.
        anchorLiftValue = Mathf.Lerp(anchorLiftValue, serverLiftValue, lerpSpeed);

        // The top and bottom checks use the received value, not the eased one, so the end sprites
        // appear at once.
        if (serverLiftValue >= eventShipController.GetAnchorFullLift())
        {
            sr.sprite = topSprite;
        }
        else if (serverLiftValue <= 0)
        {
            sr.sprite = bottomSprite;
            // Called on every frame the anchor stays at the bottom.
            eventShipController.AnchorBottomShake();
        }
        else if(anchorLiftValue > eventShipController.GetAnchorShowValue())//IF the anchor's value is bigger than the show value, then show anchor sprites, otherwise, display chain sprites
        {
            // Example: with a show value of 0.2 and a lift of 0.4, (0.2 × 25) gives frame 5. The
            // index is clamped at 15.
            sr.sprite = anchorSprites[Mathf.Min((int)((anchorLiftValue - eventShipController.GetAnchorShowValue()) * 25), anchorSprites.Length - 1)];
        }
        else
        {
            // Example: a lift of 0.1 gives 2.5, which truncates to 2, and 2 mod 5 gives frame 2.
            // The chain frames repeat every 0.2 of lift.
            sr.sprite = chainSprites[Mathf.Min((int)(anchorLiftValue * 25) % 5, chainSprites.Length - 1)];
        }
    }
}
