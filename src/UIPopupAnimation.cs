/*
 * Pops an element out from its on-screen location into this object. The parent ScaleFitter is
 * sized to the source rect, and a copy or the original is reparented as the first child. The
 * element is placed over the source's screen rect, then animates to the local origin, unit scale
 * and identity rotation over 0.3 seconds of scaled time.
 */
using System;
using UnityEngine;
using Object = UnityEngine.Object;

namespace PrivoTro.DragonFire
{
    public class UIPopupAnimation : UIAnimation
    {
        /// <summary>
        /// Set by AnimationFrom; movingRT returns it, so the inherited animations move the popped
        /// element rather than this object.
        /// </summary>
        protected RectTransform rectTransform;
        
        override protected RectTransform movingRT { get { return rectTransform; } }

        public void AnimationFrom(RectTransform originalRT,bool instantiate = true)
        {
           var scaleFit = GetComponentInParent<ScaleFitter>();
            scaleFit.SetSize(originalRT.rect.size); 
            
                

            // The screen rect is read before reparenting, because the move changes where the
            // element sits.
            var screenRect = originalRT.InScreenSpaceRect();
            if (instantiate) rectTransform = UnityEngine.Object.Instantiate<RectTransform>(originalRT);
            else rectTransform = originalRT;
            // The local values kept by reparenting are overwritten a few lines below with the
            // source's screen placement.
            rectTransform.SetParent(transform, false);
            // As the first sibling the element is drawn behind this object's other children.
            rectTransform.SetSiblingIndex(0);
            rectTransform.gameObject.SetActive(true);

            Vector3 finalPosition, finalScale;
            rectTransform.InverseTransformRect(screenRect, out finalPosition, out finalScale);          
            rectTransform.localPosition = finalPosition;
            rectTransform.localScale = finalScale;
            rectTransform.rotation = originalRT.rotation;
            AnimateBack(TimeInterpolation(0.3f));
            
            
            
        }
        
    }
}
