/*
 * Activates or deactivates one scene object, found by name or through an overlay identifier, and
 * can mark it so that later tutorial steps stop changing it.
 */
using System;
using UnityEngine;

namespace PrivoTro.DragonFire
{
  public class TASetObjectEnabled : TABehaviour<TutorialSetObjectEnabledDef>
  {
  }

  [Serializable]

  public class TutorialSetObjectEnabledDef: TutorialDef
  {
    public string objectName;
    public OverlayElement objectIdentifier;
    public bool enabled = true;

    public bool persistentlyDisabled;


    protected override void ActivateInstantly()
    {
      GameObject setEnabledObject = null;
      // A non-empty objectName takes precedence over objectIdentifier; if neither yields an
      // object, the step does nothing.
      if (objectName!=null && objectName.Length>0)
        setEnabledObject = GameObject.Find(objectName);
      else if (objectIdentifier!=null)
        setEnabledObject = objectIdentifier.GetObject();
      if(setEnabledObject == null)
        return;

      setEnabledObject.SetActive(enabled);

      //persistently disables the given object (i.e. other tutorial instructions should no longer be able to change its status).
      if (persistentlyDisabled)
      {
        // The marker is added whatever the enabled value is.
        setEnabledObject.GetOrAddComponent<TutorialPersistentDisable>();
      }
    }
  }
}
