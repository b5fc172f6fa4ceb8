using System;
using System.Collections.Generic;
using UnityEngine;
using PrivoTro.DragonFire.PowerSystem;

namespace PrivoTro.DragonFire
{
  /// <summary>
  /// Moves a projectile toward its target at a fixed speed, draws it on an arc, and on arrival
  /// deals damage or area damage and fires the projectile-hit powers.
  /// </summary>
  public class ProjectileHandler : MonoBehaviour
  {

    protected Projectile projectile;

    //initial velocity in control node mode, can be used for rotating a projectile of geometry for example before it has reached it's
    // first node point.
    [SerializeField]
    protected Vector3 currentVelocity;
    

    private BattleLogic logic {
      get { return BattleField.Instance.handler.Logic; }
    }

    public void Init()
    {
      projectile = GetComponent<Projectile>();
    }

    /// <summary>
    /// Called after projectile has been setup by the logic. Sets default position.
    /// </summary>
    public void AfterSetup()
    {
      transform.position = projectile.origin;
    }

    /// <summary>
    /// Updates the position of the projectile.
    /// </summary>
    private void UpdatePosition()
    {
      // Target position
      Vector3 targetPosition = projectile.targetPosition;
      if (projectile.target != null)
      {
        // This raised aim point is used only for the arc height. Movement still heads for the
        // unraised targetPosition.
        targetPosition.y += projectile.target.card.config.CharacterConfig.TargetHeightFactor * projectile.target.sourceHeight;
      }

      // Calculate the two dimensional distance between the target and current projectile position. Target might be moving so we will recalculate positions each time this function is called.
      Vector3 diff = projectile.targetPosition - projectile.position;
      // Distance from projectile to target
      float distanceFromTarget = diff.magnitude;
      // Distance from spawn position to current position
      float distanceFromSpawn = (projectile.position - projectile.origin).magnitude;
      // Distance between spawn and target
      float spawnToTarget = distanceFromTarget + distanceFromSpawn;

      // Projectile Height will use a quadratic formula to calculate the curve of the Projectile path. The calculations rely on three y axis values that are determined above.
      // heightInitial - height of where projectile was created
      // heightFinal - height of target
      // Required velocity - angle projectile will be thrown at (This is obtained from Projectile Config).

      // Calcluate required height
      float heightDifference = (targetPosition.y - projectile.origin.y);
      float requiredTangent = Mathf.Tan(projectile.throwingAngleDeg * Mathf.Deg2Rad);

      // Calculate the c variable of the quadratic equation used to calculate current height
      //	  y = ax^2 + bx + c - Using derivation below. We can plug all these values into the quadratic equation to obtain the current height.
      float c = (heightDifference - requiredTangent * spawnToTarget) / (spawnToTarget * spawnToTarget);
      float c2 = projectile.origin.y;

      float height = (c * distanceFromSpawn + requiredTangent) * distanceFromSpawn + c2;

      // Set the position
      var previousPosition = transform.position;
      var newPos = new Vector3(projectile.position.x, height, projectile.position.z);
      var posDiff = newPos - previousPosition;
      transform.position = newPos;

      // Set the rotation of the projectile prefab (leave z at 0 - spartanball crashes it)
      if (posDiff.sqrMagnitude > 0.001f)
      {
        var LookDirection = new Vector3(posDiff.x, posDiff.y, 0);
        transform.localRotation = Quaternion.FromToRotation(Vector3.right, LookDirection);
      }
    }

    public void HandleUpdate()
    {
      // Handling movement
      if (projectile.config != null && Time.fixedDeltaTime > Mathf.Epsilon)
      {
        // for now, only support piece-wise linear curves,
        float velocity = (float)projectile.config.velocity * Time.fixedDeltaTime;
        if (projectile.target != null)
        {
          projectile.targetPosition = projectile.target.transform.position;
        }

        // Arrival counts once the projectile is within one step plus the target's radius, so it
        // hits the edge of a large unit instead of its centre.
        float targetRadiusOffset = projectile.target ? projectile.target.minXZRadiusOpponentTeam : 0;
        Vector3 vector = projectile.targetPosition - projectile.position;

        // add size offset in case target is very large creep
        float goal = velocity + targetRadiusOffset;
        float vectorLength = vector.magnitude;

        if (goal < vectorLength)
        {
          currentVelocity = (velocity / vectorLength) * vector / Time.fixedDeltaTime;
          projectile.position += currentVelocity * Time.fixedDeltaTime;

          UpdatePosition();
          return;
        }

        vector /= vectorLength;
        // put the projectile directly on the goal, when the target size is taken into consideration
        if (vectorLength > targetRadiusOffset)
        {
          // This moves the transform, not projectile.position, by (1 - radius) along the unit
          // direction. The projectile is removed straight after.
          transform.position += (1 - targetRadiusOffset) * vector;
        }

        if (projectile.target != null)
        {
          // Projectiles from a super power deal no damage here. Their effect comes only from the
          // powers triggered below.
          if (!projectile.config.createdBySuperPower)
          {
            if (projectile.AOEType == AOEAttackType.No)
            {
              DoDamage(projectile.target, projectile.targetPosition, projectile.damage, projectile.knockbackImpulse);
            }
            else // Skellyman AOE attack, either cave creep or enraged creep deals splash damage that affects all opponent units hit by his attack.
            {
              DoAOEDamage();
            }
          }
          // Send message that this unit has attacked another unit along with the reported damage
          if (projectile.owner != null && projectile.owner.alive && projectile.target.alive)
          {
            // For area attacks the reported damage is the area amount, not the direct-hit damage.
            int actualDamage = (int)projectile.AOEType != (int)AOEAttackType.No ? projectile.AOEDamage : projectile.damage;

            Unit.OnUnitAttackedCallbacks(projectile.owner, projectile.target, actualDamage);
          }
        }

        int targetId = projectile.target != null ? projectile.target.id : -1;

        ActivateOnHitProjectilePowers(projectile, targetId);

        // hide projectile here because we might need a bounce from the powers
        projectile.logic.DestroyProjectile(projectile);

        PlayOnHitSounds();
      }
      else
      {
        // With no config, or a zero fixed step, the projectile is removed without dealing damage.
        projectile.logic.DestroyProjectile(projectile);
      }
    }

    /// <summary>
    /// Does damage to a given target
    /// </summary>
    /// <param name="target">the target to deal damage to</param>
    /// <param name="targetPosition">the target position that the target will 'knockback' away from</param>
    /// <param name="damage">the amount of damage to deal to target</param>
    /// <param name="knockbackImpulse">the amount of the damage knockback impulse</param>
    private void DoDamage(Unit target, Vector3 targetPosition, int damage, float knockbackImpulse)
    {
      var knockbackDirection = (targetPosition - projectile.origin).normalized;
      var ownerId = projectile.owner != null ? projectile.owner.id : -1;

      target.handler.HandleDamageKickback(ownerId, damage, knockbackDirection, knockbackImpulse, false, true);
    }

    /// <summary>
    /// Deals AOE damage when skellyman is hit with an enraged attack.
    /// The target that the projectile was aimed at as well as any opponent creeps within a circular radius will take the AOE damage.
    /// If the target is also within the circular radius then the target will take both the original projectile damage plus the AOE damage.
    /// </summary>
    private void DoAOEDamage()
    {
      // Damage the Projectile target
      DoDamage(projectile.target, projectile.targetPosition, projectile.damage, projectile.knockbackImpulse);

      // Show AOE Reticle image to indicate which units are being damaged from AOE attack
      AOEDamageVisual.SetupAOEDamageReticle(projectile.target.position, projectile.AOERadius);

      foreach (var pair in SingletonMonoBehaviour<BattleField>.Instance.handler.Logic.units)
      {
        Unit unit = pair.Value;
        if (unit == null)
          continue;
       
        // Compares a Unit with this handler component, so the test never matches.
        if (unit == this) // If skellyman doesn't get splash damage with this check.
          continue;

        if (unit.team == projectile.shooterTeam)
          continue;

        if (!unit.isReadyToPlay) // if unit is creating we don't want to divide by zero when computing losRayDir in LoS.
          continue;

        if (unit == projectile.target) // Projectile target was already damaged by a potentially higher DoT AOE damage
          continue;

        if (IsInRadius(projectile.AOERadius, projectile.targetPosition, unit.position))
        {
          DoDamage(unit, unit.position, projectile.AOEDamage, projectile.AOEKnockbackImpulse);
        }
      }
    }

    /// <summary>
    /// Distance is measured on x and z only, so height is ignored. A unit exactly on the radius
    /// counts as inside.
    /// </summary>
    private bool IsInRadius(float radius, Vector3 p, Vector3 u)
    {
      // is the x-coordinate difference between the centre of the AOE, 'p', and the unit position 'u'
      float aoeUnitDistanceX = p.x - u.x;

      // is the z-coordinate difference between the centre of the AOE, 'p', and the unit position 'u'
      float aoeUnitDistanceZ = p.z - u.z;

      // Pathagoras' Thm. to find the distance between the centre of the AOE, 'p', and the unit position 'u'
      float aoeUnitDistanceSquared = (aoeUnitDistanceX * aoeUnitDistanceX) + (aoeUnitDistanceZ * aoeUnitDistanceZ);

      float radiusSquared = radius * radius;

      // if distance between centre of AOE and the unit position is less than the radius then it is within range and should take damage.
      return aoeUnitDistanceSquared <= radiusSquared;
    }

    private void PlayOnHitSounds()
    {
      // skip the attack hit sound if it's the skullwizard (Skullo)
      AkEvent akEvent = gameObject.GetComponent<AkEvent>();
      // The hit sound is skipped when this object's AkEvent has this trigger in its list.
      if (akEvent == null || !akEvent.triggerList.Contains(-358577003))
      {
        // soundEventOnAttackHits for Projectile Attack Visual
        DragonFireSound.PostEvent(projectile.owner.CharacterConfig.soundInfo.attackHits, gameObject);
      }
      
      if (!string.IsNullOrEmpty(projectile.config.soundEventOnHit))
      {
        DragonFireSound.PostEvent(projectile.config.soundEventOnHit, gameObject);
      }
    }

    private void ActivateOnHitProjectilePowers(Projectile projectile, int targetId)
    {
      PowerHandler powerHandler = BattleField.Instance.handler.Logic.powerHandler;

      if (projectile.owner == null)
      {
        return;
      }

      List<Power> powerList = projectile.owner.card.powers.FindAll((Power power) =>
      {
        return power.triggerType == TriggerType.ProjectileHit;
      });

      if (powerList != null && powerList.Count > 0)
      {
        foreach (Power power in powerList)
        {
          var shouldActivate = true;
          if (power.trigger.HasParameter("ActivateOnSuperPower"))
          {
            shouldActivate = power.trigger.GetParameter<bool>("ActivateOnSuperPower");
          }

          // A power runs only when its ActivateOnSuperPower flag, true by default, matches whether
          // the projectile came from a super power.
          if (shouldActivate == projectile.config.createdBySuperPower) // if both true or both false
          {
            var powerTriggerParams = new Dictionary<string, object>
            {
                { NamedValues.HitPosition, projectile.targetPosition },
                { NamedValues.CasterId, projectile.owner.id },
                {NamedValues.CastTeam,(int)projectile.owner.team}

            };

            // Target id -1 means there was no target. Ids of 0 or below are left out of the
            // parameters.
            if (targetId > 0)
            {
              powerTriggerParams.Add(NamedValues.TriggerTargetId, targetId);
            }

            powerHandler.Activate(projectile.owner.card.GetPowerUniqueId(power), power, projectile.owner, powerTriggerParams);
          }
        }
      }
    }
  }
}
