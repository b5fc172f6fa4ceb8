/*
 * Each frame, reads the tutorial pointer's active definition and mirrors its target onto one
 * reusable indicator in MapIndicatorManager. The indicator is added when a target appears and
 * removed when it disappears, and it is moved when the definition changes. displayed tracks
 * whether the indicator is registered, and currentDef keeps the previous frame's definition so
 * removal can find the old object.
 */
namespace PrivoTro.DragonFire
{
    using UnityEngine;

    public class TutorialPointerMapIndicator : MonoBehaviour
    {
        public MapIndicatorView indicatorViewTemplate;
        /// <summary>
        /// True while the indicator is registered with MapIndicatorManager.
        /// </summary>
        private bool displayed;
        private PointyFingerElement currentDef;
        private MapIndicatorManager.Indicator indicator;

        private void Start()
        {
            // One indicator instance serves every target; only its target field changes.
            this.indicator = new MapIndicatorManager.Indicator();
            this.indicator.target = null;
            this.indicator.indicatorTemplate = this.indicatorViewTemplate;
        }

        private void Update()
        {
            PointyFingerElement activeDef = SingletonMonoBehaviour<TutorialPointerManager>.Instance.GetActiveDef();
            GameObject target = null;
            if (activeDef != null)
            {
                target = activeDef.GetObject();
            }
            // Three cases: a target appeared, the target vanished, or the active definition
            // changed while the indicator is shown. In the last case, the old object's indicator
            // is removed before the same instance is re-added for the new target.
            if ((target != null) && !this.displayed)
            {
                this.indicator.target = target;
                SingletonMonoBehaviour<MapIndicatorManager>.Instance.AddIndicator(this.indicator);
                this.displayed = true;
            }
            else if ((target == null) && this.displayed)
            {
                SingletonMonoBehaviour<MapIndicatorManager>.Instance.RemoveIndicatorFor(this.currentDef.GetObject());
                this.displayed = false;
            }
            else if ((target != null) && (this.currentDef != activeDef))
            {
                SingletonMonoBehaviour<MapIndicatorManager>.Instance.RemoveIndicatorFor(this.currentDef.GetObject());
                this.indicator.target = target;
                SingletonMonoBehaviour<MapIndicatorManager>.Instance.AddIndicator(this.indicator);
            }
            this.currentDef = activeDef;
        }
    }
}
