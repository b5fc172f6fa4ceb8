/*
 * Toggle that saves isOn in PlayerPrefs under the key in PlayerPref as 1 or 0, and falls back to
 * Default when nothing is saved.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace PrivoTro.DragonFire
{
	/// <summary>Same as toggle but uses player prefs to store the isOn state</summary>
	public class PersistentToggle : Toggle
	{
		public string PlayerPref;
		public bool Default = true;

		bool Value {
			get {
				return PlayerPrefs.GetInt (PlayerPref, Default ? 1 : 0) > 0;
			}
			set {
				PlayerPrefs.SetInt (PlayerPref, value ? 1 : 0);
			}
		}

		protected override void Start ()
		{
			// The listener is added before isOn is set, so loading the saved value also writes it
			// back.
			onValueChanged.AddListener (OnValueChanged);
			isOn = Value;
			base.Start ();
			// Invoking explicitly lets other listeners receive the loaded state, even when
			// assigning isOn changed nothing.
			onValueChanged.Invoke (isOn);
		}

		void OnValueChanged (bool arg0)
		{

			Value = arg0;

		}
	}
}
