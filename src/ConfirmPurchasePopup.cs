/*
 * Asks the player to confirm buying a set of store products. Activation sums the products'
 * currency values into the yes button's label, for example 50 and 120 show "170". Either answer
 * plays a sound, passes the choice to the callback and pops with the caller's custom data, and the
 * back key counts as no.
 */
namespace PrivoTro.DragonFire
{
	using System.Collections.Generic;
	using UnityEngine;

	public class ConfirmPurchasePopup : Popup
	{
		[Header("Confirm Purchase Popup")]
		public DragonFireButton yesBtn;
		public DragonFireButton noBtn;

		public class PurchaseInfo
		{
			public IEnumerable<StoreProduct> products;
			public ConfirmPurchaseDelegate callback;
			public object customData = null;
		}

		public delegate void ConfirmPurchaseDelegate(bool confirmed);

		private PurchaseInfo info;

		public override void OnActivate(object data)
		{
			if (data is PurchaseInfo)
			{
				// If data is not a PurchaseInfo, info keeps whatever value it already had.
				info = data as PurchaseInfo;
			}

			int cost = 0;
			foreach (StoreProduct product in info.products)
			{
				cost += product.price.currency.value;
			}
			yesBtn.text2 = cost.ToString();

			GetComponent<SoundPlayer>().PlaySoundEvent("Play_CC_PURCHASE_POPUP");
		}

		public void DoYes()
		{
			DragonFireSound.PlaySoundEvent(this, "Play_CC_PURCHASE_POPUP_YES");
			info.callback(true);
			Pop(info.customData);
		}

		public void DoNot()
		{
			DragonFireSound.PlaySoundEvent(this, "Play_CC_PURCHASE_POPUP_NO");
			info.callback(false);
			Pop(info.customData);
		}

		public override void OnBackKeyPressed()
		{
			this.DoNot();
		}
	}
}
