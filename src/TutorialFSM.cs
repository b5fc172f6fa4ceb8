/*
 * Runs an ordered list of tutorial steps one at a time and then checks any named child FSMs. Steps
 * come either from TABehaviour components on active children or from a supplied list, and saved
 * progress is restored into them. If the step ID is already complete, Init leaves the list empty,
 * so Check finds nothing to run. Pausing spreads down to every child, and standalone mode calls
 * Check once per frame from a coroutine.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace PrivoTro.DragonFire {
  public class TutorialFSM : MonoBehaviour, IOverrideLevelLoading, IOverridePopupLoading {
    /// <summary>
    /// This is the index of the first step not yet done; it only increases until Reset sets it back
    /// to zero.
    /// </summary>
    private int currentTutorialIndex;
    private List<TutorialDef> tutorials = new List<TutorialDef>();
    /// <summary>
    /// Child FSMs are keyed by id; Dictionary.Add throws if the same id is added twice.
    /// </summary>
    private Dictionary<string, TutorialFSM> subFSM = new Dictionary<string, TutorialFSM>();
    public TutorialStatus.Event tutorialStepID;
    public bool standAlone;
    #region IOverrideLevelLoading
    public int levelTotalNumber {
      get { return LevelLoader.gameSettings.activeLevelTotalNumber; }
    }
    #endregion

    private TutorialStatus tutorialStatus {
      get { return ClientMetaGame.MetaPlayer.tutorialStatus; }
    }

    private bool _paused;

    /// <summary>
    /// The setter pauses or resumes every child, and each child passes it on to its own children.
    /// </summary>
    public bool paused {
      get { return _paused; }
      set {
        _paused = value;
        foreach (var fsm in subFSM.Values) {
          fsm.paused = value;
        }
      }
    }
    /// <summary>
    /// Without a MetaPlayer this is false. None never counts as complete, Cutscenes is checked per
    /// level number, and other events use the completion record.
    /// </summary>
    private bool alreadyComplete {
      get {
        if (ClientMetaGame.MetaPlayer == null)
          return false;
        return (tutorialStepID != TutorialStatus.Event.None && tutorialStepID != TutorialStatus.Event.Cutscenes &&
                tutorialStatus.HasCompletedTutorial(tutorialStepID)) ||
              (tutorialStepID == TutorialStatus.Event.Cutscenes && tutorialStatus.HasCompletedCutscene(levelTotalNumber));
      }
    }
    public void Init() {
      if (alreadyComplete)
        return;
      CreateTutorials();
      TutorialDef.RestoreProgress(tutorials);
    }

    public void Init(List<TutorialDef> actions) {
      if (alreadyComplete)
        return;
      tutorials = actions;
      // Gives each supplied step a back-reference to this FSM.
      foreach (var tutorialDef in tutorials) {
        tutorialDef.fsm = this;
      }
      TutorialDef.RestoreProgress(tutorials);
    }

    private void CreateTutorials() {
      // Only active direct children are used. Each TABehaviour adds one step, in child order and
      // then component order.
      foreach (Transform child in transform) {
        if (!child.gameObject.activeSelf)
          continue;
        var actions = child.GetComponents<TABehaviour>();
        if (actions.Length == 0)
          continue;

        foreach (var action in actions) {
          var tutorialDef = action.GetAction();
          tutorialDef.fsm = this;
          tutorials.Add(tutorialDef);
        }
      }
    }

    public TutorialFSM AddChild(string id, TutorialFSM fsm, bool alreadyInstantiated = false) {
      TutorialFSM child;
      // With alreadyInstantiated, the caller's instance is used as is. Otherwise a clone is
      // parented here and initialized.
      if (alreadyInstantiated) {
        child = fsm;
      } else {
        child = Instantiate(fsm);
        child.transform.SetParent(transform);
        child.Init();
      }
      subFSM.Add(id, child);
      return child;
    }

    public void RemoveChild(string id) {
      if (!subFSM.ContainsKey(id))
        return;
      var fsmDestroy = subFSM[id];
      // The child is reset before it is destroyed so that its steps get their Reset call.
      fsmDestroy.Reset();
      subFSM.Remove(id);
      Destroy(fsmDestroy.gameObject);
    }

    public void Check() {
      // In debug or cheat builds with AUTOPLAY set, steps never advance.
      if (Debug.isDebugBuild || AutoBuilderVersion.EnableCheats) {
        if (PlayerPrefs.GetInt("AUTOPLAY") > 0)
          // There is random something that causes issues during tests, so ignore
          return;
      }
      if (ClientMetaGame.MetaPlayer == null || paused)
        return;

      var checkNext = true;
      // Steps in the states done, done, pending with the index at 0 move the index to 2 and call
      // Activate. If Activate returns true, the same step is examined again: inProgress stops the
      // loop, and done moves on.
      while (currentTutorialIndex < tutorials.Count && checkNext != false) {
        var currentTutorial = tutorials[currentTutorialIndex];
        switch (currentTutorial.state) {
          case TutorialDef.TutorialActionState.pending:
            checkNext = currentTutorial.Activate();
            break;
          case TutorialDef.TutorialActionState.inProgress:
            checkNext = false;
            break;
          case TutorialDef.TutorialActionState.done:
            currentTutorialIndex++;
            checkNext = true;
            break;
        }
      }

      // Children are checked even when this FSM has stopped at an in-progress step, but not when
      // it returned early above.
      foreach (var pair in subFSM) {
        pair.Value.Check();
      }
    }

    /// <summary>
    /// Pauses the manager, marks the tutorial fully completed, resets the root FSM, and turns the
    /// tutorial and input lock off.
    /// </summary>
    public static void DisableTutorial() {
      SingletonMonoBehaviour<TutorialManager>.Instance.paused = true;
      ClientMetaGame.MetaPlayer.tutorialStatus.SetTutorialCompleted(TutorialStatus.Event.FullyCompleted);
      SingletonMonoBehaviour<TutorialManager>.Instance.rootFSM.Reset();
      SingletonMonoBehaviour<TutorialManager>.Instance.tutorialEnabled = false;
      TutorialInputLock.inputLocked = false;
    }

    /// <summary>
    /// Resets children recursively and clears them, resets and drops every step, rewinds the index,
    /// and then rebuilds through Init.
    /// </summary>
    [ContextMenu("Reset FSM")]
    public void Reset() {
      foreach (var pair in subFSM) {
        pair.Value.Reset();
        Destroy(pair.Value);
      }
      subFSM.Clear();

      foreach (var tutorialDef in tutorials) {
        tutorialDef.Reset();
      }
      currentTutorialIndex = 0;
      tutorials.Clear();
      Init();
    }

    /// <summary>
    /// Builds the steps and starts polling without needing a parent FSM.
    /// </summary>
    [ContextMenu("Init FSM")]
    public void RunStandalone() {
      Init();
      StartCoroutine(Updater());
    }

    private void Start() {
      if (standAlone) {
        RunStandalone();
      }
    }

    /// <summary>
    /// Calls Check once per frame until the object is deactivated or destroyed.
    /// </summary>
    private IEnumerator Updater() {
      while (true) {
        Check();
        yield return null;
      }
    }
  }
}
