/*
 * Declares a tutorial behaviour bound to its animations-enabled definition type.
 */
using DG.Tweening;
using UnityEngine.UI;

namespace PrivoTro.DragonFire
{
	public class TASetAnimationsEnabled : TABehaviour<TutorialSetAnimationsEnabledDef>
	{
	}
}
