/*
 * Inspector component that holds the def changing unit aggro ranges.
 */
using PrivoTro.DragonFire;
namespace PrivoTro.DragonFire
{
	public class TADisableAgros : TABehaviour<TutorialDisableAgrosDef> {
		
	}
}
