/*
 * Shows exactly one of two objects for a boolean: SetState activates onObj or offObj and records
 * the value, applied from defaultValue at Start and by the button hooks.
 */
using UnityEngine;
using UnityEngine.UI;

namespace PrivoTro.DragonFire
{
	public class ToggleOnOff : MonoBehaviour
	{
		public GameObject onObj;
		public GameObject offObj;
		[Header("Options")]
		public bool defaultValue;
		private bool _value;
		/// <summary>
		/// Read-only; it changes only through SetState.
		/// </summary>
		public bool value
		{
			get { return _value; }
		}

		void Start()
		{
			SetState(defaultValue);
		}

		public void SetState(bool state)
		{
			onObj.SetActive(state);
			offObj.SetActive(!state);
			_value = state;
		}

		public void ButtonOn()
		{
			SetState(true);
		}
		public void ButtonOff()
		{
			SetState(false);
		}
	}
}
