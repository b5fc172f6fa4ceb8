/*
 * Vertical layout group that reports through action whenever its preferred content height starts
 * or stops exceeding its own height, delaying the event until the end of the frame.
 */
using System.Collections;
using UnityEngine.Events;

namespace UnityEngine.UI
{

    public class VerticalOverflowLayoutGroup : VerticalLayoutGroup
    {

        [System.Serializable]
        public class UnityEventBool : UnityEvent<bool> { }

        public UnityEventBool action;

        private bool overflow;
        private Coroutine coroutine;

        protected VerticalOverflowLayoutGroup()
        {
        }

        public override void SetLayoutVertical()
        {
            base.SetLayoutVertical();
            bool overflow = rectTransform.rect.size.y < GetTotalPreferredSize(1);
            if (overflow != this.overflow)
            {
                this.overflow = overflow;
                // Several flips within one frame share one pending coroutine, which reports the
                // latest overflow value.
                coroutine = coroutine ?? StartCoroutine(InvokeOverflow());
            }
        }

        IEnumerator InvokeOverflow()
        {
            yield return new WaitForEndOfFrame(); //So that the changes in layout are applied
            coroutine = null;
            action.Invoke(overflow);
        }
    }
}
