/*
 * Base for menus that open and close with a short delayed transition. DelayToggleMenu starts
 * coroutines that, after FADE_TIME, switch the blur, the screen fade and the CanvasGroup, and
 * record the in-menu state in MainManager and in menuOn. When closing, it can also deactivate the
 * GameObject shortly after the fade.
 */
using System.Collections;
using UnityEngine;

public class MenuBase : MonoBehaviour
{
	public const float FADE_TIME = 0.05f;

	public const float DISABLE_TIME = 0.06f;

	protected const float UNLOCK_WAIT_TIME = 0.1f;

	private bool menuOn;

	public void DelayToggleMenu(bool _on, CanvasGroup _cg, GameObject _firstSelectedButton = null, bool _disableObject = false)
	{
		// The menu state flips only after FADE_TIME, so GetMenuOn still returns the old value for
		// the first 0.05 s of a toggle.
		StartCoroutine(DelaySetMenuOn(_on, FADE_TIME));
		if (!_on)
		{
			StartCoroutine(Singleton<UIEffectManager>.Instance.DelayToggleBlur(FADE_TIME, UIEffectActivate.Off, 10f));
			StartCoroutine(Singleton<UIEffectManager>.Instance.DelayToggleFade(FADE_TIME, UIEffectActivate.Off));
			StartCoroutine(CoolFunctions.DelayFullDisplayCanvasGroup(FADE_TIME, _cg, false, true));
			if (_disableObject)
			{
				// DISABLE_TIME (0.06) is longer than FADE_TIME (0.05), so the close steps queued
				// for FADE_TIME can run before deactivation stops the coroutines on this
				// behaviour.
				StartCoroutine(DisableGameObject(DISABLE_TIME));
			}
		}
		else
		{
			StartCoroutine(Singleton<UIEffectManager>.Instance.DelayToggleBlur(FADE_TIME, UIEffectActivate.On, 10f));
			StartCoroutine(Singleton<UIEffectManager>.Instance.DelayToggleFade(FADE_TIME, UIEffectActivate.On));
			StartCoroutine(CoolFunctions.DelayDisplayCanvasGroup(FADE_TIME, _cg, true, true));
			// The first selected button is set at once, unlike the delayed visuals.
			Singleton<MainManager>.Instance.SetEventSystemButton(_firstSelectedButton, false);
		}
	}

	protected IEnumerator DelaySetMenuOn(bool _on, float _time)
	{
		yield return CoolFunctions.GetWait(_time);
		Singleton<MainManager>.Instance.SetInMenu(_on);
		SetMenuOn(_on);
	}

	protected IEnumerator DisableGameObject(float _time)
	{
		yield return CoolFunctions.GetWait(_time);
		base.gameObject.SetActive(value: false);
	}

	/// <summary>
	/// Empty in the base; derived menus override it to choose their own starting selection.
	/// </summary>
	public virtual void SetFirstSelectedButtonToEvent(bool _override = false)
	{
	}

	public bool GetMenuOn()
	{
		return menuOn;
	}

	public void SetMenuOn(bool _on)
	{
		menuOn = _on;
	}
}
