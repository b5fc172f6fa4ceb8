/*
 * Holds a tutorial step on a HaveCardReadyToPlayRequirement built from cardId and opponent,
 * leaving the check itself to that requirement.
 */
using System;

namespace PrivoTro.DragonFire
{
  public class TAWaitForCardReadyToPlay: TABehaviour<TutorialWaitForCardReadyToPlayDef>
  {
  }

  [Serializable]
  public class TutorialWaitForCardReadyToPlayDef: TutorialDef
  {
    public int cardId;
    public bool opponent;

    protected override void ActivateInstantly()
    {
      var requirement = new HaveCardReadyToPlayRequirement();
      requirement.cardId = cardId;
      requirement.opponent = opponent;
      exitRequirements.Add(requirement);
    }
  }
}
