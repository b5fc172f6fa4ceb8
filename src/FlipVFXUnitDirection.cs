/*
 * Mirrors a visual effect to face the same way as the Unit found among its parents, rotating 180
 * degrees about Y for Left and back to identity for Right. The caster is looked up each
 * FixedUpdate until one is found, after which the rotation is recomputed only when the caster's
 * direction changes.
 */
using UnityEngine;

namespace PrivoTro.DragonFire
{
    public class FlipVFXUnitDirection : MonoBehaviour
    {
        private Unit caster;
        private Direction currentDirection;

        private void FixedUpdate()
        {
            // Update VFX direction.
            if (caster != null)
            {
                if (caster.direction != currentDirection)
                    UpdateVFXDirection();
            }
            else
            {
                // Get caster.
                caster = GetComponentInParent<Unit>();

                if (caster != null)
                    UpdateVFXDirection();
            }
        }

        private void UpdateVFXDirection()
        {
            // set rotation
            if (caster.direction == Direction.Left)
                transform.transform.rotation = Quaternion.Euler(0, 180, 0);
            else if (caster.direction == Direction.Right)
                transform.transform.rotation = Quaternion.Euler(0, 0, 0);

            currentDirection = caster.direction;
        }
    }
}
