/*
 * Runs the battle behaviour of the Unit component on the same object. Each frame HandleUpdate
 * picks a target, chooses walking or standing, starts dying and charges the charged power. Each
 * fixed step HandleFixedUpdate moves, retreats or starts attacks, depending on the unit's state.
 * HandleAttack lands the first hit of an attack state as a melee, area or projectile attack;
 * projectiles are queued in a field and launched in LateUpdate. Init must run first, since the
 * other methods read the cached unit. Zap settings from PlayerPrefs, active only in debug or cheat
 * builds, let a click damage or heal a unit.
 */
using System.Collections.Generic;
using PrivoTro.DragonFire.PowerSystem;
using Spine;
using UnityEngine;
namespace PrivoTro.DragonFire
{
	public abstract class UnitHandler : MonoBehaviour
	{
		/// <summary>
		/// Scrubs the skeleton's "Spawn" animation forward from a 0..1 phase, where phase 1 reaches
		/// the time of the "Land" trigger.
		/// </summary>
		private class SpawnAnimationState
		{
			private Spine.Animation spawnAnimation;

			private Skeleton skeleton;

			/// <summary>
			/// Kept so that each Apply call covers only the stretch of time since the previous
			/// call.
			/// </summary>
			private float previousTimeInSpawnAnimation;

			private float currentTimeInSpawnAnimation;

			private float landTime;

			public SpawnAnimationState(Unit unit)
			{
				skeleton = unit.animationHandler.skeletonAnimation.Skeleton;
				spawnAnimation = skeleton.Data.FindAnimation("Spawn");
				landTime = unit.animationHandler.GetTimeForTrigger("Land");
			}

			/// <summary>
			/// The phase is clamped to 0..1 and by default square-rooted, so early progress runs
			/// faster: phase 0.25 becomes 0.5, and with a landTime of 2 the animation time is 1.0.
			/// </summary>
			public void updateSpawnAnimation(float phase, bool translateToFirstDegree = true)
			{
				phase = Mathf.Clamp01(phase);
				phase = (translateToFirstDegree ? Mathf.Sqrt(phase) : phase);
				if (spawnAnimation != null && skeleton != null)
				{
					currentTimeInSpawnAnimation = phase * landTime;
					// Applies the animation from the previous to the current time without looping;
					// a null event list means no events are collected.
					spawnAnimation.Apply(skeleton, previousTimeInSpawnAnimation, currentTimeInSpawnAnimation, false, null);
					previousTimeInSpawnAnimation = currentTimeInSpawnAnimation;
				}
				else
				{
					Debug.LogError("Spawn animation or skeleton data is missing!");
				}
			}
		}

		/// <summary>
		/// Cached by Init; HandleFixedUpdate returns early while it is null, but the other methods
		/// dereference it directly.
		/// </summary>
		protected Unit unit;

		/// <summary>
		/// HandleAttack only attacks while this is zero and then increments it, so it allows one
		/// hit until the counter is set back to zero.
		/// </summary>
		public int attacksSinceEnteredAttackState;

		public float lastAttackTime;

		/// <summary>
		/// Set by SimulateHeroKnockback and cleared at the start of every fixed step in which the
		/// unit is grounded.
		/// </summary>
		protected bool heroKnockbackReceived;

		/// <summary>
		/// Stays true until a grounded fixed step sees the unit dead. Once it is false, no new
		/// attacks start, and HandleUpdate is allowed to switch to Dying.
		/// </summary>
		private bool canFinishAttackBeforeDying = true;

		/// <summary>
		/// Target queued by DoBasicAttackProjectile and consumed in LateUpdate; a second queued
		/// attack in the same frame overwrites the first.
		/// </summary>
		private Unit spawnProjectileTargetFlag;

		/// <summary>
		/// Set when an attack actually fires; in the attacking states it stops a lost target from
		/// dropping the unit back to Standing.
		/// </summary>
		public bool attackTriggered;

		private bool zapEnabled => (Debug.isDebugBuild || AutoBuilderVersion.EnableCheats) && PlayerPrefs.GetInt("ZAP_CHEAT", 0) > 0;

		/// <summary>
		/// Defaults to 1000; a negative value makes HandleZap heal instead of damage.
		/// </summary>
		private int zapAmount => PlayerPrefs.GetInt("ZAP_AMOUNT", 1000);

		/// <summary>
		/// Guards ActivateSpawnPower so the spawn power fires at most once.
		/// </summary>
		public bool spawnPowerActivated { get; protected set; }

		public virtual void Init()
		{
			unit = GetComponent<Unit>();
			lastAttackTime = 0f;
		}

		public virtual void AfterSetup()
		{
		}

		internal void HandleAttack()
		{
			if (attacksSinceEnteredAttackState == 0)
			{
				attacksSinceEnteredAttackState++;
				DoAttack();
				// Ranged units play their fired sound here; melee units play their hit sound.
				unit.PlaySound((!unit.CharacterConfig.hasProjectile) ? unit.CharacterConfig.soundInfo.attackHits : unit.CharacterConfig.soundInfo.rangedAttackFired);
			}
			if ((Debug.isDebugBuild || AutoBuilderVersion.EnableCheats) && PlayerPrefs.GetInt("AOE_VISUALIZATION", 0) > 0 && unit.CharacterConfig.AOEAttackType == AOEAttackType.OnUnit)
			{
				DebugVisualization.AddTimedCircleVisulaization(unit.position, 2f, unit.GetCurrentAOERadius(), new Color(0.8f, 0f, 0f, 0.4f), 25);
			}
		}

		/// <summary>
		/// Does nothing beyond setting the flags when there is no target. The projectile check
		/// comes first, so a projectile unit with an area type still fires a projectile; otherwise
		/// an area type of No gives a single hit.
		/// </summary>
		private void DoAttack()
		{
			attackTriggered = true;
			this.unit.doKillshotChecking = false;
			// Local variable shadowing the field: this is the target unit, while this.unit is the
			// attacker.
			Unit unit = this.unit.target.unit;
			if (!(unit == null))
			{
				this.unit.SetPropertyValue(Unit.Property.AttackCounter, this.unit.GetPropertyValue<int>(Unit.Property.AttackCounter) + 1);
				if (this.unit.GetPropertyValue<bool>(Unit.Property.HasProjectile))
				{
					DoBasicAttackProjectile(unit);
				}
				else if (this.unit.CharacterConfig.AOEAttackType == AOEAttackType.No)
				{
					DoBasicAttack(unit, this.unit.GetCurrentDamage());
				}
				else
				{
					DoAOEBasicAttack(unit);
				}
			}
		}

		/// <summary>
		/// For on-unit area attacks the splash around the attacker happens at once with a null
		/// target, so no direct hit is dealt here. The projectile itself is only queued.
		/// </summary>
		private void DoBasicAttackProjectile(Unit target)
		{
			if (unit.CharacterConfig.AOEAttackType == AOEAttackType.OnUnit)
			{
				DoAOEBasicAttack(null);
			}
			spawnProjectileTargetFlag = target;
		}

		/// <summary>
		/// Launches the queued projectile after the frame's updates, and only if the target is
		/// still alive; the field is cleared once the projectile launches.
		/// </summary>
		private void LateUpdate()
		{
			if (spawnProjectileTargetFlag != null && spawnProjectileTargetFlag.alive)
			{
				DeferredLaunchProjectile(spawnProjectileTargetFlag);
				spawnProjectileTargetFlag = null;
			}
		}

		private void DeferredLaunchProjectile(Unit target)
		{
			// Damage, area damage and radius are read at launch time, not when the attack was
			// triggered.
			unit.logic.AddProjectile(unit, target, unit.GetProjectileStartWorldPosition(), target.position, unit.GetProperty<ProjectileConfig>(Unit.Property.Projectile), unit.GetCurrentDamage(), unit.CharacterConfig.AOEAttackType, unit.GetCurrentAOEDamage(), unit.GetCurrentAOERadius());
		}

		private void DoBasicAttack(Unit target, int damage)
		{
			// Knockback pushes along the normalized direction from attacker to target, with an
			// impulse taken from the unit's random knockback property.
			Vector3 direction = (target.transform.position - base.transform.position).normalized;
			float impulse = unit.GetProperty<RevertablePropertyRandomFloat>(Unit.Property.KnockbackImpulse).value.value;
			target.handler.HandleDamageKickback(unit.id, damage, direction, impulse, hideDamage: false);
			Unit.OnUnitAttackedCallbacks(unit, target, damage);
		}

		/// <summary>
		/// Hits the direct target with full damage and every other qualifying enemy with area
		/// damage. The circle is centred on the attacker for OnUnit, otherwise on the target.
		/// </summary>
		private void DoAOEBasicAttack(Unit target)
		{
			if (target != null)
			{
				DoBasicAttack(target, this.unit.GetCurrentDamage());
			}
			// With a null target and an area type other than OnUnit, the centre is null; the
			// loop's null check then skips every unit.
			Unit unit = ((this.unit.CharacterConfig.AOEAttackType == AOEAttackType.OnUnit) ? this.unit : target);
			AOEDamageVisual.SetupAOEDamageReticle(unit.position, this.unit.GetCurrentAOERadius());
			foreach (KeyValuePair<int, Unit> pair in this.unit.logic.units)
			{
				Unit value = pair.Value;
				// The direct target is excluded so it is not hit twice; other units must be
				// non-null, ready, on another team, targetable and inside the radius around the
				// centre.
				if (!(value == null) && ((object)value != this) && value.team != this.unit.team && value.isReadyToPlay && !(value == target) && this.unit.CanTargetUnit(value) && unit != null && unit.IsInRadius(this.unit.GetCurrentAOERadius(), value))
				{
					DoBasicAttack(value, this.unit.GetCurrentAOEDamage());
				}
			}
		}

		public void HandleHeroAttackVisual(Vector3 targetPos)
		{
			if (unit.heroHandler != null)
			{
				unit.heroHandler.DoAttackVisual(targetPos);
			}
		}

		/// <summary>
		/// A charged power that is enabled but not charged only logs an error. A valid power, or a
		/// projectile power already mid-animation, fires: the charge is reset, the effect hidden
		/// and the use counter incremented. Anything else returns the unit to Standing.
		/// </summary>
		public virtual void ActivateChargedPower(bool alreadyDuringAnimation = false)
		{
			if (!unit.isChargedPowerReady && unit.chargedPower.enabled)
			{
				Debug.LogError(base.name + " has activate power, that is not charged. Charge: " + unit.chargedPowerCharge);
			}
			else if (unit.chargedPower.Valid(unit) || (alreadyDuringAnimation && unit.hasProjectilePower))
			{
				unit.ActivatePowerByType(PowerSystem.TriggerType.ChargedPowerActivated);
				unit.chargedPowerCharge = 0f;
				unit.HideChargedPowerEffect();
				unit.SetPropertyValue(Unit.Property.ChargedPowerUseCounter, unit.GetPropertyValue<int>(Unit.Property.ChargedPowerUseCounter) + 1);
			}
			else
			{
				unit.SetState(Unit.State.Standing);
			}
		}

		public virtual void ActivateSpawnPower(bool alreadyDuringAnimation = false)
		{
			Power power = unit.GetPowerWithTriggerType(PowerSystem.TriggerType.Spawned);
			if (power == null || !power.enabled || spawnPowerActivated)
			{
				return;
			}
			if (power.Valid(unit) || (alreadyDuringAnimation && unit.hasProjectilePower))
			{
				spawnPowerActivated = true;
				unit.ActivatePowerByType(PowerSystem.TriggerType.Spawned);
			}
		}

		public virtual void ActivateDeathPower(bool alreadyDuringAnimation = false)
		{
			Power power = unit.GetPowerWithTriggerType(PowerSystem.TriggerType.Death);
			if (power != null && power.enabled)
			{
				// The killer's id is passed both to the validity check and to activation.
				Dictionary<string, object> arguments = new Dictionary<string, object>
				{
					{
						NamedValues.KillerId,
						unit.GetPropertyValue<int>(Unit.Property.KillerId)
					}
				};
				if (power.Valid(unit, arguments) || (alreadyDuringAnimation && unit.hasProjectilePower))
				{
					unit.ActivatePowerByType(PowerSystem.TriggerType.Death, arguments);
				}
			}
		}

		public virtual void HandleUpdate()
		{
			unit.CheckHeroUnlock();
			// Death waits for canFinishAttackBeforeDying to turn false in HandleFixedUpdate, so an
			// attack in progress can still land. Collisions and the collider are turned off before
			// the state changes.
			if (!unit.alive && unit.CurrentState != Unit.State.Dying && !canFinishAttackBeforeDying)
			{
				unit.unitBody.totem = true;
				unit.unitBody.enableUnitCollisions = false;
				unit.unitCollider.enabled = false;
				Messenger<Unit>.Broadcast("OnUnitDeathStart", unit);
				unit.SetState(Unit.State.Dying);
				if (unit.isHero && SingletonMonoBehaviour<BattleField>.Instance.handler.Logic is PvPBattleLogic)
				{
					DragonFireSound.PostEvent("Play_PvP_Playerdead");
				}
				return;
			}
			switch (unit.CurrentState)
			{
			case Unit.State.Standing:
			case Unit.State.Walking:
			{
				float targetDistance;
				unit.target.AcquireTarget(out targetDistance, unit);
				if (unit.target.unit == null)
				{
					if (!unit.tryingToWalkInFormation)
					{
						if (unit.maxSpeed > 0f)
						{
							// With no target, the unit heads for the forward point on x, keeping
							// its own y and z.
							Vector3 forwardTarget = base.transform.position;
							forwardTarget.x = unit.GetForwardPoint().x;
							unit.runToTarget = forwardTarget;
						}
						DetermineWhetherWalkingOrStanding();
					}
				}
				else
				{
					unit.runToTarget = unit.logic.targetAcquirer.GetMoveToTarget(unit, unit.target.unit);
					DetermineWhetherWalkingOrStanding();
				}
				break;
			}
			case Unit.State.Hurt:
				if (unit.target.unit == null)
				{
					float targetDistance;
					unit.target.AcquireTarget(out targetDistance, unit);
				}
				break;
			case Unit.State.Attacking:
			case Unit.State.AttackingWhileHurt:
				// A lost target ends the attack only when no hit has been triggered yet.
				if (unit.target == null || unit.target.unit == null || !unit.target.unit.alive || !unit.pathfinding.CanAttack())
				{
					if (!attackTriggered)
					{
						unit.SetState(Unit.State.Standing);
					}
				}
				break;
			case Unit.State.Dying:
				// The shadow shrinks linearly over 0.15 seconds (half size at 0.075) and is then
				// deactivated.
				unit.shadow.transform.localScale = Vector3.one * (1f - Mathf.Clamp01(unit.timeSinceStateSwitch / 0.15f));
				if (unit.timeSinceStateSwitch > 0.15f && unit.shadow.gameObject.activeSelf)
				{
					unit.shadow.SetActive(value: false);
				}
				unit.chargedPowerCharge = 0f;
				break;
			case Unit.State.RunAway:
				unit.SetDirection(unit.GetDirectionFromVelocity(), false);
				break;
			case Unit.State.RunToNextStage:
				unit.SetDirection(unit.GetDirectionFromVelocity(), false);
				if (unit.HasReachedNextStagePosition())
				{
					DetermineWhetherWalkingOrStanding(force: true);
				}
				break;
			}
			if (!unit.waiting)
			{
				// Charging needs a charged power with uses left and a unit that is not dying;
				// otherwise the charge is held at zero.
				if (unit.hasChargedPower && unit.GetPropertyValue<int>(Unit.Property.ChargedPowerUseCounter) < unit.maxChargedPowerUse && unit.CurrentState != Unit.State.Dying)
				{
					// Readiness is sampled before charging, so the ready broadcast and
					// auto-activation happen only on the step that reaches 1.
					bool isChargedPowerReady = unit.isChargedPowerReady;
					if (unit.isReadyToPlay)
					{
						IncreaseChargedPowerCharge();
					}
					if (unit.chargedPowerCharge >= 1f && !isChargedPowerReady)
					{
						unit.fullyChargedTime = unit.gameTime;
						Messenger<int, Team>.Broadcast("CharacterPowerReadyToActivate", unit.card.config.Id, unit.team);
						if (unit.hasChargedPowerAutomatic)
						{
							// -1.0 is the same timestamp HandleClickSuperpower uses by default.
							unit.ActivateSuperPower(-1.0);
						}
					}
				}
				else
				{
					unit.chargedPowerCharge = 0f;
				}
			}
			unit.UpdateMaxSpeed();
		}

		protected void IncreaseChargedPowerCharge()
		{
			// Until the power has been used once, the global first-use multiplier applies.
			// Example: deltaTime 0.02, regen rate 0.5 and multiplier 1 add 0.01 per call, so the
			// bar fills in 100 calls. A frozen unit gains nothing, and the result is capped at 1.
			float rateMultiplier = ((unit.GetPropertyValue<int>(Unit.Property.ChargedPowerUseCounter) >= 1) ? 1f : PlayerConfig.GlobalChargingRateMultiplierForFirstUse);
			float chargeIncrease = ((!unit.speedMultiplier.frozen) ? (unit.deltaTime * unit.chargedPowerRegenRate * rateMultiplier) : 0f);
			unit.chargedPowerCharge = Mathf.Min(1f, unit.chargedPowerCharge + chargeIncrease);
		}

		public virtual bool IsRemoteProxy()
		{
			return false;
		}

		/// <summary>
		/// Unless force is set, the state is kept for at least TimeBetweenWalkAndStandState after
		/// the last switch to avoid flicker.
		/// </summary>
		public virtual void DetermineWhetherWalkingOrStanding(bool force = false)
		{
			if (unit.waiting)
			{
				unit.SetState(Unit.State.Standing);
				return;
			}
			if (unit.timeSinceStateSwitch < Unit.TimeBetweenWalkAndStandState && !force)
			{
				return;
			}
			// The threshold is compared squared. Example: MaxVelocity 4, factor 0.25 and
			// multiplier 1 give threshold 1; a speed of 1.2 squares to 1.44 and the unit walks.
			// Totems never walk.
			float threshold = unit.MutableCharacterConfig.MaxVelocity * (float)unit.CharacterConfig.WalkingAnimationThresholdFactor * unit.speedMultiplier.multiplier;
			float sqrMagnitude = unit.unitBody.effectiveVelocity.sqrMagnitude;
			if (sqrMagnitude >= threshold * threshold && sqrMagnitude > 1E-05f && unit.CharacterConfig.CharacterType != CharacterType.Totem)
			{
				unit.SetState(Unit.State.Walking);
			}
			else
			{
				unit.SetState(Unit.State.Standing);
			}
		}

		public virtual void HandleFixedUpdate()
		{
			if (unit == null)
			{
				return;
			}
			// Reset every step and set again only while retreating this step.
			unit.isRetreating = false;
			// Airborne units skip all state handling, including the death-flag update at the end.
			if (!unit.grounded)
			{
				return;
			}
			heroKnockbackReceived = false;
			switch (unit.CurrentState)
			{
			case Unit.State.Standing:
			case Unit.State.Walking:
			case Unit.State.Hurt:
				if (unit.waiting)
				{
					unit.SetState(Unit.State.Standing);
					break;
				}
				// A hurt unit that wants to run away gets no movement here.
				if (unit.CurrentState == Unit.State.Hurt && unit.wantsToRunAway)
				{
					break;
				}
				if (unit.target.unit != null && unit.target.unit.alive && canFinishAttackBeforeDying && unit.pathfinding.CanAttack())
				{
					bool targetInRange = unit.HasOtherUnitInAttackRange(unit.target.unit);
					if (targetInRange && unit.CurrentState != Unit.State.Hurt && unit.isBetweenLeftAndRightCameraBounds)
					{
						if (unit.canRetreat)
						{
							// Distance to the target's edge: the centre distance minus the
							// target's radius facing this unit.
							float distanceToTarget = Mathf.Sqrt(unit.sqrXZDistanceTo(unit.target.unit)) - unit.target.unit.radiusXZ(unit);
							// Example: AttackRange 2 and RetreatDistanceFactor 0.5 mean the unit
							// backs off when it is within 1 of the target's edge and its attack
							// cooldown has not elapsed.
							if (distanceToTarget < unit.GetPropertyValue<float>(Unit.Property.AttackRange) * (float)unit.CharacterConfig.RetreatDistanceFactor && !unit.EnoughTimePassedSinceLastAttack())
							{
								unit.isRetreating = true;
								// Mirrors the target through the unit, giving a point as far
								// behind the unit as the target is in front.
								Vector3 point = unit.transform.position - (unit.target.unit.transform.position - unit.transform.position);
								unit.SetDirection(unit.GetDirectionFromVelocity());
								unit.MoveTowardsForNextFixedUpdate(point);
							}
							else if (unit.TryToAttack(unit.target))
							{
								unit.SetDirection(unit.GetDirectionToTarget(unit.target.unit), force: true);
							}
						}
						else if (unit.TryToAttack(unit.target))
						{
							unit.SetDirection(unit.GetDirectionToTarget(unit.target.unit), force: true);
						}
					}
					else
					{
						// When the target is out of range, the unit is hurt or the unit is
						// off-camera, it moves toward runToTarget instead of attacking.
						unit.SetDirection(unit.GetDirectionFromVelocity());
						unit.MoveTowardsForNextFixedUpdate(unit.runToTarget);
					}
				}
				else if (!unit.tryingToWalkInFormation)
				{
					unit.SetDirection(unit.GetDirectionFromVelocity());
					unit.MoveTowardsForNextFixedUpdate(unit.runToTarget);
				}
				break;
			case Unit.State.LeaveBehind:
				break;
			case Unit.State.Superpower:
				if (unit.chargedPower != null)
				{
					// During a superpower the unit faces the position its projectile-effect power
					// has selected, if there is one.
					Selectable? powerSelected = unit.chargedPower.GetPowerSelected<VisualProjectileEffect>(unit);
					if (powerSelected.HasValue)
					{
						unit.SetDirection(unit.GetDirectionToPosition(powerSelected.Value.position), force: true);
					}
				}
				break;
			case Unit.State.EnteringLevel:
				if (unit.spawnPower != null)
				{
					Selectable? spawnPowerSelected = unit.spawnPower.GetPowerSelected<VisualProjectileEffect>(unit);
					if (spawnPowerSelected.HasValue)
					{
						unit.SetDirection(unit.GetDirectionToPosition(spawnPowerSelected.Value.position), force: true);
					}
				}
				break;
			case Unit.State.RunAway:
				unit.MoveTowardsForNextFixedUpdate(unit.runAwayTarget);
				break;
			case Unit.State.RunToNextStage:
				unit.MoveTowardsForNextFixedUpdate(unit.runToTarget);
				break;
			}
			if (!unit.alive)
			{
				// Once this is false, the next HandleUpdate starts the Dying transition.
				canFinishAttackBeforeDying = false;
			}
		}

		public void WieldWeapon()
		{
			Player player = unit.logic.GetPlayerForTeam(unit.team);
			Weapon heroWeapon = player.GetHeroWeapon();
			if (heroWeapon != null)
			{
				WeaponSystem.ActivateWeapon(heroWeapon, player);
			}
		}

		public bool HandleClick()
		{
			bool isMyUnit = unit.team == unit.logic.LocalTeam;
			if (isMyUnit && unit.isChargedPowerReady)
			{
				// The unit's own two random seeds are passed through, so activation reseeds the
				// unit's random source before firing.
				return HandleClickSuperpower(unit.logic.LocalTeam, unit.random.GetValue(PlayerRandom.Values.Seed1), unit.random.GetValue(PlayerRandom.Values.Seed2));
			}
			if (CheckZap())
			{
				HandleClickZap(unit.logic.LocalTeam);
				return true;
			}
			return false;
		}

		protected virtual bool CheckZap()
		{
			bool isMyUnit = unit.team == unit.logic.LocalTeam;
			// Zap applies to enemy units, or to own units when the amount is negative and so
			// heals.
			return zapEnabled && (!isMyUnit || zapAmount < 0);
		}

		protected virtual bool HandleClickSuperpower(Team originatorTeam, int randomSeed1, int randomSeed2, double timeStamp = -1.0)
		{
			unit.random.SetSeeds(randomSeed1, randomSeed2);
			return HandleActivateSuperPower(timeStamp);
		}

		protected virtual void HandleClickZap(Team originatorTeam)
		{
			Debug.Log("Zap enemy " + this);
			HandleZap();
		}

		/// <summary>
		/// Dead or waiting units cannot be clicked. Remote units can be clicked only when zap is
		/// enabled; local units only when the charged power is ready.
		/// </summary>
		public bool CanClick()
		{
			if (!unit.alive)
			{
				return false;
			}
			if (unit.waiting)
			{
				return false;
			}
			if (!unit.IsLocal)
			{
				return zapEnabled;
			}
			return unit.isChargedPowerReady;
		}

		public virtual void SwitchTeam()
		{
			unit.team = TeamUtil.Opponent(unit.team);
			Unit.OnUnitSwitchTeamCallbacks(unit);
		}

		/// <summary>
		/// Automatic charged powers fire on their own in HandleUpdate, so a manual activation is
		/// refused and returns false.
		/// </summary>
		protected bool HandleActivateSuperPower(double timeStamp)
		{
			if (unit.hasChargedPowerAutomatic)
			{
				Debug.Log("Automatic " + this + ", passing");
				return false;
			}
			if (unit.isChargedPowerReady)
			{
				Debug.Log("Activate powers for " + this);
				unit.ActivateSuperPower(timeStamp);
				return true;
			}
			Debug.Log("Not ready " + this + ", passing");
			return false;
		}

		protected void HandleZap()
		{
			int amount = zapAmount;
			// A negative amount heals by its absolute value, for example -200 heals 200. Any other
			// amount is dealt as damage with attacker id -1.
			if (amount < 0)
			{
				unit.Heal(-amount);
			}
			else
			{
				unit.TakeDamageInternal(-1, zapAmount, false, false);
			}
		}

		public virtual void HandleDamageKickback(int attackerId, int amount, Vector3 direction, float impulse, bool hideDamage, bool showBlood = true)
		{
			unit.TakeDamageWithKnockbackInternal(attackerId, amount, direction, impulse, hideDamage, showBlood);
		}

		public virtual void HandleDeath()
		{
			Messenger<Unit>.Broadcast("OnEnemyKilled", unit);
			unit.HandleDeathInternal();
		}

		public virtual void HandleDestroy()
		{
			unit.logic.DestroyUnit(unit);
		}

		public virtual void HandleDamage(int attackerId, int amount, bool hideDamage, bool showBlood = true)
		{
			unit.TakeDamageInternal(attackerId, amount, hideDamage, showBlood);
		}

		public virtual bool CanApplyDamage()
		{
			return true;
		}

		public virtual double TimeSinceHeroDamaged()
		{
			return 0.0;
		}

		/// <summary>
		/// The base version only records the knockback; the flag is cleared on the next grounded
		/// fixed step.
		/// </summary>
		public virtual void SimulateHeroKnockback(double timeSinceHeroDamaged)
		{
			heroKnockbackReceived = true;
		}
	}
}
