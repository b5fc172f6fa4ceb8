/*
 * Inspector component that holds a daily shop free-pack and scroll def.
 */
using PrivoTro.DragonFire;

namespace PrivoTro.DragonFire
{
	public class TADailyShopControl : TABehaviour<TutorialDailyShopControlDef> {

	}
}
