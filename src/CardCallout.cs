/*
 * Shows an upgrade or evolve badge when the source raises its notification flag and ignores the
 * count. It obeys the same global switch as Callout.
 */
using UnityEngine;
using UnityEngine.UI;

namespace PrivoTro.DragonFire
{
	public class CardCallout : MonoBehaviour, ICalloutView
	{
		public enum UpgradeType { Upgrade = 0, Evolve };

		public Image calloutIcon;

		public Sprite evolveCalloutSprite;
		public Sprite upgradeCalloutSprite;

		public void UpdateState(ICalloutDataSource source)
		{
			if ( !Callout.calloutsEnabled )
			{
				gameObject.SetActive( false );
				return;
			}

			ICardCalloutDataSource cardDataSource = source as ICardCalloutDataSource;
			if (source.calloutNotification)
			{
				// Any upgradeType other than Upgrade, such as Evolve, keeps the evolve sprite.
				Sprite sprite = evolveCalloutSprite;
				if (cardDataSource.upgradeType == UpgradeType.Upgrade)
					sprite = upgradeCalloutSprite;

				calloutIcon.sprite = sprite;
				gameObject.SetActive(true);
			}
			else
			{
				gameObject.SetActive(false);
			}
		}
	}
}
