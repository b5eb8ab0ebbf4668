/*
 * Debug panel for Mirror's LatencySimulation. Once debug mode is on and the network room manager
 * exists, Update links the component found on that manager and fills each label with its starting
 * values. Each public Adjust method takes true to raise a setting and false to lower it. It steps
 * the value by a fixed amount, clamps it to its range, and rewrites that one label. CanDoStuff
 * makes every adjustment do nothing until the component has been linked.
 */
using UnityEngine;
using TMPro;
using Mirror;
using Torrolin.Works;

public class LagBuddyController : MonoBehaviour
{
    #region Private Variables
    #region Constants
    private const string TERM_JITTER = "Jitter: ";
    private const string TERM_JITTER_SPEED = "Jitter Speed: ";
    private const string TERM_RELIABLE_LATENCY = "Reliable Latency: ";
    private const string TERM_UNRELIABLE_LOSS = "Packet Loss: ";
    private const string TERM_UNRELIABLE_LATENCY = "Unreliable Latency: ";
    private const string TERM_UNRELIABLE_SCRAMBLE = "Unreliable Scramble: ";
    private const float LOWEST_VALUE = 0f;
    private const float HIGHEST_VALUE = 100f;
    private const float LATENCY_HIGHEST_VALUE = 10000f;
    #endregion
    #region References
    [Header("Text References")]
    [SerializeField] TMP_Text jitterText = default;
    [SerializeField] private TMP_Text jitterSpeedText = default;
    [SerializeField] private TMP_Text reliableLatencyText = default;
    [SerializeField] private TMP_Text unreliableLossText = default;
    [SerializeField] private TMP_Text unreliableLatencyText = default;
    [SerializeField] private TMP_Text unreliableScrambleText = default;
    /// <summary>
    /// Stays null until a LatencySimulation is found on the room manager.
    /// </summary>
    private LatencySimulation latencySimulation = default;
    #endregion
    #endregion

    #region MonoBehaviour Functions
    private void Update()
    {
        // Retried every frame until a LatencySimulation is found; after that the null check stops
        // further linking.
        if(Singleton<ConfigManager>.Instance.GetDebug() == true && latencySimulation == null && SRBTNetworkRoomManager.Instance != null)
        {
            LinkLatencySimulation();
        }
    }
    #endregion

    #region Setter Functions
    private void LinkLatencySimulation()
    {
        if(SRBTNetworkRoomManager.Instance.GetComponent<LatencySimulation>() != null)
        {
            latencySimulation = SRBTNetworkRoomManager.Instance.GetComponent<LatencySimulation>();

            if(CanDoStuff())
            {
                // Fills every label once with the component's current values.
                jitterText.text = GetPercentValue(latencySimulation.jitter) ?? "";
                jitterSpeedText.text = GetRegularValue(latencySimulation.jitterSpeed).ToString() ?? "";
                reliableLatencyText.text = GetRegularValue(latencySimulation.reliableLatency).ToString() ?? "";
                unreliableLossText.text = GetPercentValue(latencySimulation.unreliableLoss) ?? "";
                unreliableLatencyText.text = GetRegularValue(latencySimulation.unreliableLatency).ToString() ?? "";
                unreliableScrambleText.text = GetPercentValue(latencySimulation.unreliableScramble) ?? "";
            }
        }
    }
    #endregion

    #region Adjustment Functions
    /// <summary>
    /// Raises jitter only while it is below 1 and lowers it only while it is above 0, in steps of
    /// 0.1. The floor clamp catches a step that dips below zero.
    /// </summary>
    public void AdjustLatencySpikeMultiplier(bool _right)
    {
        if(CanDoStuff() == true)
        {
            if (_right == true && latencySimulation.jitter < 1f)
            {
                latencySimulation.jitter += 0.1f;
            }
            else if (_right == false && latencySimulation.jitter > 0f)
            {
                latencySimulation.jitter -= 0.1f;
            }

            if (latencySimulation.jitter <= LOWEST_VALUE)
            {
                latencySimulation.jitter = LOWEST_VALUE;
            }

            jitterText.text = GetMultipliedPercentValue(latencySimulation.jitter) ?? "";
        }
    }

    /// <summary>
    /// Speed has no upper limit; it only steps by 0.1 and is floored at 0.
    /// </summary>
    public void AdjustLatencySpikeSpeedMultiplier(bool _right)
    {
        if (CanDoStuff() == true)
        {
            if (_right == true)
            {
                latencySimulation.jitterSpeed += 0.1f;
            }
            else if (_right == false && latencySimulation.jitterSpeed > 0f)
            {
                latencySimulation.jitterSpeed -= 0.1f;
            }

            if (latencySimulation.jitterSpeed <= LOWEST_VALUE)
            {
                latencySimulation.jitterSpeed = LOWEST_VALUE;
            }

            jitterSpeedText.text = GetRegularValue(latencySimulation.jitterSpeed).ToString() ?? "";
        }
    }

    /// <summary>
    /// Each press moves reliable latency by 100, clamped to
    /// the range 0 to 10000.
    /// </summary>
    public void AdjustReliableLatency(bool _right)
    {
        if (CanDoStuff() == true)
        {
            if (_right == true)
            {
                // Example: at 50, one decrease gives -50, which the floor clamp turns into 0.
                latencySimulation.reliableLatency += 100f;
            }
            else if (_right == false && latencySimulation.reliableLatency > 0f)
            {
                latencySimulation.reliableLatency -= 100f;
            }

            if (latencySimulation.reliableLatency <= LOWEST_VALUE)
            {
                latencySimulation.reliableLatency = LOWEST_VALUE;
            }

            if (latencySimulation.reliableLatency >= LATENCY_HIGHEST_VALUE)
            {
                latencySimulation.reliableLatency = LATENCY_HIGHEST_VALUE;
            }

            reliableLatencyText.text = GetRegularValue(latencySimulation.reliableLatency).ToString() ?? "";
        }
    }

    /// <summary>
    /// Loss steps by 10 and is kept between 0 and 100, shown with a percent sign.
    /// </summary>
    public void AdjustUnreliableLoss(bool _right)
    {
        if (CanDoStuff() == true)
        {
            if (_right == true)
            {
                latencySimulation.unreliableLoss += 10f;
            }
            else if (_right == false && latencySimulation.unreliableLoss > 0f)
            {
                latencySimulation.unreliableLoss -= 10f;
            }

            if (latencySimulation.unreliableLoss <= LOWEST_VALUE)
            {
                latencySimulation.unreliableLoss = LOWEST_VALUE;
            }

            if (latencySimulation.unreliableLoss >= HIGHEST_VALUE)
            {
                latencySimulation.unreliableLoss = HIGHEST_VALUE;
            }

            unreliableLossText.text = GetPercentValue(latencySimulation.unreliableLoss) ?? "";
        }
    }

    /// <summary>
    /// Uses the same step of 100 and the same 0 to 10000 limits as reliable latency, applied to the
    /// unreliable values.
    /// </summary>
    public void AdjustUnreliableLatency(bool _right)
    {
        if (CanDoStuff() == true)
        {
            if (_right == true)
            {
                latencySimulation.unreliableLatency += 100f;
            }
            else if (_right == false && latencySimulation.unreliableLatency > 0f)
            {
                latencySimulation.unreliableLatency -= 100f;
            }

            if (latencySimulation.unreliableLatency <= LOWEST_VALUE)
            {
                latencySimulation.unreliableLatency = LOWEST_VALUE;
            }

            if (latencySimulation.unreliableLatency >= LATENCY_HIGHEST_VALUE)
            {
                latencySimulation.unreliableLatency = LATENCY_HIGHEST_VALUE;
            }

            unreliableLatencyText.text = GetRegularValue(latencySimulation.unreliableLatency).ToString() ?? "";
        }
    }

    /// <summary>
    /// Scramble steps by 10 and is kept between 0 and 100.
    /// </summary>
    public void AdjustUnreliableScramble(bool _right)
    {
        if (CanDoStuff() == true)
        {
            if (_right == true)
            {
                latencySimulation.unreliableScramble += 10f;
            }
            else if (_right == false && latencySimulation.unreliableScramble > 0f)
            {
                latencySimulation.unreliableScramble -= 10f;
            }

            if (latencySimulation.unreliableScramble <= LOWEST_VALUE)
            {
                latencySimulation.unreliableScramble = LOWEST_VALUE;
            }

            if (latencySimulation.unreliableScramble >= HIGHEST_VALUE)
            {
                latencySimulation.unreliableScramble = HIGHEST_VALUE;
            }

            unreliableScrambleText.text = GetPercentValue(latencySimulation.unreliableScramble) ?? "";
        }
    }
    #endregion

    #region Getter Functions
    /// <summary>
    /// True once LatencySimulation has been linked; every Adjust method checks it first.
    /// </summary>
    public bool CanDoStuff()
    {
        bool _canDoLatencyStuff = false;

        if(latencySimulation != null)
        {
            _canDoLatencyStuff = true;
        }

        return _canDoLatencyStuff;
    }

    /// <summary>
    /// Appends a percent sign to the raw value without scaling it, so a jitter of 0.5 reads 0.5%.
    /// </summary>
    private string GetMultipliedPercentValue(float _amount)
    {
        string _newAmount = _amount.ToString();
        _newAmount += "%";
        return _newAmount;
    }

    private string GetPercentValue(float _amount)
    {
        string _newAmount = _amount.ToString();
        _newAmount += "%";
        return _newAmount;
    }

    /// <summary>
    /// Passed through CoolFunctions.ConvertToDecimalPlace1 before display.
    /// </summary>
    private float GetRegularValue(float _amount)
    {
        return CoolFunctions.ConvertToDecimalPlace1(_amount);
    }
    #endregion
}
