/*
 * One row of the options UI. It can show a header, a value or number text, a colour or picture, a
 * toggle or a slider for a single OptionType. Slider moves are written to OptionsManager through a
 * listener added in Start. The toggle's look is read back from OptionsManager every frame. Rows on
 * the options screen refresh only while that screen is master-enabled; other rows always refresh.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class OptionButtonController : MonoBehaviour
{
	[Header("Values")]
	[SerializeField]
	private OptionType optionType;

	[SerializeField]
	private OptionButtonType optionButtonType;

	[SerializeField]
	private bool optionScreenOption = true;

	[Header("References")]
	[SerializeField]
	private TMP_Text headerText;

	[SerializeField]
	private TMP_Text valueText;

	[SerializeField]
	private TMP_Text numberText;

	[SerializeField]
	private Image colorImage;

	[SerializeField]
	private Image pictureImage;

	[Header("Toggle")]
	[SerializeField]
	private Image pillImage;

	[SerializeField]
	private RectTransform toggleTrans;

	[SerializeField]
	private Color colorGrey = Color.grey;

	[SerializeField]
	private Color colorGreen = Color.green;

	[SerializeField]
	private float toggleDistance = 48f;

	[Header("Slider")]
	[SerializeField]
	private Slider slider;

	private OptionsScreenController optionsScreenRef;

	private void Start()
	{
		optionsScreenRef = Singleton<MainManager>.Instance.GetOptionsScreen();
		if (optionButtonType == OptionButtonType.Slider)
		{
			// The listener reads the optionType field when it fires, so a later SetOptionType also
			// redirects where slider values are stored.
			slider.onValueChanged.AddListener(delegate(float v)
			{
				Singleton<OptionsManager>.Instance.SetSliderValue(optionType, v);
				valueText.text = CoolFunctions.GetPercentText(v);
			});
		}
	}

	private void Update()
	{
		// Equivalent to: rows not on the options screen always refresh, while options-screen rows
		// need the screen found in Start and master-enabled.
		if ((optionsScreenRef != null && optionsScreenRef.GetMasterEnabled() && optionScreenOption) || !optionScreenOption)
		{
			ToggleLogic();
			SliderLogic();
		}
	}

	public void SetHeaderText(string _text)
	{
		headerText.text = _text;
	}

	public void SetNumberText(string _text)
	{
		if (numberText != null)
		{
			numberText.text = _text;
		}
	}

	public void SetValueText(string _text)
	{
		if (valueText != null)
		{
			valueText.text = _text;
		}
	}

	public void SetValueText(float _value)
	{
		if (valueText != null)
		{
			valueText.text = CoolFunctions.GetPercentText(_value);
		}
		if (slider != null)
		{
			// Setting the slider without notify keeps a value loaded from code from firing the
			// listener and writing it back to OptionsManager.
			slider.SetValueWithoutNotify(_value);
		}
	}

	public void SetValueSprite(Sprite _sprite)
	{
		if (pictureImage != null)
		{
			pictureImage.sprite = _sprite;
		}
	}

	public void SetColorImage(Color _color)
	{
		// Unlike the number, value and picture setters, this one and SetHeaderText have no null
		// check, so they need their references assigned.
		colorImage.color = _color;
	}

	public void SetOptionType(OptionType _optionType)
	{
		optionType = _optionType;
	}

	private void ToggleLogic()
	{
		if (optionButtonType == OptionButtonType.Toggle)
		{
			if (Singleton<OptionsManager>.Instance.GetToggleValue(optionType))
			{
				pillImage.color = colorGreen;
				// On shows a green pill with the knob at +toggleDistance (48 by default); off
				// shows a grey pill with the knob at -48.
				toggleTrans.localPosition = new Vector3(toggleDistance, 0f, 0f);
			}
			else
			{
				pillImage.color = colorGrey;
				toggleTrans.localPosition = new Vector3(0f - toggleDistance, 0f, 0f);
			}
		}
	}

	private void SliderLogic()
	{
	}
}
