/*
 * Positions, scales, rotates and delays a particle effect for one unit's attack. A caller passes
 * the unit to AttackVisual, which gathers the child particle systems and records their start
 * delays. It then scans effectPropeties for entries whose card ID and direction match the unit.
 * Each match is copied into currentEffectProperties and applied by SetFXValues. SetFXValues moves
 * the object by the offset, sets scale and Euler rotation, can start a spin coroutine, and shifts
 * every child's start delay. OnDisable clears the rotation and stops the spin.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace PrivoTro.DragonFire
{
    /// <summary>
    /// One per-direction entry: the direction to match, an extra start delay in seconds, a position
    /// offset, Euler rotation and scale for the effect object, and a per-frame spin step.
    /// </summary>
    [Serializable]
    public struct ParticleProperties
    {
        public PrivoTro.DragonFire.Direction direction;
        public float delay;
        public Vector3 offset;
        public Vector3 rotation;
        public Vector3 scale;
        public float rotateSpeed;

        public ParticleProperties(Direction _direction, float _delay, Vector3 _scale, Vector3 _offset, Vector3 _rotation, float _rotateSpeed)
        {
            direction = _direction;
            delay = _delay;
            scale = _scale;
            offset = _offset;
            rotation = _rotation;
            rotateSpeed = _rotateSpeed;
        }
    }

    /// <summary>
    /// Groups the per-direction entries for one card, matched against the unit's card config ID.
    /// </summary>
    [Serializable]
    public struct CharacterFxProperties
    {
        public string cardName;
        public int cardID;
        public List<ParticleProperties> attackDirection;

        public CharacterFxProperties(string _cardName, int _cardID, List<ParticleProperties> _attackDirection)
        {
            cardName = _cardName;
            cardID = _cardID;
            attackDirection = _attackDirection;
        }
    }

    public class AssassinAttackVFX : MonoBehaviour
    {
        public bool rotateParticle;
        public List<CharacterFxProperties> effectPropeties;
        private ParticleProperties currentEffectProperties;
        private Unit unit;
        private Coroutine rotationCoroutine;
        private ParticleSystem[] childParticles;
        /// <summary>
        /// Start delays of the child systems as they were before any entry delay was added.
        /// </summary>
        private float[] baseStartDelays;

        public void AttackVisual(Unit _unit)
        {
            unit = _unit;

            childParticles = gameObject.GetComponentsInChildren<ParticleSystem>();

            // Rebuilt only on first use or when the child count changes. Otherwise the stored
            // values are kept, because the live start delays already include an earlier entry
            // delay and re-reading them would stack delays.
            if (baseStartDelays == null || baseStartDelays.Length != childParticles.Length)
            {
                baseStartDelays = new float[childParticles.Length];
                for (int i = 0; i < childParticles.Length; i++)
                {
                    baseStartDelays[i] = childParticles[i].startDelay;
                }
            }

            FetchParticleData(unit.card.config.Id);
        }

        private void FetchParticleData(int _cardID)
        {
            if (effectPropeties != null)
            {
                for (int i = 0; i < effectPropeties.Count; i++)
                {
                    CharacterFxProperties effect = effectPropeties[i];

                    if (effect.cardID == _cardID)
                    {
                        for (int k = 0; k < effectPropeties[i].attackDirection.Count; k++)
                        {
                            CharacterFxProperties character = effectPropeties[i];
                            // SetFXValues runs once for each entry matching both card ID and
                            // direction. With duplicate matches, scale, rotation and delays end up
                            // as the last match sets them.
                            if (character.attackDirection[k].direction == unit.GetDirection())
                            {
                                currentEffectProperties = effectPropeties[i].attackDirection[k];
                                SetFXValues();
                            }
                        }
                    }
                }
            }
        }

        private void SetFXValues()
        {
            // The offset is added to the current position, not to a stored origin, so each
            // application moves the object by that amount again.
            var pos = transform.position + currentEffectProperties.offset;
            transform.position = pos;

            ScaleParticles sp = gameObject.GetOrAddComponent<ScaleParticles>();
            transform.localScale = currentEffectProperties.scale;
            // UpdateScale is called only after the new localScale is in place.
            sp.UpdateScale();

            transform.rotation = Quaternion.Euler(currentEffectProperties.rotation.x, currentEffectProperties.rotation.y, currentEffectProperties.rotation.z);

            if (rotateParticle)
            {
                // The handle is kept so OnDisable can stop the spin.
                rotationCoroutine = StartCoroutine(RotateFx());
            }

            for (int i = 0; i < childParticles.Length; i++)
            {
                // Example: a child with a base delay of 0.2 s and an entry delay of 0.5 s starts
                // at 0.7 s.
                childParticles[i].startDelay = baseStartDelays[i] + currentEffectProperties.delay;
            }
        }

        private IEnumerator RotateFx()
        {
            // Waits the same entry delay as the particles, so the spin begins when they do.
            yield return new WaitForSeconds(currentEffectProperties.delay);

            for (; ; )
            {
                // Turns by rotateSpeed degrees each frame around the local negative Z axis, so the
                // spin rate depends on frame rate.
                transform.Rotate(new Vector3(0, 0, -10), currentEffectProperties.rotateSpeed, Space.Self);
                yield return null;
            }

        }

        private void OnDisable()
        {
            // Resets to identity so a reused object does not keep the entry rotation or the
            // accumulated spin.
            transform.rotation = Quaternion.Euler(0, 0, 0);

            if (rotationCoroutine != null)
            {
                StopCoroutine(rotationCoroutine);
            }
        }
    }
}
