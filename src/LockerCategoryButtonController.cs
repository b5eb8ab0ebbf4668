/*
 * Drives one locker-menu button tied to a single content category. Each frame it recolors itself
 * when its category is the active one or it is highlighted, refreshes its equipped-item icon for
 * the player driving the menu while the loadout screen is open, and shows the weekly flag for the
 * characters and weapons categories. Pointer enter and exit set the highlight in keyboard/mouse
 * mode; otherwise Update polls the event system's selected object. Highlight and ChangeCategory
 * start DOTween scale and rotation tweens, and ResetTween shrinks the button back once it is
 * neither equipped nor highlighted.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using DG.Tweening;

public class LockerCategoryButtonController : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    [Header( "Values" )]
    [SerializeField] ContentCategoryType loadoutCategory;
    /// <summary>
    /// Scale for a highlighted button that is not equipped; ChangeCategory also snaps to it before
    /// growing to equipScale.
    /// </summary>
    [SerializeField] float highlightScale = 1.2f;
    [SerializeField] float equipScale = 1.3f;

    [Header( "References" )]
    [SerializeField] Image equippedIcon;
    [SerializeField] Image categoryIcon;
    [SerializeField] Image backingImage;
    [SerializeField] Image weeklyFlagImage;

    [Header( "Colors" )]
    [SerializeField] Color equippedBackingColor = Color.white;
    [SerializeField] Color equippedIconColor = Color.white;
    [SerializeField] Color notSelectedBackingColor = Color.white;
    [SerializeField] Color notSelectedIconColor = Color.white;

    [Header( "Tweening" )]
    [SerializeField] Ease highlightGrowEase;
    [SerializeField] Ease equipGrowEase;
    [SerializeField] Ease shrinkEase;
    [SerializeField] float highlightGrowTime = 0.25f;
    [SerializeField] float equipGrowTime = 0.25f;
    [SerializeField] float shrinkTime = 0.25f;

    [Header( "Audio" )]
    [SerializeField] FMODAudio audioHighlight;

    /// <summary>
    /// In controller mode this is written directly by ControllerHighlightLogic, which compares it
    /// with the previous frame's value.
    /// </summary>
    bool highlighted;
    bool equipped;

    Transform trans;

    void Awake()
    {
        trans = transform;
    }

    void Update()
    {
        // Recomputed every frame from the loadout menu controller, so the button follows category
        // changes made by any caller.
        equipped = CheckIfEquipped();

        // color
        if ( equipped || highlighted )
        {
            backingImage.color = equippedBackingColor;
            categoryIcon.color = equippedIconColor;
        }
        else
        {
            backingImage.color = notSelectedBackingColor;
            categoryIcon.color = notSelectedIconColor;
        }

        // update icon image if editing loadout
        if ( Singleton < MainManager > .Instance.GetLoadoutScreenEnabled() )
        {
            int menuPlayerIndex = Singleton < InputHandlerManager > .Instance.GetMenuPlayerInControl();

            RefreshIcon( menuPlayerIndex );
        }

        // reset shrink tween
        if ( !equipped && !highlighted && trans.localEulerAngles.z != 0 )
        {
            ResetTween();
        }

        // weekly flag
        weeklyFlagImage.enabled = Singleton < OptionsManager > .Instance.GetWeeklyActive() &&
            ( loadoutCategory == ContentCategoryType.Characters || loadoutCategory == ContentCategoryType.Weapons );

        ControllerHighlightLogic();
    }

    public void ChangeCategory( bool _override )
    {
        // equip category
        Singleton < MainManager > .Instance.GetLoadoutMenuController().ChangeLoadoutCategory( loadoutCategory,
            _override );

        // reset tween
        trans.DOKill();
        // Snapping to the highlight scale first makes the equip grow start from a fixed point,
        // e.g. 1.2 to 1.3, whatever the scale was.
        trans.localScale = Vector3.one * highlightScale;

        // tween
        trans.DOScale( equipScale, equipGrowTime ).SetEase( equipGrowEase );
        // Each equip gives a random tilt between -10 and 10 degrees, which the Update check later
        // tweens back to zero.
        trans.DOLocalRotate( new Vector3( 0, 0, Random.Range( -10f, 10f ) ), equipGrowTime ).SetEase( equipGrowEase );
    }

    void RefreshIcon( int _localIndex )
    {
        // get current character
        CharacterContentObject currentCharacter = Singleton < ContentManager > .Instance.GetCurrentCharacter( _localIndex );

        // refresh icon
        switch ( loadoutCategory )
        {
            case ContentCategoryType.Characters:
                {
                    // The characters category shows the character's first skin icon, not the
                    // equipped skin.
                    equippedIcon.sprite = currentCharacter.Skins[0].GetIcon( ContentIconType.Default );
                    break;
                }
            case ContentCategoryType.Weapons:
                {
                    equippedIcon.sprite = Singleton < ContentManager > .Instance.GetCurrentWeapon( _localIndex ).GetIcon( ContentIconType.Default );
                    break;
                }
            case ContentCategoryType.Skins:
                {
                    // Looks up the skin this player has equipped for the current character, using
                    // the character's order as the key.
                    equippedIcon.sprite = currentCharacter.Skins[Singleton < ContentManager > .Instance.GetSkinIndexEquippedForCharacter( _localIndex, currentCharacter.CharacterOrder )].GetIcon( ContentIconType.Default );
                    break;
                }
            case ContentCategoryType.Hammers:
                {
                    equippedIcon.sprite = Singleton < ContentManager > .Instance.GetHammer( Singleton < MainManager > .Instance.GetHammerIndex( _localIndex ) ).GetIcon( ContentIconType.Default );
                    break;
                }
            case ContentCategoryType.Emotes:
                {
                    // Only emote slot 0 is shown.
                    equippedIcon.sprite = Singleton < ContentManager > .Instance.GetEmote( Singleton < MainManager > .Instance.GetEmoteIndex( _localIndex, 0 ) ).GetIcon( ContentIconType.Default );
                    break;
                }
            case ContentCategoryType.Banners:
                {
                    equippedIcon.sprite = Singleton < ContentManager > .Instance.GetBanner( Singleton < MainManager > .Instance.GetBannerIndex( _localIndex ) ).GetIcon( ContentIconType.Default );
                }
                break;
        }
    }

    void ResetTween()
    {
        // An equipped button keeps its equip pose; the shrink runs only after its category is no
        // longer active.
        if ( !equipped )
        {
            trans.DOKill();
            trans.DOScale( 1, shrinkTime ).SetEase( shrinkEase );
            trans.DOLocalRotate( Vector3.zero, shrinkTime ).SetEase( shrinkEase );
        }
    }

    bool CheckIfEquipped()
    {
        return Singleton < MainManager > .Instance.GetLoadoutMenuController().GetContentCatergory() == loadoutCategory;
    }

    void Highlight( bool _highlight )
    {
        if ( _highlight )
        {
            // play audio
            if ( !highlighted )
            {
                audioHighlight.StopInstance();
                audioHighlight.PlayInstance( false );
            }

            highlighted = true;

            // An equipped button is already at the larger equip scale, so the highlight grow is
            // skipped so it does not shrink it.
            if ( !equipped )
            {
                // reset tween
                trans.DOKill();

                // tween
                trans.DOScale( highlightScale, highlightGrowTime ).SetEase( highlightGrowEase );
            }
        }
        else
        {
            highlighted = false;
            ResetTween();
        }
    }

    void ControllerHighlightLogic()
    {
        // controller
        if ( !Singleton < InputHandlerManager > .Instance.GetKeyboardOrMouseActiveMenu() )
        {
            bool tempHighlighted = highlighted;

            // get if highlighted
            highlighted = Singleton < MainManager > .Instance.GetEventSystem().currentSelectedGameObject == gameObject;

            // apply highlight
            if ( tempHighlighted != highlighted )
            {
                Highlight( highlighted );
            }
        }
    }

    public void OnPointerEnter( PointerEventData eventData )
    {
        // Pointer events are ignored in controller mode, so a resting mouse cannot override the
        // controller's selection.
        if ( Singleton < InputHandlerManager > .Instance.GetKeyboardOrMouseActiveMenu() )
        {
            Highlight( true );
        }
    }

    public void OnPointerExit( PointerEventData eventData )
    {
        if ( Singleton < InputHandlerManager > .Instance.GetKeyboardOrMouseActiveMenu() )
        {
            Highlight( false );
        }
    }
}
