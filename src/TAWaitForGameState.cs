/*
 * Binds TutorialWaitForGameStateDef to a TABehaviour with no added members.
 */
namespace PrivoTro.DragonFire
{
  public class TAWaitForGameState : TABehaviour<TutorialWaitForGameStateDef>
  {
  }
}
