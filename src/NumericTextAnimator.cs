/*
 * Animates a number shown in a DragonFireText, either counting an integer one unit at a time or
 * tweening a float through a caller-supplied formatter. Both Animate overloads share one coroutine
 * field, so starting either one stops whichever animation is running. Each run starts a scale
 * punch spanning the whole duration, fires Punch and the onPunch callback partway through, then
 * calls onEnd and clears the field.
 */
using System;
using System.Collections;
using UnityEngine;
using Object = UnityEngine.Object;

namespace PrivoTro.DragonFire
{
    public class NumericTextAnimator:MonoBehaviour
    {
        private DragonFireText _text;
        #region text property
        public DragonFireText text
        {
            get {
                if (_text == null)
                    _text = GetComponent<DragonFireText>();
                return _text; 
            }
        }
        #endregion

        #region Animate int
        
        /// <param name="oldValue">Old value which you set</param>
        /// <param name="newValue">New value which you set</param>
        /// <param name="duration">Animation duration</param>
        /// <param name="delay">Start delay, seconds</param>
        /// <param name="onEnd">Method which executes at the animation end</param>
        /// <param name="onPunch">Method which executes when animation punch</param>
        public Coroutine Animate(int oldValue, int newValue, float duration, float delay, Action onEnd = null, Action onPunch = null)
        {

            if (coroutine != null)
                StopCoroutine(coroutine);
            // The coroutine is returned so callers can yield on it.
            return coroutine = StartCoroutine( AnimateCoroutine(oldValue,newValue,duration,delay,onEnd,onPunch));
            
        }

        public int newValue;
        

        

        private Coroutine coroutine;

        public IEnumerator AnimateCoroutine(int oldVal, int newVal, float duration, float delay, Action onEnd = null, Action onPunch = null){

            if (delay > 0)
                yield return new WaitForSeconds(delay);
            // With oldVal 10, newVal 14 and duration 2, change is 4, direction is 1 and each value
            // is shown for 0.5 seconds.
            int change = newVal - oldVal;
            int direction = Math.Sign(change);
            change = Math.Abs(change);
            // With equal values change is 0, so a single step of the whole duration is used.
            float step = duration / Math.Max(change, 1);
            int val = oldVal;

            int i = 0;
            // This is the number of steps in the last half second; with step 0.1 it is 5, so the
            // punch fires at i == change - 5. With step above 0.5 it is 0, and the punch fires on
            // the final step.
            int punchTime = (int)(.5f / step);
            AnimationUtility.PunchScale(text.transform, 0, .2f, duration);
            // The loop makes change + 1 passes and waits one step after each. Counting 10 to 14
            // displays 10, 11, 12, 13 and 14, so the run lasts about duration plus one step.
            do
            {

                text.Text = val.ToString();
                yield return new WaitForSeconds(step);
                val += direction;
                i++;

                // The punch fires only if change - punchTime is at least 1, because i starts
                // counting at 1; with equal values it never fires.
                if (i == change - punchTime)
                {
                    Punch();
                    if(onPunch!=null)
                        onPunch();
                }
            } while (i <= change);
            
            if(onEnd!=null)
                onEnd();

            coroutine = null;
        }
        
        #endregion

      
        #region Animate float tween

        /// <param name="duration">Animation duration</param>
        /// <param name="delay">Start delay, seconds</param>
        /// <param name="onEnd">Method which will executes at the animation end</param>
        /// <param name="format">Number, float -> text format logic</param>
        public Coroutine Animate(float duration, float delay, Action onEnd, Func<float, string> format,
            Action onPunch = null, Func<float, float> tweenFunc = null)
        {

            if (coroutine != null)
                StopCoroutine(coroutine);
            
            return coroutine =  StartCoroutine( AnimateCoroutine(duration, delay, onEnd, format, onPunch, tweenFunc));
        }

        /// <summary>
        /// The identity tween, used when no tweenFunc is given.
        /// </summary>
        public static readonly Func<float, float> LinearTween = t => t;
        private IEnumerator AnimateCoroutine(float duration, float delay, Action onEnd, Func<float, string> format, Action onPunch = null, Func<float, float> tweenFunc = null)
        {

            if (delay > 0)
                yield return new WaitForSeconds(delay);
            float t = 0;
            float punchTime = duration / 2;
            bool punchActivated = false;
            AnimationUtility.PunchScale(text.transform, 0, .2f, duration);
            tweenFunc = tweenFunc ?? LinearTween;
            // t accumulates frame time from 0, and format receives tweenFunc(t) / duration, so
            // with the linear tween the formatter sees values from 0 up to about 1.
            do
            {
                float tweenedT = tweenFunc(t);
                text.Text = format(tweenedT / duration);
                t += Time.deltaTime;
                yield return null;

                // The punch test compares the tweened time against half the duration, so a tween
                // whose output never reaches duration / 2 never punches.
                if (tweenedT >= punchTime && !punchActivated)
                {
                    punchActivated = true;
                    Punch();
                    if (onPunch != null)
                        onPunch();
                }
            } while (t <= duration);

            // The last frame is forced to format(1), so the text ends on the final value whatever
            // the frame timing was.
            text.Text = format(1);

            if(onEnd!=null)
                onEnd();

            coroutine = null;
        }

        #endregion
        /// <summary>
        /// Both animation modes share this level-up effect on the text transform.
        /// </summary>
        void Punch()
        {
            LevelUpAnimation.LevelUpEffect(text.transform);
        }
    }
}
