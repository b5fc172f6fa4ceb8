/*
 * Moves and displays the player's hero on the episode map. Its data getters read gear, avatar
 * pieces, colors and gender from ClientMetaGame.MetaPlayer, while GetState and GetDirection report
 * what the Walk coroutine sets. Init must run before the first Update, because Update drives the
 * CharacterAnimationHandler that Init fetches and sets up. Each method that starts a walk first
 * stops the coroutine in walkUpdater, so one walk runs at a time. Presses on the current level
 * slot lower the hero to y zero until release.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;
using System.Collections.Generic;
using PrivoTro.DragonFire.SinglePlayerEpisodes;
using PrivoTro.TelnoRio;

namespace PrivoTro.DragonFire
{
    public class MapHero : MonoBehaviour, IAnimatedObject, IGearDataSource
    {
        CharacterAnimationHandler animHandler;
        Transform cachedTransform;
        Direction direction = Direction.Right;
        Unit.State state;
        Vector3 walkToTarget;
        /// <summary>
        /// World units per second: Walk takes distance / speed seconds, so 20 units at 10 takes 2
        /// seconds; at zero the walk would never end.
        /// </summary>
        public float speed = 10.0f;
        public EpisodeNode currentNode;
        public EpisodeNode previousNode;

        private Vector3 heroMenuModePosition;

        public List<GearConfig> GetGearConfig()
        {
            return ClientMetaGame.MetaPlayer.ActiveGear;
        }
        public List<AvatarPieceConfig> GetAvatarCustomization()
        {
            return ClientMetaGame.MetaPlayer.AvatarCustomization;
        }
        public ItemId GetAvatarPieceColor(GearType forType)
        {
            return ClientMetaGame.MetaPlayer.GetAvatarPieceColorCustomization(forType);
        }

        public Color GetSkinColor()
        {
            return ClientMetaGame.MetaPlayer.skinColor;
        }

        public Gender GetGender()
        {
            return ClientMetaGame.MetaPlayer.gender;
        }

        public Direction GetDirection()
        {
            return direction;
        }

        public Unit.State GetState()
        {
            return state;
        }

        public bool IsHurt()
        {
            return false;
        }

        public bool ShouldPrewarm() { return false; }

        public void OnAnimationTrigger(string animation, string trigger, string customData) { }

        public GearCustomizationData GetGearCustomization(string gearId)
        {
            return ClientMetaGame.MetaPlayer.GetGearCustomizationData(gearId);
        }

        public void OnAnimationEnd(string animation) 
        {
        }

        public void OnAnimationStart(string animation) 
        {
        }

        public Color GetTint()
        {
            return new Color(1, 1, 1, 1);
        }

        public Color GetHitColor()
        {
            return Color.clear;
        }

        public float GetAlpha()
        {
            return 1;
        }

        public float GetTimeScale()
        {
            return 1;
        }

        public string GetAnimationOverride()
        {
            return null;
        }

        public Card GetCard()
        {
            return null;
        }

        public void PlaySound(string eventName)
        {
            DragonFireSound.PlaySoundEvent(this, eventName);
        }

        /// <summary>
        /// endScale records the full scale that ShowOrHide(true) tweens back to, so it is read here
        /// before any hide can shrink localScale to zero. The listener added here is removed in
        /// OnDestroy.
        /// </summary>
        void Awake()
        {
            cachedTransform = this.transform;
            endScale = cachedTransform.localScale;
            Messenger<LevelSlot, bool>.AddListener("OnLevelNodePressed", OnLevelNodePressed);
        }

        void OnDestroy()
        {
            Messenger<LevelSlot, bool>.RemoveListener("OnLevelNodePressed", OnLevelNodePressed);
        }

        public void SetToMenuModePosition()
        {
            cachedTransform.position = heroMenuModePosition;
        }

        private Coroutine walkUpdater = null;
        private Vector3 endScale = Vector3.zero;
        private float restoreY = 0;

        private Tween currentShowHide = null;
        /// <summary>
        /// Kill(false) stops the running tween without completing it, so the new tween starts from
        /// the current scale; instant gives a zero-length tween instead of 0.5 seconds.
        /// </summary>
        public void ShowOrHide(bool show, bool instant = false)
        {
            if (currentShowHide != null)
                currentShowHide.Kill(false);

            float time = instant ? 0f : 0.5f;
            if (show)
                currentShowHide = cachedTransform.DOScale(endScale, time).SetEase(Ease.InOutBounce);
            else
                currentShowHide = cachedTransform.DOScale(Vector3.zero, time).SetEase(Ease.InOutBounce);
        }

        /// <summary>
        /// A same-slot call snaps onto the slot and invokes OnTargetReached at once, so it must not
        /// be null there. Otherwise the hero starts off screen, appears at full scale instantly and
        /// walks in, and Walk calls the callback on arrival.
        /// </summary>
        public void WalkToTargetFromOutsideScreen(LevelSlot current, LevelSlot target, System.Action OnTargetReached)
        {
            if(target == current)
            {
                SetPositionTo(target.transform.position);
                OnTargetReached();
                return;
            }

            CalculateffScreenPosition(current, target);

            if (walkUpdater != null)
                StopCoroutine(walkUpdater);
            ShowOrHide(true, true);
            walkUpdater = StartCoroutine(Walk(target.transform.position, OnTargetReached));
        }

        /// <summary>
        /// Same slot does nothing, and unlike the overload above this one never calls ShowOrHide,
        /// so a hidden hero walks in still hidden.
        /// </summary>
        public void WalkToTargetFromOutsideScreen(LevelSlot current, LevelSlot target)
        {
            if (target == current)
            {
                return;
            }

            CalculateffScreenPosition(current, target);

            if (walkUpdater != null)
                StopCoroutine(walkUpdater);
            walkUpdater = StartCoroutine(Walk(target.transform.position, null));
        }

        /// <summary>
        /// Places the hero where a walk begins. If the target and the current slot, or a point 3.7
        /// units above it, are on screen, a move between episodes starts 20 pixels past the left or
        /// right edge nearer the current slot, and a move within one episode only takes the
        /// target's height. Otherwise it starts at the current slot's screen position clamped to 20
        /// pixels outside the screen.
        /// </summary>
        private void CalculateffScreenPosition(LevelSlot current, LevelSlot target)
        {
            Camera cam = MapCameraController.Instance.cam;
            Vector3 screenTarget = cam.WorldToScreenPoint(target.transform.position);
            Vector3 screenCurrentPos = cam.WorldToScreenPoint(current.transform.position);
            Vector3 screenHeroHeadPos = cam.WorldToScreenPoint(current.transform.position + new Vector3(0, 3.7f, 0));

            Vector3 dir = (screenTarget - screenCurrentPos).normalized;

            // Example: with a 1920-pixel-wide camera, x 3000 clamps to 1940 and x -400 to -20.
            float targetScreenX = Mathf.Clamp(screenCurrentPos.x, -20, cam.pixelWidth + 20);
            float targetScreenY = Mathf.Clamp(screenCurrentPos.y, -20, cam.pixelHeight + 20);

            if(cam.pixelRect.Contains(screenTarget) && (cam.pixelRect.Contains(screenCurrentPos) || cam.pixelRect.Contains(screenHeroHeadPos)))
            {
                if (current.episodeIndex != target.episodeIndex)
                {
                    //need to move to level edge
                    int posX = screenCurrentPos.x < cam.pixelWidth / 2 ? -20 : cam.pixelWidth + 20;
                    // Integer half-width picks the side: at width 1920, a current x of 500 gives
                    // -20 and 1500 gives 1940. Using screenTarget.z converts the point at the
                    // target's depth.
                    Vector3 outOfScreenPos = new Vector3(posX, targetScreenY, screenTarget.z);
                    Vector3 worldOutOfScreenPos = cam.ScreenToWorldPoint(outOfScreenPos);

                    this.transform.position = new Vector3(worldOutOfScreenPos.x, target.transform.position.y, worldOutOfScreenPos.z);
                    
                }
                else
                {
                    this.transform.position = new Vector3(transform.position.x, target.transform.position.y, transform.position.z);                  
                }
            }
            else
            {
                Vector3 outOfScreenPos = new Vector3(targetScreenX, targetScreenY, screenTarget.z);
                Vector3 worldOutOfScreenPos = cam.ScreenToWorldPoint(outOfScreenPos);

                // dir also carries the depth difference in z; an x part above 0.5 counts as a
                // sideways move. Otherwise z becomes camera z plus 20 when the current slot has
                // lower z than the target, else target z plus 40.
                if (Mathf.Abs(dir.x) > 0.5f)
                {
                    this.transform.position = new Vector3(worldOutOfScreenPos.x, target.transform.position.y, worldOutOfScreenPos.z);
                }
                else
                {
                    this.transform.position = new Vector3(worldOutOfScreenPos.x, target.transform.position.y,
                        current.transform.position.z < target.transform.position.z ? cam.transform.position.z + 20 : target.transform.position.z + 40);
                }

            }
        }

        /// <summary>
        /// Same slot calls the callback immediately; otherwise the running walk is stopped, its
        /// callback dropped, and a new walk starts after delay seconds.
        /// </summary>
        public void WalkToTarget(LevelSlot current, LevelSlot target, System.Action OnTargetReached, float delay = 0.0f)
        {
            if(target == current)
            {
                OnTargetReached();
                return;
            }

            if(walkUpdater != null)
                StopCoroutine(walkUpdater);
            walkUpdater = StartCoroutine(Walk(target.transform.position, OnTargetReached, delay));
        }
        public void WalkToTarget(LevelSlot current, LevelSlot target)
        {
            if (target == current)
            {
                return;
            }

            if (walkUpdater != null)
                StopCoroutine(walkUpdater);
            walkUpdater = StartCoroutine(Walk(target.transform.position, null));
        }

        /// <summary>
        /// Lerps from the start position over distance / speed seconds, one step per frame, then
        /// snaps onto target. perc is updated after the Lerp, so each frame uses the previous
        /// fraction, and a zero distance runs the loop once. State becomes Walking only after the
        /// delay, so IsWalkingTowardsTarget stays false while waiting.
        /// </summary>
        IEnumerator Walk(Vector3 target, System.Action OnTargetReached, float delay = 0.0f)
        {
            yield return new WaitForSeconds(delay);

            float currentTime = 0;
            float perc = 0;
            Vector3 startPos = this.transform.position;
            state = Unit.State.Walking;
            direction = GetMoveDirection(this.transform.position, target);
            float distance = Vector3.Distance(this.transform.position, target);
            float transitionTime = distance / speed;
            while (currentTime <= transitionTime)
            {
                cachedTransform.position = Vector3.Lerp(startPos, target, perc);
                direction = GetMoveDirection(this.transform.position, target);
                perc = currentTime / transitionTime;
                currentTime += Time.deltaTime;

                yield return new WaitForEndOfFrame();
            }
            state = Unit.State.Standing;
            direction = Direction.Down;
            cachedTransform.position = target;
            if(OnTargetReached != null)
                OnTargetReached();

            walkUpdater = null;
        }

        /// <summary>
        /// Only MapManager's current level reacts. A press saves the height and drops the hero to y
        /// zero; a release restores the saved height.
        /// </summary>
        private void OnLevelNodePressed(LevelSlot levelSlot, bool pressed)
        {
            if(SingletonMonoBehaviour<MapManager>.Instance.currentLevel != levelSlot) return;

            if (pressed)
            {
                restoreY = this.cachedTransform.position.y;
                Vector3 newPos = cachedTransform.position;
                newPos.y = 0;
                cachedTransform.position = newPos;
            }
            else
            {
                Vector3 newPos = cachedTransform.position;
                newPos.y = restoreY;
                cachedTransform.position = newPos;
            }
        }

        /// <summary>
        /// standOnGround false raises the point by standOnNodeHeight, so y 2 becomes 2.7. The
        /// result also becomes restoreY for the press handler.
        /// </summary>
        public void SetPositionTo(Vector3 pos, bool standOnGround = true)
        {
            if (!standOnGround)
                pos.y += standOnNodeHeight;

            walkToTarget = pos;
            restoreY = pos.y;
            this.cachedTransform.position = walkToTarget;
            
        }

        /// <summary>
        /// Unlike the Vector3 overload, this one raises the hero by default and leaves restoreY
        /// unchanged.
        /// </summary>
        public void SetPositionTo(LevelSlot levelSlot, bool standOnGround = false)
        {
            walkToTarget = levelSlot.transform.position;
            if (!standOnGround)
                walkToTarget.y += standOnNodeHeight;
            this.cachedTransform.position = walkToTarget;
        }

        private float standOnNodeHeight = 0.7f;

        public bool IsWalkingTowardsTarget
        {
            get { return state == Unit.State.Walking; }
        }

        /// <summary>
        /// heroMenuModePosition is captured before SetPositionTo moves the hero. The active
        /// revealed node is used without a null check, so it must exist when Init runs.
        /// </summary>
        public void Init()
        {
            heroMenuModePosition = transform.position;
            this.animHandler = GetComponent<CharacterAnimationHandler>();
            this.animHandler.Setup();

            currentNode = MapManager.Instance.episodeHandler.GetActiveEpisodeRevealedNode();
            SetPositionTo(currentNode.transform.position);
        }

        void Update()
        {
            this.animHandler.UpdateAnimation();
        }

        /// <summary>
        /// Maps a move onto Right, Left, Up or Down by comparing the XZ() part of the move
        /// direction with camera right, left, forward and back; the largest dot product wins and
        /// ties keep the earlier entry. With the camera facing +z, a move toward (1, 0, 1) scores
        /// about 0.707 for Right and Up and returns Right; a zero move also returns Right.
        /// </summary>
        Direction GetMoveDirection(Vector3 from, Vector3 to)
        {
            Vector3 vecToTavern = to - from;
            Vector3 dirToTavern = vecToTavern.normalized;

            Camera cam = SingletonMonoBehaviour<MapCameraController>.Instance.cam;

            Direction[] directions = new Direction[] { Direction.Right, Direction.Left, Direction.Up, Direction.Down };
            Vector2 dir = dirToTavern.XZ();
            Vector2[] screenDirs = new Vector2[]
            {
                cam.transform.right.XZ(),
                -cam.transform.right.XZ(),
                cam.transform.forward.XZ(),
                -cam.transform.forward.XZ()
            };

            float biggestDot = Vector2.Dot(dir, screenDirs[0]);
            int index = 0;
            for (int i = 1; i < 4; i++)
            {
                float dot = Vector2.Dot(dir, screenDirs[i]);
                if (dot > biggestDot)
                {
                    index = i;
                    biggestDot = dot;
                }
            }

            return directions[index];
        }

        public void OnAnimationComplete(string animation)
        {

        }
    }
}
