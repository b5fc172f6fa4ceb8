/*
 * Moves and separates a set of characters on each fixed tick. It hooks BattleLogic.GameFixedUpdate
 * and runs UpdatePhysics, which drops destroyed characters and applies gravity once per frame. It
 * then splits the frame into reconciliationRounds substeps, each running AI-driven movement,
 * pairwise ellipsoid pushes and then plane boundary pushes. The passes share state only through
 * each character's transform.localPosition and its internals step and frame fields; the collision
 * passes add into correctionDelta and apply it after visiting every character. Passing one
 * character to UpdatePhysics simulates only that character, with the others acting as obstacles.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

namespace PrivoTro.DragonFire
{
    public class PhysicsHandler : MonoBehaviour
    {
        /// <summary>
        /// Same value as the literal coincidence threshold in CheckCollision;
        /// computePlaneDebuggingData uses it to skip nearly parallel planes.
        /// </summary>
        public const float Epsilon = 1E-05f;
        /// <summary>
        /// Square of Epsilon (1E-05 squared is about 1E-10). Squared knockback lengths are compared
        /// with it, so knockback shorter than Epsilon is ignored without taking a square root.
        /// </summary>
        public const float EpsilonSqr = 9.9999994E-11f;
        /// <summary>
        /// cos 45 degrees, which equals sin 45 degrees. With the 22.5 degree pair below, these give
        /// the sixteen evenly spaced circle points and the octagon corners used by the debug
        /// drawing.
        /// </summary>
        private const float sqrt2half = 0.70710677f;
        private const float cos22p5deg = 0.9238795f;
        private const float sin22p5deg = 0.38268343f;
        /// <summary>
        /// Every pass walks this list by index. Entries can become null or destroyed, and
        /// RemoveDead prunes them at the start of each UpdatePhysics.
        /// </summary>
        internal List<CharacterPhysics> characters { get; private set; }

        public float maxKnockback = float.PositiveInfinity;
        /// <summary>
        /// Mass multiplier for a grounded character in Stop mode during DynamicCharacterCollision.
        /// With equal masses and factor 1.5, the stopped character takes 1 / 2.5 = 40% of the
        /// penetration instead of 50%.
        /// </summary>
        public float pushBackWeightFactor = 1.5f;
        /// <summary>
        /// Number of substeps per frame; UpdatePhysics divides the frame time by it, e.g. 0.02 s /
        /// 5 = 0.004 s per round. With 0 the round loop never runs, so only gravity and the
        /// end-of-frame bookkeeping happen.
        /// </summary>
        public int reconciliationRounds = 5;
        /// <summary>
        /// Scales Time.fixedDeltaTime before it is split into rounds. A value of 0 freezes movement
        /// and gravity alike.
        /// </summary>
        public float TimeFactor = 1f;
        /// <summary>
        /// Subtracted from verticalVelocity once per frame, not once per round.
        /// </summary>
        public float Gravity = 9.81f;
        /// <summary>
        /// Chooses how UpdateKnockbackOnCollision damps an airborne character's knockback when it
        /// hits a character or a plane.
        /// </summary>
        public PhysicsHandler.AirCollisionType airCollisionType;
        public bool enableCircumvention = true;
        /// <summary>
        /// Minimum dot product between the movement direction and the unit direction to the blocker
        /// before a sidestep is considered. For a unit-length movement direction, 0.7 means heading
        /// within about 45.6 degrees of the blocker.
        /// </summary>
        public float circumventionThreshold = 0.7f;
        private List<Plane> planes = new List<Plane>();
        /// <summary>
        /// Cached debug segments, one per plane whose clipped segment is non-empty. Every plane
        /// mutator sets this to null, so computePlaneDebuggingData has to rebuild it.
        /// </summary>
        private List<KeyValuePair<Vector3, Vector3>> planeDebugging;

        public PhysicsHandler()
        {
            this.characters = new List<CharacterPhysics>();
        }

        /// <summary>
        /// Sixteen points on the unit circle in the XY plane, 22.5 degrees apart, starting at (-1,
        /// 0) and passing through (0, 1). Their w is 1, so a matrix applies its translation to
        /// them.
        /// </summary>
        static readonly Vector4[] DebugDrawXYCirclePoints =
        {
            new Vector4(-1f, 0f, 0f, 1f),
            new Vector4(-cos22p5deg, sin22p5deg, 0f, 1f),
            new Vector4(-sqrt2half, sqrt2half, 0f, 1f),
            new Vector4(-sin22p5deg, cos22p5deg, 0f, 1f),
            new Vector4(0f, 1f, 0f, 1f),
            new Vector4(sin22p5deg, cos22p5deg, 0f, 1f),
            new Vector4(sqrt2half, sqrt2half, 0f, 1f),
            new Vector4(cos22p5deg, sin22p5deg, 0f, 1f),
            new Vector4(1f, 0f, 0f, 1f),
            new Vector4(cos22p5deg, -sin22p5deg, 0f, 1f),
            new Vector4(sqrt2half, -sqrt2half, 0f, 1f),
            new Vector4(sin22p5deg, -cos22p5deg, 0f, 1f),
            new Vector4(0f, -1f, 0f, 1f),
            new Vector4(-sin22p5deg, -cos22p5deg, 0f, 1f),
            new Vector4(-sqrt2half, -sqrt2half, 0f, 1f),
            new Vector4(-cos22p5deg, -sin22p5deg, 0f, 1f)
        };

        /// <summary>
        /// Result of one pair test in CheckCollision. normalizedDifference points from b toward a,
        /// so pushing a along it separates the pair.
        /// </summary>
        private struct CollisionInfo
        {
            public Vector3 normalizedDifference;
            /// <summary>
            /// Overlap depth: the sum of the two ellipsoid radii along the line between the
            /// centres, minus the distance between them.
            /// </summary>
            public float penetration;
            public CharacterPhysics a;
            public CharacterPhysics b;
            /// <summary>
            /// Contact point built from world positions, midway through the overlap along the
            /// normal.
            /// </summary>
            public Vector3 center;
            /// <summary>
            /// The same contact seen from b: the direction is negated and the roles are swapped.
            /// center is not copied and stays zero; CollisionAgainstStatic does not read it.
            /// </summary>
            public PhysicsHandler.CollisionInfo Swapped()
            {
                return new PhysicsHandler.CollisionInfo
                {
                    normalizedDifference = -this.normalizedDifference,
                    penetration = this.penetration,
                    a = this.b,
                    b = this.a
                };
            }
            /// <summary>
            /// Horizontal unit direction of the normal, used for knockback. Vector3.Normalize
            /// yields zero when the horizontal part is shorter than 1E-05, for example for
            /// characters stacked vertically.
            /// </summary>
            public Vector3 planarNormalizedDifference
            {
                get
                {
                    Vector3 result = this.normalizedDifference;
                    result.y = 0f;
                    result.Normalize();
                    return result;
                }
            }
        }

        /// <summary>
        /// Knockback response to an airborne collision. All three options also clear any upward
        /// vertical velocity.
        /// </summary>
        public enum AirCollisionType
        {
            /// <summary>
            /// Reflects the inward normal component at half its strength.
            /// </summary>
            Bouncy,
            /// <summary>
            /// Removes the inward normal component, then halves the whole knockback.
            /// </summary>
            Component,
            /// <summary>
            /// Zeroes the knockback.
            /// </summary>
            Stop
        }

        /// <summary>
        /// Duplicates are not filtered, so a character added twice is processed twice in every
        /// pass.
        /// </summary>
        public void Add(CharacterPhysics character)
        {
            this.characters.Add(character);
        }

        /// <summary>
        /// Removes only the first matching entry. Destroyed characters are also dropped by
        /// RemoveDead.
        /// </summary>
        public void Remove(CharacterPhysics character)
        {
            this.characters.Remove(character);
        }

        public int NumPlanes
        {
            get
            {
                return this.planes.Count;
            }
        }

        /// <summary>
        /// Returns the new plane's index for use with ModifyPlane. Indices shift down when a plane
        /// before this one is removed, and all of them become invalid after RemoveAllPlanes.
        /// </summary>
        public int AddPlane(Plane plane)
        {
            this.planes.Add(plane);
            this.planeDebugging = null;
            return this.planes.Count - 1;
        }

        /// <summary>
        /// index must lie in 0..NumPlanes-1; List indexing throws ArgumentOutOfRangeException
        /// otherwise.
        /// </summary>
        public void ModifyPlane(int index, Plane value)
        {
            this.planes[index] = value;
            this.planeDebugging = null;
        }

        public void RemoveAllPlanes()
        {
            this.planes.Clear();
            this.planeDebugging = null;
        }

        /// <summary>
        /// Removes the first plane equal to the argument under the type's Equals; the planes after
        /// it shift down one index.
        /// </summary>
        public void Remove(Plane plane)
        {
            this.planes.Remove(plane);
            this.planeDebugging = null;
        }

        /// <summary>
        /// Physics advances only when BattleLogic raises its fixed-update event, not on Unity's
        /// FixedUpdate message.
        /// </summary>
        private void Start()
        {
            BattleLogic.GameFixedUpdate += this.GameFixedUpdate;
        }

        /// <summary>
        /// Unsubscribing stops the static event from calling into a destroyed component.
        /// </summary>
        private void OnDestroy()
        {
            BattleLogic.GameFixedUpdate -= this.GameFixedUpdate;
        }

        /// <summary>
        /// Unity's overloaded == makes destroyed objects compare equal to null. The index advances
        /// only when nothing was removed, because RemoveAt shifts the next entry into slot i.
        /// </summary>
        private void RemoveDead()
        {
            int i = 0;
            while (i < this.characters.Count) {
                if (this.characters[i] == null || this.characters[i].gameObject == null) {
                    this.characters.RemoveAt(i);
                } else {
                    i++;
                }
            }
        }

        /// <summary>
        /// Pushes a character back inside every plane it overlaps, using sidelineCollisionRadius
        /// rather than the collision radii. Planes are visited once in list order, and each test
        /// sees the position left by earlier pushes; earlier planes are not rechecked.
        /// </summary>
        public void MoveIntoBounds(CharacterPhysics character)
        {
            for (int i = 0; i < this.planes.Count; i++) {
                Plane plane = this.planes[i];
                float distance = plane.distance(character.transform.localPosition, character.sidelineCollisionRadius);
                if (distance < 0f) {
                    // distance is negative here, so the character moves -distance along the
                    // normal; for example, -0.3 moves it 0.3.
                    character.transform.localPosition -= distance * plane.normal;
                }
            }
        }

        /// <summary>
        /// Returns how far the character can travel along direction before reaching the nearest
        /// plane. It returns 0 if the character already overlaps a plane, and infinity if no plane
        /// faces the motion. A zero direction normalizes to zero, so no plane qualifies.
        /// </summary>
        public float DistanceFromClosesPlaneInDirection(CharacterPhysics character, Vector3 direction)
        {
            direction.Normalize();
            float closestDistance = float.PositiveInfinity;
            for (int i = 0; i < this.planes.Count; i++) {
                Plane plane = this.planes[i];
                float distance = plane.distance(character.transform.localPosition, character.sidelineCollisionRadius);
                if (distance < 0f) {
                    return 0f;
                }
                // Rate at which the plane distance shrinks per unit moved, assuming plane.distance
                // changes one-to-one with movement along the normal. Dividing gives the travel
                // length: distance 4 at 60 degrees off the inward normal (component 0.5) gives 8.
                float inwardComponent = -Vector3.Dot(direction, plane.normal);
                if (inwardComponent > 0f) {
                    closestDistance = Mathf.Min(closestDistance, distance / inwardComponent);
                }
            }
            return closestDistance;
        }

        /// <summary>
        /// Per-frame setup, run once before the substeps. Kinematic characters only have their
        /// inter-frame data reset. The others are checked for moves made between frames, have their
        /// frame bookkeeping cleared and get one gravity step.
        /// </summary>
        private void InitializeAndSimulateGravity(float delta, CharacterPhysics selectedCharacter)
        {
            for (int i = 0; i < this.characters.Count; i++) {
                CharacterPhysics characterPhysics = this.characters[i];
                // Processes every character when none is selected, otherwise only the selected
                // one; the other passes use the same filter.
                if (!(selectedCharacter != null) || !(characterPhysics != selectedCharacter)) {
                    if (characterPhysics.kinematic) {
                        characterPhysics.ResetInterFrameData();
                    } else {
                        // A position that differs from where the last frame ended means the
                        // character was moved between frames, so its stale inter-frame data is
                        // discarded.
                        if (characterPhysics.internals.frame.positionAtFrameEnd != characterPhysics.transform.localPosition) {
                            characterPhysics.ResetInterFrameData();
                        }
                        characterPhysics.internals.frame.positionAtFrameStart = characterPhysics.transform.localPosition;
                        characterPhysics.internals.frame.lastFrameTimeDelta = delta;
                        characterPhysics.internals.frame.collisionCount = 0;
                        characterPhysics.internals.debug.accumulatedMovementDelta = Vector3.zero;
                        // Semi-implicit Euler: velocity is updated first and then used for the
                        // position. From rest with delta 0.02, verticalVelocity becomes -0.1962
                        // and the altitude drops 0.003924.
                        characterPhysics.internals.verticalVelocity -= this.Gravity * delta;
                        float altitude = characterPhysics.transform.localPosition.y;
                        altitude += characterPhysics.internals.verticalVelocity * delta;
                        // Grounded characters discard that integration and snap to their fixed
                        // altitude, clearing vertical velocity, knockback and the spawn-drop flag.
                        // onGround is only read here, not computed.
                        if (characterPhysics.onGround) {
                            altitude = (characterPhysics.flying ? PlayerConfig.FlyingUnitAltitude : 0f);
                            characterPhysics.internals.verticalVelocity = 0f;
                            characterPhysics.knockBack = default(Vector3);
                            characterPhysics.internals.inSpawnDrop = false;
                        }
                        characterPhysics.transform.localPosition = new Vector3(characterPhysics.transform.localPosition.x, altitude, characterPhysics.transform.localPosition.z);
                    }
                }
            }
        }

        /// <summary>
        /// Distance from an axis-aligned ellipsoid's centre to its surface along direction; only
        /// the direction matters, not its length. With radii (2,1,2), direction (1,0,0) gives 2.
        /// Direction (1,1,0) gives scaled terms 0.5 and 1, so sqrt(2 / 1.25) = 1.265. A zero
        /// direction gives 0/0 = NaN.
        /// </summary>
        public static float EllipsoidRadius(Vector3 radii, Vector3 direction)
        {
            float scaledX = direction.x / radii.x;
            float scaledY = direction.y / radii.y;
            float scaledZ = direction.z / radii.z;
            return Mathf.Sqrt(direction.sqrMagnitude / (scaledX * scaledX + scaledY * scaledY + scaledZ * scaledZ));
        }

        /// <summary>
        /// Same as EllipsoidRadius but assumes direction has unit length, so its magnitude is left
        /// out.
        /// </summary>
        private static float EllipsoidRadiusNormalized(Vector3 radii, Vector3 direction)
        {
            float scaledX = direction.x / radii.x;
            float scaledY = direction.y / radii.y;
            float scaledZ = direction.z / radii.z;
            return 1f / Mathf.Sqrt(scaledX * scaledX + scaledY * scaledY + scaledZ * scaledZ);
        }

        /// <summary>
        /// Square of EllipsoidRadius; it avoids the square root when the result is compared with
        /// squared distances.
        /// </summary>
        public static float EllipsoidSquareRadius(Vector3 radii, Vector3 direction)
        {
            float scaledX = direction.x / radii.x;
            float scaledY = direction.y / radii.y;
            float scaledZ = direction.z / radii.z;
            return direction.sqrMagnitude / (scaledX * scaledX + scaledY * scaledY + scaledZ * scaledZ);
        }

        /// <summary>
        /// Ellipse radius in the XZ plane; the y components of both inputs are ignored.
        /// </summary>
        public static float XZEllipsisRadius(Vector3 radii, Vector3 direction)
        {
            float scaledX = direction.x / radii.x;
            float scaledZ = direction.z / radii.z;
            return Mathf.Sqrt((direction.x * direction.x + direction.z * direction.z) / (scaledX * scaledX + scaledZ * scaledZ));
        }

        public static float XZEllipsisSquaredRadius(Vector3 radii, Vector3 direction)
        {
            float scaledX = direction.x / radii.x;
            float scaledZ = direction.z / radii.z;
            return (direction.x * direction.x + direction.z * direction.z) / (scaledX * scaledX + scaledZ * scaledZ);
        }

        /// <summary>
        /// Contact distance for two characters along the line between their centres. Opposite teams
        /// use radii on both sides; the same team uses sameTeamRadii.
        /// </summary>
        private static float RadiusSum3d(CharacterPhysics a, CharacterPhysics b)
        {
            Vector3 direction = b.transform.localPosition - a.transform.localPosition;
            return PhysicsHandler.EllipsoidRadius((a.team != b.team) ? a.radii : a.sameTeamRadii, direction) + PhysicsHandler.EllipsoidRadius((a.team != b.team) ? b.radii : b.sameTeamRadii, -direction);
        }

        /// <summary>
        /// Like RadiusSum3d, but in XZ only and with b placed at newposb instead of at its current
        /// position.
        /// </summary>
        private static float RadiusSum2dIfMovesTo(CharacterPhysics a, CharacterPhysics b, Vector3 newposb)
        {
            Vector3 direction = newposb - a.transform.localPosition;
            return PhysicsHandler.XZEllipsisRadius((a.team != b.team) ? a.radii : a.sameTeamRadii, direction) + PhysicsHandler.XZEllipsisRadius((a.team != b.team) ? b.radii : b.sameTeamRadii, -direction);
        }

        /// <summary>
        /// Returns the relative gap (distance - radius) / radius, not a squared value. It is 0 on
        /// the boundary, negative inside the ellipse, and 0.1 for radius 2 at distance 2.2.
        /// </summary>
        private static float SquaredDistanceFromXZEllipsisOverRadius(Vector3 ellipsisCenter, Vector3 radii, Vector3 position)
        {
            Vector3 direction = ellipsisCenter - position;
            direction.y = 0f;
            float radius = PhysicsHandler.XZEllipsisRadius(radii, direction);
            return (direction.magnitude - radius) / radius;
        }

        /// <summary>
        /// Turns a movement direction into a sidestep around the unit stored in circumventableUnit.
        /// Each early return keeps the direction and leaves didAdjust false, which makes
        /// ActiveMovement drop the blocker. hasPlaneCollision here holds the previous round's plane
        /// result, because PlaneCollisions clears and refills it after movement.
        /// </summary>
        private Vector3 AdjustToCircumventIfNecessary(CharacterPhysics character, Vector3 movementDirection, float currentStepDelta, out bool didAdjust)
        {
            didAdjust = false;
            if (!this.enableCircumvention) {
                return movementDirection;
            }
            if (character.formationHero) {
                return movementDirection;
            }
            if (character.internals.step.hasPlaneCollision) {
                return movementDirection;
            }
            CharacterPhysics circumventableUnit = character.internals.step.circumventableUnit;
            if (circumventableUnit == null) {
                return movementDirection;
            }
            Vector3 toBlocker = circumventableUnit.transform.localPosition - character.transform.localPosition;
            // Only motion aimed mostly at the blocker is diverted; motion that slides past it is
            // left alone.
            if (Vector3.Dot(movementDirection, toBlocker.normalized) <= this.circumventionThreshold) {
                return movementDirection;
            }
            // If the target point lies within 10% beyond the blocker's ellipse, for example right
            // next to it, the character keeps heading straight in.
            if (character.aiMode == CharacterPhysics.AiMovementMode.SingleFrameTarget || character.aiMode == CharacterPhysics.AiMovementMode.Target) {
                float targetGap = PhysicsHandler.SquaredDistanceFromXZEllipsisOverRadius(circumventableUnit.transform.localPosition, (character.team != circumventableUnit.team) ? circumventableUnit.radii : circumventableUnit.sameTeamRadii, character.internals.aiVector);
                if (targetGap <= 0.1f) {
                    return movementDirection;
                }
            }
            // Predicts the position after one substep at full speed, and sidesteps only if that
            // position would still overlap the blocker.
            Vector3 nextPosition = character.transform.localPosition + movementDirection * character.maxVelocity * currentStepDelta;
            Vector3 direction = circumventableUnit.transform.localPosition - nextPosition;
            float radiusSum = PhysicsHandler.EllipsoidRadius((character.team != circumventableUnit.team) ? circumventableUnit.radii : circumventableUnit.sameTeamRadii, -direction) + PhysicsHandler.EllipsoidRadius((character.team != circumventableUnit.team) ? character.radii : character.sameTeamRadii, direction);
            if (direction.sqrMagnitude >= radiusSum * radiusSum) {
                return movementDirection;
            }
            didAdjust = true;
            // Perpendicular to the movement in XZ, with (x, z) rotated to (z, -x); moving along +x
            // gives -z. It is flipped when it points toward the blocker, so the step always goes
            // away from the blocker's side.
            Vector3 sideStep = new Vector3(movementDirection.z, 0f, -movementDirection.x);
            // Records the position where the sidestep began.
            character.internals.StartCircumvent(character.transform.localPosition);
            Vector3 result;
            if (Vector3.Dot(sideStep, toBlocker) > 0f) {
                result = -sideStep;
            } else {
                result = sideStep;
            }
            return result;
        }

        /// <summary>
        /// One substep of self-driven motion. It moves transform.localPosition directly and records
        /// the move in stepDelta for the plane pass. correctionDelta is zeroed first so the
        /// collision passes start every round from zero.
        /// </summary>
        private void ActiveMovement(float delta, CharacterPhysics selectedCharacter)
        {
            for (int i = 0; i < this.characters.Count; i++) {
                CharacterPhysics characterPhysics = this.characters[i];
                if (!(selectedCharacter != null) || !(characterPhysics != selectedCharacter)) {
                    characterPhysics.internals.step.correctionDelta = default(Vector3);
                    bool didCircumvent = false;
                    // Characters that cannot move get a zero step, but they still lose their
                    // blocker below.
                    if (!characterPhysics.canMove) {
                        characterPhysics.internals.step.stepDelta = default(Vector3);
                    } else if (!characterPhysics.onGround) {
                        characterPhysics.internals.step.stepDelta = characterPhysics.knockBack * delta;
                        characterPhysics.transform.localPosition = characterPhysics.transform.localPosition + characterPhysics.internals.step.stepDelta;
                    } else {
                        switch (characterPhysics.aiMode) {
                            // Here aiVector is a direction, scaled by maxVelocity and the substep
                            // time.
                            case CharacterPhysics.AiMovementMode.Direction: {
                                characterPhysics.internals.step.stepDelta = this.AdjustToCircumventIfNecessary(characterPhysics, characterPhysics.internals.aiVector, delta, out didCircumvent) * characterPhysics.maxVelocity * delta;
                                characterPhysics.transform.localPosition = characterPhysics.transform.localPosition + characterPhysics.internals.step.stepDelta;
                                break;
                            }
                            // Here aiVector is a target point, and only the horizontal distance to
                            // it is measured.
                            case CharacterPhysics.AiMovementMode.Target:
                            case CharacterPhysics.AiMovementMode.SingleFrameTarget: {
                                Vector3 toTarget = characterPhysics.internals.aiVector - characterPhysics.transform.localPosition;
                                toTarget.y = 0f;
                                float stepLength = characterPhysics.maxVelocity * delta;
                                // If the target is within one step, the character snaps exactly
                                // onto aiVector, including its y, and calls Stop(). With
                                // maxVelocity 5 and delta 0.004 the step is 0.02, so a target
                                // 0.015 away is reached this round.
                                if (stepLength * stepLength >= toTarget.sqrMagnitude) {
                                    characterPhysics.internals.step.stepDelta = characterPhysics.internals.aiVector - characterPhysics.transform.localPosition;
                                    characterPhysics.transform.localPosition = characterPhysics.internals.aiVector;
                                    characterPhysics.Stop();
                                    break;
                                }
                                Vector3 moveDirection = toTarget.normalized;
                                if (characterPhysics.internals.step.circumventableUnit != null) {
                                    Vector3 ownRadii = (characterPhysics.internals.step.circumventableUnit.team != characterPhysics.team) ? characterPhysics.radii : characterPhysics.sameTeamRadii;
                                    Vector3 blockerRadii = (characterPhysics.internals.step.circumventableUnit.team != characterPhysics.team) ? characterPhysics.internals.step.circumventableUnit.radii : characterPhysics.internals.step.circumventableUnit.sameTeamRadii;
                                    // Conservative bound built from the larger horizontal radius
                                    // of each character. When the target is no farther away than
                                    // this, the character walks straight to it without trying a
                                    // sidestep.
                                    float boundingDistance = Mathf.Max(ownRadii.x, ownRadii.z) + Mathf.Max(blockerRadii.x, blockerRadii.z);
                                    if (toTarget.sqrMagnitude > boundingDistance * boundingDistance) {
                                        moveDirection = this.AdjustToCircumventIfNecessary(characterPhysics, moveDirection, delta, out didCircumvent);
                                    }
                                }
                                characterPhysics.internals.step.stepDelta = moveDirection * stepLength;
                                characterPhysics.transform.localPosition = characterPhysics.transform.localPosition + characterPhysics.internals.step.stepDelta;
                                break;
                            }
                            case CharacterPhysics.AiMovementMode.Stop: {
                                characterPhysics.internals.step.stepDelta = default(Vector3);
                                break;
                            }
                        }
                        characterPhysics.internals.debug.accumulatedMovementDelta += characterPhysics.internals.step.stepDelta;
                    }
                    // The blocker survives into the next round only while a sidestep is under way;
                    // otherwise it has to be set again.
                    if (!didCircumvent) {
                        characterPhysics.internals.step.circumventableUnit = null;
                    }
                }
            }
        }

        /// <summary>
        /// Tests the pair for overlap and fills in normal, penetration and center on success.
        /// Bounds on x and z reject far pairs before any square root, and y is not part of that
        /// quick test. For unit spheres with a at (1.5,0,0) and b at the origin: radii sum 2,
        /// distance 1.5, penetration 0.5, normal (1,0,0), center 0.75 along x.
        /// </summary>
        private static bool CheckCollision(ref PhysicsHandler.CollisionInfo info)
        {
            Vector3 difference = info.a.transform.localPosition - info.b.transform.localPosition;
            float sqrMagnitude = difference.sqrMagnitude;
            // Centres closer than about 0.0032 (1E-05 squared distance) have no usable direction.
            // +x is used, and the penetration is the sum of the x radii.
            if (sqrMagnitude < 1E-05f) {
                info.normalizedDifference = new Vector3(1f, 0f, 0f);
                info.penetration = ((info.a.team != info.b.team) ? info.a.radii : info.a.sameTeamRadii).x + ((info.a.team != info.b.team) ? info.b.radii : info.b.sameTeamRadii).x;
                info.center = (info.a.transform.position + info.b.transform.position) * 0.5f;
                return true;
            }
            bool isSameTeam = info.a.team == info.b.team;
            Vector3 radiiA = (!isSameTeam) ? info.a.radii : info.a.sameTeamRadii;
            Vector3 radiiB = (!isSameTeam) ? info.b.radii : info.b.sameTeamRadii;
            if (Mathf.Abs(difference.x) >= radiiA.x + radiiB.x || Mathf.Abs(difference.z) >= radiiA.z + radiiB.z) {
                return false;
            }
            float radiusA = PhysicsHandler.EllipsoidRadius(radiiA, -difference);
            float radiusB = PhysicsHandler.EllipsoidRadius(radiiB, difference);
            float radiusSum = radiusA + radiusB;
            if (sqrMagnitude < radiusSum * radiusSum) {
                float distance = Mathf.Sqrt(sqrMagnitude);
                info.normalizedDifference = difference / distance;
                info.penetration = radiusSum - distance;
                info.center = info.b.transform.position + info.normalizedDifference * (radiusB - info.penetration * 0.5f);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Moves only coll.a, by the full penetration along the normal away from b, flattened to
        /// XZ; b takes none of the push.
        /// </summary>
        private static void CollisionAgainstStatic(PhysicsHandler.CollisionInfo coll)
        {
            Vector3 pushOut = coll.normalizedDifference * coll.penetration;
            pushOut.y = 0f;
            coll.a.internals.step.correctionDelta += pushOut;
        }

        /// <summary>
        /// Splits the penetration in inverse proportion to mass: with masses 1 and 3, a moves 0.75
        /// of it and b moves 0.25. If both masses are zero, the share is 0/0 = NaN.
        /// </summary>
        private void DynamicCharacterCollision(PhysicsHandler.CollisionInfo coll, float currentStepDelta)
        {
            float massA = coll.a.mass;
            if (coll.a.onGround && coll.a.aiMode == CharacterPhysics.AiMovementMode.Stop) {
                massA *= this.pushBackWeightFactor;
            }
            float massB = coll.b.mass;
            if (coll.b.onGround && coll.b.aiMode == CharacterPhysics.AiMovementMode.Stop) {
                massB *= this.pushBackWeightFactor;
            }
            float shareA = massB / (massA + massB);
            float pushDistanceA = shareA * coll.penetration;
            float pushDistanceB = coll.penetration - pushDistanceA;
            Vector3 pushA = pushDistanceA * coll.normalizedDifference;
            Vector3 pushB = -pushDistanceB * coll.normalizedDifference;
            // Both pushes are kept horizontal.
            pushA.y = (pushB.y = 0f);
            // hasPlaneCollision still reflects the previous round's plane pass, which runs after
            // this pass.
            if (coll.a.internals.step.hasPlaneCollision) {
                // If a's push would drive it into its wall, the inward amount is added to both
                // pushes, shifting the pair together while keeping their separation. A push of
                // (-0.4,0,0) against a wall with normal (1,0,0) becomes zero, and b's push gains
                // 0.4 in +x.
                float intoPlane = -Vector3.Dot(pushA, coll.a.internals.step.planeCollisionNormal);
                if (intoPlane > 0f) {
                    Vector3 planeOffset = coll.a.internals.step.planeCollisionNormal * intoPlane;
                    pushA += planeOffset;
                    pushB += planeOffset;
                }
            }
            // Same treatment for b, with its wall offset also applied to both pushes.
            if (coll.b.internals.step.hasPlaneCollision) {
                float intoPlane = -Vector3.Dot(pushB, coll.b.internals.step.planeCollisionNormal);
                if (intoPlane > 0f) {
                    Vector3 planeOffset = coll.b.internals.step.planeCollisionNormal * intoPlane;
                    pushA += planeOffset;
                    pushB += planeOffset;
                }
            }
            coll.a.internals.step.correctionDelta += pushA;
            coll.b.internals.step.correctionDelta += pushB;
        }

        /// <summary>
        /// planarCollisionNormal points away from the obstacle, so a negative dot with knockBack
        /// means moving into it. Min(0, ...) leaves outward motion untouched.
        /// </summary>
        private void UpdateKnockbackOnCollision(CharacterPhysics character, Vector3 planarCollisionNormal)
        {
            switch (this.airCollisionType) {
                case PhysicsHandler.AirCollisionType.Bouncy: {
                    // Subtracting 1.5 times the inward component flips it to half its size:
                    // knockBack (-4,0,0) against normal (1,0,0) becomes (2,0,0).
                    character.knockBack -= 1.5f * planarCollisionNormal * Mathf.Min(0f, Vector3.Dot(planarCollisionNormal, character.knockBack));
                    if (character.internals.verticalVelocity > 0f) {
                        character.internals.verticalVelocity = 0f;
                    }
                    break;
                }
                case PhysicsHandler.AirCollisionType.Stop: {
                    character.knockBack = Vector3.zero;
                    if (character.internals.verticalVelocity > 0f) {
                        character.internals.verticalVelocity = 0f;
                    }
                    break;
                }
                case PhysicsHandler.AirCollisionType.Component: {
                    // Removes the inward component and then halves the result: (-4,2,0) against
                    // normal (1,0,0) becomes (0,2,0), then (0,1,0).
                    character.knockBack -= planarCollisionNormal * Mathf.Min(0f, Vector3.Dot(planarCollisionNormal, character.knockBack));
                    character.knockBack *= 0.5f;
                    if (character.internals.verticalVelocity > 0f) {
                        character.internals.verticalVelocity = 0f;
                    }
                    break;
                }
            }
        }

        /// <summary>
        /// Pairwise pass that returns the number of overlapping pairs. With a selected character,
        /// characters whose flying flag differs from it are skipped. Each pair also needs matching
        /// flying flags, unit collisions enabled on both and at least one non-kinematic member.
        /// Corrections are applied only to the affected characters.
        /// </summary>
        private int CharacterCollisions(float currentStepDelta, CharacterPhysics selectedCharacter)
        {
            int collisionCount = 0;
            for (int m = 0; m < this.characters.Count; m++) {
                CharacterPhysics characterPhysics = this.characters[m];
                if (selectedCharacter != null && characterPhysics != selectedCharacter && characterPhysics.flying != selectedCharacter.flying) {
                    continue;
                }
                if (characterPhysics.enableUnitCollisions) {
                    PhysicsHandler.CollisionInfo collisionInfo = default(PhysicsHandler.CollisionInfo);
                    collisionInfo.a = characterPhysics;
                    // Each pair is visited once (i < m), which still checks the selected character
                    // against everyone. Corrections accumulate and are applied only after the
                    // loop, so the result does not depend on order within a round.
                    for (int i = 0; i < m; i++) {
                        CharacterPhysics otherCharacter = this.characters[i];
                        collisionInfo.b = otherCharacter;
                        if (otherCharacter.enableUnitCollisions && (!characterPhysics.kinematic || !otherCharacter.kinematic) && characterPhysics.flying == otherCharacter.flying && PhysicsHandler.CheckCollision(ref collisionInfo)) {
                            collisionCount++;
                            characterPhysics.internals.OnCharacterCollision(otherCharacter);
                            otherCharacter.internals.OnCharacterCollision(characterPhysics);
                            // Only airborne characters with knockback longer than Epsilon are
                            // damped, each using the normal that points away from the other
                            // character.
                            if (!characterPhysics.onGround && characterPhysics.knockBack.sqrMagnitude > PhysicsHandler.EpsilonSqr) {
                                this.UpdateKnockbackOnCollision(characterPhysics, collisionInfo.planarNormalizedDifference);
                            }
                            if (!otherCharacter.onGround && otherCharacter.knockBack.sqrMagnitude > PhysicsHandler.EpsilonSqr) {
                                this.UpdateKnockbackOnCollision(otherCharacter, -collisionInfo.planarNormalizedDifference);
                            }
                            // When stationaryPriority differs, the lower-priority character takes
                            // the whole push and the other stays put; equal priorities share the
                            // push by mass.
                            if (characterPhysics.stationaryPriority != otherCharacter.stationaryPriority) {
                                if (characterPhysics.stationaryPriority < otherCharacter.stationaryPriority) {
                                    PhysicsHandler.CollisionAgainstStatic(collisionInfo);
                                } else {
                                    PhysicsHandler.CollisionAgainstStatic(collisionInfo.Swapped());
                                }
                            } else {
                                this.DynamicCharacterCollision(collisionInfo, currentStepDelta);
                            }
                        }
                    }
                }
            }
            // Adding the correction to stepDelta lets PlaneCollisions judge the round's full
            // movement into a plane. Zeroing it afterwards keeps the plane pass from applying it
            // again.
            for (int j = 0; j < this.characters.Count; j++) {
                CharacterPhysics characterPhysics = this.characters[j];
                if (!(selectedCharacter != null) || !(characterPhysics != selectedCharacter)) {
                    characterPhysics.transform.localPosition += characterPhysics.internals.step.correctionDelta;
                    characterPhysics.internals.step.stepDelta += characterPhysics.internals.step.correctionDelta;
                    characterPhysics.internals.step.correctionDelta = default(Vector3);
                }
            }
            return collisionCount;
        }

        /// <summary>
        /// Pushes characters back inside the bounding planes and returns the overlap count. Every
        /// plane is tested against the position at the start of this pass, using the smaller
        /// horizontal radius. Characters with plane collisions disabled or still in a spawn drop
        /// are skipped, and their hasPlaneCollision stays false.
        /// </summary>
        private int PlaneCollisions(float delta, CharacterPhysics selectedCharacter)
        {
            int collisionCount = 0;
            for (int i = 0; i < this.characters.Count; i++) {
                CharacterPhysics characterPhysics = this.characters[i];
                if (!(selectedCharacter != null) || !(characterPhysics != selectedCharacter)) {
                    characterPhysics.internals.step.hasPlaneCollision = false;
                    if (characterPhysics.enablePlaneCollisions && !characterPhysics.internals.inSpawnDrop) {
                        Vector3 localPosition = characterPhysics.transform.localPosition;
                        float radius = Mathf.Min(characterPhysics.radii.x, characterPhysics.radii.z);
                        for (int j = 0; j < this.planes.Count; j++) {
                            Plane plane = this.planes[j];
                            float distance = plane.distance(localPosition, radius);
                            if (distance < 0f) {
                                collisionCount++;
                                // The callback runs for every overlap, even when
                                // collidesWithPlanes is false and no push follows.
                                characterPhysics.internals.OnPlaneCollision(plane);
                                if (characterPhysics.collidesWithPlanes) {
                                    if (!characterPhysics.onGround) {
                                        if (characterPhysics.knockBack.sqrMagnitude > PhysicsHandler.EpsilonSqr) {
                                            this.UpdateKnockbackOnCollision(characterPhysics, plane.normal);
                                        }
                                    }
                                    // If the character already overlapped this plane at the end of
                                    // the last frame, it is not snapped out; only this round's
                                    // motion into the plane is cancelled. Otherwise it is pushed
                                    // out by the full overlap, so distance -0.3 gives +0.3 along
                                    // the normal.
                                    if (plane.distance(characterPhysics.internals.frame.positionAtFrameEnd, radius) < 0f) {
                                        if (Vector3.Dot(characterPhysics.internals.step.stepDelta, plane.normal) < 0f) {
                                            characterPhysics.internals.step.correctionDelta += plane.normal * -Vector3.Dot(characterPhysics.internals.step.stepDelta, plane.normal);
                                        }
                                    } else {
                                        characterPhysics.internals.step.correctionDelta -= distance * plane.normal;
                                    }
                                }
                            }
                        }
                        // Makes planeCollisionNormal unit length, so the next round's
                        // circumvention and character pushes read a unit wall direction.
                        if (characterPhysics.internals.step.hasPlaneCollision) {
                            characterPhysics.internals.step.planeCollisionNormal.Normalize();
                        }
                    }
                }
            }
            // Applied only after every test has used the uncorrected position; ActiveMovement
            // zeroes correctionDelta at the start of the next round.
            for (int k = 0; k < this.characters.Count; k++) {
                CharacterPhysics characterPhysics = this.characters[k];
                if (!(selectedCharacter != null) || !(characterPhysics != selectedCharacter)) {
                    characterPhysics.transform.localPosition += characterPhysics.internals.step.correctionDelta;
                }
            }
            return collisionCount;
        }

        /// <summary>
        /// Records positionAtFrameEnd. The next frame compares against it to detect moves made
        /// between frames, and PlaneCollisions uses it to find characters already outside a plane.
        /// SingleFrameTarget orders expire here through Stop().
        /// </summary>
        private void EndOfFrameUpdate(CharacterPhysics selectedCharacter)
        {
            for (int i = 0; i < this.characters.Count; i++) {
                CharacterPhysics characterPhysics = this.characters[i];
                if (!(selectedCharacter != null) || !(characterPhysics != selectedCharacter)) {
                    characterPhysics.internals.frame.positionAtFrameEnd = characterPhysics.transform.localPosition;
                    if (characterPhysics.aiMode == CharacterPhysics.AiMovementMode.SingleFrameTarget) {
                        characterPhysics.Stop();
                    }
                }
            }
        }

        private void GameFixedUpdate()
        {
            this.UpdatePhysics(null, false);
        }

        /// <summary>
        /// Advances one frame. With character null every character is simulated. With a character
        /// given, only it moves and takes gravity, the others act as obstacles, and character
        /// collisions run only when finalUpdate is true. Planes run last in each round, so
        /// boundaries take precedence over pushes from other characters.
        /// </summary>
        public void UpdatePhysics(CharacterPhysics character = null, bool finalUpdate = false)
        {
            // Runs first so that no pass touches a destroyed character.
            this.RemoveDead();
            float frameDelta = Time.fixedDeltaTime * this.TimeFactor;
            this.InitializeAndSimulateGravity(frameDelta, character);
            // Gravity already used the whole frame delta; only movement and collisions are
            // substepped.
            float delta = frameDelta / (float)this.reconciliationRounds;
            for (int i = 0; i < this.reconciliationRounds; i++) {
                this.ActiveMovement(delta, character);
                if (character == null || finalUpdate) {
                    this.CharacterCollisions(delta, character);
                }
                this.PlaneCollisions(delta, character);
            }
            this.EndOfFrameUpdate(character);
        }

        /// <summary>
        /// Draws an octagon of the given radius flat at y = 0.01, joining each diagonal corner
        /// (radius times cos 45 degrees) to its neighbouring axis points. The centre's y is
        /// ignored.
        /// </summary>
        private static void DebugDrawCircleOnGround(Vector3 center, float radius, Color color)
        {
            float diagonal = radius * PhysicsHandler.sqrt2half;
            Debug.DrawLine(new Vector3(center.x - diagonal, 0.01f, center.z - diagonal), new Vector3(center.x - radius, 0.01f, center.z), color);
            Debug.DrawLine(new Vector3(center.x - diagonal, 0.01f, center.z + diagonal), new Vector3(center.x - radius, 0.01f, center.z), color);
            Debug.DrawLine(new Vector3(center.x + diagonal, 0.01f, center.z - diagonal), new Vector3(center.x + radius, 0.01f, center.z), color);
            Debug.DrawLine(new Vector3(center.x + diagonal, 0.01f, center.z + diagonal), new Vector3(center.x + radius, 0.01f, center.z), color);
            Debug.DrawLine(new Vector3(center.x - diagonal, 0.01f, center.z + diagonal), new Vector3(center.x, 0.01f, center.z + radius), color);
            Debug.DrawLine(new Vector3(center.x + diagonal, 0.01f, center.z + diagonal), new Vector3(center.x, 0.01f, center.z + radius), color);
            Debug.DrawLine(new Vector3(center.x + diagonal, 0.01f, center.z - diagonal), new Vector3(center.x, 0.01f, center.z - radius), color);
            Debug.DrawLine(new Vector3(center.x - diagonal, 0.01f, center.z - diagonal), new Vector3(center.x, 0.01f, center.z - radius), color);
        }

        /// <summary>
        /// Maps the sixteen circle points through trans and joins consecutive ones; the modulo
        /// closes the loop from the last point back to the first.
        /// </summary>
        private static void DebugDrawXYCircle(Matrix4x4 trans, Color color)
        {
            for (int i = 0; i < PhysicsHandler.DebugDrawXYCirclePoints.Length; i++) {
                Vector4 point = trans * PhysicsHandler.DebugDrawXYCirclePoints[i];
                Vector4 nextPoint = trans * PhysicsHandler.DebugDrawXYCirclePoints[(i + 1) % PhysicsHandler.DebugDrawXYCirclePoints.Length];
                Debug.DrawLine(point, nextPoint, color);
            }
        }

        /// <summary>
        /// Draws a shaft from start to start + direction, plus two barbs from the tip to points 70%
        /// along the shaft, offset sideways in XZ by 30% of direction.
        /// </summary>
        private static void DebugDrawArrow(Vector3 start, Vector3 direction, Color color)
        {
            Vector3 headOffset = new Vector3(-direction.z, 0f, direction.x) * 0.3f;
            Vector3 tip = start + direction;
            Debug.DrawLine(tip, start, color);
            Debug.DrawLine(tip, start + 0.7f * direction + headOffset, color);
            Debug.DrawLine(tip, start + 0.7f * direction - headOffset, color);
        }

        /// <summary>
        /// Rebuilds planeDebugging by treating each plane as a line in XZ and clipping it against
        /// the other planes.
        /// </summary>
        private void computePlaneDebuggingData()
        {
            this.planeDebugging = new List<KeyValuePair<Vector3, Vector3>>();
            for (int i = 0; i < this.planes.Count; i++) {
                Plane plane = this.planes[i];
                // lineDirection runs along the boundary, perpendicular to the normal in XZ.
                // linePoint is the normal times -constant, which is the line's point nearest the
                // origin when the normal has unit length.
                Vector3 lineDirection = new Vector3(-plane.normal.z, 0f, plane.normal.x);
                Vector3 linePoint = plane.normal * -plane.constant;
                float? segmentEnd = null;
                float? segmentStart = null;
                for (int j = 0; j < this.planes.Count; j++) {
                    Plane otherPlane = this.planes[j];
                    if (!object.ReferenceEquals(plane, otherPlane)) {
                        // Solves n1 . p = -c1 and n2 . p = -c2 in XZ by Cramer's rule. A
                        // determinant below Epsilon means the lines are nearly parallel and have
                        // no usable intersection.
                        float determinant = plane.normal.x * otherPlane.normal.z - plane.normal.z * otherPlane.normal.x;
                        if (Mathf.Abs(determinant) >= PhysicsHandler.Epsilon) {
                            float intersectionX = (plane.normal.z * otherPlane.constant - otherPlane.normal.z * plane.constant) / determinant;
                            float intersectionZ = (otherPlane.normal.x * plane.constant - plane.normal.x * otherPlane.constant) / determinant;
                            // Parameter of the intersection along this line, measured from
                            // linePoint.
                            float alongLine = (intersectionX - linePoint.x) * lineDirection.x + (intersectionZ - linePoint.z) * lineDirection.z;
                            // Planes whose normal has a positive component along the line raise
                            // the start, and the others lower the end, so the tightest bounds are
                            // kept.
                            if (Vector3.Dot(lineDirection, otherPlane.normal) > 0f) {
                                if (segmentStart == null) {
                                    segmentStart = new float?(alongLine);
                                } else {
                                    segmentStart = new float?(Mathf.Max(segmentStart.Value, alongLine));
                                }
                            } else if (segmentEnd == null) {
                                segmentEnd = new float?(alongLine);
                            } else {
                                segmentEnd = new float?(Mathf.Min(segmentEnd.Value, alongLine));
                            }
                        }
                    }
                }
                // Missing bounds default to a 200-unit span. With neither bound the segment is
                // -100..100; with only an end E it is E-200..E; with only a start S it is
                // S..S+200. Segments whose start is not below their end are dropped.
                segmentStart = new float?((segmentStart == null) ? (((segmentEnd != null) ? segmentEnd.Value : 100f) - 200f) : segmentStart.Value);
                segmentEnd = new float?((segmentEnd == null) ? (((segmentStart != null) ? segmentStart.Value : -100f) + 200f) : segmentEnd.Value);
                if (segmentStart.Value < segmentEnd.Value) {
                    this.planeDebugging.Add(new KeyValuePair<Vector3, Vector3>(linePoint + lineDirection * segmentStart.Value, linePoint + lineDirection * segmentEnd.Value));
                }
            }
        }

        /// <summary>
        /// Draws the scaled unit circle as axis ellipses at center. The first matrix gives the XY
        /// ellipse (sx, sy). Rewriting the middle rows sends the circle's y to z, giving the XZ
        /// ellipse (sx, sz), which is always drawn. The last edit maps x to y, giving the YZ
        /// ellipse (sy, sz). The XY and YZ ellipses are drawn only when threeD is true.
        /// </summary>
        private static void DebugDrawGizmo(Vector3 center, Vector3 scale, Color color, bool threeD)
        {
            float scaleX = scale.x;
            float scaleY = scale.y;
            float scaleZ = scale.z;
            Matrix4x4 trans = default(Matrix4x4);
            trans.m00 = scaleX;
            trans.m01 = 0f;
            trans.m02 = 0f;
            trans.m03 = center.x;
            trans.m10 = 0f;
            trans.m11 = scaleY;
            trans.m12 = 0f;
            trans.m13 = center.y;
            trans.m20 = 0f;
            trans.m21 = 0f;
            trans.m22 = scaleZ;
            trans.m23 = center.z;
            trans.m30 = 0f;
            trans.m31 = 0f;
            trans.m32 = 0f;
            trans.m33 = 1f;
            if (threeD) {
                PhysicsHandler.DebugDrawXYCircle(trans, color);
            }
            trans.m11 = 0f;
            trans.m12 = scaleY;
            trans.m21 = scaleZ;
            trans.m22 = 0f;
            PhysicsHandler.DebugDrawXYCircle(trans, color);
            if (threeD) {
                trans.m00 = 0f;
                trans.m02 = scaleX;
                trans.m10 = scaleY;
                trans.m22 = 0f;
                PhysicsHandler.DebugDrawXYCircle(trans, color);
            }
        }
    }
}
