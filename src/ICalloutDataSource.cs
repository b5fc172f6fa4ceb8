/*
 * Data source publishing a callout count and notification flag, with an update event.
 */
using System;

namespace PrivoTro.DragonFire
{
	/*! @ingroup DF
 *  @{ */
public interface ICalloutDataSource
{
	event Action OnCalloutDataUpdate;

	int calloutNumber { get; }

	bool calloutNotification { get; }
}	
/*! @} */
}
