/*
 * Inspector component that holds the def granting a tutorial card pack.
 */
namespace PrivoTro.DragonFire
{
	public class TAGiveOutCardPack : TABehaviour<TutorialGiveOutCardPackDef>
	{
	}
}
