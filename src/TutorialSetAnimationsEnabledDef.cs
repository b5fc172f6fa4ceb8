/*
 * Turns every Animator on the resolved object and its children on or off in one step.
 */
using System;
using UnityEngine;

namespace PrivoTro.DragonFire
{
  [Serializable]

  public class TutorialSetAnimationsEnabledDef: TutorialDef
  {
    public OverlayElement objectIdentifier;
    public bool                      enabled = true;

    
    protected override void ActivateInstantly()
    {
      // A missing identifier or an object that cannot be resolved leaves everything unchanged and
      // raises no error.
      GameObject obj = objectIdentifier!=null ? objectIdentifier.GetObject() : null;

      if (obj != null)
      {
        //set animations enabled for this object and all children objects
        var anims = obj.GetComponentsInChildren<Animator>();
        foreach (var anim in anims)
        {
          anim.enabled = enabled;    
        }
      }
    }
  }
}
