/*
 * Drives a player-effect status icon made of four layered Images: outline, backing, fill and icon.
 * SetPlayerEffectIconType stores the effect kind and pulls the sprite and colours from the
 * ContentManager and OptionsManager singletons, so both must exist before it runs. Progress is
 * drawn through the backing Image's fillAmount; the fill Image only has its colour changed. The
 * transform cached in Start is read through GetTransform, which falls back to the live transform
 * before Start, so SetLocalScale works right after instantiation.
 */
using UnityEngine;
using UnityEngine.UI;

public class PlayerEffectUIIconController : MonoBehaviour
{
    [Header("References")]
    [SerializeField] private PlayerEffectIconType iconType;
    [SerializeField] private Image outlineSprite;
    [SerializeField] private Image backingSprite;
    [SerializeField] private Image fillSprite;
    [SerializeField] private Image iconSprite;
    /// <summary>
    /// Cached in Start; stays null until then, so read it only through GetTransform.
    /// </summary>
    private Transform trans;


    private void Start()
    {
        trans = transform;
    }

    private void Update()
    {
    }

    /// <summary>
    /// Returns the serialized value set in the inspector until SetPlayerEffectIconType overwrites
    /// it.
    /// </summary>
    public PlayerEffectIconType GetPlayerEffectIconType() => iconType;

    /// <summary>
    /// Covers calls made before Start, such as scaling an icon in the same frame it was
    /// instantiated, when trans is still null.
    /// </summary>
    public Transform GetTransform()
    {
        if (trans == null)
        {
            return transform;
        }
        return trans;
    }

    /// <summary>
    /// Unity clamps fillAmount to 0..1, so 1.5 shows as full, and it only has a visible effect when
    /// the backing Image type is Filled.
    /// </summary>
    public void SetFill(float _fill)
    {
        backingSprite.fillAmount = _fill;
    }


    /// <summary>
    /// Same result as SetFill(1f).
    /// </summary>
    public void SetFullFill()
    {
        backingSprite.fillAmount = 1f;
    }

    public void SetFillColor(Color _color)
    {
        fillSprite.color = _color;
    }

    public void SetOutlineColor(Color _color)
    {
        outlineSprite.color = _color;
    }

    public void SetIcon(Sprite _sprite)
    {
        iconSprite.sprite = _sprite;
    }

    /// <summary>
    /// Trinket cases take the trinket image and a rarity colour, while stat and status cases take
    /// both sprite and fill colour from one IconContentObject. Burn, Shock and Freeze use the
    /// Target ping colour for the outline; all other handled cases use Bottle.
    /// </summary>
    public void SetPlayerEffectIconType(PlayerEffectIconType _iconType)
    {
        iconType = _iconType;
        // Only the BuildRate, FireRate, Speed, Burn, Shock and Freeze cases assign this.
        IconContentObject ico = null;

        switch (_iconType)
        {
            case (PlayerEffectIconType.LoneBindle):
                SetIcon(Singleton<ContentManager>.Instance.GetTrinketImage(TrinketType.LoneBindle));
                SetFillColor(Singleton<OptionsManager>.Instance.GetRarityColor(RarityType.Epic));
                SetOutlineColor(Singleton<OptionsManager>.Instance.GetPingColor(PingPopupType.Bottle)); 
                break;
            case (PlayerEffectIconType.FamilyToolbox):
                SetIcon(Singleton<ContentManager>.Instance.GetTrinketImage(TrinketType.FamilyToolbox));
                SetFillColor(Singleton<OptionsManager>.Instance.GetRarityColor(RarityType.Common));
                SetOutlineColor(Singleton<OptionsManager>.Instance.GetPingColor(PingPopupType.Bottle));
                break;
            case (PlayerEffectIconType.BFFRing):
                SetIcon(Singleton<ContentManager>.Instance.GetTrinketImage(TrinketType.BFFRing));
                SetFillColor(Singleton<OptionsManager>.Instance.GetRarityColor(RarityType.Rare));
                SetOutlineColor(Singleton<OptionsManager>.Instance.GetPingColor(PingPopupType.Bottle));
                break;
            case (PlayerEffectIconType.WaterShoes):
                SetIcon(Singleton<ContentManager>.Instance.GetTrinketImage(TrinketType.WaterShoes));
                SetFillColor(Singleton<OptionsManager>.Instance.GetRarityColor(RarityType.Common));
                SetOutlineColor(Singleton<OptionsManager>.Instance.GetPingColor(PingPopupType.Bottle));
                break;
            case (PlayerEffectIconType.QuickDrawCola):
                SetIcon(Singleton<ContentManager>.Instance.GetTrinketImage(TrinketType.QuickdrawCola));
                SetFillColor(Singleton<OptionsManager>.Instance.GetRarityColor(RarityType.Common));
                SetOutlineColor(Singleton<OptionsManager>.Instance.GetPingColor(PingPopupType.Bottle));
                break;
            case (PlayerEffectIconType.HauntedLantern):
                SetIcon(Singleton<ContentManager>.Instance.GetTrinketImage(TrinketType.HauntedLantern));
                SetFillColor(Singleton<OptionsManager>.Instance.GetRarityColor(RarityType.Cursed));
                SetOutlineColor(Singleton<OptionsManager>.Instance.GetPingColor(PingPopupType.Bottle));
                break;
            case (PlayerEffectIconType.BuildRate):
                ico = Singleton<ContentManager>.Instance.GetIconBuild();
                SetIcon(ico.IconSprite);
                SetFillColor(ico.BackingColor);
                SetOutlineColor(Singleton<OptionsManager>.Instance.GetPingColor(PingPopupType.Bottle));
                break;
            case (PlayerEffectIconType.FireRate):
                ico = Singleton<ContentManager>.Instance.GetIconShoot();
                SetIcon(ico.IconSprite);
                SetFillColor(ico.BackingColor);
                SetOutlineColor(Singleton<OptionsManager>.Instance.GetPingColor(PingPopupType.Bottle));
                break;
            case (PlayerEffectIconType.Speed):
                ico = Singleton<ContentManager>.Instance.GetIconSpeed();
                SetIcon(ico.IconSprite);
                SetFillColor(ico.BackingColor);
                SetOutlineColor(Singleton<OptionsManager>.Instance.GetPingColor(PingPopupType.Bottle));
                break;
            case (PlayerEffectIconType.Burn):
                ico = Singleton<ContentManager>.Instance.GetIconBurn();
                SetIcon(ico.IconSprite);
                SetFillColor(ico.BackingColor);
                SetOutlineColor(Singleton<OptionsManager>.Instance.GetPingColor(PingPopupType.Target));
                break;
            case (PlayerEffectIconType.Shock):
                ico = Singleton<ContentManager>.Instance.GetIconShock();
                SetIcon(ico.IconSprite);
                SetFillColor(ico.BackingColor);
                SetOutlineColor(Singleton<OptionsManager>.Instance.GetPingColor(PingPopupType.Target));
                break;
            case (PlayerEffectIconType.Freeze):
                ico = Singleton<ContentManager>.Instance.GetIconFreeze();
                SetIcon(ico.IconSprite);
                SetFillColor(ico.BackingColor);
                SetOutlineColor(Singleton<OptionsManager>.Instance.GetPingColor(PingPopupType.Target));
                break;
            // Only iconType changes here, so the Images keep whatever sprite and colours an
            // earlier call gave them when the icon is reused.
            case (PlayerEffectIconType.HealOverTime):
                break;

        }
    }

    #region PUBLIC



    /// <summary>
    /// Goes through GetTransform so scaling also works before Start has cached the transform.
    /// </summary>
    public void SetLocalScale(Vector3 _scale)
    {
        GetTransform().localScale = _scale;
    }

    #endregion
}
