/*
 * Shop contract to buy a daily item, one by default, or to show it.
 */
namespace PrivoTro.DragonFire
{
	/*! @ingroup DF
 *  @{ */
public interface IDailyShop
{
	#region Public methods

	void BuyProduct(DailyShopItem item, int amount = 1, bool show = false);
	void ShowProduct(DailyShopItem item);

	#endregion
}	
/*! @} */
}
