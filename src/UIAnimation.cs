/*
 * Moves, scales and rotates movingRT toward a target through a coroutine driven by a progress
 * function that returns 0 to 1. A target given as a RectTransform or a screen rect is converted to
 * a local position and scale with InverseTransformRect. AnimateBack returns to the origin, unit
 * scale and identity rotation. Each start stops the previous coroutine and OnDestroy stops the
 * current one, while static helpers build progress functions from scaled or unscaled time using
 * either a duration or an AnimationCurve.
 */
using System;
using System.Collections;
using UnityEngine;
using Object = UnityEngine.Object;

namespace PrivoTro.DragonFire
{
    public class UIAnimation : MonoBehaviour
    {
        protected Coroutine animationCoroutine;
        /// <summary>
        /// Subclasses override this to animate a different transform.
        /// </summary>
        virtual protected RectTransform movingRT { get { return transform as RectTransform; } }
        public Coroutine AnimateTo(RectTransform target, Quaternion finalRotation, Func<float> interpolation, Action onComplete = null)
        {
            if (animationCoroutine != null)
                StopCoroutine(animationCoroutine);
            // The target's screen rect is captured at call time, so later moves of the target are
            // not followed.
            return animationCoroutine = StartCoroutine(AnimateCoroutine(target.InScreenSpaceRect(), finalRotation, interpolation, onComplete));
        }

        public Coroutine AnimateTo(Rect target, Quaternion finalRotation, Func<float> interpolation, Action onComplete = null)
        {
            if (animationCoroutine != null)
                StopCoroutine(animationCoroutine);
            return animationCoroutine = StartCoroutine(AnimateCoroutine(target, finalRotation, interpolation, onComplete));
        }

        public Coroutine AnimateBack(Func<float> interpolation, Action onComplete = null)
        {
            if (animationCoroutine != null)
                StopCoroutine(animationCoroutine);
            return animationCoroutine = StartCoroutine(AnimateCoroutine(Vector3.zero, Vector3.one, Quaternion.identity, interpolation, onComplete));
        }

        public void MoveTo(Rect target)
        {
            Vector3 finalPosition, finalScale;
            GetPositionAndScaleInScreenRect(target, out finalPosition, out finalScale);
            movingRT.localPosition = finalPosition;
            movingRT.localScale = finalScale;
        }

        /// <summary>
        /// Not an iterator, so the rect conversion runs immediately, before StartCoroutine receives
        /// the inner enumerator.
        /// </summary>
        private IEnumerator AnimateCoroutine(Rect targetRect, Quaternion finalRotation, Func<float> interpolation, Action onComplete = null)
        {
            Vector3 finalPosition, finalScale;
            GetPositionAndScaleInScreenRect(targetRect, out finalPosition, out finalScale);
            return AnimateCoroutine(finalPosition, finalScale, finalRotation, interpolation, onComplete);
        }

        protected IEnumerator AnimateCoroutine(Vector3 finalPosition, Vector3 finalScale, Quaternion finalRotation, Func<float> interpolation, Action onComplete = null)
        {
            float prog = 0;
            // Start values are captured when the coroutine first runs, which happens inside
            // StartCoroutine.
            var initialScale = movingRT.localScale;
            var initialPosition = movingRT.localPosition;
            var initialRotation = movingRT.localRotation;
            // A null interpolation defaults to one second of scaled time.
            if (interpolation == null)
            {
                interpolation = TimeInterpolation();
            }
            while (prog < 1.0f)
            {
                // Clamping keeps values above 1 from overshooting the target and makes them end
                // the loop on that frame.
                prog = Mathf.Clamp01(interpolation());
                movingRT.localPosition = Vector3.Lerp(initialPosition, finalPosition, prog);
                movingRT.localScale = Vector3.Lerp(initialScale, finalScale, prog);
                movingRT.localRotation = Quaternion.Lerp(initialRotation, finalRotation, prog);
                yield return null;
            }
            movingRT.localPosition = finalPosition;
            movingRT.localScale = finalScale;
            movingRT.localRotation = finalRotation;
            if (onComplete != null)
                onComplete();
        }

        protected void GetPositionAndScaleInScreenRect(Rect targetRect, out Vector3 finalPosition, out Vector3 finalScale)
        {
            movingRT.InverseTransformRect(targetRect, out finalPosition, out finalScale);
        }

        /// <summary>
        /// The start time is captured when this is called, not on first evaluation; with duration
        /// 0.5 the function returns 0.5 at 0.25 seconds after the call.
        /// </summary>
        public static Func<float> TimeInterpolation(float duration = 1.0f)
        {
            float initialTime = Time.time;
            float time = 0;
            // A non-positive duration yields a constant 1, so the animation completes on its first
            // frame.
            if (duration <= 0)
            {
                return () => { return 1; };
            }
            return () =>
            {
                time = Time.time - initialTime;
                return time / duration;
            };

        }

        public static Func<float> TimeUnscaledInterpolation(float duration = 1.0f)
        {
            float initialTime = Time.unscaledTime;
            float time = 0;
            if (duration <= 0)
            {
                return () => { return 1; };
            }
            return () =>
            {
                time = Time.unscaledTime - initialTime;
                return time / duration;
            };

        }


        /// <summary>
        /// The duration is the last key's time; until then the curve value is returned, and 1
        /// afterwards, whatever the curve's end value.
        /// </summary>
        public static Func<float> TimeUnscaledInterpolation(AnimationCurve animation)
        {
            float initialTime = Time.unscaledTime;
            float time = 0;
            float duration = animation[animation.length - 1].time;
            return () =>
            {
                time = Time.unscaledTime - initialTime;
                if (time > duration)
                    return 1;
                else
                    return animation.Evaluate(time);
            };

        }

        public static Func<float> TimeInterpolation(AnimationCurve animation)
        {
            float initialTime = Time.time;
            float time = 0;
            float duration = animation[animation.length - 1].time;
            return () =>
            {
                time = Time.time - initialTime;
                if (time > duration)
                    return 1;
                else
                    return animation.Evaluate(time);
            };

        }


        void OnDestroy(){
            
            // Stops a running animation when the component is destroyed.
            if (animationCoroutine != null){
                StopCoroutine(animationCoroutine);
                animationCoroutine = null;
            }
        }
    }
}
