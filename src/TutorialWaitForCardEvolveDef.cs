/*
 * Holds a tutorial step until the open card popup shows a card whose tech tree reports a filled
 * star level.
 */
using System;

namespace PrivoTro.DragonFire
{
  public class TAWaitForCardEvolve : TABehaviour<TutorialWaitForCardEvolveDef>
  {
  }

  [Serializable]
  public class TutorialWaitForCardEvolveDef: TutorialDef
  {
    protected override void ActivateInstantly()
    {
      var requirement = new DelegateRequirement(CheckCardEvolve);
      exitRequirements.Add(requirement);
    }

    private bool CheckCardEvolve()
    {
      // No popup, or no active card, counts as not yet evolved.
      if (CardPopup.Instance == null || CardPopup.Instance.activeCard == null)
        return false;

      return CardPopup.Instance.card.techTree.IsStarLevelFilled();
    }
  }
}
