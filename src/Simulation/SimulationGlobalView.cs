/*
 * Binds the shared simulation settings to toggles and input fields. Listeners are attached while
 * the component is enabled, and each one writes the parsed value straight into
 * simulationGlobalData. Init supplies the data object and fills the controls from it; before that,
 * UpdateUI does nothing.
 */
using UnityEngine;
using UnityEngine.UI;

namespace PrivoTro.DragonFire.Simulation
{
	public class SimulationGlobalView : MonoBehaviour 
	{
		public Toggle cycleCardsToggle;
		public Toggle UsePowersToggle;
		public InputField handSizeField;
		public InputField iterationsField;
		public InputField timeScaleField;

		public SimulationGlobalData simulationGlobalData
		{
			get;
			private set;
		}

		private void OnEnable()
		{
			cycleCardsToggle.onValueChanged.AddListener(CycleCards);
			UsePowersToggle.onValueChanged.AddListener(UsePowers);
			handSizeField.onValueChanged.AddListener(HandSize);
			iterationsField.onValueChanged.AddListener(Iterations);
			timeScaleField.onValueChanged.AddListener(TimeScale);
			
			// Filling the controls fires the listeners just attached, which write the same values
			// back.
			UpdateUI();
		}
		private void OnDisable()
		{
			// RemoveAllListeners clears only listeners added from code, so the next OnEnable does
			// not stack duplicates.
			cycleCardsToggle.onValueChanged.RemoveAllListeners();
			UsePowersToggle.onValueChanged.RemoveAllListeners();
			handSizeField.onValueChanged.RemoveAllListeners();
			iterationsField.onValueChanged.RemoveAllListeners();
			timeScaleField.onValueChanged.RemoveAllListeners();
		}
		
		public void Init(SimulationGlobalData simulationGlobalData)
		{
			this.simulationGlobalData = simulationGlobalData;
			UpdateUI();
		}
		
		private void UpdateUI()
		{
			if (simulationGlobalData == null)
				return;

			cycleCardsToggle.isOn = simulationGlobalData.cycleCard;
			UsePowersToggle.isOn = simulationGlobalData.usePowers;
			handSizeField.text = simulationGlobalData.handSize.ToString();
			iterationsField.text = simulationGlobalData.numberOfIterations.ToString();
			timeScaleField.text = simulationGlobalData.timeScale.ToString();
		}

		/// <summary>
		/// These handlers need Init to have supplied the data first, because they dereference
		/// simulationGlobalData directly.
		/// </summary>
		public void CycleCards(bool enable)
		{
			simulationGlobalData.cycleCard = enable;
		}
		
		public void UsePowers(bool enable)
		{
			simulationGlobalData.usePowers = enable;
		}
		
		public void HandSize(int size)
		{
			simulationGlobalData.handSize = size;
		}
		public void HandSize(string value)
		{
			int size;
			// Text that does not parse, such as an empty field while typing, leaves the stored
			// value unchanged.
			if (int.TryParse(value, out size))
			{
				HandSize(size);
			}
		}
		
		public void Iterations(int size)
		{
			simulationGlobalData.numberOfIterations = size;
		}
		public void Iterations(string value)
		{
			int size;
			if (int.TryParse(value, out size))
			{
				Iterations(size);
			}
		}
		
		public void TimeScale(float timeScale)
		{
			simulationGlobalData.timeScale = timeScale;
		}
		public void TimeScale(string value)
		{
			float timeScale;
			// float.TryParse uses the current culture, so the decimal separator follows system
			// settings.
			if (float.TryParse(value, out timeScale))
			{
				TimeScale(timeScale);
			}
		}
	}
}
