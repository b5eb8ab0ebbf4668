/*
 * Displays one punch card slot as a raft with a rarity bottle, a reward icon, a connecting line
 * and a slot number. PunchCardMenuController sets each part after instantiating the raft, and the
 * empty Start and Update do nothing.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UnityEngine.Video;

public class PunchCardRaftController : MonoBehaviour
{
	[Header("References")]
    [SerializeField]
    private Image raftImage = null;

    [SerializeField]
    private Image bottleImage = null;

    [SerializeField]
    private Image unlockImage = null;

    [SerializeField]
    private Image lineImage = null;

    [SerializeField]
    private TMP_Text numberText = null;

    [Header("Colors")]
    [SerializeField]
    private Color lockedLineColor = Color.white;
    [SerializeField]
    private Color unlockedLineColor = Color.white;

    private void Start()
    {
    }

    private void Update()
    {
    }

    public void SetBottleImage(Sprite _image)
    {
        bottleImage.sprite = _image;
        // A null sprite disables the image instead of leaving it drawn.
        bottleImage.enabled = _image != null;
    }

    public void SetUnlockImage(Sprite _image, Color _color)
    {
        unlockImage.sprite = _image;
        unlockImage.color = _color;
        // The color is applied even when a null sprite hides the image.
        unlockImage.enabled = _image != null;
    }

    public void SetRaftImage(Sprite _image)
    {
        raftImage.sprite = _image;
    }

    public void SetNumberText(int _num)
    {
        numberText.text = _num.ToString();
    }

    public void ToggleLine(bool _on, bool _unlocked)
    {
        // The first flag controls visibility, and the second only picks between the two serialized
        // colors.
        lineImage.enabled = _on;
        if (_unlocked)
        {
            lineImage.color = unlockedLineColor;
        }
        else
        {
            lineImage.color = lockedLineColor;
        }
    }

    public void SetBlankReward()
    {
        // Clears both the reward icon and the bottle, leaving the raft sprite, line and number as
        // they were set elsewhere.
        SetUnlockImage(null, Color.white);
        SetBottleImage(null);
    }
}
