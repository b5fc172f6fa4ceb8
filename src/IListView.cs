/*
 * List view that adds and removes models of type T.
 */
namespace PrivoTro.DragonFire
{
	/*! @ingroup DF
 *  @{ */
public interface IListView <T> where T : Model
{
	#region Public methods
	
	void Add (T model);
	void Remove (T model);
	#endregion
}	
/*! @} */
}
