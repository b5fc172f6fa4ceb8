namespace PrivoTro.DragonFire
{
	public partial class EventTrackingManager
	{
		public void LogIAPPurchaseEvent(StoreProduct product, OnePF.Purchase purchase)
		{
			Log("player.iap.purchase", "productId", product.trackingId.ToString(), "sku", purchase.Sku);
		}
	}
}
