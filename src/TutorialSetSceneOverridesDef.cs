/*
 * Registers fsm as the MenuManager override for the next level and for popups, or clears either
 * one to null when its flag is false.
 */
using System;

namespace PrivoTro.DragonFire
{
  public class TASetSceneOverrides: TABehaviour<TutorialSetSceneOverridesDef>
  {
  }

  [Serializable]

  public class TutorialSetSceneOverridesDef: TutorialDef
  {
    public bool overrideNextScene = true;
    public bool overridePopups = true;

    protected override void ActivateInstantly()
    {
      MenuManager.currentLevelOverride = overrideNextScene ? fsm : null;
      MenuManager.currentPopupOverride = overridePopups ? fsm : null;
    }
  }

}
