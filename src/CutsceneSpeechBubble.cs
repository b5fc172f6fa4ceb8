/*
 * Shows a pooled cutscene speech bubble anchored above a battle unit, reveals its message page by
 * page with a typewriter effect, then moves it up and hides it. Activate splits the message on '|'
 * into pages, sizes and positions the bubble in viewport anchors, and triggers the Show animation.
 * Update polls a state machine each frame: Show waits for the clip to finish and starts typing,
 * typing ends in WaitingForInput, and OnClick (or Escape) skips typing or turns pages. After the
 * last page the bubble reaches WaitForSignal, where outside code calls MoveUp or MoveAndHide.
 * Hiding passes through Hide, Completed and Disposable, gated on the animator's "Hidden" state,
 * before the object is reclaimed by the prefab pool.
 */
using DG.Tweening;
using Spine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace PrivoTro.DragonFire {
   public class CutsceneSpeechBubble : MonoBehaviour {
      /// <summary>
      /// A fully transparent colour tag: text wrapped in it still takes up layout space but cannot
      /// be seen, so the box can be sized for the whole page before typing starts.
      /// </summary>
      private const string notvisibleTag = "<color=#00000000>";
      private const string endTag = "</color>";

      /// <summary>
      /// Inspector values: typingDelay is unscaled seconds per revealed character,
      /// screenOffsetXClamp is compared against viewport x, screenOffsetYClamp caps viewport y, and
      /// moveUpTime is the move-up duration in seconds.
      /// </summary>
      [Serializable]
      public class Setting {
         public Sprite defaultAvatarImage;
         public float typingDelay;
         public float screenOffsetXClamp;
         public float screenOffsetYClamp;
         public float otherSpeakerOffset;
         public AnimationCurve movementAnimationCurve;
         public float moveUpTime;
         public Vector2 positionOffset;
      }

      /// <summary>
      /// globalSpeaker is the unit the bubble anchors to, speaker supplies the name and avatar, and
      /// their config Ids are compared to choose the extra horizontal offset.
      /// </summary>
      public class Data {
         public Unit globalSpeaker;
         public CardConfig speaker;
         public string messageText;
      }


      /// <summary>
      /// Visible is held only for an instant: the same call that sets it starts SetText, which
      /// switches straight to DisplayingText before its first yield.
      /// </summary>
      public enum State {
         Hide,
         Show,
         Visible,
         DisplayingText,
         TextDisplayed,
         WaitingForInput,
         isReadyForNewMessage,
         WaitForSignal,
         Move,
         Completed,
         Disposable
      }

      [SerializeField]
      private DragonFireText text;
      [SerializeField]
      private DragonFireText textName;
      [SerializeField]
      private Image avatar;
      [SerializeField]
      private RectTransform rect;
      [SerializeField]
      private GameObject tapToContinue;

      [SerializeField]
      private State state;

      /// <summary>
      /// Reused for every revealed character so that typing does not allocate a new builder on each
      /// step.
      /// </summary>
      private StringBuilder strBuilder = new StringBuilder();

      private Setting settings;
      private Data data;

      private Coroutine animatingText;

      /// <summary>
      /// Filled by ParseMessage; currentPage indexes it and is reset to 0 on every Activate.
      /// </summary>
      private String[] pages;
      private int currentPage;

      /// <summary>
      /// Makes the focus messages reposition the bubble only once per Activate.
      /// </summary>
      private bool positionUpdatedOnFocus;
      private bool isOtherSpeaker;

      /// <summary>
      /// Handle to the running move-up coroutine, or null when none is running; the Move case in
      /// Update relies on null to start only one.
      /// </summary>
      private Coroutine move;
      public bool isReady;

      private Camera cam {
         get { return BattleField.Instance.battleCamera; }
      }

      private Animator _animator;
      /// <summary>
      /// Lazily caches the first Animator found in the children; the Show, Hide and Hidden checks
      /// all go through it.
      /// </summary>
      private Animator animator {
         get {
            if (_animator == null) {
               _animator = GetComponentInChildren<Animator>();
            }
            return _animator;
         }
      }

      private RectTransform _backgroundRect;
      /// <summary>
      /// The animator's first child; its size gives the bubble width and height as fractions of the
      /// root canvas in SetPosition and MoveUpCoroutine.
      /// </summary>
      private RectTransform backgroundRect {
         get {
            if (_backgroundRect == null) {
               _backgroundRect = animator.transform.GetChild(0).GetComponent<RectTransform>();
            }
            return _backgroundRect;
         }
      }

      private int totalPages {
         get {
            return pages.Length;
         }
      }

      public bool isActive {
         get;
         private set;
      }
      public bool isCompleted {
         get {
            return state == State.Completed;
         }
      }
      public bool isReadyForNewMessage {
         get {
            return state == State.isReadyForNewMessage;
         }
      }
      public bool isWaitingForSignal {
         get {
            return state == State.WaitForSignal;
         }
      }
      /// <summary>
      /// Set when the bubble returns itself to the pool and cleared again by Activate.
      /// </summary>
      public bool isDisposable = false;

      /// <summary>
      /// Pooled objects are disabled and re-enabled, so these subscriptions are paired with
      /// OnDisable to avoid stacking duplicate listeners.
      /// </summary>
      private void OnEnable() {
         Messenger.AddListener("FocusInCompleted", UpdatePosition);
         Messenger.AddListener("ColorFocusComplete", UpdatePosition);
      }

      private void OnDisable() {
         Messenger.RemoveListener("FocusInCompleted", UpdatePosition);
         Messenger.RemoveListener("ColorFocusComplete", UpdatePosition);
      }

      public void Activate(Data data, Setting settings) {
         this.isDisposable = false;
         this.settings = settings;
         this.data = data;
         // True when the speaking card differs from the anchored unit's card, which adds
         // settings.otherSpeakerOffset to the horizontal offset.
         isOtherSpeaker = data.globalSpeaker.card.config.Id != data.speaker.Id;
         tapToContinue.SetActive(true);

         var name = PhoneUIMessageAvatars.Instance.FindName(data.speaker.characterName);
         // Falls back to the default avatar when no name is found, but the name label is still set
         // to whatever FindName returned.
         avatar.sprite = !String.IsNullOrEmpty(name) ? PhoneUIMessageAvatars.Instance[name] : settings.defaultAvatarImage;
         textName.Text = name;

         this.currentPage = 0;
         // Must run before PredetemineTextBoxSize, which indexes pages[currentPage].
         ParseMessage(data.messageText);
         PredetemineTextBoxSize();

         isActive = true;

         SetPosition(data.globalSpeaker);
         SetState(State.Show);
         animator.SetTrigger("Show");

         // Cleared so that the next focus message repositions the bubble once more.
         positionUpdatedOnFocus = false;
         
         DragonFireSound.PostEvent("Sequence_Boss_Dialogue", gameObject);
      }

      /// <summary>
      /// Restarts the move with a 0.3 trigger so that the state becomes Completed partway through
      /// the motion, and schedules Hide independently; whichever sets the state last decides the
      /// next step.
      /// </summary>
      public void MoveAndHide(float triggerDelay, float hideDelay) {
         if (move != null) {
            StopCoroutine(move);
         }
         move = StartCoroutine(MoveUpCoroutine(triggerDelay, 0.3f, State.Completed));
         HideWithDelay(hideDelay);
      }

      public void HideWithDelay(float delay) {
         // Uses a realtime wait, so the delay ignores Time.timeScale, unlike the scaled start
         // delay in MoveUpCoroutine.
         StartCoroutine(TriggerWithDelay(delay, Hide));
      }

      private void Hide() {
         animator.SetTrigger("Hide");
         SetState(State.Hide);
      }

      /// <summary>
      /// Only sets the state; Update starts the coroutine on the next frame.
      /// </summary>
      public void MoveUp() {
         SetState(State.Move);
      }

      private IEnumerator TriggerWithDelay(float delay, Action action) {
         yield return new WaitForSecondsRealtime(delay);
         action();
      }

      private void ParseMessage(String message) {
         // "A|B" gives two pages, and a message without '|' gives one page.
         pages = message.Split('|');
      }

      private void SetState(State newState) {
         state = newState;
      }

      //Fixes a bug where if we get the focus in before we reach battle, the position is wrong
      private void UpdatePosition() {
         // Guard so that repeated focus messages do not move the bubble after the first one.
         if (positionUpdatedOnFocus) {
            return;
         }
         positionUpdatedOnFocus = true;

         SetPosition(data.globalSpeaker);
      }

      /// <summary>
      /// Anchors the bubble at a single viewport point (anchorMin equals anchorMax) derived from
      /// the unit's "Target" bone, or its "Head" bone when "Target" is missing. The z of the
      /// viewport point is dropped when it is assigned to the Vector2 anchors.
      /// </summary>
      private void SetPosition(Unit unit) {
         var target = unit.animationHandler.skeletonAnimation.skeleton.FindBone("Target");
         if (target == null) {
            target = unit.animationHandler.skeletonAnimation.skeleton.FindBone("Head");
         }
         var targetPosition = target.GetWorldPosition(unit.animationHandler.skeletonAnimation.transform);

         //--START
         var rectSizeDeltaX = backgroundRect.sizeDelta.x * rect.localScale.x;
         var parentRectSizeDeltaX = backgroundRect.transform.root.GetComponent<RectTransform>().rect.size.x;
         // Bubble width as a fraction of the root canvas width, for example a 300-wide background
         // at scale 1 on a 1200-wide canvas gives 0.25.
         var centerOffsetX = rectSizeDeltaX / parentRectSizeDeltaX;

         var pos = cam.WorldToViewportPoint(targetPosition);

         var positionOffsetX = isOtherSpeaker ? settings.otherSpeakerOffset : 0;
         var x = settings.positionOffset.x + positionOffsetX;

         // The bubble keeps a positive offset when the target is on the left half and the unit
         // does not face Right, or when the unit faces Left and is left of the clamp. Otherwise
         // the offset plus the bubble width is negated: with positionOffset.x 0.05, no
         // other-speaker offset, centerOffsetX 0.25 and pos.x 0.7 facing Right, x becomes -0.3 and
         // pos.x becomes 0.4.
         if ((pos.x < 0.5f && unit.direction != Direction.Right) || (unit.direction == Direction.Left && pos.x < settings.screenOffsetXClamp)) {
            
         } else {
            x += centerOffsetX;
            x *= -1;
         }

         pos.x += x;
         pos.y += settings.positionOffset.y;//"offset" the target y
         // Keeps the anchor between the bottom edge of the screen and screenOffsetYClamp.
         pos.y = Mathf.Clamp(pos.y, 0, settings.screenOffsetYClamp);
         //--END

         rect.anchorMin = pos;
         rect.anchorMax = pos;
      }

      private void Update() {
         if (isActive) {
            switch (state) {
               case State.Show:
                  var currentAnimationInfo = animator.GetCurrentAnimatorStateInfo(0);

                  // Typing starts only after the Show clip has fully played, meaning its
                  // normalizedTime has reached 1.
                  if (currentAnimationInfo.IsName("Show")) {
                     if (currentAnimationInfo.normalizedTime >= 1f) {
                        SetState(State.Visible);
                        StopDisplayingTextCoroutine(true);
                     }
                  }
                  break;

               case State.TextDisplayed:
                  // Exposes completion through isWaitingForSignal so that outside code can decide
                  // when to move or hide the bubble.
                  SetState(State.WaitForSignal);
                  break;

               case State.Move:
                  if (move == null) {
                     // Switches to isReadyForNewMessage once 60% of the movement is done, and
                     // hides the continue prompt while moving.
                     move = StartCoroutine(MoveUpCoroutine(0, 0.6f, State.isReadyForNewMessage));
                     tapToContinue.SetActive(false);
                  }
                  break;

               case State.Disposable:
                  // Clearing isActive stops all further state handling until the next Activate.
                  isActive = false;

                  if (move != null) {
                     StopCoroutine(move);
                     move = null;
                  }

                  isDisposable = true;
                  BattleField.Instance.prefabPool.Reclaim(gameObject);
                  break;

               case State.Completed:
                  currentAnimationInfo = animator.GetCurrentAnimatorStateInfo(0);

                  // Hide goes to Completed and then to Disposable, each step gated on the "Hidden"
                  // state, so disposal takes at least two frames after the clip ends.
                  if (currentAnimationInfo.IsName("Hidden")) {
                     SetState(State.Disposable);
                  }
                  break;

               case State.Hide:
                  currentAnimationInfo = animator.GetCurrentAnimatorStateInfo(0);

                  if (currentAnimationInfo.IsName("Hidden")) {
                     SetState(State.Completed);
                  }
                  break;
            }
         }

         // Checked even while inactive, but OnClick ignores every state except WaitingForInput and
         // DisplayingText.
         if (Input.GetKeyUp(KeyCode.Escape)) {
            OnBackKeyPressed();
         }
      }

      /// <summary>
      /// Raises the anchor by the bubble's height fraction plus 0.02 over moveUpTime, shaped by the
      /// curve. For example, startY 0.6 with a background 200 high on a 1000-high canvas at scale 1
      /// gives endY 0.82. The state becomes onDoneState once t reaches triggerTime and again at the
      /// end, when move is cleared.
      /// </summary>
      private IEnumerator MoveUpCoroutine(float startDelay, float triggerTime, State onDoneState) {
         yield return new WaitForSeconds(startDelay);

         var time = settings.moveUpTime;

         var currentTime = 0f;

         var startY = rect.anchorMax.y;
         var centerOffsetY = backgroundRect.sizeDelta.y * rect.localScale.y / backgroundRect.transform.root.GetComponent<RectTransform>().rect.size.y;
         var endY = startY + centerOffsetY + 0.02f;

         while (currentTime < time) {
            currentTime += Time.deltaTime;
            // Clamping makes the last frame evaluate the curve at exactly t = 1.
            if (currentTime > time) {
               currentTime = time;
            }

            var t = currentTime / time;

            var anchor = Lerp(startY, endY, settings.movementAnimationCurve.Evaluate(t));
            var anchorMax = rect.anchorMax;
            var anchorMin = rect.anchorMin;
            anchorMax.y = anchor;
            anchorMin.y = anchor;

            rect.anchorMin = anchorMin;
            rect.anchorMax = anchorMax;

            OnTransitionUpdate(t, triggerTime, onDoneState);
            yield return null;
         }
         OnTranisitonEnd(onDoneState);
      }

      private float Lerp(float v0, float v1, float t) {
         return v0 + t * (v1 - v0);
      }

      private void OnTransitionUpdate(float normalizedTime, float triggerTime, State onDoneState) {
         // Fires on every frame after the threshold, not just once.
         if (normalizedTime >= triggerTime) {
            SetState(onDoneState);
         }
      }

      public void OnTranisitonEnd(State onDoneState) {
         move = null;
         SetState(onDoneState);
      }

      /// <summary>
      /// In DisplayingText a click finishes the current page at once. In WaitingForInput it either
      /// advances and retypes, or on the last page marks TextDisplayed; for three pages, the clicks
      /// on pages 0 and 1 advance and the click on page 2 completes.
      /// </summary>
      public void OnClick() {
         if (state == State.WaitingForInput) {
            if (currentPage < totalPages - 1) {
               currentPage++;
               StopDisplayingTextCoroutine(true);

            } else {
               SetState(State.TextDisplayed);
            }
         } else if (state == State.DisplayingText) {
            StopDisplayingTextCoroutine(false);
            FillCurrentPage();
            SetState(State.WaitingForInput);
         }
      }

      private void FillCurrentPage() {
         text.Text = pages[currentPage];
      }

      private void StopDisplayingTextCoroutine(bool restart = false) {
         // Stops any typing in progress; with restart set, typing starts over from the first
         // character of currentPage.
         if (animatingText != null) {
            StopCoroutine(animatingText);
         }

         if (restart) {
            animatingText = StartCoroutine(SetText());
         }
      }

      /// <summary>
      /// Reveals one character per typingDelay of unscaled time, keeping the remaining characters
      /// present but transparent so that line wrapping does not shift as text appears. For "Hi!",
      /// the first step shows "H" followed by "i!" inside the transparent tag. A typingDelay of 0
      /// reveals the whole page within one frame.
      /// </summary>
      private IEnumerator SetText() {
         SetState(State.DisplayingText);
         var timerTyping = 0f;
         var i = 0;
         var strVisible = String.Empty;
         var strNotVisible = pages[currentPage];

         PredetemineTextBoxSize();
         while (i < pages[currentPage].Length) {
            if (timerTyping >= settings.typingDelay) {
               timerTyping = 0;

               strVisible += pages[currentPage][i];
               // The characters after the i+1 already revealed.
               strNotVisible = pages[currentPage].Remove(0, i + 1);

               strBuilder.Length = 0;
               strBuilder.Append(strVisible);
               strBuilder.Append(notvisibleTag);
               strBuilder.Append(strNotVisible);
               strBuilder.Append(endTag);

               text.Text = strBuilder.ToString();

               i++;
            } else {
               timerTyping += Time.unscaledDeltaTime;
               yield return null;
            }
         }
         SetState(State.WaitingForInput);
      }

      private void PredetemineTextBoxSize() {
         // Writes the whole page invisibly so that the box takes its final size before any
         // character shows.
         text.Text = notvisibleTag + pages[currentPage] + endTag;
      }

      private void OnBackKeyPressed() {
         // The Escape key acts exactly like a tap on the bubble.
         OnClick();
      }
   }
}
