/*
 * Draws one on-screen map indicator: Apply binds it to a MapIndicator and its settings, after
 * which every OnIndicatorUpdate event repositions, scales and rotates the view. The root is pinned
 * to the indicator's screen border position and scaled up during a transition, then scaled by a
 * distance curve, while the arrow child turns toward the indicator's direction. OnDestroy removes
 * the handler that Apply added, and clicks forwarded through OnButtonClick reach the OnClick
 * delegate.
 */
namespace PrivoTro.DragonFire
{
    using System;
    using UnityEngine;

    public class MapIndicatorView : MonoBehaviour
    {
        private MapIndicator indicator;
        public RectTransform root;
        /// <summary>
        /// When true, Apply keeps the settings assigned on this component instead of the ones
        /// passed in.
        /// </summary>
        public bool overrideSettings;
        public RectTransform arrow;
        public MapIndicatorViewSettings settings;
        /// <summary>
        /// Starts as an empty delegate so OnButtonClick can call it without a null check.
        /// </summary>
        public OnClickDelegate OnClick = () => { };

        public void Apply(MapIndicator indicator, MapIndicatorViewSettings settings)
        {
            this.indicator = indicator;
            this.indicator.OnIndicatorUpdate += new MapIndicator.MapIndicatorDelegate(this.UpdateVisual);
            if (!this.overrideSettings)
            {
                this.settings = settings;
            }
        }

        private void OnDestroy()
        {
            if (this.indicator != null)
            {
                this.indicator.OnIndicatorUpdate -= new MapIndicator.MapIndicatorDelegate(this.UpdateVisual);
            }
        }

        public void OnButtonClick()
        {
            this.OnClick();
        }

        private void UpdateVisual()
        {
            // Anchors and pivot all take the same normalized point, so the view's matching point
            // lands on that fraction of its parent; for example (1, 0.5) puts the view's right
            // edge on the parent's right edge, centered vertically.
            this.root.anchorMin = this.indicator.screenBorderPosition;
            this.root.anchorMax = this.indicator.screenBorderPosition;
            this.root.pivot = this.indicator.screenBorderPosition;
            // While the transition ratio is below 1 it drives the scale directly, so the view
            // grows in; from 1 on, the distance curve takes over.
            if (this.indicator.transitionRatio < 1f)
            {
                this.root.localScale = new Vector3(this.indicator.transitionRatio, this.indicator.transitionRatio, 1f);
            }
            else
            {
                float scale = this.settings.EvaluateScaleAt(this.indicator.distance);
                this.root.localScale = new Vector3(scale, scale, 1f);
            }
            // Turns the arrow so its local +X axis lies along the indicator's direction.
            Quaternion rotation = Quaternion.FromToRotation(Vector2.right, this.indicator.direction);
            this.arrow.transform.rotation = rotation;
        }

        [Serializable]
        public class MapIndicatorViewSettings
        {
            [SerializeField]
            public AnimationCurve sizePerDist;
            public float distanceMin;
            public float distanceMax;

            public float EvaluateScaleAt(float distance)
            {
                // Maps the distance into 0..1 over the min/max range before sampling the curve:
                // with min 10 and max 50, distance 30 gives 0.5 and distance 60 clamps to 1.
                return this.sizePerDist.Evaluate(this.NormalizedDistance(this.distanceMin, this.distanceMax, distance));
            }

            private float NormalizedDistance(float min, float max, float sample)
            {
                return Mathf.Clamp01((sample - min) / (max - min));
            }
        }

        public delegate void OnClickDelegate();
    }
}
