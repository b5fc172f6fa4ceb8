/*
 * Generic check of a value against a unit's serialized network view data.
 */
namespace PrivoTro.DragonFire
{
	/*! @ingroup DF
 *  @{ */
public interface IHistoryValidation<T>
{
	#region Public methods

	bool CheckUnitHistory(T value, NetworkUnitUtil.SerializeViewData viewData);

	#endregion
}	
/*! @} */
}
