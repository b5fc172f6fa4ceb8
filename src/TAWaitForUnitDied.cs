/*
 * Hosts a TutorialWaitForUnitDiedDef through the generic TABehaviour base.
 */
using UnityEngine;

namespace PrivoTro.DragonFire
{
	public class TAWaitForUnitDied : TABehaviour<TutorialWaitForUnitDiedDef>
	{
	}
}
