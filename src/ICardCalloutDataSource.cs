/*
 * Exposes a card callout's upgrade type as a read-only property.
 */
namespace PrivoTro.DragonFire
{
	/*! @ingroup DF
 *  @{ */
public interface ICardCalloutDataSource
{
	CardCallout.UpgradeType upgradeType { get; }
}
/*! @} */
}
