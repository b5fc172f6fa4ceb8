/*
 * Sets the static CardPackStoreRow tutorial mode and, when the card pack store is the topmost
 * menu, resets that store.
 */
using UnityEngine;
using PrivoTro.DragonFire;
using UnityEngine.UI;

namespace PrivoTro.DragonFire
{
	[System.Serializable]
	public class TutorialCardPackStoreControlDef : TutorialDef
	{
		public bool tutorialMode = false;
		protected override void ActivateInstantly()
		{
			CardPackStoreRow.tutorialMode = tutorialMode;

			MenuState state = MenuManager.instance.GetTopmostState();
			if(state is CardPackStoreHandler) {
				(state as CardPackStoreHandler).Reset();
			}
		}
	}
}
