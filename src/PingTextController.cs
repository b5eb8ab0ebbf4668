// Class that handles the display of the text that shows the network ping

using UnityEngine;
using TMPro;
using Mirror;

public class PingTextController : MonoBehaviour
{
    private const string PING_TEXT = "Ping: ";

    // Stores the text cache
    private TMP_Text pingText = null;

    private void Awake()
    {
        // Store the component
        pingText = GetComponent<TMP_Text>();
    }

    // Note I'm using update with TMP text since
    // using the OnChangedEvent isn't very performant
    // and eats up a lot in profiling.
    private void Update()
    {
        if (CanShow())
        {
            // When not active the previous text stays rather than being cleared.
            if (NetworkClient.active)
            {
                // rtt is in seconds; example 0.0456 becomes "Ping: 45" after truncation to whole
                // milliseconds.
                pingText.text = PING_TEXT + ((int)(NetworkTime.rtt * 1000.0)).ToString();
            }
        }
        else
        {
            pingText.text = "";
        }
    }

    /// <summary>
    /// Gets whether this ping text can show
    /// </summary>
    /// <returns></returns>
    private bool CanShow()
    {
        // Shown only for an online client that is not the host, in a running unpaused game, with
        // the option enabled.
        return OptionsManager.Instance.GetShowNetworkPing() && MainManager.Instance.GetGameRoomStateIsGame() && !PauseManager.Instance.Paused && (GameManager.Instance == null || !GameManager.Instance.GetGameOver()) && MainManager.Instance.CheckIfOnlineMultiplayer() && !QueueManager.Instance.GetIsHost();
    }
}
