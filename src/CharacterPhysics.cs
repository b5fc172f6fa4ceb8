/*
 * Holds one character's physics state for a scene-wide PhysicsHandler, which it finds on first use
 * and registers itself with. The state covers collision shape, mass, team and movement flags. AI
 * commands (Goto, GoTowardsForFixedUpdate, MoveDirection, Stop) write a target or direction into
 * internals.aiVector and set aiMode. These commands are refused while a circumvention is active
 * and the character is still near where it started. Collision callbacks on Internals record
 * per-step contacts, and the frame start and end positions give effectiveVelocity.
 */
using System;
using UnityEngine;

namespace PrivoTro.DragonFire
{
  public class CharacterPhysics : MonoBehaviour
  {
    public void MoveIntoBounds() => physics.MoveIntoBounds(this);

    public Vector3 effectiveVelocity
    {
      get
      {
        // Guards against dividing by zero; Create sets lastFrameTimeDelta to 0, so velocity is
        // zero until a frame time is recorded.
        if (internals.frame.lastFrameTimeDelta < PhysicsHandler.Epsilon)
          return Vector3.zero;
        return (internals.frame.positionAtFrameEnd - internals.frame.positionAtFrameStart) / internals.frame.lastFrameTimeDelta;
      }
    }

    public bool onGround
    {
      get
      {
        // Flying units count as grounded at FlyingUnitAltitude instead of 0, and only while not
        // moving upward.
        float groundAltitude = !flying ? 0.0f : PlayerConfig.FlyingUnitAltitude;
        return transform.localPosition.y <= groundAltitude && internals.verticalVelocity <= 0.0f;
      }
    }

    private static int nextId;

    public CharacterPhysics()
    {
      // Ids follow creation order, starting at 0.
      id = nextId++;
      aiMode = CharacterPhysics.AiMovementMode.Stop;
    }

    public CharacterPhysics.AiMovementMode aiMode { get; private set; }

    public byte team;
    public bool totem;
    public bool flying;
    public bool kinematic;
    public bool formationHero;
    public Vector3 radii = Vector3.one;
    public Vector3 sameTeamRadii = Vector3.one;
    public float mass = 50f;
    public float maxVelocity = 3f;
    public bool enableUnitCollisions = true;
    public bool enablePlaneCollisions = true;
    public int id { get; private set; }

    public bool canMove => !kinematic && !totem;

    public Vector3 knockBack { get; internal set; }

    /// <summary>
    /// `|` binds tighter than `&amp;&amp;`, so this reads !kinematic &amp;&amp; (!totem |
    /// inSpawnDrop): a kinematic body never collides with planes, and a totem only does during its
    /// spawn drop.
    /// </summary>
    internal bool collidesWithPlanes => !kinematic && !totem | internals.inSpawnDrop;

    private PhysicsHandler _physics;
    public bool onLava;

    /// <summary>
    /// For example, radii (0.5, 1, 0.3) give 0.3; y is ignored.
    /// </summary>
    public float sidelineCollisionRadius => Mathf.Min(radii.x, radii.z);

    private PhysicsHandler physics
    {
      get
      {
        // If no handler exists yet, this returns null and the lookup is retried on the next
        // access.
        if ((UnityEngine.Object) _physics == (UnityEngine.Object) null)
        {
          _physics = UnityEngine.Object.FindObjectOfType<PhysicsHandler>();
          if ((UnityEngine.Object) _physics != (UnityEngine.Object) null)
            _physics.Add(this);
        }
        return _physics;
      }
    }

    internal CharacterPhysics.Internals internals = CharacterPhysics.Internals.Create();

    /// <summary>
    /// Kinematic outranks formationHero, which outranks totem, spawn drop and lava. For example, a
    /// totem in spawn drop touching a plane gets 5.
    /// </summary>
    internal int stationaryPriority
    {
      get
      {
        if (kinematic)
          return 8;
        if (formationHero)
          return 7;
        if (totem)
        {
          if (internals.inSpawnDrop)
            return internals.step.hasPlaneCollision ? 5 : 3;
          return internals.step.hasPlaneCollision ? 6 : 4;
        }
        if (internals.inSpawnDrop)
          return 2;
        return onLava ? 1 : 0;
      }
    }

    private void Start()
    {
      // Equal ends make effectiveVelocity zero until the first frame is recorded.
      internals.frame.positionAtFrameStart = transform.localPosition;
      internals.frame.positionAtFrameEnd = transform.localPosition;
    }

    public void ApplyKnockback(Vector3 impulse)
    {
      if (totem || kinematic)
        return;
      // Impulse is turned into a velocity change and clamped to maxKnockback, keeping its
      // direction. For example, impulse (0,0,500) with mass 50 gives 10, scaled down to 4 if
      // maxKnockback is 4.
      Vector3 velocityChange = impulse / mass;
      float magnitude = velocityChange.magnitude;
      if (magnitude > physics.maxKnockback)
        velocityChange *= physics.maxKnockback / magnitude;
      // The vertical part replaces verticalVelocity rather than adding to it; only the horizontal
      // part goes into knockBack.
      internals.verticalVelocity = velocityChange.y;
      knockBack = new Vector3(velocityChange.x, 0.0f, velocityChange.z);
    }

    internal void ResetInterFrameData()
    {
      internals.step.hasPlaneCollision = false;
      internals.step.planeCollisionNormal = new Vector3();
      internals.frame.positionAtFrameStart = internals.frame.positionAtFrameEnd = transform.localPosition;
      internals.step.circumventableUnit = null;
    }

    private void Update()
    {
      // Once registered, Update does nothing; before that it retries the lazy lookup every frame.
      if (!((UnityEngine.Object) _physics == (UnityEngine.Object) null))
        return;
      _physics = physics;
    }

    public void MoveTo(Vector3 pos)
    {
      // Keeps the start-to-end offset across the teleport, so end minus start, and so
      // effectiveVelocity, is unchanged by the jump.
      Vector3 frameOffset = internals.frame.positionAtFrameStart - internals.frame.positionAtFrameEnd;
      transform.position = pos;
      internals.frame.positionAtFrameStart = transform.localPosition;
      internals.frame.positionAtFrameEnd = internals.frame.positionAtFrameStart - frameOffset;
    }

    public void Goto(Vector3? pos)
    {
      // A null target means Stop.
      if (!pos.HasValue)
        Stop();
      else
        Goto(pos.Value);
    }

    public void Goto(Vector3 pos)
    {
      if (!this.internals.CanUpdateAiVector(transform.localPosition))
        return;
      // Current height is kept so the target only steers in x and z.
      this.internals.aiVector = new Vector3(pos.x, transform.localPosition.y, pos.z);
      this.aiMode = CharacterPhysics.AiMovementMode.Target;
    }

    public void GoTowardsForFixedUpdate(Vector3 pos, bool targetUnit)
    {
      // Returns only when circumvention blocks and either the last call targeted a unit or this
      // one does not. A unit target can therefore override the block once, until a non-unit call
      // succeeds.
      if (!this.internals.CanUpdateAiVector(this.transform.localPosition) && (this.lastUpdateTarget || !targetUnit))
        return;
      this.internals.aiVector = new Vector3(pos.x, this.transform.localPosition.y, pos.z);
      this.aiMode = CharacterPhysics.AiMovementMode.SingleFrameTarget;
      this.lastUpdateTarget = targetUnit;
    }

    public void Stop()
    {
      if (!this.internals.CanUpdateAiVector(this.transform.localPosition))
        return;
      this.aiMode = CharacterPhysics.AiMovementMode.Stop;
      // Stop stores a zero xz vector, with the current height in y.
      this.internals.aiVector = new Vector3(0.0f, this.transform.localPosition.y, 0.0f);
    }

    public void MoveDirection(Vector3 direction)
    {
      if (!this.internals.CanUpdateAiVector(this.transform.localPosition))
        return;
      direction.y = 0.0f;
      // Direction is flattened first, so a purely vertical input counts as zero.
      if (direction.sqrMagnitude <= PhysicsHandler.EpsilonSqr)
        this.internals.aiVector = new Vector3(0.0f, this.transform.localPosition.y, 0.0f);
      else
        this.internals.aiVector = direction.normalized;
      this.aiMode = CharacterPhysics.AiMovementMode.Direction;
    }

    public float RayCastToBoundary(Vector3 direction) => physics.DistanceFromClosesPlaneInDirection(this, direction);

    private bool lastUpdateTarget;

    internal struct Internals
    {
      private const float CircumventionUpdateThreshold = 0.1f;
      internal CharacterPhysics.PerStepInternals step;
      internal CharacterPhysics.PerFrameInternals frame;
      internal CharacterPhysics.DebuggingInternals debug;
      internal float verticalVelocity;
      internal bool inSpawnDrop;
      internal Vector3 aiVector;
      /// <summary>
      /// Null when no circumvention is in progress.
      /// </summary>
      internal Vector3? circumventionStartPos;

      /// <summary>
      /// New characters start in spawn drop.
      /// </summary>
      internal static CharacterPhysics.Internals Create() => new CharacterPhysics.Internals()
      {
        verticalVelocity = 0.0f,
        inSpawnDrop = true,
        frame = new CharacterPhysics.PerFrameInternals()
        {
          lastFrameTimeDelta = 0.0f
        },
        circumventionStartPos = new Vector3?()
      };

      /// <summary>
      /// After one unit contact in a step this holds that unit; a second clears it, and a third
      /// sets it again.
      /// </summary>
      internal void OnCharacterCollision(CharacterPhysics c)
      {
        ++this.frame.collisionCount;
        if ((UnityEngine.Object) this.step.circumventableUnit == (UnityEngine.Object) null)
          this.step.circumventableUnit = c;
        else
          this.step.circumventableUnit = null;
      }

      internal void OnPlaneCollision(Plane plane)
      {
        ++this.frame.collisionCount;
        if (this.step.hasPlaneCollision)
        {
          // Normals are summed, not normalized: walls (1,0,0) and (0,0,1) at a corner give
          // (1,0,1).
          this.step.planeCollisionNormal = this.step.planeCollisionNormal + plane.normal;
        }
        else
        {
          this.step.hasPlaneCollision = true;
          this.step.planeCollisionNormal = plane.normal;
        }
      }

      internal bool CanUpdateAiVector(Vector3 localPos)
      {
        // Squared distance is compared, so 0.1 means about 0.316 units of travel. Any check that
        // passes also ends the circumvention.
        if (this.circumventionStartPos.HasValue && (this.circumventionStartPos.Value - localPos).sqrMagnitude < CircumventionUpdateThreshold)
          return false;
        this.circumventionStartPos = new Vector3?();
        return true;
      }

      internal void StartCircumvent(Vector3 localPos)
      {
        // A circumvention already under way keeps its first start position.
        if (this.circumventionStartPos.HasValue)
          return;
        this.circumventionStartPos = new Vector3?(localPos);
      }
    }

    internal struct DebuggingInternals
    {
      internal Vector3 accumulatedMovementDelta;
    }

    internal struct PerFrameInternals
    {
      internal int collisionCount;
      internal float lastFrameTimeDelta;
      internal Vector3 positionAtFrameStart;
      internal Vector3 positionAtFrameEnd;
    }

    internal struct PerStepInternals
    {
      internal Vector3 stepDelta;
      internal Vector3 correctionDelta;
      internal bool hasPlaneCollision;
      internal Vector3 planeCollisionNormal;
      internal CharacterPhysics circumventableUnit;
    }

    public enum AiMovementMode
    {
      Stop,
      Target,
      Direction,
      SingleFrameTarget,
    }
  }
}
