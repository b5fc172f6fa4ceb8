/*
 * Level trigger that can be fired, queried for having fired, and reset.
 */
namespace PrivoTro.DragonFire
{
	/*! @ingroup DF
 *  @{ */
public interface ILevelTrigger
{
	#region Public methods

	void Trigger();

	bool Triggered { get; }

	void Reset();

	#endregion
}	
/*! @} */
}
