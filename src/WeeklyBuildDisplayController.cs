/*
 * Shows or hides the weekly build panel. When showing, it fills the panel with icons for the
 * weekly character, weapon and raft from ContentManager.
 */
using UnityEngine;
using UnityEngine.UI;

public class WeeklyBuildDisplayController : MonoBehaviour
{
    [Header("References")]
    [SerializeField]
    private CanvasGroup weeklyCanvasGroup = null;

    [SerializeField]
    private Image characterIcon = null;

    [SerializeField]
    private Image weaponIcon = null;

    [SerializeField]
    private Image raftIcon = null;

    private void Start()
    {
    }

    private void Update()
    {
    }

    public void Show(bool _on)
    {
        CoolFunctions.DisplayCanvasGroup(weeklyCanvasGroup, _on, true);
        if (_on)
        {
            // Icons are refreshed on every show. The character uses its first skin's default icon,
            // the weapon its white outline icon and the raft its default icon.
            characterIcon.sprite = ContentManager.Instance.GetWeeklyCharacter().Skins[0].GetIcon(ContentIconType.Default);
            weaponIcon.sprite = ContentManager.Instance.GetWeeklyWeapon().GetIcon(ContentIconType.WhiteOutline);
            raftIcon.sprite = ContentManager.Instance.GetWeeklyRaft().GetIcon(ContentIconType.Default);
        }
    }
}
