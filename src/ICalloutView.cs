/*
 * View that refreshes its state from a given callout data source.
 */
namespace PrivoTro.DragonFire
{
	/*! @ingroup DF
 *  @{ */
public interface ICalloutView
{
	void UpdateState(ICalloutDataSource source);
}
/*! @} */
}
