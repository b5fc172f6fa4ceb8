/*
 * Gives scripts access to Animator parameters on the instance spawned by the DragonFireUIItem on
 * the same object. Both the item and the Animator are looked up lazily and cached. While no
 * instance exists, the setters do nothing and the getters return null.
 */
using UnityEngine;

namespace PrivoTro.DragonFire {
    [RequireComponent(typeof(DragonFireUIItem))]
    public class DragonFireComponentAnimator : MonoBehaviour {
        protected DragonFireUIItem _dragonFireItem;
        protected DragonFireUIItem dragonFireItem {
            get {
                return _dragonFireItem ?? (_dragonFireItem = GetComponent<DragonFireUIItem>());
            }
        }

        protected Animator _animator;
        protected Animator animator
        {
            get
            {
                // Reading Instance may create the instance. The Animator is fetched or added on
                // that child rather than on this object, and is cached once found.
                if (_animator == null && dragonFireItem != null && dragonFireItem.Instance != null)
                {
                    _animator = dragonFireItem.Instance.GetOrAddComponent<Animator>();
                }
                return _animator;
            }
        }

        public void SetBool(string parameter, bool value) {
            if (animator != null) {
                animator.SetBool(parameter, value);
            } 
        }

        public void SetFloat(string parameter, float value) {
            if (animator != null) {
                animator.SetFloat(parameter, value);
            }
        }

        public void SetInteger(string parameter, int value) {
            if (animator != null) {
                animator.SetInteger(parameter, value);
            }
        }

        public void SetTrigger(string parameter) {
            if (animator != null) {
                animator.SetTrigger(parameter);
            }
        }

        /// <summary>
        /// A nullable result lets callers tell a missing Animator apart from a stored false or
        /// zero.
        /// </summary>
        public bool? GetBool(string parameter) {
            if (animator != null) {
                return animator.GetBool(parameter);
            }
            return null;
        }

        public int? GetInteger(string parameter) {
            if (animator != null) {
                return animator.GetInteger(parameter);
            }
            return null;
        }

        public float? GetFloat(string parameter) {
            if (animator != null) {
                return animator.GetFloat(parameter);
            }
            return null;
        }
        
    }
}
