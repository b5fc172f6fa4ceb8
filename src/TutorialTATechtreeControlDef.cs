/*
 * Closes the open tech tree, plays its card flip animation, or both; when both flags are set,
 * closing runs before the flip.
 */
using System;

namespace PrivoTro.DragonFire
{
  public class TATechtreeControl: TABehaviour<TutorialTATechtreeControlDef>
  {
  }

  [Serializable]
  public class TutorialTATechtreeControlDef:TutorialDef
  {
    public bool closeTechTree;
    public bool displayTechTree;

    protected override void ActivateInstantly()
    {
      if (closeTechTree)
      {
        TechTreeHandler.Instance.HandleBack();
      }

      if (displayTechTree)
      {
        TechTreeHandler.Instance.gameObject.GetComponent<TechTreeAnimation>().AnimateCardFlip();
      }
    }
  }
}
