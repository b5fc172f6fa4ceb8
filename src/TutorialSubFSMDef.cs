/*
 * Starts the TutorialFSM on the same object as a nested machine, initialising it and registering
 * it under id as a child of fsm.
 */
using System;
using UnityEngine;

namespace PrivoTro.DragonFire
{
  [RequireComponent(typeof (TutorialFSM))]

  public class TASubFSM:TABehaviour<TutorialSubFSMDef>
  {
  }

  [Serializable]
  public class TutorialSubFSMDef : TutorialDef
  {
    public string id = "subFSM";

    protected override void ActivateInstantly()
    {
      TutorialFSM subFSM = inspectorProxy.GetComponent<TutorialFSM>();
      subFSM.Init();
      fsm.AddChild(id, subFSM);
    }
  }
}
