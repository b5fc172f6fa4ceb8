using System.Collections.Generic;
using UnityEngine;

namespace PrivoTro.DragonFire
{
    /// <summary>
    /// Contains some RectTransform utility methods.
    /// </summary>
    public static class RectTransformExtensions
    {
        /// <summary> Get position in screen space.</summary>
        /// <param name="thisRT"> The rect transform used.</param>
        /// <returns>Returns the normal position in screen space.</returns>
        public static Vector2 InScreenSpacePosition(this RectTransform thisRT)
        {
            Canvas rootCanvas = thisRT.RootCanvas();
            return InScreenSpacePosition(thisRT, rootCanvas);
        }

        /// <summary> Get local space position in another canvas based on an screen space position</summary>
        /// <param name="thisRT"> The rect transform used.</param>
        /// <param name="screenPosition"> The screen  position used.</param>
        /// <returns>Returns the local space position.</returns>
        public static Vector3 InLocalSpacePosition(this RectTransform thisRT, Vector2 screenPosition)
        {
            Canvas rootCanvas = thisRT.RootCanvas();
            RectTransform canvasRT = rootCanvas.transform as RectTransform;
            // Canvas-local coordinates are centred on the canvas pivot; subtracting size times
            // pivot moves the origin to the bottom-left corner. With an 800x600 canvas and pivot
            // (0.5, 0.5) the offset is (400, 300).
            Vector2 offset = Vector2.Scale(canvasRT.sizeDelta, canvasRT.pivot);
            return screenPosition - offset;
        }

        /// <summary> Get screen space position with given canvas.</summary>
        /// <param name="thisRT"> The rect transform used.</param>
        /// <param name="canvas"> The canvas used to resolve.</param>
        /// <returns>Returns the normal position in screen space.</returns>
        public static Vector2 InScreenSpacePosition(this RectTransform thisRT, Canvas canvas)
        {
            RectTransform canvasRT = canvas.transform as RectTransform;
            // Point in the canvas's local space, relative to the canvas pivot rather than its
            // corner.
            Vector2 pos = canvasRT.InverseTransformPoint(thisRT.transform.position);
            Vector2 offset = Vector2.Scale(canvasRT.sizeDelta, canvasRT.pivot);
            // Adds the pivot offset back so the result runs from the canvas bottom-left corner,
            // e.g. local (0, 0) on an 800x600 centred canvas gives (400, 300).
            return pos + offset;
        }

        /// <summary> Get position in normal units.</summary>
        /// <param name="thisRT"> The rect transform used.</param>
        /// <param name="viewportPos"> The viewport space coords.</param>
        /// <returns>Returns the normal position.</returns>
        public static Vector3 ViewportToLocalSpacePosition(this RectTransform thisRT, Vector2 viewportPos)
        {
            Canvas rootCanvas = thisRT.RootCanvas();
            RectTransform canvasRT = rootCanvas.transform as RectTransform;
            Vector2 sizeOffset = Vector2.Scale(canvasRT.sizeDelta, canvasRT.pivot);
            // Viewport (0.5, 0.5) on an 800x600 canvas with centred pivot gives (400, 300) - (400,
            // 300) = (0, 0), the canvas centre.
            return Vector2.Scale(canvasRT.sizeDelta, viewportPos) - sizeOffset;
        }

        /// <summary> Get rect in screen space.</summary>
        /// <param name="thisRT"> The rect transform used.</param>
        /// <returns>Returns the screen space rect.</returns>
        public static Rect InScreenSpaceRect(this RectTransform thisRT)
        {
            return InScreenSpaceRect(thisRT, thisRT.RootCanvas());
        }


        /// <summary> Get rect in screen space with given root canvas.</summary>
        /// <param name="thisRT"> The rect transform used.</param>
        /// <param name="canvas"> The root canvas: The canvas needs to be a root canvas</param>
        /// <returns>Returns the screen space rect.</returns>
        public static Rect InScreenSpaceRect(this RectTransform thisRT, Canvas canvas)
        {
            var pos = thisRT.InScreenSpacePosition(canvas);
            // sizeDelta equals the rect size only when the anchors coincide; stretched elements
            // give a smaller or negative size here.
            Vector2 size = Vector2.Scale(thisRT.sizeDelta, thisRT.InCanvasLossyScale());
            // Moves from the element's pivot to its bottom-left corner, so the Rect starts at that
            // corner.
            return new Rect(pos - Vector2.Scale(size, thisRT.pivot), size);
        }

        /// <summary> Get size in world space.</summary>
        /// <param name="thisRT"> The rect transform used.</param>
        /// <returns>Returns the world space size.</returns>
        public static Vector2 InScreenSpaceSize(this RectTransform thisRT)
        {
            // The scale is relative to the root canvas, so the canvas's own scale factor is
            // removed.
            Vector3 worldSpace = thisRT.InCanvasLossyScale();
            return Vector2.Scale(thisRT.sizeDelta, worldSpace);
        }

        /// <summary> Get the local space position in another canvas </summary>
        /// <param name="thisRT"> The rect transform used.</param>
        /// <param name="otherCanvas"> The canvas used</param>
        /// <returns>Returns the position in correct canvas.</returns>
        public static Vector3 InCanvasTransformPoint(this RectTransform thisRT, Canvas otherCanvas)
        {
            Canvas rootCanvas = thisRT.RootCanvas();
            RectTransform canvasRT = rootCanvas.transform as RectTransform;
            Vector3 localPosition = canvasRT.InverseTransformPoint(thisRT.transform.position);
            // Reuses the position relative to this element's root canvas as a local position in
            // the other canvas, so both canvases must share layout for the result to line up.
            Vector3 convertedPosition = otherCanvas.transform.TransformPoint(localPosition);
            return convertedPosition;
        }

        /// <summary> Get the local space position in another canvas </summary>
        /// <param name="thisRT"> The rect transform used.</param>
        /// <param name="otherRT"> The rect transform used</param>
        /// <returns>Returns the position in the correct canvas.</returns>
        public static Vector3 InCanvasTransformPoint(this RectTransform thisRT, RectTransform otherRT)
        {
            Canvas rootCanvas = otherRT.RootCanvas();
            return thisRT.InCanvasTransformPoint(rootCanvas);
        }

        /// <summary> Calculate position of this rect in the given rect transform's local space.</summary>
        /// <param name="thisRT"> The rect transform (page) used.</param>
        /// <param name="otherRT"> The other rect transform (scrollrect)</param>
        /// <returns>Returns the position.</returns>
        public static Vector2 InverseTransformPoint(this RectTransform thisRT, RectTransform otherRT)
        {
            Vector3 position = thisRT.InCanvasTransformPoint(otherRT);
            return otherRT.InverseTransformPoint(position);
        }

        /// <summary> Gets the root canvas. Note: A rootcanvas must be created.</summary>
        /// <returns>Returns the root canvas.</returns>
        public static Canvas RootCanvas(this Transform rt)
        {
            Canvas canvas = null;
            // Pooled list avoids allocating on every call; it must be released on every path
            // before returning.
            List<Canvas> canvases = PrivoTro.DragonFire.ListPool<Canvas>.Get();
            // Passing false skips inactive parents, so an element under an inactive canvas finds
            // no canvas.
            rt.gameObject.GetComponentsInParent(false, canvases);
            if (canvases.Count > 0)
            {
                for (int i = 0; i < canvases.Count; ++i)
                {
                    Canvas c = canvases[i];
                    if (c.isRootCanvas)
                    {
                        canvas = c;
                        break;
                    }
                }
            }
            PrivoTro.DragonFire.ListPool<Canvas>.Release(canvases);
            return canvas;
        }

        /// <summary> Get lossy world scale relative to canvas</summary>
        /// <returns>Returns the scale.</returns>
        public static Vector3 InCanvasLossyScale(this RectTransform rt)
        {
            Canvas rootCanvas = rt.RootCanvas();
            Vector3 canvasScale = rootCanvas.transform.lossyScale;
            Vector3 thisScale = rt.lossyScale;
            // The z component is left at zero. A zero canvas scale on x or y makes this divide by
            // zero.
            Vector3 worldSpace = new Vector3(thisScale.x / canvasScale.x, thisScale.y / canvasScale.y);
            return worldSpace;
        }

        /// <summary>
        /// Resizes around the pivot, splitting the size change by pivot. With pivot (0.5, 0.5),
        /// growing by 20 wide moves offsetMin.x by -10 and offsetMax.x by +10.
        /// </summary>
        public static void SetSize(this RectTransform rt, Vector2 newSize)
        {
            Vector2 currentSize = rt.rect.size;
            Vector2 sizeDiff = newSize - currentSize;
            rt.offsetMin = rt.offsetMin - new Vector2(sizeDiff.x * rt.pivot.x, sizeDiff.y * rt.pivot.y);
            rt.offsetMax = rt.offsetMax + new Vector2(sizeDiff.x * (1f - rt.pivot.x), sizeDiff.y * (1f - rt.pivot.y));
        }

        public static void DestroyDelayed(this GameObject go)
        {
            DelayedDestroy.DelayDestroy(go);
        }

        public static void DestroyDelayed(this Component component)
        {
            // Unity's overloaded null check also catches destroyed components, which would
            // otherwise throw when reading gameObject.
            if (component != null && component.gameObject != null)
            {
                DelayedDestroy.DelayDestroy(component.gameObject);
            }
        }
    }
}
