/*
 * Draws a short-lived lightning bolt from this object to targetPos as a flat triangle strip that
 * is rebuilt with fresh random jitter. DoDrawAttackVisual shows the renderer, spawns an optional
 * hit effect at the target and hides the renderer again after lightningDuration. While the
 * renderer is on, Update rebuilds the mesh when its random lifetime ends, when the segment count
 * implied by the distance drifts, or when the properties change. It then rotates the strip to face
 * the camera and stretches it along x to span the distance. The points come from the virtual
 * GenerateMeshPosition.
 */
using System.Collections;
using UnityEngine;

namespace PrivoTro.DragonFire
{
    public class LightningVFX : MonoBehaviour
    {
        public float lightningDuration = 0.4f;
        /// <summary>
        /// How long do we keep using a mesh until we discard it and generate a new one:
        /// </summary>

        public Distribution individualLifetime = Distribution.Create(0.05f, 1);
        /// <summary>
        /// Mesh properties
        /// </summary>

        public LightningMeshProperties properties = LightningMeshProperties.Default();

        /// <summary>
        /// If relative difference between segment counts of targetpos and actual mesh is greater than this, regenerate mesh:
        /// </summary>
        public float relativeLengthErrorToRegen = 0.1f;

        /******
         *  INTERFACE
         *****/

        public Vector3 targetPos;

        /// <summary>
        /// Path to Lightning Hit Effect
        /// </summary>
        public string spawnedHitEffect;

        /******
         *  IMPLEMENTATION
         ******/
        private MeshFilter filter;
        private MeshRenderer meshRenderer;
        private Mesh mesh;

        private LightningMeshProperties meshPropertiesUsed;

        /// <summary>
        /// Starts at 0, so the first Update with the renderer on always rebuilds the mesh.
        /// </summary>
        private float timeLeft;

        /// <summary>
        /// X extent of the generated points, that is, the sum of the random segment lengths; Update
        /// divides by it to stretch the mesh over the real distance.
        /// </summary>
        private float actualLength;
        private int segmentCount;

        protected int count;
        /// <summary>
        /// Start drawing visual effect for lightning
        /// </summary>
        /// <param name="targetPos">Position to where the lightning flash effect is drawn</param>
        public void DoDrawAttackVisual(Vector3 targetPos)
        {
            // Init visual
            gameObject.GetComponent<MeshRenderer>().enabled = true;
            this.targetPos = targetPos;

            if(!string.IsNullOrEmpty(spawnedHitEffect))
            {
                SpawnEffect(spawnedHitEffect, targetPos);
            }
            // The mesh is made in Start, which must have run before this coroutine clears it.
            StartCoroutine(disableLightningRenderer());
        }
        
        private IEnumerator disableLightningRenderer()
        {
            yield return new WaitForSeconds(lightningDuration);
            // Stop visual
            mesh.Clear();
            targetPos = Vector3.zero; // Reset target position
            gameObject.GetComponent<MeshRenderer>().enabled = false;
        }

        // Spawn effect on target location
        private void SpawnEffect(string effectName, Vector3 pos)
        {
            // spawn effect
            GameObject particle = BattleField.Instance.prefabPool.Spawn(effectName);

            if (particle != null)
            {
                particle.transform.position = pos;
            }
        }


        /// <summary>
        /// conserves average of elements
        /// </summary>
        private static float stableVectorYAverage(Vector3[] elements, int first, int count)
        {
            if (count == 1)
                return elements[first].y;
            // Averages the averages of the two halves, weighting each 0.5 whatever its size; four
            // elements give the mean of (e0+e1)/2 and (e2+e3)/2.
            var lhsLength = count / 2;
            var rhsLength = count - lhsLength;
            return 0.5f * (stableVectorYAverage(elements, first, lhsLength)
                + stableVectorYAverage(elements, first + lhsLength, rhsLength));
        }

        private static float stableVectorYAverage(Vector3[] elements)
        {
            if (elements.Length == 0)
                return 0;
            return stableVectorYAverage(elements, 0, elements.Length);
        }

        private int OptimalSegmentCount()
        {
            float length = (targetPos - transform.position).magnitude;
            // A distance of 1 with an average segment length of 0.05 gives 20; a distance of 0.02
            // rounds to 0 and is raised to 1.
            int segmentCount = Mathf.RoundToInt(length / properties.segmentLength.average);

            if (segmentCount < 1)
            {
                segmentCount = 1;
            }
            return segmentCount;
        }


        protected Quaternion BeamRotation(Vector3 _diff)
        {
            var q_toWorld = Quaternion.FromToRotation(new Vector3(1, 0, 0), _diff);
            // Then spins about the beam so local y lies along the cross product of camera forward
            // and beam, which is perpendicular to both, so the strip lying in local x-y faces the
            // camera.
            var q_vizRot = Quaternion.FromToRotation(q_toWorld * new Vector3(0, 1, 0), Vector3.Cross(Camera.main.transform.forward, _diff));
            var rot = q_vizRot * q_toWorld;
            return rot;
        }

        /// <summary>
        /// Generates a flagged mesh, that, when folded using a lengthy thin squarish strip with edges facing the camera
        /// appears like lightning
        /// </summary>

        public virtual Vector3[] GenerateMeshPosition()
        {
            Vector3[] re = new Vector3[count + 1];   // positions
            Vector3 temppos = new Vector3();   // used position

            for (int i = 0; i < count + 1; i++)
            {
                if (i == 0)
                {
                    temppos = Vector3.zero;
                }
                else
                {
                    temppos.x += properties.segmentLength.Next();

                    // offset
                    float noise = -(temppos.y / properties.maxAmplitude) * properties.NoiseAbs;
                    // The range is centred on a pull toward y = 0 that grows with height: with
                    // NoiseAbs 0.25 and maxAmplitude 3, at y = 3 the range is -0.5 to 0.
                    temppos.y += UnityEngine.Random.Range(-properties.NoiseAbs + noise, properties.NoiseAbs + noise);
                }

                re[i] = temppos;
            }

            // straighten
            float straighten = -re[count].y / count;
            // Subtracts a linear ramp so the last point lands on y = 0: ending at 0.3 with count
            // 3, points 1 and 2 drop by 0.1 and 0.2.
            for (int i = 1; i < count; i++)
            {
                re[i].y += i * straighten;
            }

            re[count].y = 0;

            return re;
        }

        /// <summary>
        /// generates mesh from zero
        /// </summary>
        private void regenerateMesh()
        {
            // count must be set before GenerateMeshPosition, which sizes its array from it.
            count = OptimalSegmentCount(); // Set how many fangz to use
            mesh.Clear(); // empty the array to build many meshes in one mesh
            mesh.MarkDynamic();

            // Set subMesh 
            mesh.subMeshCount = 1;

            Vector3[] vertices = new Vector3[count * 2 + 2];
            Vector2[] uvs = new Vector2[count * 2 + 2];

            float traveled = 0;

            // generate vertices
            Vector3[] pos = GenerateMeshPosition();

            for (int i = 0; i < count + 1; i++)
            {
                Vector3 thispos = pos[i];
                Vector3 delta = Vector3.zero;
                // The end points keep a zero offset, so the strip narrows to a point at the source
                // and at the target.
                if (i != 0 && i != count)
                {
                    Vector3 diff = pos[i] - pos[i - 1];
                    Vector3 diff2 = pos[i + 1] - pos[i];
                    float angle = diff.y / diff.x;
                    float angle2 = diff2.y / diff2.x;
                    float hyp = Mathf.Sqrt(1 + angle * angle);
                    float hyp2 = Mathf.Sqrt(1 + angle2 * angle2);

                    // actually this is fragile, but who cares
                    float ddif = Mathf.Abs(angle - angle2) < Mathf.Epsilon ? 0 : ((hyp - hyp2) / (angle - angle2));
                    // ddif and off are where the two segment lines, each shifted down by unit
                    // distance, intersect, which gives a mitred joint; on a flat run both slopes
                    // are 0, so ddif is 0, off is -1 and the vertices sit half a diameter above
                    // and below.
                    float off = -hyp + angle * ddif;
                    delta = -0.5f * properties.diameter * new Vector3(ddif, off, 0);

                    traveled += diff.magnitude;
                }

                vertices[i * 2] = thispos + delta;
                vertices[i * 2 + 1] = thispos - delta;
                // u counts diameters travelled, so the texture repeats once per diameter along the
                // bolt; v is 1 on one edge and 0 on the other.
                uvs[i * 2] = new Vector2(traveled / properties.diameter, 1);
                uvs[i * 2 + 1] = new Vector2(traveled / properties.diameter, 0);
            }

            mesh.vertices = vertices;
            mesh.uv = uvs;

            // generate triangles

            int[] triangles = new int[6 * count];
            for (int i = 0; i < count; i++)
            {
                triangles[6 * i] = 2 * i;
                triangles[6 * i + 1] = 2 * i + 1;
                triangles[6 * i + 2] = 2 * i + 2;
                triangles[6 * i + 3] = 2 * i + 1;
                triangles[6 * i + 4] = 2 * i + 3;
                triangles[6 * i + 5] = 2 * i + 2;
            }

            mesh.SetIndices(triangles, MeshTopology.Triangles, 0);

            meshPropertiesUsed = properties;

            // With the default distribution the mesh lives 0.025 to 0.075 seconds before Update
            // rebuilds it.
            timeLeft = individualLifetime.Next();

            actualLength = pos[count].x;
            segmentCount = count;
        }



        // Use this for initialization
        void Start()
        {
            filter = GetComponent<MeshFilter>();
            this.filter.mesh = mesh = new Mesh();
            meshRenderer = GetComponent<MeshRenderer>();
        }

        void Update()
        {
            // don't regenerate mesh while not active
            if (meshRenderer.enabled)
            {

                // Called on the field itself, so the clamped values are stored before being used
                // or compared.
                properties.Sanitize();

                timeLeft -= Time.deltaTime;

                var delta = targetPos - transform.position;

                // With 20 segments and the default 0.1, a distance implying 23 segments triggers a
                // rebuild but 22 does not.
                if (timeLeft <= 0 ||
                    Mathf.Abs(OptimalSegmentCount() - segmentCount) > relativeLengthErrorToRegen * segmentCount ||
                    !meshPropertiesUsed.Equals(properties))
                {
                    regenerateMesh();
                }

                transform.rotation = BeamRotation(delta);
                transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);

                // Read after resetting local scale to 1, so it holds only the parents' scale.
                var l = transform.lossyScale;

                // With actualLength 0.9, distance 1 and unit parent scale the x scale is about
                // 1.11; y and z only cancel the parent scale.
                transform.localScale = new Vector3(delta.magnitude / actualLength / l.x, 1 / l.y, 1 / l.z);
            }
        }
        [System.Serializable]
        public struct Distribution
        {
            public float average;
            public float spreadRelative;

            public float Next()
            {
                if (spreadRelative <= 0)
                {
                    return average;
                }
                // Uniform over average plus or minus half of spreadRelative times average: 0.05
                // with spread 1 gives 0.025 to 0.075.
                float halfspread = 0.5f * spreadRelative * average;
                return UnityEngine.Random.Range(average - halfspread, average + halfspread);
            }

            public static Distribution Create(float avg, float spread)
            {
                return new Distribution() { average = avg, spreadRelative = spread };
            }
        }

        [System.Serializable]
        public struct LightningMeshProperties
        {
            /// <summary>
            /// Amount of fuzzyness (relative to segment length)
            /// </summary>
            public float noise;

            public float diameter;

            public float maxAmplitude;
            /// <summary>
            /// segment length distribution
            /// </summary>
            public Distribution segmentLength;

            /// <summary>
            /// Absolute amount of fuzzyness
            /// </summary>
            public float NoiseAbs
            {
                get
                {
                    return noise * segmentLength.average;
                }
            }

            public void Sanitize()
            {
                // These minimums keep the divisions by segment length and by diameter finite.
                segmentLength.average = Mathf.Max(0.01f, segmentLength.average);
                segmentLength.spreadRelative = Mathf.Max(0, segmentLength.spreadRelative);
                noise = Mathf.Max(0, noise);
                diameter = Mathf.Max(0.01f, diameter);
                // maxAmplitude divides the jitter's pull term, so it is raised to at least
                // NoiseAbs.
                maxAmplitude = Mathf.Max(maxAmplitude, NoiseAbs);
            }

            public static LightningMeshProperties Default()
            {
                return new LightningMeshProperties()
                {

                    segmentLength = Distribution.Create(0.05f, 1),
                    maxAmplitude = 3,
                    diameter = 0.04f,
                    noise = 5,
                };
            }
        }


    }
}
