/*
 * Receives DisplayTooltip and HideTooltip broadcasts and shows each valid message as an
 * instantiated IngameMessageView, stacked downward from displayTarget. The first message slides in
 * from hideTarget; later ones scale up in place below the lowest one. Each Display record keeps
 * its target y, which is set before its tween ends, along with its view, data, running tween and
 * dismiss deadline. Update dismisses expired records, and HideTooltip slides a record back to
 * hideTarget, destroys it when the slide completes and re-stacks the displays beneath it. The
 * canvas is enabled, and OnMessageGroup broadcast, on every display; when the last record is
 * removed the canvas is disabled and OnMessageGroupEmpty is broadcast.
 */
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using PrivoTro.DragonFire;
using UnityEngine;

namespace PrivoTro.DragonFire
{
    public class MessageGroupManager : MonoBehaviour, IMessageQueueHandler
    {
        public Canvas canvas;
        public Transform messageRoot;   //  they don't necessarily start at zero
        public Transform displayTarget; //  spider messages appear here
        public Transform hideTarget;    //  spiders start at / slide to this point
        //  animation
        public AnimationCurve customDisplayTweenCurve;
        public AnimationCurve customScaleTweenCurve;

        /// <summary>
        /// Also acts as the filter: only data this template reports as valid is displayed or hidden
        /// here.
        /// </summary>
        public IngameMessageView messageViewTemplate;

        public float defaultMessageDisplayTime = 4.0f;
        public float messageOverlapTime = 1.0f;

        /// <summary>
        /// Vertical gap between a message's bottom edge and the next message's top.
        /// </summary>
        public float messageSpacing = 15.0f;

        [Header("Calibration for animations from out of screen")]
        public float showTime = 0.5f;
        public float hideTime = 0.3f;
        public Ease hideEasing = Ease.InSine;

        [Header("Calibration for scale animations")]
        public float scaleShowTime = 0.5f;

        /// <summary>
        /// y holds where the view is headed, not where it currently is, so layout math works while
        /// tweens are running.
        /// </summary>
        public class Display
        {
            public float y;
            public IngameMessageView view;
            public TooltipManager.TooltipData data;

            public DG.Tweening.Tweener currentTween;

            public float dismissTime;

            public bool alreadyDismissed;
        }

        public bool emptyQueue
        {
            get
            {
                return currentDisplays.Count == 0;
            }
        }

        //  current state
        private List<Display> currentDisplays = new List<Display>();

        #region Main

        /// <summary>
        /// The canvas stays hidden until the first message arrives; the object persists across
        /// scene loads.
        /// </summary>
        private void Awake()
        {
            canvas.enabled = false;
            DontDestroyOnLoad(gameObject);
        }

        #endregion

        #region Events

        private void OnEnable()
        {
            //  listen to appear/disappear events
            Messenger<TooltipManager.TooltipData>.AddListener("DisplayTooltip", DisplayTooltip);
            Messenger<TooltipManager.TooltipData>.AddListener("HideTooltip", HideTooltip);
        }

        private void OnDisable()
        {
            Messenger<TooltipManager.TooltipData>.RemoveListener("DisplayTooltip", DisplayTooltip);
            Messenger<TooltipManager.TooltipData>.RemoveListener("HideTooltip", HideTooltip);
        }

        private void DisplayTooltip(TooltipManager.TooltipData data)
        {
            if (!messageViewTemplate.ValidFor(data))
            {
                return;
            }

            // Passed by ref, so data may be replaced, and the replacement is what the view and the
            // record store.
            TooltipManager.AssignMenuState(ref data);

            canvas.enabled = true;
            Messenger.Broadcast("OnMessageGroup");

            IngameMessageView messageView = Instantiate(messageViewTemplate, messageRoot, false) as IngameMessageView;
            messageView.SetMessageData(data);
            messageView.OnPreDisplay();

            Display d = new Display
            {
                view = messageView,
                data = data
            };

            // With no other display the message slides in from hideTarget to displayTarget;
            // otherwise it pops in by scaling at the next free slot below.
            if (currentDisplays.Count == 0)
            {
                messageView.transform.localPosition = hideTarget.localPosition;
                d.y = displayTarget.localPosition.y;

                SlideMessageDisplay(d, displayTarget.localPosition);

                // OnDisplay runs only when the slide-in completes; if that tween is killed first,
                // it does not run.
                d.currentTween.OnComplete(d.view.OnDisplay);
            }

            else
            {
                var messagePosition = GetPositionForNextMessage(
                    displayTarget.localPosition,
                    messageSpacing,
                    currentDisplays
                );
                d.y = messagePosition.y;

                ScaleMessageDisplay(d, messagePosition);
            }

            // With defaults 4, 1 and 0.3 the threshold is 5.3 s: a delay of 8 gives 9 s on screen,
            // while a delay of 3, or an audio message with duration 0, gives 4 s.
            var timeToDismiss = data.duration > defaultMessageDisplayTime + messageOverlapTime + hideTime
                      ? data.duration + messageOverlapTime
                      : defaultMessageDisplayTime;

            d.dismissTime = Time.realtimeSinceStartup + timeToDismiss;

            currentDisplays.Add(d);
            // Swiping is enabled only when the new display is top-most at the moment it is added.
            messageView.GetComponent<SwipeAwayMessage>().enabled = IsTopMostMessage(d, displayTarget.localPosition, currentDisplays);
        }

        private void Update()
        {
            Display d = null;
            for (int i = 0; i < currentDisplays.Count; i++)
            {
                d = currentDisplays[i];

                // alreadyDismissed keeps a display from being dismissed again in later frames
                // while its hide tween runs and it is still in the list.
                if (Time.realtimeSinceStartup > d.dismissTime && !d.alreadyDismissed)
                {
                    d.view.Dismiss();
                    d.alreadyDismissed = true;
                    HideTooltip(d);
                }
            }
        }

        private void HideTooltip(TooltipManager.TooltipData data)
        {
            if (!messageViewTemplate.ValidFor(data))
            {
                return;
            }

            // Looks up the display shown with this data object; data with no matching display, for
            // example one already removed, is ignored.
            Display d = currentDisplays.FirstOrDefault(x => x.data == data);

            if (d == null)
            {
                return;
            }

            HideTooltip(d);
        }

        private void HideTooltip(Display display)
        {
            // Any running tween on this display is killed first, so an unfinished slide-in never
            // calls OnDisplay.
            SlideMessageDisplay(display, hideTarget.localPosition);
            display.view.OnPreHide();

            // From here on, the re-stack comparison below uses the hideTarget's y as this
            // display's y.
            display.y = hideTarget.localPosition.y;

            display.currentTween.OnComplete(() =>   //  destroy the mover afterwards
            {
                display.view.OnHide();
                Destroy(display.view.gameObject);   //	remove the message gameobject
                currentDisplays.Remove(display);

                if (emptyQueue)
                {
                    canvas.enabled = false;
                    Messenger.Broadcast("OnMessageGroupEmpty");
                }
            });

            //  other messages may shift position
            foreach (Display d in currentDisplays.OrderByDescending(d => d.y))
            {
                //  only the ones above this one
                if (d.y < display.y)
                {
                    // Displays are visited by descending y, so each new slot is computed from
                    // displays with greater y that have already been given their new y. Example
                    // with root y 0, heights 100 and spacing 15: slots are 0, -115 and -230.
                    var messagePosition = GetPositionForNextMessage(
                    displayTarget.localPosition,
                    messageSpacing,
                    GetAllDisplaysAbove(d, currentDisplays)
                    );

                    d.y = messagePosition.y;

                    SlideMessageDisplay(d, messagePosition);

                    //  new display could be top most
                    if (IsTopMostMessage(d, displayTarget.localPosition, currentDisplays))
                    {
                        // Swipe is only switched on here, never off, so a display that gains the
                        // top spot becomes swipeable.
                        d.view.GetComponent<SwipeAwayMessage>().enabled = true;
                    }
                }
            }
        }

        /// <summary>
        /// Kill(false) stops the old tween without completing it, so its OnComplete callback is
        /// skipped; OnKill clears currentTween so the next slide starts fresh.
        /// </summary>
        public void SlideMessageDisplay(Display display, Vector3 to)
        {
            if (display.currentTween != null && display.currentTween.IsActive())
            {
                display.currentTween.Kill(false);
            }

            display.currentTween = display.view.transform.DOLocalMove(to,
                                                               showTime)
                                                   .SetEase(customDisplayTweenCurve)
                                                   .OnKill(() => { display.currentTween = null; });
        }

        /// <summary>
        /// Places the view at once and grows it from zero scale, calling OnDisplay when the scale
        /// tween starts; this tween is not stored in currentTween, so a later slide does not stop
        /// it.
        /// </summary>
        public void ScaleMessageDisplay(Display display, Vector3 position)
        {
            display.view.transform.localPosition = position;
            display.view.transform.localScale = Vector3.zero;

            display.view.transform.DOScale(Vector3.one, scaleShowTime)
                   .SetEase(customScaleTweenCurve)
                   .OnStart(display.view.OnDisplay);
        }

        static Vector3 GetPositionForPreviousMessage(Display display, Vector3 rootPosition, IEnumerable<Display> currentDisplays)
        {
            var prevDisplay = currentDisplays.Where(x => x.y > display.y).Aggregate((d1, d2) => d1.y < d2.y ? d1 : d2);
            var prevPos = prevDisplay.view.transform.localPosition;

            return prevPos.y < rootPosition.y ? prevPos : rootPosition;
        }

        /// <summary>
        /// Needs a non-empty sequence, since Aggregate throws on empty input. It takes the display
        /// with the smallest y and returns a slot one view-height plus spacing lower, or
        /// rootPosition when even that smallest y lies above the root.
        /// </summary>
        static Vector3 GetPositionForNextMessage(Vector3 rootPosition, float spacing, IEnumerable<Display> currentDisplays)
        {
            Display topMostItem = currentDisplays.Aggregate((d1, d2) => d1.y < d2.y ? d1 : d2);

            if (topMostItem == null || topMostItem.y > rootPosition.y)
            {
                return rootPosition;
            }

            Vector3 position = topMostItem.view.transform.localPosition;
            position.y = topMostItem.y;
            position.y -= topMostItem.view.GetComponent<RectTransform>().rect.height;
            position.y -= spacing;

            return position;
        }

        /// <summary>
        /// Returns displays with a greater y than the given one, which are the ones earlier in the
        /// downward stack.
        /// </summary>
        static IEnumerable<Display> GetAllDisplaysAbove(Display display, IEnumerable<Display> currentDisplays)
        {
            return currentDisplays
                .Where(d => d.y > display.y);
        }

        /// <summary>
        /// Determines whether a certain ingame message view is top most in the
        /// currently visible hierarchy of up to 2 ingame messages.
        /// NOTE: only 2 ingame messages can be visible at once through this system.
        /// TUTORIAL SHOULD USE ANOTHER ONE, IN ORDER TO OBEY THIS
        /// </summary>
        /// <returns><c>true</c> if is top most message the specified display rootPosition currentDisplays; otherwise, <c>false</c>.</returns>
        /// <param name="display">Display.</param>
        /// <param name="rootPosition">Root position.</param>
        /// <param name="currentDisplays">Current displays.</param>
        static bool IsTopMostMessage(Display display, Vector3 rootPosition, IEnumerable<Display> currentDisplays)
        {
            //  if there is only one, it is always on top (this case should
            //  actually never happen, but still.
            if (currentDisplays.Count(d => d != null && !d.alreadyDismissed) <= 1)
            {
                return true;
            }

            //  get two highest displays
            IEnumerable<Display> topTwo = currentDisplays.Where(d => d.y <= rootPosition.y + 20f); //  add a bit overlap

            // Only displays at or below the root plus a 20-unit margin count; if one or none
            // remain, the given display is treated as top-most.
            if (topTwo.Count() <= 1)
            {
                return true;
            }

            // Among those, the one with the greatest y, closest to displayTarget, is top-most.
            // Example: with y values 0 and -115, only the display at 0 qualifies.
            Display topMost = topTwo.Aggregate((d1, d2) => d1.y > d2.y ? d1 : d2);
            return topMost == display;
        }
        #endregion
    }
}
