/*
 * Inspector component that injects a tutorial item into the daily shop.
 */
using PrivoTro.DragonFire;

namespace PrivoTro.DragonFire
{
	public class TADailyShopInjectItem : TABehaviour<TutorialDailyShopInjectItemDef> {
	}
}
