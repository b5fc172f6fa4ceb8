/*
 * While the tutorial input lock is on, this high-priority raycaster re-runs every raycaster
 * through the event system and keeps only the hits the lock lets pass. Those hits replace the list
 * it was given. If nothing passes, it adds a hit with no object, so the pointer reaches nothing
 * below. ReEnable toggles enabled after scene loads, camera setup and lock changes.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

namespace PrivoTro.DragonFire {
  public class TutorialGlobalRaycaster : BaseRaycaster {
    private List<RaycastResult> resultList = new List<RaycastResult>();
    /// <summary>
    /// This guards against recursion: RaycastAll calls this Raycast again, and the nested call sees
    /// locked and adds nothing.
    /// </summary>
    static bool locked;

    /// <summary>
    /// High priorities sort this module's results ahead of other raycasters.
    /// </summary>
    public override int renderOrderPriority { get { return 1000; } }
    public override int sortOrderPriority { get { return 1000; } }

    protected override void Awake() {
      base.Awake();
      SceneManager.sceneLoaded += ReEnable;
      Messenger.AddListener("MenuStateCameraSetup", ReEnable);
      Messenger.AddListener("ResetTutorialRaycaster", ReEnable);
    }

    protected override void OnDestroy() {
      base.OnDestroy();
      SceneManager.sceneLoaded -= ReEnable;
      Messenger.RemoveListener("MenuStateCameraSetup", ReEnable);
      Messenger.RemoveListener("ResetTutorialRaycaster", ReEnable);
    }

    private void ReEnable(Scene scene, LoadSceneMode mode) {
      ReEnable();
    }

    private void ReEnable() {
      // This is ugly, but what to do?
      enabled = false;
      // Toggling enabled runs OnDisable and OnEnable, which unregister and then register the
      // raycaster with the event system.
      enabled = true;
    }

    public override Camera eventCamera {
      get { return Camera.main; }
    }

    public override void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList) {
      // When unlocked, it adds nothing, so the other raycasters decide as usual.
      if (!TutorialInputLock.inputLocked)
        return;
      if (!locked) {
        locked = true;

        resultList.Clear();
        EventSystem.current.RaycastAll(eventData, resultList);
        // Removes the entries that modules raycast before this one already appended to the shared
        // list.
        resultAppendList.Clear();
        for (int i = 0; i < resultList.Count; i++) {
          var raycastResult = resultList[i];
          if (TutorialInputLock.FilterRaycast(raycastResult)) {
            resultAppendList.Add(raycastResult);
          }
        }

        if (resultAppendList.Count == 0) {
          // Add a fake raycast result to catch the input from the lock
          var raycastResult = new RaycastResult {
            gameObject = null,
            module = this,
            distance = 0f,
            screenPosition = eventData.position,
            index = resultAppendList.Count,
            depth = 0,
            sortingLayer = 0,
            //> Order must be large, or some page render ontop
            sortingOrder = 10000
          };
          resultAppendList.Add(raycastResult);
        }

        resultList.Clear();
        // Releases the guard so that the next pointer event is filtered again.
        locked = false;
      }
    }
  }
}
