/*
 * Inspector component that runs a cutscene through a TutorialDialogDef.
 */
namespace PrivoTro.DragonFire
{
	public class TACutScene : TABehaviour<TutorialDialogDef> {

	}
}
