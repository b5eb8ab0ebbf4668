using UnityEngine;

/// <summary>
/// Status effect icon with a radial fill drawn by its own material instance.
/// </summary>
public class PlayerEffectSpriteIconController : MonoBehaviour
{
    [Header("References")]
    [SerializeField] private PlayerEffectIconType iconType = PlayerEffectIconType.Blank;
    [SerializeField] private SpriteRenderer outlineSprite = null;
    [SerializeField] private SpriteRenderer fillSprite = null;
    [SerializeField] private SpriteRenderer iconSprite = null;
    [SerializeField] private Shader radialFillShader = null;
    private Transform trans = null;
    private Material radialMat = null;

    private void Start()
    {
        trans = transform;
        // Own material instance so each icon's fill can differ from the others.
        radialMat = new Material(radialFillShader);
        fillSprite.material = radialMat;
        radialMat.SetFloat("_Angle", 90);
        SetFullFill();
    }

    private void Update()
    {
        
    }

    /// <summary>
    /// return enum
    /// </summary>
    /// <returns></returns>
    public PlayerEffectIconType GetPlayerEffectIconType() { return iconType; }

    /// <summary>
    /// return trans
    /// </summary>
    /// <returns></returns>
    public Transform GetTransform()
    {
        if(trans == null)
        {
            // Falls back to transform when called before Start.
            return base.transform;
        }

        return trans;
    }

    /// <summary>
    /// Return radial mat
    /// </summary>
    /// <returns></returns>
    public Material GetRadialMat()
    {
        if(radialMat == null)
        {
            // Created lazily because fill setters may run before Start.
            radialMat = new Material(radialFillShader);
        }

        return radialMat;
    }

    /// <summary>
    /// Set the effect's fill
    /// </summary>
    /// <param name="_percentage"></param>
    public void SetFill(float _percentage)
    {
        // Percentage runs from 0 to 1; 0.25 gives an arc of 270, 1 gives 0, a full fill.
        float arc = 360.0f - (_percentage * 360.0f);
        GetRadialMat().SetFloat("_Arc1", arc);
    }

    /// <summary>
    /// Make sure it's full
    /// </summary>
    public void SetFullFill()
    {
        GetRadialMat().SetFloat("_Arc1", 0);
        GetRadialMat().SetFloat("_Arc2", 0);
    }

    /// <summary>
    /// Set fill colour
    /// </summary>
    /// <param name="_color"></param>
    public void SetFillColor(Color _color)
    {
        fillSprite.color = _color;
    }

    /// <summary>
    /// Set the outline color
    /// </summary>
    /// <param name="_color"></param>
    public void SetOutlineColor(Color _color)
    {
        outlineSprite.color = _color;
    }

    /// <summary>
    /// Set the icon of the effect
    /// </summary>
    /// <param name="_sprite"></param>
    public void SetIcon(Sprite _sprite)
    {
        iconSprite.sprite = _sprite;
    }

    /// <summary>
    /// Set up the icon for certain effect
    /// </summary>
    /// <param name="_iconType"></param>
    public void SetPlayerEffectIconType(PlayerEffectIconType _iconType)
    {
        iconType = _iconType;

        //set the icon sprite based off of what it is
        if(_iconType == PlayerEffectIconType.HealOverTime)
        {
            // Only HealOverTime sets an icon and colour; other types keep what they had.
            SetIcon(Singleton<ContentManager>.Instance.GetIconHeart().IconSprite);
            SetFillColor(Singleton<ContentManager>.Instance.GetIconHeart().BackingColor);
        }
    }

    /// <summary>
    /// Set the local scale of the trans
    /// </summary>
    /// <param name="_scale"></param>
    public void SetLocalScale(Vector3 _scale)
    {
        GetTransform().localScale = _scale;
    }
}
