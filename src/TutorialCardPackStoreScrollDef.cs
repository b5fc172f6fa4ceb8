/*
 * Locks or unlocks vertical scrolling of the card pack store's ScrollRect; lockScrolling true
 * turns vertical scrolling off.
 */
using UnityEngine;
using PrivoTro.DragonFire;
using UnityEngine.UI;

namespace PrivoTro.DragonFire
{
	[System.Serializable]
	public class TutorialCardPackStoreScrollDef : TutorialDef
	{
		public bool lockScrolling = true;

		protected override void ActivateInstantly()
		{
			ScrollRect scrollRect = CardPackStoreHandler.instance.GetComponentInChildren<ScrollRect>();
			scrollRect.vertical = !lockScrolling;
		}
	}
}
