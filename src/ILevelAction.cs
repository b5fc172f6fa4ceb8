/*
 * Level action invoked with a delay and a level trigger as arguments.
 */
namespace PrivoTro.DragonFire
{
	/*! @ingroup DF
 *  @{ */
public interface ILevelAction
{
	#region Public methods

	void OnAction(float delay, ILevelTrigger trigger);

	#endregion
}	
/*! @} */
}
