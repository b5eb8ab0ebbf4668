/*
 * Pulses a white image between two alpha limits while the local single player is alive and low on
 * health, and clears it otherwise. Update caches the player's first game player reference and
 * picks ColorLogic or ResetColor each frame. Outside local single player, or with UI hidden, it
 * leaves the image as it is.
 */
using UnityEngine;
using UnityEngine.UI;

public class DyingOverlayController : MonoBehaviour
{
    [Header("Values")]

    [SerializeField] private float alpha = 0.5f; // Current alpha
    [SerializeField] private float speed = 0.75f; // Speed that alpha changes
    [SerializeField] private Vector2 minMaxAlpha = new Vector2(0.4f, 0.8f); // Min and max alpha range
    [SerializeField] private bool fading; // Toggles between fading out and in

    private Image im;

    private GamePlayer gamePlayerRef;
    
    void Start()
    {
        // Needs an Image on the same object.
        im = GetComponent<Image>();
    }

    void Update()
    {
        if (Singleton<MainManager>.Instance.CheckIfLocalSinglePlayer() && Singleton<OptionsManager>.Instance.GetDisplayUI())
        {
            if (gamePlayerRef == null && Singleton<MainManager>.Instance.GetLocalRoomPlayer() != null)
            {
                // Cached once found, so the lookup repeats only while no reference is held.
                gamePlayerRef = Singleton<MainManager>.Instance.GetLocalRoomPlayer().GetGamePlayerRef(0);
            }

            if (gamePlayerRef != null && gamePlayerRef.GetLivingState() == LivingState.Normal && !GameManager.Instance.GetGameOver())
            {
                // Low health means at most 1 when the maximum exceeds 1, e.g. 1 of 3, or at most
                // 0.5 when the maximum is 1 or less.
                if (gamePlayerRef.GetHealthMax() > 1 && gamePlayerRef.GetHealth() <= 1)
                {
                    ColorLogic();
                }
                else if (gamePlayerRef.GetHealthMax() <= 1 && gamePlayerRef.GetHealth() <= 0.5f)
                {
                    ColorLogic();
                }
                else
                {
                    ResetColor();
                }
            }
            else
            {
                ResetColor();
            }
        }
    }

    private void ColorLogic()
    {
        // Direction flips at the limits, giving a triangle wave; at speed 0.75 one sweep from 0.4
        // to 0.8 takes about 0.53 s.
        if (alpha <= minMaxAlpha.x)
        {
            fading = false;
        }
        else if (alpha >= minMaxAlpha.y)
        {
            fading = true;
        }

        if (fading)
        {
            alpha -= Time.unscaledDeltaTime * speed;
        }
        else
        {
            alpha += Time.unscaledDeltaTime * speed;
        }

        im.color = new Color(1f, 1f, 1f, alpha);
    }

    private void ResetColor()
    {
        im.color = Color.clear;
        // Starting below the minimum means the next pulse fades in from 0.2 before the regular
        // oscillation begins.
        alpha = 0.2f;
    }
}
