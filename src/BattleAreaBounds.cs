/*
 * Keeps a side-scrolling battle area's walls matched to what the battle camera can see, and eases
 * the camera rig and player-area visual toward a target x offset. Start caches the visible left
 * and right edges at the front and back depths once, stored relative to the scroll offset. Later
 * queries interpolate between those two edge pairs by depth and add the current offset. Setting
 * scrollOffset clamps the target, then snaps the side walls, while Update glides the camera parent
 * and player area toward it. UpdateStaticBounds must run before the interpolating queries, because
 * until then the cached edges are zero.
 */
using UnityEngine;

namespace PrivoTro.DragonFire {
    /// <summary>
    /// In the editor OnAwake deactivates the walls, so they are active only in play mode.
    /// </summary>
    [ExecuteInEditMode]
    public class BattleAreaBounds : SingletonMonoBehaviour<BattleAreaBounds> {
        public Camera battleCamera;
        public Transform battleAreaLeftBound;
        public Transform battleAreaRightBound;
        public Transform battleAreaFrontBound;
        public Transform battleAreaBackBound;
        public Transform floor;

        private static readonly Color floorColor = new Color(0, 1, 1, 0.2f);
        private static readonly Color floorBoundaries = new Color(1, 0, 1, 0.2f);
        public PlayerAreaVisual playerArea;

        /// <summary>
        /// Depths of the back and front planes; they must differ, since GetBattleAreaBounds divides
        /// by their difference.
        /// </summary>
        public float backBound = 4.5f;
        public float frontBound = -3.8f;

        public bool showDebugBounds;

        /// <summary>
        /// Width of the view at the front depth, read from the cached edges, so it stays zero until
        /// UpdateStaticBounds runs.
        /// </summary>
        public float frontBoundSize { get { return staticFrontBounds.y - staticFrontBounds.x; } }
        public float backBoundSize { get { return staticBackBounds.y - staticBackBounds.x; } }
        /// <summary>
        /// Half of the horizontal FOV in radians, cached by UpdateStaticBounds for
        /// StaticRotateBounds.
        /// </summary>
        private float staticHorizontalFOV;

        /// <summary>
        /// x is the left edge and y the right edge, both minus the scroll offset at caching time.
        /// </summary>
        private Vector2 staticFrontBounds;
        private Vector2 staticBackBounds;

        public float smoothTime = 0.3F;
        /// <summary>
        /// SmoothDamp velocity state, kept apart from floorSmoothVelocity so the two eased motions
        /// never share momentum.
        /// </summary>
        private float targetSmoothVelocity;
        private float floorSmoothVelocity;

        /// <summary>
        /// Missing walls count as closed. The setter flips both walls together only when the
        /// combined state differs, so setting false while just one wall is inactive leaves the
        /// other active.
        /// </summary>
        public bool closedBoundaries {
            get {
                if (battleAreaLeftBound != null && !battleAreaLeftBound.gameObject.activeSelf) {
                    return false;
                }
                if (battleAreaRightBound != null && !battleAreaRightBound.gameObject.activeSelf) {
                    return false;
                }
                return true;
            }
            set {
                if (closedBoundaries != value) {
                    if (battleAreaLeftBound != null) {
                        battleAreaLeftBound.gameObject.SetActive(value);
                    }
                    if (battleAreaRightBound != null) {
                        battleAreaRightBound.gameObject.SetActive(value);
                    }
                }
            }
        }
        /// <summary>
        /// Clamped target x that Update eases the camera parent and player area toward.
        /// </summary>
        private float targetOffset;
        public float scrollOffset {
            get {
                return targetOffset;
            }
            set {
                // Changes under 0.001 are dropped entirely, leaving the target and walls as they
                // were.
                if (Mathf.Abs(scrollOffset - value) > 0.001f) {
                    targetOffset = CameraBound.ClampPosition(value);
                    MoveBounds();
                }
            }
        }

        /// <summary>
        /// Horizontal FOV = 2·atan(tan(vertical/2)·aspect). For 60° at 16:9 this gives tan 30° ≈
        /// 0.577, times 1.778 ≈ 1.026, so about 91.5° (≈1.60 rad).
        /// </summary>
        private float currentHorizontalFOV {
            get {
                float verticalFOV = battleCamera.fieldOfView * Mathf.Deg2Rad;
                return Mathf.Atan(Mathf.Tan(verticalFOV / 2f) * battleCamera.aspect) * 2f;
            }
        }

        public bool battleAreaEnabled {
            get {
                return gameObject.activeSelf;
            }
            set {
                gameObject.SetActive(value);
            }
        }

        /// <summary>
        /// Walls are enabled only when playing, so they do not block anything while editing.
        /// </summary>
        protected override void OnAwake() {
            bool active = Application.isPlaying;

            if (battleAreaLeftBound != null) {
                battleAreaLeftBound.gameObject.SetActive(active);
            }
            if (battleAreaRightBound != null) {
                battleAreaRightBound.gameObject.SetActive(active);
            }
            if (battleAreaFrontBound != null) {
                battleAreaFrontBound.gameObject.SetActive(active);
            }
            if (battleAreaBackBound != null) {
                battleAreaBackBound.gameObject.SetActive(active);
            }
        }

        void Start() {
            // ArenaBounds receives the camera's parent as the rig to move, plus the same front and
            // back depths.
            ArenaBounds bounds = this.GetOrAddComponent<ArenaBounds>();

            bounds.cameraRoot = battleCamera.transform.parent.gameObject;
            bounds.frontBound = frontBound;
            bounds.backBound = backBound;

            // Caches the edges before any scroll, while scrollOffset is still its default of zero.
            UpdateStaticBounds();

            MoveFrontBackBounds();
        }

        /// <summary>
        /// The camera parent uses smoothTime, while the player area uses a fixed 0.2 s, so the two
        /// can lag by different amounts.
        /// </summary>
        void Update() {
            Vector3 pos = battleCamera.transform.parent.position;
            pos.x = Mathf.SmoothDamp(pos.x, targetOffset, ref targetSmoothVelocity, smoothTime);
            battleCamera.transform.parent.position = pos;

            pos = playerArea.transform.position;
            pos.x = Mathf.SmoothDamp(pos.x, targetOffset, ref floorSmoothVelocity, 0.2f);
            playerArea.transform.position = pos;
        }

        /// <summary>
        /// Snaps the camera parent without touching targetOffset, so Update resumes easing it back
        /// toward the target on the next frame.
        /// </summary>
        public void SetCameraPosition(float position) {
            Vector3 pos = battleCamera.transform.parent.position;
            pos.x = position;
            battleCamera.transform.parent.position = pos;
        }

        void OnDrawGizmos() {
            if (showDebugBounds) {
                GizmoUtility.drawColliderCube(battleAreaLeftBound, floorBoundaries);
                GizmoUtility.drawColliderCube(battleAreaRightBound, floorBoundaries);
                GizmoUtility.drawColliderCube(battleAreaFrontBound, floorBoundaries);
                GizmoUtility.drawColliderCube(battleAreaBackBound, floorBoundaries);

                GizmoUtility.drawColliderWire(battleAreaFrontBound, floorBoundaries);
                GizmoUtility.drawColliderWire(battleAreaBackBound, floorBoundaries);
                GizmoUtility.drawColliderCube(floor, floorColor);
            }
        }

        /// <summary>
        /// Subtracting the offset makes the cached edges relative, so GetBattleAreaBounds can add
        /// any later offset back. Only the camera's height and depth affect the result.
        /// </summary>
        public void UpdateStaticBounds() {
            Vector2 center = new Vector2(scrollOffset, scrollOffset);
            staticHorizontalFOV = currentHorizontalFOV / 2f;
            staticFrontBounds = GetDynamicBattleAreaBounds(frontBound) - center;
            staticBackBounds = GetDynamicBattleAreaBounds(backBound) - center;
        }

        /// <summary>
        /// The half-depth offset puts each wall's inner face on its boundary line, and the
        /// half-height offset lifts it to stand on y = 0. Both walls sit at x = 0.
        /// </summary>
        private void MoveFrontBackBounds() {
            battleAreaBackBound.transform.position = new Vector3(0, battleAreaBackBound.transform.localScale.y / 2f, backBound + battleAreaBackBound.transform.localScale.z / 2f);
            battleAreaFrontBound.transform.position = new Vector3(0, battleAreaFrontBound.transform.localScale.y / 2f, frontBound - battleAreaFrontBound.transform.localScale.z / 2f);
        }

        /// <summary>
        /// Uses the FOV cached at UpdateStaticBounds rather than the camera's current one.
        /// </summary>
        private void StaticRotateBounds() {
            Vector2 bounds = GetBattleAreaBounds(scrollOffset, 0);
            MoveAndRotateBounds(bounds, staticHorizontalFOV);
        }

        /// <summary>
        /// Recomputes the edges at depth 0 from the camera's live FOV and aspect.
        /// </summary>
        private void DynamicRotateBounds() {
            Vector2 bounds = GetDynamicBattleAreaBounds(scrollOffset, 0);
            MoveAndRotateBounds(bounds, currentHorizontalFOV / 2f);
        }

        /// <summary>
        /// Puts each side wall's inner face on the interpolated edge at depth 0, keeping its y and
        /// z.
        /// </summary>
        private void MoveBounds() {
            Vector2 bounds = GetBattleAreaBounds(scrollOffset, 0);
            Vector3 pos = battleAreaLeftBound.transform.position;
            battleAreaLeftBound.transform.position = new Vector3(bounds.x - battleAreaLeftBound.transform.localScale.x / 2f, pos.y, pos.z);
            pos = battleAreaRightBound.transform.position;
            battleAreaRightBound.transform.position = new Vector3(bounds.y + battleAreaRightBound.transform.localScale.x / 2f, pos.y, pos.z);
        }

        /// <summary>
        /// The left wall turns by −alpha and the right by +alpha about y, so they splay out like
        /// the edges of the view.
        /// </summary>
        private void MoveAndRotateBounds(Vector2 bounds, float alpha) {
            Vector3 pos = battleAreaLeftBound.transform.position;
            battleAreaLeftBound.transform.position = new Vector3(bounds.x - battleAreaLeftBound.transform.localScale.x / 2f, pos.y, pos.z);
            battleAreaLeftBound.transform.rotation = Quaternion.Euler(0, -alpha * Mathf.Rad2Deg, 0);
            pos = battleAreaRightBound.transform.position;
            battleAreaRightBound.transform.position = new Vector3(bounds.y + battleAreaRightBound.transform.localScale.x / 2f, pos.y, pos.z);
            battleAreaRightBound.transform.rotation = Quaternion.Euler(0, alpha * Mathf.Rad2Deg, 0);
        }

        /// <summary>
        /// The half-width is tan(half FOV) times the distance from the camera to the point at
        /// height 0 and depth z. For camera y = 5 and z = −10 at z = 0, that distance is √125 ≈
        /// 11.18; at tan ≈ 1.03 this gives about ±11.5 around scrollOffset.
        /// </summary>
        public Vector2 GetDynamicBattleAreaBounds(float z = 0) {
            float horizontalFOV = currentHorizontalFOV / 2f;
            Vector3 camAt = new Vector3(0, battleCamera.transform.position.y, z - battleCamera.transform.position.z);
            float cos, dist;

            dist = camAt.magnitude;
            cos = Mathf.Tan(horizontalFOV) * Mathf.Abs(dist);

            return new Vector2(scrollOffset - cos, scrollOffset + cos);
        }

        public Vector2 GetDynamicBattleAreaBounds(float cameraX, float z) {
            float horizontalFOV = currentHorizontalFOV / 2f;
            Vector3 camAt = new Vector3(0, battleCamera.transform.position.y, z - battleCamera.transform.position.z);
            float cos, dist;

            dist = camAt.magnitude;
            cos = Mathf.Tan(horizontalFOV) * Mathf.Abs(dist);

            return new Vector2(cameraX - cos, cameraX + cos);
        }

        public Vector2 GetBattleAreaBounds(float z = 0) {
            return GetBattleAreaBounds(scrollOffset, z);
        }
        /// <summary>
        /// Linear blend of the cached front and back edges by depth, with values beyond them
        /// extrapolated. For front −3.8, back 4.5 and z = 0, the ratio is 3.8/8.3 ≈ 0.458,
        /// weighting the back edges 0.458 and the front edges 0.542.
        /// </summary>
        public Vector2 GetBattleAreaBounds(float scrollOffset, float z) {
            float ratio = (z - frontBound) / (backBound - frontBound);
            Vector2 bounds = (1 - ratio) * staticFrontBounds + ratio * staticBackBounds;
            bounds += new Vector2(scrollOffset, scrollOffset);
            return bounds;
        }

        /// <summary>
        /// Flat box centred on the scroll offset and midway between the depths, with the front-edge
        /// width as its x size.
        /// </summary>
        public Bounds GetVisibleBattleAreaBounds() {
            Bounds bounds = new Bounds();
            Vector2 frontBounds = GetBattleAreaBounds(frontBound);
            bounds.center = new Vector3(scrollOffset, 0, 0.5f * (frontBound + backBound));
            bounds.size = new Vector3(frontBounds.y - frontBounds.x, 0, backBound - frontBound);
            return bounds;
        }

        /// <summary>
        /// Hero x as a fraction of the back-depth width, measured from the left edge. With back
        /// edges −10..10, offset 0 and hero at x 5, this gives 15/20 = 0.75. It returns 0 when
        /// there is no hero or the hero is dead.
        /// </summary>
        public float GetHeroRange() {
            Unit hero = SingletonMonoBehaviour<BattleField>.Instance.handler.Logic.LocalPlayer.Hero;
            float range = 0;
            if ( hero != null && hero.alive) {
                float frontSize = staticBackBounds.y - staticBackBounds.x;
                float distance = hero.transform.position.x - staticBackBounds.x - scrollOffset;
                range = distance / frontSize;
            }
            return range;
        }

        /// <summary>
        /// Needs at least four slots. The strip starts at one side and spans cardRange of the width
        /// at each depth. For a left strip with front width 16 and range 0.25, x runs from −8 to −4
        /// before the outer corner moves to −9.
        /// </summary>
        public void GetPlayerAreaVertices(Vector3[] vertices, bool left, float cardAreaSize) {
            float frontSize = frontBoundSize;
            float backSize = backBoundSize;

            // The strip grows to reach the hero when the hero's fraction is larger than
            // cardAreaSize.
            float cardRange = Mathf.Max(cardAreaSize, GetHeroRange());

            if (left) {
                vertices[0] = new Vector3(-frontSize / 2f, 0, frontBound);
                vertices[1] = new Vector3(vertices[0].x + frontSize * cardRange, 0, frontBound);
                vertices[2] = new Vector3(-backSize / 2f, 0, backBound);
                vertices[3] = new Vector3(vertices[2].x + backSize * cardRange, 0, backBound);
            } else {
                vertices[0] = new Vector3(frontSize / 2f, 0, frontBound);
                vertices[1] = new Vector3(vertices[0].x - frontSize * cardRange, 0, frontBound);
                vertices[2] = new Vector3(backSize / 2f, 0, backBound);
                vertices[3] = new Vector3(vertices[2].x - backSize * cardRange, 0, backBound);
            }

            // Only the outer corners move one unit outward, after the inner corners were computed
            // from the unshifted edge.
            if (left) {
                vertices[0].x = vertices[0].x - 1;
                vertices[2].x = vertices[2].x - 1;
            } else {
                vertices[0].x += 1;
                vertices[2].x += 1;
            }
        }

        /// <summary>
        /// Fills back-left, back-right, front-left, front-right, centred on x = 0 rather than on
        /// the scroll offset.
        /// </summary>
        public void GetBattleAreaVertices(Vector3[] vertices) {
            float frontSize = frontBoundSize;
            float backSize = backBoundSize;
            vertices[0] = new Vector3(-backSize / 2f, 0, backBound);
            vertices[1] = new Vector3(vertices[0].x + backSize, 0, backBound);
            vertices[2] = new Vector3(-frontSize / 2f, 0, frontBound);
            vertices[3] = new Vector3(vertices[2].x + frontSize, 0, frontBound);
        }
    }
}
