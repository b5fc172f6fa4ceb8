/*
 * Inspector component that hands its input-blocking def to the tutorial.
 */
using PrivoTro.DragonFire;

namespace PrivoTro.DragonFire
{
	public class TABlockInput : TABehaviour<TutorialBlockInputDef>
	{
	}
}
