/*
 * Drives a card-pack opening sequence on a Spine skeleton as a state machine whose states play in
 * declared order. Each Update runs the current state's per-frame work, then moves to the next enum
 * value once CanEnterNextState allows it. The Hidden, Open and Move steps wait on inProgress,
 * which the Spine End event or a tween clears. In the Open state, horizontal pointer drags add up
 * in distance, which scrubs the opening animation until it reaches packWidth. Later states hand
 * the real card objects to a CardPackBoneController, then reparent them and broadcast completion
 * through Messenger.
 */
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using Spine;
using Spine.Unity;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Quaternion = UnityEngine.Quaternion;
using Vector3 = UnityEngine.Vector3;

namespace PrivoTro.DragonFire
{
    public class PackOpeningController : MonoBehaviour
    {
        /// <summary>
        /// The declared order is the order of play: Update advances by casting state + 1, so
        /// reordering or inserting members changes the sequence.
        /// </summary>
        public enum State
        {
            Hidden,
            Open,
            Move,
            RevealCards,
            ReplaceCards,
            Done
        }

        /// <summary>
        /// Keys into the animations table, each mapped to a Spine animation name.
        /// </summary>
        public enum Animation
        {
            Show,
            Open,
            Move,
            RevealCards
        }

        [SerializeField]
        private State _state;
        public State state { get { return _state; } private set { _state = value; } }

        private Canvas _canvas;
        /// <summary>
        /// Resolved on first use and cached; its scale feeds the pack size measurement.
        /// </summary>
        private Canvas canvas { get { return _canvas ?? (_canvas = transform.RootCanvas()); } }
        private Transform canvasRT { get { return canvas != null ? canvas.transform : null; } }

        public SkeletonAnimation skeletonAnimation;
        public SkeletonUtilityBone bagBone;
        public SkeletonUtilityBone allCardsBone;
        /// <summary>
        /// Cached by SampleOpenAnimation on its first successful lookup and reused after that,
        /// whatever name later calls pass.
        /// </summary>
        private Spine.Animation anim;
        
        public Transform bagBoneTransform;

        /// <summary>
        /// True while a Spine animation or the bag move tween plays; HandleEnd or the tween's
        /// completion clears it, and the Hidden, Open and Move states wait on it.
        /// </summary>
        private bool inProgress = false;

        /// <summary>
        /// Number of card slots, Card1 through Card5, that get the generic card back in the runtime
        /// skin.
        /// </summary>
        private const int CardsInSpineAnimation = 5;

        /// <summary>
        /// Set by pointer moves while the pack isn't fully opened and cleared on pointer up; in
        /// Open it picks between scrubbing and the idle hint or ease-back.
        /// </summary>
        private bool opening = false;

        private float _distance;

        /// <summary>
        /// Drag progress in 0..1, and 0 while the width is unmeasured; for example, distance 150
        /// over packWidth 300 gives 0.5.
        /// </summary>
        public float sampleAnimationProgress { get { return packWidth == 0 ? 0 : Mathf.Clamp01(distance / packWidth); } }

        public float distance
        {
            get { return _distance; }
            set { _distance = value; }
        }

        /// <summary>
        /// Only pointer drags can reach this, because UpdateInputData clamps distance to packWidth
        /// and the idle hint never passes 0.3 of it.
        /// </summary>
        public bool openingPackCompleted { get { return this.distance >= packWidth; } }

        /// <summary>
        /// Screen-space size of the pack, measured by GetPackWidth on entering Open.
        /// </summary>
        public float packWidth;
        public float packHeight;

        /// <summary>
        /// Progress at the last pointer up, used as the start value when easing the pose back to
        /// closed.
        /// </summary>
        private float lastDist01;

        /// <summary>
        /// Part2 length minus 0.4 s; drag progress 0..1 maps onto this span.
        /// </summary>
        private float openAnimationDuration;
        /// <summary>
        /// Full Part4 length; the reveal and replace phases are timed against it.
        /// </summary>
        private float revealAnimationDutation;

        private Camera cachedCam;

        private RectTransform rectTransform;

        /// <summary>
        /// Seconds for the closed-pose ease after release.
        /// </summary>
        private float lerpTime = 0.2f;
        /// <summary>
        /// Seconds without dragging before the idle hint wobble starts.
        /// </summary>
        private float timeLimit = 3.0f;

        /// <summary>
        /// Reused timer: the ease-back clock in Open, and the time since entering RevealCards in
        /// the two card phases.
        /// </summary>
        private float currentLerpTime;

        private float waitForUserTimer;

        private CardPackPopup _cardPackPopup;
        private CardPackPopup cardPackPopup { get { return _cardPackPopup ?? (_cardPackPopup = GetComponentInParent<CardPackPopup>()); } }

        /// <summary>
        /// Phase of the hint sine wave; starting at 1.5π makes sin equal −1, so the wobble begins
        /// at zero progress.
        /// </summary>
        private float startHintTimer;

        private static readonly Dictionary<Animation, string> animations = new Dictionary<Animation, string>
        {
            { Animation.Show, "Part1" },
            { Animation.Open, "Part2" },
            { Animation.Move, "Part3" },
            { Animation.RevealCards, "Part4" },
        };

        /// <summary>
        /// Records the color that UpdateCardPackImage uses, resets the skeleton, and slides the
        /// object in over one second; From() tweens from curPos back to the current local position.
        /// The object only turns active and starts the Show animation when the tween starts.
        /// </summary>
        public void StartAnimation(Vector3 screenPosition, int packColor)
        {
            this.packColor = packColor;
            this.skeletonAnimation.Reset();
            UpdateCardPackImage();
            this.cachedCam = MenuManager.instance.topCamera;

            var curPos = ((RectTransform)this.transform).InLocalSpacePosition(screenPosition);

            // Assigned directly rather than through EnterState, so the Hidden entry actions don't
            // run here.
            this.state = State.Hidden;
            this.transform.DOLocalMove(curPos, 1).From().SetEase(Ease.InOutCirc).OnStart(OnStartShowingPack);
        }

        /// <summary>
        /// Resets every real card, then jumps straight to RevealCards, which hands the cards to the
        /// bone controller again; the state change is skipped if RevealCards is already current.
        /// </summary>
        public void ContinueAnimation()
        {
            for (int i = 0; i < realCards.Count; i++)
            {
                realCards[i].Reset();
            }
            EnterState(State.RevealCards);
        }

        /// <summary>
        /// Shared completion callback, created once and reused by every card tween of every
        /// instance.
        /// </summary>
        private static TweenCallback bap;

        /// <summary>
        /// Slides each card toward viewport point (-0.5, -0.5), staggered 0.1 s per index,
        /// broadcasting OnCardRemovedFromScreen as each arrives, so three cards finish at 0.5, 0.6
        /// and 0.7 s. With all set, the bag bone also leaves toward (1.5, -0.5).
        /// </summary>
        public void Hide(bool all)
        {
            this.finishedAnimation = all;
            Vector3 showPos = rectTransform.ViewportToLocalSpacePosition(new Vector2(-0.5f, -0.5f));
            Vector3 hidePos = rectTransform.ViewportToLocalSpacePosition(new Vector2(1.5f, -0.5f));
            
            if (all)
                this.bagBone.transform.DOLocalMove(hidePos, 0.5f).SetEase(Ease.InOutCirc);

            for (var i = 0; i < realCards.Count; i++)
            {
                realCards[i].transform.DOLocalMove(showPos, 0.5f).SetEase(Ease.InOutCirc).SetDelay(0.1f*i).OnComplete(bap ?? (bap = () => { Messenger.Broadcast("OnCardRemovedFromScreen"); }));
            }
        }

        public void ResetSpeed()
        {
            Time.timeScale = 1f;
        }

        /// <summary>
        /// In Done, selects the first unflipped card whose parent sits right of x = −5, falling
        /// back to the first unflipped card anywhere, and returns once one is selected. Otherwise,
        /// including Done with every card flipped, it sets time to 1.4× unless the state is Open.
        /// Entering Hidden, Open or Done restores normal speed.
        /// </summary>
        public void Next()
        {
            if (state == State.Done)
            {
                foreach (var realCard in realCards)
                {
                    if (-5 < realCard.transform.parent.localPosition.x)
                    {
                        if (realCard.flipped)
                        {
                            continue;
                        }
                        realCard.Select();
                        return;
                    }
                }
                foreach (var realCard in realCards)
                {
                    if (realCard.flipped)
                    {
                        continue;
                    }
                    realCard.Select();
                    return;
                }
            }
            if (state != State.Open)
            {
                Time.timeScale = 1.4f;
            }
        }

        private void OnStartShowingPack()
        {
            // Start deactivates the object, so it is switched on here, when the slide-in tween
            // begins.
            gameObject.SetActive(true);
            // ChangeAnimation sets inProgress and its End event clears it, which lets Hidden
            // advance to Open.
            ChangeAnimation(animations[Animation.Show]);
        }

        /// <summary>
        /// Caches the RectTransform, keeps the object hidden until StartAnimation's tween,
        /// subscribes to global pointer events, and reads the animation lengths later timings rely
        /// on.
        /// </summary>
        private void Start()
        {
            rectTransform = transform as RectTransform;

            gameObject.SetActive(false);

            TouchEventsRegister.OnPointerMoveCallback += OnPointerMove;
            TouchEventsRegister.OnPointerUpCallback += OnPointerUp;

            boneController = GetComponent<CardPackBoneController>();

            openAnimationDuration = this.skeletonAnimation.Skeleton.Data.FindAnimation(animations[Animation.Open]).Duration - 0.4f;
            revealAnimationDutation = skeletonAnimation.Skeleton.Data.FindAnimation(animations[Animation.RevealCards]).Duration;
        }

        private void OnDestroy()
        {
            TouchEventsRegister.OnPointerMoveCallback -= OnPointerMove;
            TouchEventsRegister.OnPointerUpCallback -= OnPointerUp;
            // Also drops the subscription that ChangeAnimation adds.
            this.skeletonAnimation.state.End -= HandleEnd;
        }

        /// <summary>
        /// Per-frame work of the current state; only Open and the two card phases do anything.
        /// </summary>
        private void UpdateCurrentState()
        {
            switch (state)
            {
                case State.Hidden:
                    break;
                    case State.Open:
                    if (!inProgress)
                    {
                        // While dragging, the pose follows distance; once progress reaches 1,
                        // Part2 restarts at progress × openAnimationDuration and plays out, and
                        // the inProgress it sets stops this branch until its End event.
                        if (opening)
                        {
                            if (SampleOpenAnimation(animations[Animation.Open], sampleAnimationProgress))
                            {
                                ChangeAnimation(animations[Animation.Open], sampleAnimationProgress * this.openAnimationDuration);
                            }
                            // Dragging resets the idle clock and the hint phase.
                            waitForUserTimer = 0;
                            startHintTimer = 1.5f * Mathf.PI;
                        }
                        else
                        {
                            waitForUserTimer += Time.deltaTime;

                            // Idle hint: progress = (sin(phase) + 1) × 0.15, swinging between 0
                            // and 0.3 with a 2π-second period and peaking after π seconds;
                            // distance follows it, so a new drag continues from the hinted pose.
                            if (waitForUserTimer >= timeLimit)
                            {
                                float resultTime = (Mathf.Sin(startHintTimer) + 1) * 0.15f;
                                startHintTimer += Time.deltaTime;

                                distance = resultTime * packWidth;

                                SampleOpenAnimation(animations[Animation.Open], resultTime);
                            }
                            else if (!openingPackCompleted)
                            {
                                // Released before completion: distance drops to zero and the pose
                                // eases from lastDist01 to closed with OutQuad, stopping once
                                // currentLerpTime passes 0.2 s.
                                distance = 0f;
                                if (currentLerpTime <= lerpTime)
                                {
                                    currentLerpTime += Time.deltaTime;

                                    var lerpedValue = Mathf.Clamp01(DOVirtual.EasedValue(lastDist01, 0f, currentLerpTime / lerpTime, Ease.OutQuad));

                                    SampleOpenAnimation(animations[Animation.Open], lerpedValue);
                                }
                            }
                        }
                    }

                    break;
                    case State.Move:
                    break;
                    case State.RevealCards:
                    // Clock for the reveal phase, which CanEnterNextState compares against a share
                    // of the Part4 length.
                    currentLerpTime += Time.deltaTime;
                    
                    break;
                    case State.ReplaceCards:
                    currentLerpTime += Time.deltaTime;
                    // The replace phase covers Part4 from the replace share to its end, mapped to
                    // 0..1: with a 2 s animation and replaceSpinePercentage 0.5, alpha is 1, and
                    // at 1.5 s the cards update with 0.25.
                    var alpha = (revealAnimationDutation * boneController.replaceSpinePercentage);
                    var animProgress = (currentLerpTime - alpha) / (revealAnimationDutation - alpha);
                    boneController.UpdateCards(animProgress);
                    break;
                case State.Done:
                    break;
            }
        }

        /// <summary>
        /// Hidden and Move wait on inProgress, and Open also needs a finished drag. The card phases
        /// wait on currentLerpTime, and Done never advances.
        /// </summary>
        private bool CanEnterNextState()
        {
            switch (state)
            {
                case State.Hidden:
                    return !inProgress;
                case State.Open:
                    return !inProgress && (openingPackCompleted);
                    case State.Move:
                    return !inProgress;
                case State.RevealCards:
                    return revealAnimationDutation*boneController.replaceSpinePercentage < currentLerpTime;
                    case State.ReplaceCards:
                    return revealAnimationDutation  < currentLerpTime;
                    case State.Done:
                    return false;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Runs the entry actions once per change; a repeated state is ignored.
        /// </summary>
        private void EnterState(State nextState)
        {
            if (state == nextState) return;
            state = nextState;
            switch (state)
            {
                case State.Hidden:
                    ResetSpeed();
                    break;
                  case State.Open:
                    ResetSpeed();
                    waitForUserTimer = 0;
                    startHintTimer = 1.5f * Mathf.PI;
                    // Measured here so drag progress uses the pack's current on-screen size.
                    GetPackWidth();
                    Messenger.Broadcast("OnCardPackReadyToOpen");
                    DragonFireSound.PostEvent("Play_CPO_PACK_OPENING_GLOWLOOP", gameObject);
                    break;
                  case State.Move:
                    MoveBag();
                    Messenger.Broadcast("OnCardPackOpen");
                    DragonFireSound.PostEvent("Play_CPO_PACK_TRANSITION_TO_RIGHT", gameObject);
                    DragonFireSound.PostEvent("Stop_CPO_PACK_OPENING", gameObject);
                    DragonFireSound.PostEvent("Stop_CPO_PACK_OPENING_GLOWLOOP", gameObject);
                    break;
                  case State.RevealCards:
                      // Restarts the reveal clock and hands the real cards to the bone controller
                      // before Part4 plays.
                      currentLerpTime = 0;
                      boneController.Reset();
                      boneController.Init(realCards.ToArray());
                    ChangeAnimation(animations[Animation.RevealCards]);
                    DragonFireSound.PostEvent("Play_CPO_CARDS_PEEK", gameObject);
                    DragonFireSound.PostEvent("Play_CPO_CARDS_DEAL_FROM", gameObject);
                    DragonFireSound.PostEvent("Play_CPO_CARDS_DEAL_TO", gameObject);
                      break;
                  case State.ReplaceCards:
                      boneController.ReplaceSpineCards();
                    break;
                  case State.Done:
                    // Cards are released from the bone controller before SwapCards makes them
                    // swipeable outside the animation.
                    boneController.Reset();
                    SwapCards();
                    ResetSpeed();
                    Messenger.Broadcast("CardPackOpenAnimationComplete");
                    break;
            }
        }

        /// <summary>
        /// Subscribed to the Spine End event; clearing inProgress lets the gated states advance.
        /// </summary>
        private void HandleEnd(Spine.AnimationState state, int trackIndex)
        {
            inProgress = false;
        }

        private void Update()
        {
            UpdateCurrentState();
            if (CanEnterNextState())
            {
                // Advances to the next declared enum value, at most one step per frame.
                EnterState((State)((int)state + 1));
            }
        }

        /// <summary>
        /// Projects the skeleton mesh bounds, scaled by the root canvas x scale, to screen from the
        /// pack's position. min differs from max only in x, giving width; max1 differs from max
        /// only in y, giving height.
        /// </summary>
        private void GetPackWidth()
        {
            var bound = MeshUtils.GetMeshBounds(this.skeletonAnimation.gameObject);
            var max = bound.max * canvasRT.localScale.x;
            var min = new Vector3(bound.min.x * canvasRT.localScale.x, max.y, max.z);
            var max1 = new Vector3(max.x, bound.min.y * canvasRT.localScale.x, max.z);
            this.packWidth = (cachedCam.WorldToScreenPoint(transform.position + max) - cachedCam.WorldToScreenPoint(transform.position + min)).magnitude;
            this.packHeight = (cachedCam.WorldToScreenPoint(transform.position + max) - cachedCam.WorldToScreenPoint(transform.position + max1)).magnitude;
        }

        /// <summary>
        /// Poses the skeleton at a fraction of openAnimationDuration without changing the animation
        /// state. Returns true only at progress 1 or more, leaving the pose as is; it returns false
        /// when the skeleton or animation is missing, or after sampling.
        /// </summary>
        private bool SampleOpenAnimation(string animName, float progress01)
        {
            var skeleton = skeletonAnimation.skeleton;
            if (skeleton == null) return false;
            if (anim == null)
            {
                anim = skeleton.Data.FindAnimation(animName);
                if (anim == null) return false;
            }

            if (progress01 >= 1) return true;

            anim.Apply(skeleton, 0, progress01 * openAnimationDuration, false, null);
            skeleton.Update(Time.deltaTime);
            skeleton.UpdateWorldTransform();

            return false;
        }

        /// <summary>
        /// Positive x deltas open the pack and negative ones close it; the clamp keeps distance
        /// within 0..packWidth.
        /// </summary>
        private void UpdateInputData(float delta)
        {
            this.distance += delta;
            this.distance = Mathf.Clamp(this.distance, 0f, this.packWidth);
        }

        /// <summary>
        /// Moves the whole controller to viewport point (0.8, 0.33) over 0.5 s; inProgress stays
        /// set until the tween completes, which holds the Move state.
        /// </summary>
        private void MoveBag()
        {
            this.bagBone.position = true;
            this.allCardsBone.position = true;
            var moveToPosition = rectTransform.ViewportToLocalSpacePosition(new Vector2(0.8f, 0.33f));
            this.inProgress = true;
            this.transform
                .DOLocalMove(moveToPosition, 0.5F)
                .SetEase(Ease.InOutCirc)
                .OnComplete(() =>
                {
                    inProgress = false;
                });
            this.inProgress = true;
        }

        /// <summary>
        /// Turns on each card and gives each card's parent SwipeElement a WorldSpaceSwipeElement,
        /// reusing one if present, tied to the canvas camera. Then it moves the cards' parent under
        /// outsideCanvasCardsParent, keeping world position.
        /// </summary>
        private void SwapCards()
        {
            for (int i = 0; i < realCards.Count; i++)
            {
                realCards[i].TurnOn();
            }

            foreach (var realCard in realCards)
            {
                SwipeElement swipeElement = realCard.GetComponentInParent<SwipeElement>();

                swipeElement.GetOrAddComponent<WorldSpaceSwipeElement>().Init(swipeElement.swipeController, canvas.worldCamera);
            }

            this.realCardsParent
                .transform.SetParent(this.outsideCanvasCardsParent, true);
        }

        /// <summary>
        /// Plays an animation from playTime seconds and sets inProgress until its End event,
        /// reapplying the skin after the reset. Removing HandleEnd before adding it keeps one
        /// subscription across repeated calls.
        /// </summary>
        private void ChangeAnimation(string animName, float playTime = 0)
        {
            this.inProgress = true;
            this.skeletonAnimation.AnimationName = animName;
            this.skeletonAnimation.Reset();

            UpdateCardPackImage();

            this.skeletonAnimation.state.GetCurrent(0).Time = playTime;

            this.skeletonAnimation.state.End -= HandleEnd;
            this.skeletonAnimation.state.End += HandleEnd;
        }

        /// <summary>
        /// A pointer up anywhere ends dragging; in Open it restarts the ease-back clock and stores
        /// the progress to ease from.
        /// </summary>
        private void OnPointerUp(PointerEventData eventData)
        {
            this.opening = false;
            if (state == State.Open)
                this.currentLerpTime = 0;

            lastDist01 = sampleAnimationProgress;
        }

        /// <summary>
        /// Only horizontal movement counts, and only in Open before completion; once complete,
        /// opening turns false and further moves are ignored.
        /// </summary>
        private void OnPointerMove(PointerEventData eventData)
        {
            if (state != State.Open) { return;}

            this.opening = !openingPackCompleted;
            if (this.opening)
            {
                this.UpdateInputData(eventData.delta.x);
            }
        }

        public Transform realCardsParent;
        public Transform outsideCanvasCardsParent;

        public bool finishedAnimation;
        private Skin skin;
        private int packColor;
        /// <summary>
        /// Card objects driven by the bone controller and later made swipeable; their order sets
        /// Hide's stagger and Next's search order.
        /// </summary>
        public List<CardFlipController> realCards = new List<CardFlipController>();

        private CardPackBoneController boneController;

        /// <summary>
        /// Builds the runtime skin once per controller and applies it on every call. The skeleton
        /// updates first so it carries its base skin, whose Card slot attachments give the sizes to
        /// keep. Pack and tear use color-specific sprites, e.g. packColor 2 gives
        /// CardPackImage2Pack, and Pack_Inside is copied from the PackSkin skin.
        /// </summary>
        private void UpdateCardPackImage()
        {
            if (skin == null)
            {
                skeletonAnimation.Update();
                skeletonAnimation.LateUpdate();

                Skin baseSkin = skeletonAnimation.skeleton.Skin;
                skin = new Skin("CardPackSkin");

                string slotName = "Pack";
                string attachmentName = slotName + "_Skin";
                string spriteName = "CardPackImage" + packColor + "Pack";

                AddToSkin<RegionAttachment>(skin, slotName, attachmentName, spriteName);

                slotName = "Pack_Tear";
                attachmentName = slotName + "_Skin";
                spriteName = "CardPackImage" + packColor + "Tear";

                AddToSkin<MeshAttachment>(skin, slotName, attachmentName, spriteName);

                for (int i = 1; i <= CardsInSpineAnimation; i++)
                {
                    slotName = "Card" + i;
                    attachmentName = slotName + "_Skin";
                    spriteName = "CardBackGeneric";
                    AddRegionSkinKeepingSize(skin, slotName, attachmentName, spriteName, baseSkin);
                }

                slotName = "Pack_Inside";
                attachmentName = slotName + "_Skin";
                spriteName = "CardPackImage" + packColor + "Tear";

                int slotIndex = skeletonAnimation.skeleton.FindSlotIndex(slotName);
                Attachment a = skeletonAnimation.skeleton.GetAttachment(skeletonAnimation.skeleton.data.FindSkin("PackSkin"), slotName, attachmentName);
                skin.AddAttachment(slotIndex, attachmentName, a);
            }

            skeletonAnimation.skeleton.SetSkin(skin);
        }


        /// <summary>
        /// The sprite of that asset name from the asset cache; a missing one logs a warning and
        /// gives null.
        /// </summary>
        private Sprite FindSprite(string spriteName)
        {
            AssetConfig assetConfig = GameManagers.Instance.AssetConfigs.FindAssetConfig(spriteName);
            Sprite sprite = assetConfig == null ? null : AssetManagement.Instance.AssetCache.GetAsset<Sprite>(assetConfig.Bundle, assetConfig.Name);
            if (sprite == null)
            {
                Debug.LogWarning("Sprite not found for name = " + spriteName);
            }
            return sprite;
        }

        /// <summary>
        /// Swaps in a sprite for a slot. A mesh attachment copies the geometry of the PackSkin
        /// original and is skipped if that original is missing. Any other type becomes a region
        /// attachment. A missing slot or sprite logs a warning and adds nothing.
        /// </summary>
        private void AddToSkin<T>(Skin skin, string slotName, string attachmentName, string spriteName)
        {
            int slotIndex = this.skeletonAnimation.skeleton.FindSlotIndex(slotName);
            if (slotIndex == -1)
            {
                Debug.LogWarning("Slot index is -1 for slot = " + slotName);
                return;
            }

            Sprite sprite = FindSprite(spriteName);
            if (sprite == null)
            {
                return;
            }

            if (typeof(T) == typeof(MeshAttachment))
            {
                var originalAttachment = (MeshAttachment)this.skeletonAnimation.skeleton.GetAttachment(this.skeletonAnimation.skeleton.data.FindSkin("PackSkin"), slotName, attachmentName);

                if (originalAttachment != null)
                {
                    skin.AddAttachment(slotIndex, attachmentName, sprite.ToMeshAttachment(originalAttachment));
                }
            }
            else
            {
                var attachment = sprite.ToRegionAttachment(sprite.name);

                skin.AddAttachment(slotIndex, attachmentName, attachment);
            }
        }

        /// <summary>
        /// Adds a region attachment for the sprite, scaled to fit inside the base skin's attachment
        /// for the same slot while keeping the sprite's aspect. An original of 100×150 and a sprite
        /// of 200×200 give ratios 0.5 and 0.75, so the sprite becomes 100×100; without an original
        /// region it keeps its own size.
        /// </summary>
        private void AddRegionSkinKeepingSize(Skin skin, string slotName, string attachmentName, string spriteName, Skin originalSkin)
        {
            int slotIndex = this.skeletonAnimation.skeleton.FindSlotIndex(slotName);
            if (slotIndex == -1)
            {
                Debug.LogWarning("Slot index is -1 for slot = " + slotName);
                return;
            }

            Sprite sprite = FindSprite(spriteName);
            if (sprite == null)
            {
                return;
            }

            var attachment = sprite.ToRegionAttachment(sprite.name);
            // Same object as attachment, so the scaling below changes what is added to the skin.
            var newAttachment = attachment;

            var curAttachment = originalSkin.GetAttachment(slotIndex, attachmentName);

            var curRegionAttachment = curAttachment as RegionAttachment;
            if (curRegionAttachment != null && newAttachment != null)
            {
                var ratio = Mathf.Min(curRegionAttachment.Width/newAttachment.Width, curRegionAttachment.Height/newAttachment.Height);
                newAttachment.width = newAttachment.width*ratio;
                newAttachment.height = newAttachment.height*ratio;
                // Recomputes the quad corners from the new width and height.
                newAttachment.UpdateOffset();
            }

            skin.AddAttachment(slotIndex, attachmentName, attachment);
        }
    }
}
