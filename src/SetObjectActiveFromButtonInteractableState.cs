/*
 * Copies a button's interactable state onto a target object's active flag every frame, and calls
 * SetActive only when the two differ.
 */
using UnityEngine;

namespace PrivoTro.DragonFire
{
  public class SetObjectActiveFromButtonInteractableState : MonoBehaviour
  {
    public DragonFireButton sourceButton;
    public Transform target;
    
    void Update()
    {
      bool buttonInteractable = sourceButton.button.IsInteractable();
      if( target.gameObject.activeSelf != buttonInteractable )
        target.gameObject.SetActive( buttonInteractable );
    }
  }
}
