/*
 * Lays out a horizontal carousel of SwipeElements and lets a drag scroll it. Each layout places
 * elements side by side by width plus spacing and shifts the row so the selected slot sits at this
 * object's x minus the drag offset. It then scales, nudges and depth-sorts each element by its
 * distance from that centre. Ending a drag selects the element nearest the centre, and SelectItem
 * folds the jump into dragScreenOffset, which a coroutine eases back to zero with SmoothDamp.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;

namespace PrivoTro.DragonFire
{
    public class SwipeController : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        public SwipeControllerData swipeControllerData;

        public Transform container;

        public float smoothTime
        {
            get { return swipeControllerData.smoothTime; }
        }

        public bool centered
        {
            // True when the drag offset is within 0.1 screen units of zero; this ends the easing
            // coroutine.
            get { return Vector3.SqrMagnitude(dragScreenOffset - (Vector2)Vector3.zero) <= 0.01f; }
        }

        private Canvas _canvas;
        
        private Canvas canvas
        {
            get { return _canvas ?? (_canvas = ((RectTransform) transform).RootCanvas()); }
        }

        /// <summary>
        /// Elements and sizes share indices; positions is rebuilt in the same order on each layout.
        /// </summary>
        private List<SwipeElement> elements = new List<SwipeElement>();

        /// <summary>
        /// Index of the slot the row centres on; only SelectItem changes it.
        /// </summary>
        [System.NonSerialized]
        public int selectedElementId;

        /// <summary>
        /// Screen-space shift from the centred layout: drag start minus current pointer, so
        /// dragging right makes it negative and moves the row right.
        /// </summary>
        [System.NonSerialized]
        public Vector2 dragScreenOffset;

        public SwipeElement selectedElement
        {
            get
            {
                if (selectedElementId < elements.Count)
                {
                    return elements[selectedElementId];
                }
                return null;
            }
        }

        private RectTransform _canvasRT;
        private RectTransform canvasRT { get { return _canvasRT ?? (_canvasRT = canvas.transform as RectTransform); } }

        private List<Vector3> positions = new List<Vector3>();
        private List<Vector2> sizes = new List<Vector2>();
        private Coroutine coroutine;

        public float spacing
        {
            get { return swipeControllerData.spacing; }
        }

        public AnimationCurve zoomCurve
        {
            get { return swipeControllerData.zoomCurve; }
        }

        public AnimationCurve offsetCurve
        {
            get { return swipeControllerData.offsetCurve; }
        }

        /// <summary>
        /// Adds an element with its size only once, but relays out on every call, duplicates
        /// included.
        /// </summary>
        public void Init(SwipeElement element, Vector2 size)
        {
            if (!elements.Contains(element))
            {
                this.sizes.Add(size);
                this.elements.Add(element);
            }
            LayoutItems();
        }

        private bool dragging;
        private Vector2 dragScreenOrig;

        private Vector3 speed;

        public void OnDrag(PointerEventData eventData)
        {
            this.dragScreenOffset = (dragScreenOrig - eventData.ScreenPoint(this.canvas));

            this.LayoutItems();
        }

        public void OnBeginDrag(PointerEventData eventData)
        {
            dragging = true;
            dragScreenOrig = eventData.ScreenPoint(this.canvas);
            this.dragScreenOffset = Vector3.zero;
            this.LayoutItems();
        }

        public void OnEndDrag(PointerEventData eventData)
        {
            this.dragging = false;

            var closerMagId = this.GetCloserToCenter();
            this.SelectItem(closerMagId);
        }

        /// <summary>
        /// Changes selection without a visual jump: the world gap between old and new slot, in
        /// screen units, is added to the offset, then the coroutine eases it to zero. Selecting a
        /// slot 100 units to the right at canvas scale 1 adds −100, cancelling the +100 shift of
        /// the selected slot. Nothing happens while the current selection lies outside positions.
        /// </summary>
        public void SelectItem(int i, System.Action onSelected = null)
        {
            if (0 <= this.selectedElementId && this.selectedElementId < this.positions.Count)
            {
                var offset = this.positions[this.selectedElementId] - this.positions[i];
                var tOffset = new Vector2(offset.x / this.canvasRT.lossyScale.x, 0f);
                this.dragScreenOffset += tOffset;
                this.selectedElementId = i;

                // A running coroutine keeps easing toward the new target; an already centred row
                // starts none, and onSelected is then not called.
                if (coroutine == null && !this.centered)
                {
                    coroutine = StartCoroutine(UpdateCoroutine(onSelected));
                }
            }
        }

        public void SelectItem(SwipeElement swipeElement, System.Action onSelected = null)
        {
            var index = this.elements.IndexOf(swipeElement);
            if (index > -1)
            {
                this.SelectItem(index, onSelected);
            }
        }

        /// <summary>
        /// Runs until centred or until a new drag begins; only an undisturbed finish snaps the
        /// offset to exactly zero, but the callback runs either way.
        /// </summary>
        private IEnumerator UpdateCoroutine(System.Action callback = null)
        {
            while (!this.centered && !this.dragging)
            {
                dragScreenOffset = Vector3.SmoothDamp(dragScreenOffset, Vector3.zero, ref speed, smoothTime);

                LayoutItems();
                yield return null;
            }

            if (!dragging)
            {
                dragScreenOffset = Vector3.zero;
                LayoutItems();
            }

            if (callback != null) callback();
            coroutine = null;
        }

        private Vector3 currentPosition
        {
            get
            {
                if (0 > selectedElementId || selectedElementId >= positions.Count)
                {
                    return Vector3.zero;
                }

                return positions[selectedElementId];
            }
        }

        /// <summary>
        /// Called on every drag event, selection step and Init.
        /// </summary>
        private void LayoutItems()
        {
            var prevPos = 0f;
            var minDist = float.MaxValue;
            var selectedId = 0;
            var pivotLocalX = this.canvasRT.lossyScale.x;

            for (var i = 0; i < this.elements.Count; ++i)
            {
                var size = this.sizes[i];
                var elem = this.elements[i];

                // Slot x is the running sum of widths plus spacing in canvas space: widths 100,
                // 100, 100 with spacing 2 give 100, 202 and 304.
                var newPos = (prevPos + size.x) * Vector2.right;
                var worldPos = canvasRT.TransformPoint(newPos);
                
                var positionVector3 = new Vector3(worldPos.x, elem.transform.position.y);

                if (i < positions.Count)
                {
                    positions[i] = positionVector3;
                }
                else
                {
                    positions.Add(positionVector3);
                }

                prevPos = newPos.x + this.spacing;
            }

            // Drag offset converted from screen to world units by the canvas scale.
            var pivotX = this.dragScreenOffset.x * pivotLocalX;
            for (var i = 0; i < this.elements.Count; ++i)
            {
                var elem = this.elements[i];
                var rt = elem.transform as RectTransform;

                // Shift that brings the selected slot to this object's x.
                var gab = currentPosition.x - transform.position.x;

                var newPosVector3 = new Vector3(positions[i].x - (gab + pivotX), transform.position.y, transform.position.z);

                rt.position = newPosVector3;

                var newPos = newPosVector3 - transform.position;

                // Distance from centre back in canvas units, the input to both curves.
                var deltaDist = newPos.x / pivotLocalX;

                var itemDeltaDist = Mathf.Abs(deltaDist);

                // Each curve applies only within its last key's time; beyond it the scale stays as
                // last set and no offset is added.
                if (itemDeltaDist < zoomCurve[zoomCurve.length - 1].time)
                {
                    var zoom = zoomCurve.Evaluate(itemDeltaDist);
                    ((RectTransform) rt.transform).localScale = (1f + zoom)*Vector3.one;
                }

                if (itemDeltaDist < offsetCurve[offsetCurve.length - 1].time)
                {
                    var offsetAmount = offsetCurve.Evaluate(itemDeltaDist);
                    // Pushes the element away from centre, on the side where it already lies.
                    offsetAmount *= Mathf.Sign(deltaDist);
                    ((RectTransform) rt.transform).localPosition += offsetAmount * Vector3.right;
                }


                // Nearest element to centre after the curves, used only for the depth ordering
                // below.
                var dist = Mathf.Abs(elem.transform.position.x - transform.position.x);
                if (dist < minDist)
                {
                    minDist = dist;
                    selectedId = i;
                }

                elem.LayoutUpdated();
            }

            for (int i = 0; i < elements.Count; i++)
            {
                var elem = this.elements[i];
                var rt = elem.transform as RectTransform;
                var diff = Mathf.Abs(selectedId - i);
                var liteCurrentPos = rt.transform.localPosition;
                // Local z grows by 10 per index away from the nearest element.
                liteCurrentPos.z = diff*10;
                rt.transform.localPosition = liteCurrentPos;
            }
        }

        /// <summary>
        /// Index of the element whose world x is closest to this object's; ties keep the lower
        /// index, and an empty list gives 0.
        /// </summary>
        private int GetCloserToCenter()
        {
            float minDist = float.MaxValue;
            var selectedId = 0;
            for (var i = 0; i < this.elements.Count; ++i)
            {
                var elem = this.elements[i];

                var dist = Mathf.Abs(elem.transform.position.x - transform.position.x);
                if (dist < minDist)
                {
                    minDist = dist;
                    selectedId = i;
                }
            }

            return selectedId;
        }
    }
}
