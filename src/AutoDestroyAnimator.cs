/*
 * Counts the object as finished once layer 0 has played past the end of its state and is not in a
 * transition.
 */
namespace PrivoTro.DragonFire
{
    using UnityEngine;

    [RequireComponent(typeof(Animator))]
    public class AutoDestroyAnimator : AutoDestroy<Animator>
    {
        protected override bool IsAlive()
        {
            return component.GetCurrentAnimatorStateInfo(0).normalizedTime <= 1 
                || component.IsInTransition(0);
        }
    }
}
