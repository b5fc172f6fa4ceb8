/*
 * Pins indicators to the viewport border for map targets outside a central region. Each frame
 * MapIndicatorManager projects every target onto a plane in front of the camera, converts it to
 * viewport coordinates and hands it to that target's MapIndicator, which finds where the line from
 * the center leaves an inner rectangle, how far out the target is and which way the arrow points.
 * DirectionFilters, built from watched UI rects and from the indicators themselves, push border
 * positions out of angular sectors so indicators avoid those rects and each other.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using PrivoTro.TelnoRio;

namespace PrivoTro.DragonFire
{
    /// <summary>
    /// A sector of directions from the viewport center in normalized space: direction is its center
    /// and angleRange its half-width in degrees. Only filters whose priority is below an
    /// indicator's are applied to it; rect filters get 0.
    /// </summary>
    [Serializable]
    public class DirectionFilter
    {
        public Vector2 direction;
        public float angleRange;
        [NonSerialized] public int priority;

        public static List<DirectionFilter> CombineOverlappingDirectionFilters(List<DirectionFilter> inputFilters, int belowPriority)
        {
            return inputFilters;
        }

        /// <summary>
        /// Turns a UI rect into the sector it covers as seen from the canvas center, measuring
        /// angles in 0-1 normalized space as MapIndicator does; min and max start at 0, so the
        /// sector always includes the center direction. Example: center at 90 degrees with corners
        /// from -20 to +10 around it gives 70 to 100, so Vector2.right rotated by 85 with
        /// angleRange 15.
        /// </summary>
        public static DirectionFilter FromRectTransform(RectTransform rectTransform)
        {
            var center2D = new Vector2(0.5f, 0.5f);

            var result = new DirectionFilter();

            var outputRect = rectTransform.RootCanvas().GetComponent<RectTransform>().rect;
            outputRect = new Rect(0, 0, outputRect.width, outputRect.height);

            var rect = rectTransform.InScreenSpaceRect();

            var centerDirection = Rect.PointToNormalized(outputRect, rect.center) - center2D;

            var centerAngle = MapIndicator.SignedAngleBetween(Vector2.right, centerDirection);

            var minAngle = 0f;
            var maxAngle = 0f;
            foreach (var c in rect.GetCorners())
            {
                var cornerDirection = Rect.PointToNormalized(outputRect, c) - center2D;
                var angle = MapIndicator.SignedAngleBetween(centerDirection, cornerDirection);
                minAngle = Mathf.Min(minAngle, angle);
                maxAngle = Mathf.Max(maxAngle, angle);
            }

            minAngle = centerAngle + minAngle;
            maxAngle = centerAngle + maxAngle;

            var avgAngle = (maxAngle + minAngle) / 2f;
            var angleRange = (maxAngle - minAngle) / 2f;

            result.direction = Vector2.right.RotateByDegrees(avgAngle);
            result.angleRange = angleRange;
            result.priority = 0;

            return result;
        }
    }

    public class MapIndicator
    {
        public delegate void MapIndicatorDelegate();

        public MapIndicatorDelegate OnIndicatorUpdate = () => { };

        /// <summary>
        /// Width of the band between outer and inner rect; offsets 0 and 0.1 give an outer rect of
        /// the whole viewport, an inner rect from 0.1 to 0.9 and a width of 0.1.
        /// </summary>
        private float borderWidth;

        private Rect outerRect;
        private Rect innerRect;
        private int filterPriority;
        private DirectionFilter ownFilter;

        private Vector2 prevInputTargetPositionInNormalizedSpace;

        public Vector2 screenBorderPosition;
        public Vector2 direction;
        public float distance;
        public float transitionRatio;
        private float indicatorAngularSize;

        public bool visible
        {
            get { return transitionRatio > 0f; }
        }

        public MapIndicator(float outerRectInsideOffset, float innerRectInsideOffset, float indicatorAngularSize = 5)
        {
            SetRects(outerRectInsideOffset, innerRectInsideOffset);
            this.indicatorAngularSize = indicatorAngularSize;
        }

        public void SetRects(float outerRectInsideOffset, float innerRectInsideOffset)
        {
            this.outerRect = GetRect(outerRectInsideOffset);
            this.innerRect = GetRect(innerRectInsideOffset);
            borderWidth = innerRectInsideOffset - outerRectInsideOffset;
        }

        Rect GetRect(float offset)
        {
            return Rect.MinMaxRect(offset, offset, 1.0f - offset, 1.0f - offset);
        }

        /// <summary>
        /// The early return skips all work, OnIndicatorUpdate included, while the target keeps the
        /// same viewport position.
        /// </summary>
        public void Update(Vector2 targetPositionInNormalizedSpace, List<DirectionFilter> filters)
        {
            // Avoid unnecessary work
            if (prevInputTargetPositionInNormalizedSpace == targetPositionInNormalizedSpace)
            {
                return;
            }

            prevInputTargetPositionInNormalizedSpace = targetPositionInNormalizedSpace;

            // Add own filter
            if (ownFilter == null)
            {
                // With only rect filters (priority 0) present, the first indicator to update gets
                // 1 and the next 2; each is pushed by rect filters and by indicators with a lower
                // number, not by higher-numbered ones.
                ownFilter = new DirectionFilter();

                // Get next unused priority and re-use the filter
                ownFilter.priority = filters.Select(x => x.priority).DefaultIfEmpty(0).Max() + 1;
                filters.Add(ownFilter);
            }

            // Normalized distance based on the size of the border
            if (innerRect.Contains(targetPositionInNormalizedSpace))
            {
                // Inside the inner rect the ratio is 0 and visible is false; in the band it grows
                // linearly, so with the inner rect from 0.1 to 0.9 a target at (0.95, 0.5) is 0.05
                // out and gets 0.5; beyond the outer rect it is 1.
                transitionRatio = 0f;
                distance = 0f;
            }
            else if (outerRect.Contains(targetPositionInNormalizedSpace))
            {
                distance = DistToRect(targetPositionInNormalizedSpace, innerRect);
                transitionRatio = distance / borderWidth;
            }
            else
            {
                distance = DistToRect(targetPositionInNormalizedSpace, innerRect);
                transitionRatio = 1f;
            }

            // Filters then adjust this point's offset from the center, and the result is projected
            // again.
            screenBorderPosition = ProjectVectorFromCenterOntoRect(targetPositionInNormalizedSpace, innerRect);

            // Apply custom filters to projection vector
            var filteredFilters = DirectionFilter.CombineOverlappingDirectionFilters(filters, ownFilter.priority);
            screenBorderPosition = ApplyDirectionFilters(filteredFilters, ownFilter.priority,
                                                         screenBorderPosition - innerRect.center, innerRect);

            // Points from the border position toward the target in normalized space.
            direction = Vector3.Normalize(targetPositionInNormalizedSpace - screenBorderPosition);

            UpdateOwnFilter(filters);

            OnIndicatorUpdate();
        }

        private void UpdateOwnFilter(List<DirectionFilter> filters)
        {
            // Refreshed after this indicator's own placement, so it steers higher-numbered
            // indicators that update later. A rebuild in UpdateDirectionFilters clears the shared
            // list, and the Contains check below puts the filter back.
            ownFilter.direction = Vector3.Normalize(screenBorderPosition - innerRect.center);
            ownFilter.angleRange = indicatorAngularSize;

            // Only add once to avoid interfering with enumeration
            if (!filters.Contains(ownFilter))
            {
                filters.Add(ownFilter);
            }
        }

        /// <summary>
        /// Filters apply one after another in list order, each possibly rotating the previous
        /// result. A unit-length offset reaches past any rect inside the viewport, whose half-width
        /// is at most 0.5, so the line from the center crosses a side.
        /// </summary>
        private static Vector2 ApplyDirectionFilters(List<DirectionFilter> filters, int ownPriority,
                                                     Vector2 directionFromCenter, Rect projectionRect)
        {
            var result = directionFromCenter;

            // Enumerate only the necessary filters
            foreach (var filter in filters)
            {
                if (filter.priority < ownPriority)
                {
                    result = ApplyDirectionFilter(filter, result);
                }
            }

            return ProjectVectorFromCenterOntoRect(projectionRect.center + result.normalized, projectionRect);
        }

        /// <summary>
        /// A direction within angleRange degrees of the filter's direction is replaced by the
        /// filter direction rotated by angleRange toward the side the sign picks. Example: with
        /// angleRange 5, a direction 3 degrees off moves to 5 degrees off; one 8 degrees off is
        /// unchanged.
        /// </summary>
        private static Vector2 ApplyDirectionFilter(DirectionFilter filter, Vector2 direction)
        {
            var signedAngle = SignedAngleBetween(direction, filter.direction);

            var result = direction;

            if (Mathf.Abs(signedAngle) < filter.angleRange)
            {
                if (signedAngle >= 0f)
                {
                    result = filter.direction.RotateByDegrees(-filter.angleRange);
                }
                else
                {
                    result = filter.direction.RotateByDegrees(filter.angleRange);
                }
            }

            return result;
        }

        /// <summary>
        /// Sides are tested yMin, yMax, xMin, then xMax, and the first hit wins, so a line through
        /// a corner reports the yMin or yMax side.
        /// </summary>
        public static Vector2 ProjectVectorFromCenterOntoRect(Vector2 viewportPosition, Rect borderRect)
        {
            // Find corners for the viewport
            var topLeft = new Vector2(borderRect.xMin, borderRect.yMin);
            var topRight = new Vector2(borderRect.xMax, borderRect.yMin);
            var bottomLeft = new Vector2(borderRect.xMin, borderRect.yMax);
            var bottomRight = new Vector2(borderRect.xMax, borderRect.yMax);

            // Line from center to target point
            Line line;
            line.a = borderRect.center;
            line.b = new Vector2(viewportPosition.x, viewportPosition.y);

            // Generate lines for each screen side
            Line top;
            top.a = topLeft;
            top.b = topRight;

            Line bottom;
            bottom.a = bottomLeft;
            bottom.b = bottomRight;

            Line left;
            left.a = topLeft;
            left.b = bottomLeft;

            Line right;
            right.a = topRight;
            right.b = bottomRight;

            // Find intersection point with a line between target position and center of screen.
            if (Line.Intersect(top, line))
            {
                // Correct Up
                return Line.GetIntersection(top, line);
            }
            if (Line.Intersect(bottom, line))
            {
                // Correct Down
                return Line.GetIntersection(bottom, line);
            }
            if (Line.Intersect(left, line))
            {
                // Correct Left
                return Line.GetIntersection(left, line);
            }
            if (Line.Intersect(right, line))
            {
                // Correct Right
                return Line.GetIntersection(right, line);
            }

            // Fallback to prevent crash
            return Vector2.zero;
        }

        /// <summary>
        /// Euclidean distance to the rect, 0 inside: beside an edge it is the gap along one axis,
        /// in a corner region the distance to that corner. Example: rect 0.1 to 0.9 and point
        /// (0.95, 0.95) give about 0.0707.
        /// </summary>
        public static float DistToRect(Vector2 point, Rect rect)
        {
            if (point.x < rect.xMin)
            {
                if (point.y < rect.yMin)
                {
                    // TOP_LEFT

                    var delta = point - new Vector2(rect.xMin, rect.yMin);

                    return delta.magnitude;
                }

                if (point.y > rect.yMax)
                {
                    // BOTTOM_LEFT

                    var delta = point - new Vector2(rect.xMin, rect.yMax);

                    return delta.magnitude;
                }

                return rect.xMin - point.x;
            }

            if (point.x > rect.xMax)
            {
                if (point.y < rect.yMin)
                {
                    // TOP_RIGHT

                    var delta = point - new Vector2(rect.xMax, rect.yMin);

                    return delta.magnitude;
                }

                if (point.y > rect.yMax)
                {
                    // BOTTOM_RIGHT

                    var delta = point - new Vector2(rect.xMax, rect.yMax);

                    return delta.magnitude;
                }

                return point.x - rect.xMax;
            }

            if (point.y < rect.yMin)
            {
                // TOP

                return rect.yMin - point.y;
            }

            if (point.y > rect.yMax)
            {
                // BOTTOM

                return point.y - rect.yMax;
            }

            return 0f;
        }

        /// <summary>
        /// Mathf.Sign returns 1 for 0, so parallel and opposite vectors come out as +0 and +180.
        /// </summary>
        public static float SignedAngleBetween(Vector3 a, Vector3 b, Vector3 n)
        {
            // angle in [0,180]
            float angle = Vector3.Angle(a, b);
            var sign = Mathf.Sign(Vector3.Dot(n, Vector3.Cross(a, b)));

            // angle in [-179,180]
            float signed_angle = angle * sign;

            return signed_angle;
        }

        /// <summary>
        /// Vector2 inputs become Vector3 with z 0 and the normal is +z, so the sign is positive
        /// when b is counterclockwise from a with x right and y up: right to up gives +90.
        /// </summary>
        public static float SignedAngleBetween(Vector2 a, Vector2 b)
        {
            return SignedAngleBetween(a, b, Vector3.forward);
        }
    }

    public class MapIndicatorManager : SingletonMonoBehaviour<MapIndicatorManager>
    {
        [Serializable]
        public class Indicator
        {
            public GameObject target;
            public MapIndicatorView indicatorTemplate;

            [NonSerialized]
            public MapIndicator indicator;
            [NonSerialized]
            public MapIndicatorView indicatorViewInstance;
        }

        /// <summary>
        /// Viewport-fraction insets for the outer rect, where the transition starts, and the inner
        /// rect, where indicators sit; 0.1 puts the inner rect from 0.1 to 0.9.
        /// </summary>
        public float reachOffsetTowardsInside;
        public float displayOffsetTowardsInside = 0.1f;

        public List<Indicator> defaultIndicators = new List<Indicator>();

        public List<RectTransform> directionFilterRects = new List<RectTransform>();

        public MapIndicatorView.MapIndicatorViewSettings defaultIndicatorViewSettings;

        private List<Indicator> indicators = new List<Indicator>();
        private List<DirectionFilter> directionFilters = new List<DirectionFilter>();

        private Camera cam { get { return MapCameraController.Instance.cam; } }

        /// <summary>
        /// Each watched rect gets an updater whose callback only sets a flag, so filters are
        /// rebuilt at the next Update; the first build happens here.
        /// </summary>
        public void Start()
        {
            foreach (var indicator in defaultIndicators)
            {
                indicators.Add(indicator);
                InstantiateIndicator(indicator);
            }

            // setup direction filter updaters
            foreach (var directionFilterRect in directionFilterRects)
            {
                var updater = directionFilterRect.gameObject.GetOrAddComponent<MapIndicatorDirectionFilterUpdater>();
                updater.callback = () => { updateDirectionFiltersFlag = true; };
            }

            UpdateDirectionFilters();
        }

        /// <summary>
        /// The target is copied to a local before the click lambda captures it, and the view is
        /// parented under the manager keeping its local layout.
        /// </summary>
        void InstantiateIndicator(Indicator indicator)
        {
            indicator.indicator = new MapIndicator(reachOffsetTowardsInside, displayOffsetTowardsInside);

            indicator.indicatorViewInstance = GameObject.Instantiate(indicator.indicatorTemplate) as MapIndicatorView;
            indicator.indicatorViewInstance.transform.SetParent(this.transform, false);

            // set up click event
            var OnClickTarget = indicator.target;
            indicator.indicatorViewInstance.OnClick += () => { OnIndicatorClick(OnClickTarget); };

            indicator.indicatorViewInstance.Apply(indicator.indicator, defaultIndicatorViewSettings);
        }

        void RemoveIndicator(Indicator indicator)
        {
            GameObject.Destroy(indicator.indicatorViewInstance.gameObject);
        }

        /// <summary>
        /// Rebuilds from the rects alone: indicator filters and any added through
        /// AddDirectionFilter are dropped, and indicators re-add theirs on their next
        /// recomputation.
        /// </summary>
        void UpdateDirectionFilters()
        {
            directionFilters.Clear();
            foreach (var rect in directionFilterRects)
            {
                var filter = DirectionFilter.FromRectTransform(rect);
                directionFilters.Add(filter);
            }
        }

        void OnIndicatorClick(GameObject target)
        {
        }

        /// <summary>
        /// For each indicator, the ray through the viewport center hits the y = 0 plane to give a
        /// depth, the target is moved along camera forward onto a plane at that depth, and its
        /// viewport position with z dropped feeds the model; values outside 0 to 1 mean off screen.
        /// </summary>
        public void Update()
        {
            if(updateDirectionFiltersFlag)
            {
                UpdateDirectionFilters();
                updateDirectionFiltersFlag = false;
            }

            foreach (var indicator in indicators)
            {
                var cameraPlane = new UnityEngine.Plane(Vector3.up, Vector3.zero);
                float distance;
                var ray = cam.ViewportPointToRay(new Vector3(0.5f, 0.5f));
                cameraPlane.Raycast(ray, out distance);
                var projectedPosition = ProjectOntoCameraPlane(cam, indicator.target.transform.position, distance);

                var targetPositionInNormalizedSpace = (Vector2)cam.WorldToViewportPoint(projectedPosition);

                indicator.indicator.Update(targetPositionInNormalizedSpace, directionFilters);
            }
        }

        bool updateDirectionFiltersFlag = false;

        /// <summary>
        /// There is no duplicate check: adding the same target twice makes two indicators, and
        /// RemoveIndicatorFor removes both.
        /// </summary>
        public void AddIndicator(Indicator indicator)
        {
            indicators.Add(indicator);
            InstantiateIndicator(indicator);
        }

        /// <summary>
        /// FindAll collects matches into a separate list, so removing from indicators inside the
        /// loop does not disturb the enumeration.
        /// </summary>
        public void RemoveIndicatorFor(GameObject target)
        {
            var matches = indicators.FindAll(x => x.target == target);
            foreach(Indicator indicator in matches)
            {
                RemoveIndicator(indicator);
                indicators.Remove(indicator);
            }
        }

        /// <summary>
        /// The added filter lasts only until the next rect size change rebuilds the list, and its
        /// priority decides which indicators it pushes.
        /// </summary>
        public void AddDirectionFilter(DirectionFilter directionFilter)
        {
            // The rebuild clears the list first, so the filter is added after it.
            UpdateDirectionFilters();
            directionFilters.Add(directionFilter);
        }

        /// <summary>
        /// When position lies beyond the plane, Raycast reports a negative distance and GetPoint
        /// steps backwards, so the result still lands on the plane.
        /// </summary>
        public static Vector3 ProjectOntoCameraPlane(Camera cam, Vector3 position, float planeDistanceFromCamera)
        {
            var plane = new UnityEngine.Plane(cam.transform.forward,
                                  cam.transform.position + cam.transform.forward*planeDistanceFromCamera);

            var ray = new Ray(position, cam.transform.forward);

            float distance;
            plane.Raycast(ray, out distance);

            return ray.GetPoint(distance);
        }

        /// <summary>
        /// Calls callback whenever this RectTransform's size changes; Start assigns it.
        /// </summary>
        public class MapIndicatorDirectionFilterUpdater : UIBehaviour
        {
            public Callback callback;
            protected override void OnRectTransformDimensionsChange()
            {
                base.OnRectTransformDimensionsChange();
                callback();
            }
        }
    }
}
