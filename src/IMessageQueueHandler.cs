/*
 * Reports through one property whether a message queue is empty.
 */
namespace PrivoTro.DragonFire
{
	/*! @ingroup DF
 *  @{ */
public interface IMessageQueueHandler
{	
	#region Properties

	bool emptyQueue { get; }

	#endregion
}
/*! @} */
}
