/*
 * Steps a numeric value between minValue and maxValue with back and forward buttons, and shows it
 * as an integer, a float or a localized text option. Press and release hooks record a button state
 * that Update consumes. In hold mode, steps repeat every increaseTimeStep and grow with hold time;
 * otherwise each release gives one step. UpdateValues redraws the text and button colours only
 * when the value changed, and pushes linked upper or lower selectors so the pair stays ordered.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace PrivoTro.DragonFire
{
	public class RangeSelector : MonoBehaviour
	{
		[Header("Options")]
		public bool canHoldDown;
		public float defaultIncease;
		public float increaseTimeStep;
		public float valueMultiplyer;
		public float valueMultiplyTimeStep;
		public float valueMultiplyerMax;
		private float lastValueIncreaseTimeStamp;
		[SerializeField]
		private float cuttentMultiplyer;

		public enum SelectorType
		{
			Integer,
			Float,
			String
		}
		[Space(2), Header("Values")]
		public SelectorType type;
		public float defaultValue;
		public float minValue;
		public float maxValue;
		public List<string> textOptions;
		public int showDecimals;
		private bool selectedSet;
		private float _selectedValue;
		/// <summary>
		/// Every write clamps to [minValue, maxValue] and marks the value as set, so Start keeps a
		/// value assigned earlier (for example by a linked selector) instead of applying
		/// defaultValue.
		/// </summary>
		public float selectedValue
		{
			get { return _selectedValue; }
			set 
			{
				selectedSet = true;
				_selectedValue = Mathf.Clamp(value, minValue, maxValue);
			}
		}

		public DragonFireText textEntry;
		public Image backButton;
		public Image forwardButton;
		public Color validColor;
		public Color invalidColor;
		public RangeSelector linkedUpperSelector;
		public RangeSelector linkedLowerSelector;

		/// <summary>
		/// Starts at float.MaxValue so the first UpdateValues always renders the text and the
		/// button colours.
		/// </summary>
		private float selectedValueOld = float.MaxValue;
		enum ButtonPressType
		{
			none,
			forwardPressed,
			forwardPressReleased,
			backwardsPressed,
			backwardsPressReleased
		}
		private ButtonPressType buttonPressType;
		float buttonPressStarted;

		void Start()
		{
			if (!selectedSet)
			{
				selectedValue = defaultValue;
			}
		}

		void Update()
		{
			if (canHoldDown)
			{
				if (buttonPressType == ButtonPressType.forwardPressed || 
					buttonPressType == ButtonPressType.backwardsPressed)
				{
					// Release resets the timestamp to 0, so a new hold's first step fires on its
					// first Update once realtimeSinceStartup exceeds increaseTimeStep.
					if (Time.realtimeSinceStartup >= (lastValueIncreaseTimeStamp + increaseTimeStep))
					{
						lastValueIncreaseTimeStamp = Time.realtimeSinceStartup;
						// The multiplier grows in whole valueMultiplyTimeStep units of hold time,
						// clamped to [1, valueMultiplyerMax]. With valueMultiplyer 2, a step of 1
						// s and a 2.5 s hold, 2 * 2 = 4, so each tick moves by 4 * defaultIncease;
						// in the first second the product is 0 and clamps to 1.
						cuttentMultiplyer = valueMultiplyer * (int)((Time.realtimeSinceStartup - buttonPressStarted) / valueMultiplyTimeStep);
						cuttentMultiplyer = Mathf.Clamp(cuttentMultiplyer, 1, valueMultiplyerMax);
						float valueIncrease = defaultIncease * cuttentMultiplyer;
						selectedValue += (buttonPressType == ButtonPressType.forwardPressed ? valueIncrease : -valueIncrease);
					}
				} else if (buttonPressType == ButtonPressType.forwardPressReleased ||
						   buttonPressType == ButtonPressType.backwardsPressReleased)
				{
					// In hold mode a release only ends the hold, because the steps were already
					// applied while the button was pressed.
					buttonPressType = ButtonPressType.none;
				}
			}
			else
			{
				if (buttonPressType == ButtonPressType.forwardPressReleased ||
					buttonPressType == ButtonPressType.backwardsPressReleased)
				{
					// Without hold mode, one step of defaultIncease is applied per completed
					// press, when Update sees the release.
					selectedValue += (buttonPressType == ButtonPressType.forwardPressReleased ? defaultIncease : -defaultIncease);
					buttonPressType = ButtonPressType.none;
				}
			}

			if (selectedValue < minValue)
			{
				selectedValue = minValue;
			}

			if (type == SelectorType.String)
			{
				// String selectors also cap at the last option index, on top of the setter's
				// maxValue clamp.
				if (selectedValue > textOptions.Count - 1)
				{
					selectedValue = textOptions.Count - 1;
				}
			}
			else
			{
				if (selectedValue > maxValue)
				{
					selectedValue = maxValue;
				}
			}

			UpdateValues();
		}

		private void UpdateValues()
		{
			if (selectedValue != selectedValueOld)
			{
				switch (type)
				{
					case SelectorType.Integer:
						// The integer display truncates, so 3.7 shows as 3.
						textEntry.Text = ((int)selectedValue).ToString();
						break;

					case SelectorType.Float:
						// With showDecimals 2 the format is "f2", so 3.7 shows as 3.70.
						textEntry.Text = selectedValue.ToString("f" + showDecimals);
						break;

					case SelectorType.String:
						float index = Mathf.Clamp(selectedValue, 0, textOptions.Count - 1);
						textEntry.Text = LocalizationManager.Instance.GetText(textOptions[(int)index]);
						break;
				}

				backButton.color = (selectedValue == minValue ? invalidColor : validColor);
				forwardButton.color = (selectedValue == maxValue ? invalidColor : validColor);

				// Raising this value above the upper selector drags that selector up, and lowering
				// it below the lower selector drags that one down; each linked selector redraws on
				// its own next Update.
				if (linkedUpperSelector != null && selectedValue > linkedUpperSelector.selectedValue)
				{
					linkedUpperSelector.selectedValue = selectedValue;
				}
				if (linkedLowerSelector != null && selectedValue < linkedLowerSelector.selectedValue)
				{
					linkedLowerSelector.selectedValue = selectedValue;
				}

				selectedValueOld = selectedValue;
			}
		}
		
		// set button state on press
		public void OnForwardPressed()
		{
			// A press registers only from the idle state, so a release that Update has not yet
			// consumed blocks a new press.
			if (buttonPressType == ButtonPressType.none)
			{
				buttonPressType = ButtonPressType.forwardPressed;
				buttonPressStarted = Time.realtimeSinceStartup;
			}
		}

		// set button state on release
		public void OnForwardReleased()
		{
			if (buttonPressType == ButtonPressType.forwardPressed)
			{
				buttonPressType = ButtonPressType.forwardPressReleased;
				buttonPressStarted = 0;
				lastValueIncreaseTimeStamp = 0;
				cuttentMultiplyer = 0;
			}
		}

		// set button state on press
		public void OnBackwardsPressed()
		{
			if (buttonPressType == ButtonPressType.none)
			{
				buttonPressType = ButtonPressType.backwardsPressed;
				buttonPressStarted = Time.realtimeSinceStartup;
			}
		}

		// set button state on release
		public void OnBackwardsReleased()
		{
			if (buttonPressType == ButtonPressType.backwardsPressed)
			{
				buttonPressType = ButtonPressType.backwardsPressReleased;
				buttonPressStarted = 0;
				lastValueIncreaseTimeStamp = 0;
				cuttentMultiplyer = 0;
			}
		}
	}
}
