/*
 * Purchasable item exposing its store product and buying a given amount.
 */
namespace PrivoTro.DragonFire
{
	/*! @ingroup DF
 *  @{ */
public interface IPurchaseableItem
{
	#region Public methods

	void Buy(int amount);

	StoreProduct product { get; }

	#endregion
}
/*! @} */
}
