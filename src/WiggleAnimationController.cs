/*
 * Fires the animator's Wiggle trigger repeatedly, after a random wait between delayMin and
 * delayMax seconds. Each time it waits for the animation to finish before picking the next delay.
 * The coroutine handle doubles as the isWiggling flag, so starting twice is a no-op.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace PrivoTro.DragonFire
{
    public class WiggleAnimationController : MonoBehaviour
    {
        public bool isWiggling { get { return updater != null; } }

        public Animator animator;

        private Coroutine updater;

        public float delayMin = 30;
        public float delayMax = 60;        

        public void StartWiggle()
        {
            if (isWiggling)
                return;
            this.updater = StartCoroutine(WiggleAnimation());
        }

        public void StopWiggle()
        {
            if (isWiggling)
            {
                StopCoroutine(this.updater);
                this.updater = null;
            }
        }

        IEnumerator WiggleAnimation()
        {
            while(this.gameObject != null)
            {
                // A new delay each cycle; with the defaults, anywhere from 30 to 60 seconds.
                float delay = Random.Range(delayMin, delayMax);

                float time = Time.fixedTime;
                // Measured with Time.fixedTime from the start of the wait.
                while (Time.fixedTime < time + delay)
                {
                    yield return null;
                }

                animator.SetTrigger("Wiggle");
                // adding a little extra just to be safe on first IF
                yield return null;

                // Waits until the triggered state on layer 0 reaches normalized time 1 before
                // starting the next cycle.
                while (animator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1)
                {
                    yield return null;
                }

                yield return null;
            }
        }
    }
}
