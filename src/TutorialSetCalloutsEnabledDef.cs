/*
 * Sets the global Callout.calloutsEnabled switch to the configured value when the step activates.
 */
using System;

namespace PrivoTro.DragonFire
{
  public class TASetCalloutsEnabled : TABehaviour<TutorialSetCalloutsEnabledDef>
  {
    
  }
  [Serializable]

  public class TutorialSetCalloutsEnabledDef : TutorialDef
  {
    public bool enable;

    protected override void ActivateInstantly()
    {
      Callout.calloutsEnabled = enable;
    }
  }
}
