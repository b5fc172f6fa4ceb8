using UnityEngine;

namespace PrivoTro.DragonFire
{
	/// <summary>
	/// The mana staff's effect: a lightning beam from where the power starts to the mana battery
	/// of the battle view, or to the effect itself when there is no battery.
	/// </summary>
	public class ManaStaffMysTotPowerFX : MonoBehaviour
	{
		public void MoveLightningBeamToBattery(Vector3 startPosition)
		{
			LightningVFX lightning = GetComponentInChildren<LightningVFX>();
			if (lightning == null)
			{
				return;
			}

			ManaBarHandler manaBar = FindObjectOfType<ManaBarHandler>();
			Vector3 battery = manaBar != null && manaBar.manaBattery != null ? manaBar.manaBattery.transform.position : transform.position;

			lightning.transform.position = startPosition;
			lightning.DoDrawAttackVisual(battery);
		}
	}
}
