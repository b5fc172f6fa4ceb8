/*
 * Callout data that never raises the notification flag. Its count is the number of the player's
 * cards, other than the one keyed "Hero", whose tech tree allows a sticker or an evolve.
 */
using System;
using UnityEngine;

namespace PrivoTro.DragonFire
{
	public class NewKidsHouseCalloutData : MonoBehaviour, ICalloutDataSource
	{

		public event Action OnCalloutDataUpdate;

		public bool calloutNotification
		{
			get
			{
				return false;
			}
		}

		public int calloutNumber
		{
			get
			{
				int count = 0;

				foreach (Card card in ClientMetaGame.MetaPlayer.Cards)
				{
					if (card.techTree != null && card.config.NameKey != "Hero")
					{
						if (card.techTree.CanSticker(true, true) || card.techTree.CanEvolve(true, true))
							count++;
					}
				}
				return count;
			}
		}
	}
}
