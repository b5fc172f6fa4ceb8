/*
 * Load step contract with started and keepWaiting flags, Start and OnLoad.
 */
namespace PrivoTro.DragonFire
{
	/*! @ingroup DF
 *  @{ */
public interface IAsyncLoadOperation
{	
	#region Public methods

	bool keepWaiting { get; }
	bool started { get; }

	void OnLoad();

	void Start(); 

	#endregion
}	
/*! @} */
}
