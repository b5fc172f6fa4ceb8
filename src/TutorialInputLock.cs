using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using System.Collections;

namespace PrivoTro.DragonFire {
  /**
  Unity 4.x - uGUI -elements eat the input first, but its input flow loses something.
  This class helps to create some difference between layerd buttons
  Menu -level, see menustate; tutorial; etc.

  Unity 5+ - Since event system is now changed, dialog blocking is now easier. Takes blocking field.
  For some reason this didn't work well with the victory button where it closes and we need 
  a bit delay to turn off the blocker. 
  */
  public class TutorialInputLock : SingletonMonoBehaviour<TutorialInputLock> {
    protected override bool DestroyOnLoad { get { return false; } }

    /// <summary>
    /// Starts true, so input stays locked until the first scene change is done and two frames have
    /// passed.
    /// </summary>
    public static bool transitioning = true; 
    public static bool _inputLocked;
    public static bool inputLocked {
      // Reads true during any transition, whatever the stored lock value.
      get { return _inputLocked || transitioning; }
      set {
        // Listeners, such as the raycasters re-enabling, run before the new value is stored.
        Messenger.Broadcast("ResetTutorialRaycaster");
        _inputLocked = value;
      }
    }
    #region whitelist and blacklist
    // Should not be used in campaign mode.
    public static string[] whiteList;
    public static string[] blackList;
    public static OverlayElement[] whiteListElements;
    public static OverlayElement[] blackListElements;
    #endregion


    public void OnEnable() {
      Messenger.AddListener("OnSceneChangeStart", OnSceneTransition);
      Messenger.AddListener("OnSceneChange", OnSceneTransitionDone);
    }

    public void OnDisable() {
      // Disabling this object releases the explicit lock, but the transition flag is left
      // unchanged.
      inputLocked = false;
      Messenger.RemoveListener("OnSceneChangeStart", OnSceneTransition);
      Messenger.RemoveListener("OnSceneChange", OnSceneTransitionDone);
    }

    public static bool FilterRaycast(RaycastResult result) {
      // if the result has a gameobject in it, something was hit by the raycast and the 
      // tutorial needs to verify if input happening over this gameobject is blocked.
      if (result.gameObject != null) {
        // True lets the hit through. That happens when the manager is paused outside a transition,
        // or when either filter passes it.
        return (!transitioning && SingletonMonoBehaviour<TutorialManager>.Instance.paused)
               || InputPassNameSubstring(result.gameObject.name)
               || InputPassTutorialElement(result.gameObject);
      } else {
        // A hit on no object never passes.
        return false;
      }
    }

    Coroutine delayedInputReEnableRoutine;
    private void OnSceneTransitionDone() {      
      delayedInputReEnableRoutine = StartCoroutine(DelayedInputReEnable());
    }
    private void OnSceneTransition() {
      // A new transition cancels a pending re-enable, so the flag is not cleared during the
      // transition.
      if(delayedInputReEnableRoutine != null) {
        StopCoroutine(delayedInputReEnableRoutine);
      }
      transitioning = true ;
    }

    IEnumerator DelayedInputReEnable() {
      yield return null;
      yield return null;
      //> Some button clicks can go through here if we reset it on scene started. Still clicking on lobby after results
      // will go to the mode selector
      transitioning = false;
    }

    /// <summary>
    /// Returns true when the hit passes. Within the method, inputAllowed being true means blocked.
    /// When both lists are set, the blacklist result overrides the whitelist.
    /// </summary>
    private static bool InputPassTutorialElement(GameObject gameObject) {
      // tutorial overlay element whitelist filtering		
      var inputAllowed = true;
      // on whitelist scenarios, consider all blocked unless explicitly passed white listelement
      if (whiteListElements != null && whiteListElements.Length > 0) {
        // Walks from the hit object up through its parents, so a hit on any descendant of a listed
        // element counts.
        for (var t = gameObject.transform; t != null && inputAllowed != false; t = t.parent) {
          for (var i = 0; i < whiteListElements.Length; i++) {
            var item = whiteListElements[i];
            if (item.GetObject() == t.gameObject) {
              inputAllowed = false;
              break;
            }
          }
        }
      }
      // On blacklist scenarios, consider all as passed unless explicitly blocked with blacklistElement
      if (blackListElements != null && blackListElements.Length > 0) {
        // Runs even after the whitelist check and overwrites its result.
        inputAllowed = false;
        for (var t = gameObject.transform; t != null && !inputAllowed; t = t.parent) {
          for (var i = 0; i < blackListElements.Length; i++) {
            var item = blackListElements[i];
            if (item.GetObject() == t.gameObject) {
              inputAllowed = true;
              break;
            }
          }
        }
      }

      return !inputAllowed;
    }

    /// <summary>
    /// Case-insensitive substring match on the object's own name only, without walking up to
    /// parents. Here the whitelist wins over the blacklist. For example, the item "play" matches
    /// "PlayButton".
    /// </summary>
    private static bool InputPassNameSubstring(string objectName) {
      // string:based name filtering, crappy bad bad implementation.
      var inputAllowed = true;
      // on whitelist scenario, consider all blocked, unless explicitly sent pass.
      if (whiteList != null && whiteList.Length > 0) {
        for (var i = 0; i < whiteList.Length; i++) {
          var item = whiteList[i];
          if (objectName.ToLower().Contains(item.ToLower())) {
            inputAllowed = false;
            break;
          }
        }
      }
      // on blacklist scenarios, consider all as passed unless explicitly blocked.
      else if (blackList != null && blackList.Length > 0) {
        inputAllowed = false;
        for (var i = 0; i < blackList.Length; i++) {
          var item = blackList[i];
          if (objectName.ToLower().Contains(item.ToLower())) {
            inputAllowed = true;
            break;
          }
        }
      }

      // Only a warning is logged; the whitelist result stands.
      if (whiteList != null && whiteList.Length > 0 && blackList != null && blackList.Length > 0) {
        Debug.LogWarning("Can't apply blacklist and whitelist simultaneously. Have you forgotten to reset the lists?");
      }
      return !inputAllowed;
    }
  }
}
