/*
 * Builds the bolt's points like the base generator, then lifts the interior points along a
 * half-sine arc so the lightning curves like a lobbed missile.
 */
using System;
using UnityEngine;

namespace PrivoTro.DragonFire
{
    public class LightningProjectileVFX : LightningVFX
    {
        public override Vector3[] GenerateMeshPosition()
        {
            Vector3[] re = new Vector3[count + 1];   // positions
            Vector3 temppos = new Vector3();   // used position

            Vector3 length = targetPos - transform.position;
            Quaternion rev = Quaternion.Inverse(BeamRotation(length));
            float maxAngle = length.magnitude / 2;
            float t = 0;

            // t is the arc height: half the distance capped at 1, or 1.6 once the half distance
            // reaches 3, so a 4-unit shot arcs 1 high and a 10-unit shot 1.6.
            if (maxAngle >= 3f)
            {
                t = Mathf.Clamp(maxAngle, 0, 1.6f); // Missile farther reduces Fangz from beeing too stretched. Max 1.6.
            }
            else
            {
                t = Mathf.Clamp(maxAngle, 0, 1); // Missiles closer together leaves as is
            }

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
                    temppos.y += UnityEngine.Random.Range(-properties.NoiseAbs + noise, properties.NoiseAbs + noise);
                }

                re[i] = temppos;
            }

            // straighten
            float straighten = -re[count].y / count;
            float straightenZ = -re[count].z / count;
            for (int i = 1; i < count; i++)
            {
                re[i].y += i * straighten;
                re[i].z += i * straightenZ;

                // Angles reach 180 degrees at point count-1; with count 5 they are 45, 90, 135 and
                // 180, giving heights of 0.71t, t, 0.71t and 0.
                double a = (180f / (count - 1)) * i; // Where along the Arc are we
                float yOffset = t * Mathf.Sin((float)a * Mathf.Deg2Rad); // Arc formula for elevation. (t = height of the arc)
                // The inverse beam rotation turns world up into local space, which Update undoes
                // by rotating the mesh with BeamRotation.
                re[i] += rev * Vector3.up * yOffset;
            }

            re[count].y = 0;
            re[count].z = 0;

            return re;
        }
    }
}
