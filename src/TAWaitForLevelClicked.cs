/*
 * Hosts a TutorialWaitLevelClickedDef through the generic TABehaviour base.
 */
using UnityEngine;

namespace PrivoTro.DragonFire
{
	public class TAWaitForLevelClicked : TABehaviour<TutorialWaitLevelClickedDef>
	{
	}
}
