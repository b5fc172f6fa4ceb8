/*
 * Validates a power system's simulated selections and returns a pass or fail result.
 */
using UnityEngine;

namespace PrivoTro.DragonFire
{
	/*! @ingroup DF_PowerSystem
 *  @{ */
public interface IPowerValidate
{
	#region Public methods

	bool Validate(PowerSystem.SimulatedSelections sim);

	#endregion
}	
/*! @} */
}
