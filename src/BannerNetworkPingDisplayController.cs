/*
 * Shows a ping value as text and picks an icon sprite and text color from four bands. SetPing
 * stores the value, writes the number and then applies its band. ToggleDisplay shows or hides the
 * whole group through the shared canvas group helper.
 */
using Ceto;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class BannerNetworkPingDisplayController : MonoBehaviour
{
    //Constants
    private const int PING_LOW = 40;
    private const int PING_MEDIUM = 80;
    private const int PING_HIGH = 120;
    
	//References
    [Header("References")]
    [SerializeField] private CanvasGroup pingCanvasGroup;
    [SerializeField] private Image pingIcon;
    [SerializeField] private TMP_Text pingText;
    
    [Header("Sprites")]
    [SerializeField] private Sprite sprPingLow;
    [SerializeField] private Sprite sprPingMedium;
    [SerializeField] private Sprite sprPingHigh;
    [SerializeField] private Sprite sprPingCritical;
    
    [Header("Colors")] 
    [SerializeField] private Color lowColor = Color.white;
    [SerializeField] private Color mediumColor = Color.white;
    [SerializeField] private Color highColor = Color.white;
    [SerializeField] private Color criticalColor = Color.white;

    //Private variables
    private int ping;

    public void SetPing(int _ping)
    {
	    ping = _ping;
	    
	    pingText.text = ping.ToString();
	    
	    SetPingLevel(ping);
    }

    public void ToggleDisplay(bool _on)
    {
	    CoolFunctions.DisplayCanvasGroup(pingCanvasGroup, _on, false);
    }

    private void SetPingLevel(int _ping)
    {
	    // Each band includes its upper bound: 40 is low, 41 to 80 medium, 81 to 120 high, and 121
	    // or more critical. Zero and negative values fall into low.
	    if (_ping <= PING_LOW)
	    {
		    pingIcon.sprite = sprPingLow;
		    pingText.color = lowColor;
	    }
	    else if (_ping <= PING_MEDIUM)
	    {
		    pingIcon.sprite = sprPingMedium;
		    pingText.color = mediumColor;
	    }
	    else if (_ping <= PING_HIGH)
	    {
		    pingIcon.sprite = sprPingHigh;
		    pingText.color = highColor;
	    }
	    else
	    {
		    pingIcon.sprite = sprPingCritical;
		    pingText.color = criticalColor;
	    }
    }
}
