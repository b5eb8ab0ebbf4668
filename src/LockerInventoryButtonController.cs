/*
 * A pooled tile in the loadout menu that shows one content entry and can equip it. Activate fills
 * in the icon for a category and index, where -1 stands for a random pick. Every frame, Update
 * refreshes the equipped border and the backing sprite and re-reads which local player controls
 * the menu. In controller mode the highlight follows the EventSystem selection; with keyboard or
 * mouse it follows pointer enter and exit. The tile returns itself to the pool whenever the
 * loadout menu changes category, but only while it is enabled and subscribed.
 */
using DG.Tweening;
using JamesFrowen.Spawning;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class LockerInventoryButtonController : MonoBehaviour, IPointerEnterHandler, IEventSystemHandler, IPointerExitHandler
{
	[Header("Values")]
	[SerializeField]
	private ContentCategoryType loadoutCategory;

	[SerializeField]
	private int contentIndex;

	[Header("References")]
	[SerializeField]
	private Image icon;

	[SerializeField]
	private Image bannerIcon;

	[SerializeField]
	private Image backing;

	[SerializeField]
	private Image equippedBorder;

	[Header("Sprites")]
	[SerializeField]
	private Sprite sprHighlighted;

	[SerializeField]
	private Sprite sprNotHighlighted;

	[SerializeField]
	private Sprite sprRandomIcon;

	[Header("Tweening")]
	[SerializeField]
	private Ease highlightGrowEase;

	[SerializeField]
	private Ease equipGrowEase;

	[SerializeField]
	private Ease shrinkEase;

	[SerializeField]
	private float highlightScale = 1.2f;

	[SerializeField]
	private float equipScale = 1.3f;

	[SerializeField]
	private float highlightGrowTime = 0.25f;

	[SerializeField]
	private float equipGrowTime = 0.25f;

	[SerializeField]
	private float shrinkTime = 0.25f;

	[Header("Audio")]
	[SerializeField]
	private FMODAudio audioHighlight;

	/// <summary>
	/// Holds the previous highlight state so the sound and the tweens fire only when the state
	/// changes, not on every frame or repeated event.
	/// </summary>
	private bool highlighted;

	/// <summary>
	/// Set from the menu player in control on every Update. Activate (for skins), EquipItem and
	/// CheckIfEquipped all use the last value read here.
	/// </summary>
	private int localIndex;

	private PrefabPoolBehaviour poolBehav;

	private Transform trans;

	private void Awake()
	{
		poolBehav = GetComponent<PrefabPoolBehaviour>();
		trans = base.transform;
	}

	private void Update()
	{
		equippedBorder.enabled = CheckIfEquipped();
		backing.sprite = (highlighted ? sprHighlighted : sprNotHighlighted);
		localIndex = Singleton<InputHandlerManager>.Instance.GetMenuPlayerInControl();
		ControllerHighlightLogic();
	}

	private void OnEnable()
	{
		// The handler is attached only while enabled and removed in OnDisable, so an inactive
		// pooled tile does not react to category changes.
		Singleton<MainManager>.Instance.GetLoadoutMenuController().OnChangeCategory += PoolSelf;
	}

	private void OnDisable()
	{
		Singleton<MainManager>.Instance.GetLoadoutMenuController().OnChangeCategory -= PoolSelf;
	}

	public void PoolSelf()
	{
		// Stops running tweens and restores the scale before unspawning, so a reused tile does not
		// start mid-animation at its enlarged size.
		trans.DOKill();
		trans.localScale = Vector3.one;
		poolBehav.Unspawn();
	}

	public void Activate(ContentCategoryType _loadoutCategory, int _index)
	{
		loadoutCategory = _loadoutCategory;
		contentIndex = _index;
		trans.DOKill();
		trans.localScale = Vector3.one;
		// Index -1 is the random entry: it shows the random sprite, hides the banner image and
		// skips the category lookup.
		if (_index == -1)
		{
			icon.sprite = sprRandomIcon;
			icon.enabled = true;
			bannerIcon.enabled = false;
			return;
		}
		switch (_loadoutCategory)
		{
		case ContentCategoryType.Characters:
			icon.sprite = Singleton<ContentManager>.Instance.GetCharacter(_index).Skins[0].Icon;
			break;
		case ContentCategoryType.Weapons:
			icon.sprite = Singleton<ContentManager>.Instance.GetWeapon(_index).GetIcon(ContentIconType.Default);
			break;
		case ContentCategoryType.Skins:
			// Skin indices are relative to the current character of localIndex, not to a global
			// list.
			icon.sprite = Singleton<ContentManager>.Instance.GetCurrentCharacter(localIndex).Skins[_index].Icon;
			break;
		case ContentCategoryType.Hammers:
			icon.sprite = Singleton<ContentManager>.Instance.GetHammer(_index).HammerUISprite;
			break;
		case ContentCategoryType.Emotes:
			icon.sprite = Singleton<ContentManager>.Instance.GetEmote(_index).EmoteSprite;
			break;
		case ContentCategoryType.Banners:
			// Banners draw into bannerIcon rather than icon. The two lines after the switch then
			// show exactly one of the two images.
			bannerIcon.sprite = Singleton<ContentManager>.Instance.GetBanner(_index).IconSprite;
			break;
		}
		bannerIcon.enabled = _loadoutCategory == ContentCategoryType.Banners;
		icon.enabled = _loadoutCategory != ContentCategoryType.Banners;
	}

	private void Highlight(bool _highlight)
	{
		if (_highlight)
		{
			// Reports this tile's index to the loadout menu; unhighlighting clears it back to -1.
			Singleton<MainManager>.Instance.GetLoadoutMenuController().SetContentHighlightIndex(contentIndex);
			// Plays the sound only on a change from not highlighted to highlighted, so repeated
			// enter calls do not replay it.
			if (!highlighted)
			{
				audioHighlight.StopInstance();
				audioHighlight.PlayInstance(false);
			}
			highlighted = true;
			trans.DOKill();
			trans.DOScale(highlightScale, highlightGrowTime).SetEase(highlightGrowEase);
		}
		else
		{
			highlighted = false;
			Singleton<MainManager>.Instance.GetLoadoutMenuController().SetContentHighlightIndex(-1);
			trans.DOKill();
			trans.DOScale(1f, shrinkTime).SetEase(shrinkEase);
			// Also undoes any tilt left by EquipItem's rotation tween.
			trans.DOLocalRotate(Vector3.zero, shrinkTime).SetEase(shrinkEase);
		}
	}

	private void ControllerHighlightLogic()
	{
		// In controller mode the highlight mirrors the EventSystem selection. Highlight runs only
		// on a change, so the tween and the sound are not restarted every frame.
		if (!Singleton<InputHandlerManager>.Instance.GetKeyboardOrMouseActiveMenu())
		{
			bool wasHighlighted = highlighted;
			highlighted = Singleton<MainManager>.Instance.GetEventSystem().currentSelectedGameObject == base.gameObject;
			if (wasHighlighted != highlighted)
			{
				Highlight(highlighted);
			}
		}
	}

	public void OnPointerEnter(PointerEventData eventData)
	{
		// Pointer events are ignored unless the menu is in keyboard or mouse mode, leaving the
		// controller selection as the only highlight source otherwise.
		if (Singleton<InputHandlerManager>.Instance.GetKeyboardOrMouseActiveMenu())
		{
			Highlight(_highlight: true);
		}
	}

	public void OnPointerExit(PointerEventData eventData)
	{
		if (Singleton<InputHandlerManager>.Instance.GetKeyboardOrMouseActiveMenu())
		{
			Highlight(_highlight: false);
		}
	}

	public void EquipItem()
	{
		// While the weekly mode is active, characters and weapons cannot be changed. The method
		// returns before any selection or tween.
		if (Singleton<OptionsManager>.Instance.GetWeeklyActive() && (loadoutCategory == ContentCategoryType.Characters || loadoutCategory == ContentCategoryType.Weapons))
		{
			return;
		}
		if (contentIndex == -1)
		{
			// For the random tile, the request is built from the category, index -1 and this
			// player's character index. The random index ContentManager returns is then equipped
			// in place of -1.
			ContentSelectValues contentSelectValues = new ContentSelectValues(loadoutCategory, -1, Singleton<MainManager>.Instance.GetCharacterIndex(localIndex));
			Singleton<MainManager>.Instance.GetLoadoutMenuController().SelectCategoryIndex(loadoutCategory, localIndex, Singleton<ContentManager>.Instance.GetRandomContent(contentSelectValues));
		}
		else
		{
			Singleton<MainManager>.Instance.GetLoadoutMenuController().SelectCategoryIndex(loadoutCategory, localIndex, contentIndex);
		}
		trans.DOKill();
		// Starts from the highlight scale, so the pop goes from highlightScale to equipScale (1.2
		// to 1.3 by default) and settles back at highlightScale, leaving the tile still looking
		// highlighted.
		trans.localScale = Vector3.one * highlightScale;
		trans.DOScale(equipScale, equipGrowTime).SetEase(equipGrowEase).OnComplete(delegate
		{
			trans.DOScale(highlightScale, shrinkTime).SetEase(shrinkEase);
		});
		// Tilts to a random z angle between -10 and 10 degrees, then rotates back to zero over
		// shrinkTime.
		trans.DOLocalRotate(new Vector3(0f, 0f, Random.Range(-10f, 10f)), equipGrowTime).SetEase(equipGrowEase).OnComplete(delegate
		{
			trans.DOLocalRotate(Vector3.zero, shrinkTime).SetEase(shrinkEase);
		});
	}

	/// <summary>
	/// The random tile (-1) is never shown as equipped. In weekly mode, characters match the weekly
	/// character's CharacterOrder, skins match the skin equipped for that weekly character, and
	/// weapons match the weekly weapon's WeaponOrder. Outside weekly mode, the tile compares
	/// against MainManager's stored index for localIndex. Emotes instead ask the loadout menu
	/// whether this index is equipped. Example: in weekly mode with CharacterOrder 3, the character
	/// tile with contentIndex 3 shows the border whatever the player picked before.
	/// </summary>
	private bool CheckIfEquipped()
	{
		bool weeklyActive = Singleton<OptionsManager>.Instance.GetWeeklyActive();
		switch (loadoutCategory)
		{
		case ContentCategoryType.Characters:
			if (contentIndex == -1)
			{
				return false;
			}
			if (weeklyActive)
			{
				if (Singleton<ContentManager>.Instance.GetWeeklyCharacter().CharacterOrder == contentIndex)
				{
					return true;
				}
			}
			else if (Singleton<MainManager>.Instance.GetCategoryIndex(loadoutCategory, localIndex) == contentIndex)
			{
				return true;
			}
			break;
		case ContentCategoryType.Skins:
		{
			if (contentIndex == -1)
			{
				return false;
			}
			if (weeklyActive)
			{
				if (Singleton<ContentManager>.Instance.GetSkinIndexEquippedForCharacter(localIndex, Singleton<ContentManager>.Instance.GetWeeklyCharacter().CharacterOrder) == contentIndex)
				{
					return true;
				}
			}
			else if (Singleton<MainManager>.Instance.GetCategoryIndex(loadoutCategory, localIndex) == contentIndex)
			{
				return true;
			}
			break;
		}
		case ContentCategoryType.Weapons:
			if (contentIndex == -1)
			{
				return false;
			}
			if (weeklyActive)
			{
				if (Singleton<ContentManager>.Instance.GetWeeklyWeapon().WeaponOrder == contentIndex)
				{
					return true;
				}
			}
			else if (Singleton<MainManager>.Instance.GetCategoryIndex(loadoutCategory, localIndex) == contentIndex)
			{
				return true;
			}
			break;
		case ContentCategoryType.Emotes:
			if (contentIndex == -1)
			{
				return false;
			}
			if (Singleton<MainManager>.Instance.GetLoadoutMenuController().GetEmoteEquipped(localIndex, contentIndex))
			{
				return true;
			}
			break;
		default:
			if (contentIndex == -1)
			{
				return false;
			}
			if (Singleton<MainManager>.Instance.GetCategoryIndex(loadoutCategory, localIndex) == contentIndex)
			{
				return true;
			}
			break;
		}
		return false;
	}
}
