/*
 * On start, finds the parent SwipeController and registers itself with its screen-space size;
 * LayoutUpdated passes layout changes on to onRelayout subscribers.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;

namespace PrivoTro.DragonFire
{
    public class SwipeElement : MonoBehaviour
    {
        public SwipeController swipeController;

        public event Action<SwipeElement> onRelayout;

        #region Mono

        public void Start()
        {
            Rect rect = (transform as RectTransform).InScreenSpaceRect();
            // A SwipeController must be on this object or a parent, because Init is called on it
            // directly.
            swipeController = GetComponentInParent<SwipeController>();
            swipeController.Init(this, rect.size);
        }

        #endregion Mono

        //------------------------------------------------------------

        #region Public API

        public void LayoutUpdated()
        {
            if (onRelayout != null)
            {
                onRelayout(this);
            }
        }

        #endregion Public API
    }
}
