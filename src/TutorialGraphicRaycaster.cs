/*
 * While tutorial input is locked, raycasts into a reused scratch list and forwards only the hits
 * that FilterRaycast passes. When unlocked, it behaves exactly like GraphicRaycaster.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace PrivoTro.DragonFire {
  public class TutorialGraphicRaycaster : GraphicRaycaster {
    private List<RaycastResult> filteredResultList = new List<RaycastResult>();

    public override void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList) {
      if (TutorialInputLock.inputLocked) {
        filteredResultList.Clear();
        base.Raycast(eventData, filteredResultList);
        for (int i = 0; i < filteredResultList.Count; i++) {
          var raycastResult = filteredResultList[i];
          if (TutorialInputLock.FilterRaycast(raycastResult)) {
            resultAppendList.Add(raycastResult);
          }
        }
      } else {
        base.Raycast(eventData, resultAppendList);
      }
    }
  }
}
