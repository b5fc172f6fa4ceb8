/*
 * Clicking this UI element gives the local player cheat mana, but only in debug or cheat-enabled
 * builds and only while the MANA_CHEAT pref is above zero.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace PrivoTro.DragonFire
{
	public class DebugManaIncreaseHandler : MonoBehaviour, IPointerClickHandler, IEventSystemHandler
	{
		public void OnPointerClick(PointerEventData data)
		{
			if (Debug.isDebugBuild || AutoBuilderVersion.EnableCheats)
			{
				if (PlayerPrefs.GetInt("MANA_CHEAT", 0) > 0)
				{
					SingletonMonoBehaviour<BattleField>.Instance.handler.Logic.LocalPlayer.CheatMana();
				}
			}
		}
	}
}
