/*
 * Drives a side-scrolling battle: it registers the scroll level's game states, keeps the local
 * team's non-hero units in a half-circle formation around their hero, and each fixed step either
 * steers them to their slots or lets them fight. When a friendly unit is added or removed, the
 * formation is rebuilt. The rebuild splits units by character type into a forward arc ahead of the
 * hero and a back arc behind it. GoToFormationPosition turns a slot offset into a world target,
 * moves it off the hero's line, limits leftward moves and sets a catch-up speed.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

namespace PrivoTro.DragonFire
{
	public class ScrollBattleLogic: BattleLogic
	{
		// Should we allow formation slots that would result in units moving left (away from boss?)
		public bool allowUnitsToMoveLeftToFormation = false;
		/// <summary>
		/// Holds the previous step's formation value, so the random sound plays only on the step
		/// when formation turns on.
		/// </summary>
		bool lastFrameWasInFormation = false;

		Unit _hero = null;
		/// <summary>
		/// Distance from the hero to every slot; with 2, a slot at 60 degrees sits 1 unit ahead in
		/// x.
		/// </summary>
		public float formationRadius = 2.0f;
		/// <summary>
		/// Slot offsets relative to the hero, keyed by unit, written by SetUpFormation and removed
		/// in DestroyUnit.
		/// </summary>
		public Dictionary<Unit, Vector3> formationPositions = new Dictionary<Unit, Vector3>();

		/// <summary>
		/// Tank, melee and assassin types fill the arc in front of the hero; every other type goes
		/// to backFormation.
		/// </summary>
		Formation forwardFormation = new Formation(new List<CharacterType>() {CharacterType.Tank, CharacterType.Melee, CharacterType.Assassin});
		Formation backFormation = new Formation(new List<CharacterType>() {CharacterType.Ranged, CharacterType.Artillery});

		public bool bossEntranceEnabled = true;

        Dictionary<Unit, float> angleUnitHero = new Dictionary<Unit, float>();

        #region properties

        /// <summary>
        /// While the battle state is active this mirrors its scrolling flag; in other states it is
        /// true when the hero may walk and has no target.
        /// </summary>
        public bool formation
        {
            get
            {
                if (ActiveState is ScrollGameStateBattle)
                {
                    ScrollGameStateBattle state = (ScrollGameStateBattle)ActiveState;
                    return state.fromScrollingToBattle;
                }
                return hero != null && hero.unlockHeroWalk && hero.target.unit == null;
            }
        }

        private Unit hero
        {
            get
            {
                if (null == _hero)
                {
                    Player player = GetPlayerForTeam(Team.PlayerA);
                    if (player != null && player.Hero != null)
                    {
                        _hero = player.Hero;
                    }
                }
                return _hero;
            }
        }
        #endregion properties

        /// <summary>
        /// Marks the boss as off the field and listens for health-bar messages before building the
        /// level.
        /// </summary>
        protected override Level SetupLevel()
		{
			bossOnBattleField = false;
			Messenger<bool, bool>.AddListener("ActivateBattleHealthBar", ActivateBattleHealthBar);
			Level level = new ScrollLevel(SingletonMonoBehaviour<ScrollBattleConfig>.Instance, this, LevelLoader.gameSettings.Level);
			Level = level;
			return level;
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();
			// Removes the listener added in SetupLevel and puts the time scale back to 1.
			Messenger<bool, bool>.RemoveListener("ActivateBattleHealthBar", ActivateBattleHealthBar);
			Time.timeScale = 1f;
		}

		/// <summary>
		/// Only enemy health bars count: showing one marks the boss as on the field, and hiding it
		/// clears the flag.
		/// </summary>
		private void ActivateBattleHealthBar(bool activated, bool friendly)
		{
			if (!friendly)
			{
				bossOnBattleField = activated;
			}
		}

		protected override Dictionary<int, GameState> PopulateStates()
		{
			Dictionary<int, GameState> dictionary = new Dictionary<int, GameState>();
			dictionary.Add(1, new ScrollGameStateLoad(this));
			dictionary.Add(2, new ScrollGameStateBattle(this));
			dictionary.Add(3, new ScrollGameStateMovingBattle(this));
			dictionary.Add(4, new ScrollGameStateAdvance(this));
			dictionary.Add(5, new GameStatePaused(this));
			dictionary.Add(6, new ScrollGameStateVictory(this));
			dictionary.Add(7, new ScrollGameStateBossEntrance(this));
			dictionary.Add(8, new ScrollGameStateDefeated(this));
			dictionary.Add(9, new ScrollGameStateCutscene(this));
			return dictionary;
		}

		public override void AddUnit(Card card, Vector3 position, Team team, bool hero = false, int level = -1, int parentId = -1, int unitSetupBitmask = 0)
		{
			base.AddUnit(card, position, team, hero, level, parentId, unitSetupBitmask);
			if (LocalPlayer.Team == team)
			{
				CaculateRadialFormation();
			}
		}

		public override void DestroyUnit(Unit unit)
		{	
			// Takes the unit out of the arc for its type, matching the split in
			// CaculateRadialFormation, and drops its slot before the base removal.
			if (forwardFormation.IsValidType(unit.CharacterConfig.CharacterType))
			{	
				forwardFormation.Remove(unit);
			}
			else
			{				
				backFormation.Remove(unit);
			}

			formationPositions.Remove(unit);
			
			base.DestroyUnit(unit);

			if(unit.isFriendly)
			{				
				CaculateRadialFormation();
			}
		}

        protected override void FixedUpdateInternal()
        {
			base.FixedUpdateInternal ();

			// Formation mode: the hero walks to the mid-depth line and each idle player A unit
			// goes to its slot, while units with a target are marked as fighting.
			if (formation && hero != null)
			{	
				// On the step formation turns on, one unit picked at random from the slot map
				// plays its sound; with no slots, Random.Range(0, 0) gives 0 and the loop never
				// runs.
				if (lastFrameWasInFormation != formation)
				{
					int soundIndex = UnityEngine.Random.Range(0, formationPositions.Count);
					int curIndex = 0;
					var enumerator = formationPositions.GetEnumerator ();
					while (enumerator.MoveNext ()) {
						if(curIndex == soundIndex)
						{
							Unit unitWithSound = enumerator.Current.Key;
							unitWithSound.PlaySound("Play" + unitWithSound.card.config.CharacterConfig.soundBankName + "Random");
						}
						curIndex++;
					}
				}

				hero.unitBody.formationHero = true;
                
                foreach (var item in units)
                {
                    var unit = item.Value;
                    if (unit.team != Team.PlayerA)
                                continue;

                    unit.unitBody.enablePlaneCollisions = false;
                        
					if (unit.target.unit == null)
					{
                        if (unit.isHero)
                        {                            
                            // This is the midpoint of the front and back bounds, so bounds of 4
                            // and -2 line the hero up at z 1.
                            float newFormationZ = 0.5f * (SingletonMonoBehaviour<BattleAreaBounds>.Instance.frontBound + SingletonMonoBehaviour<BattleAreaBounds>.Instance.backBound);

                            Vector3 formationPos = unit.transform.position;
                            formationPos.x = unit.GetForwardPoint().x;
                            formationPos.z = newFormationZ;

                            unit.RunToTarget(formationPos);
                        }
                        else
                        {                            
                            GoToFormationPosition(unit);
                            unit.UpdateFormationStatus(true, false);
                        }
                    
					}
                    else
                    {
                        unit.UpdateFormationStatus(false, true);
                    }
                }

			}
			else if (hero != null && hero.target.unit != null)
			{
				// Fighting mode: off-screen units sprint to catch up, idle on-screen units return
				// to their slots, and engaged ones keep collisions on.
				hero.unitBody.formationHero = false;
				foreach (var item in units)
				{
					var unit = item.Value;
					if (unit.team != Team.PlayerA)
						continue;

					if (!unit.isBetweenLeftAndRightCameraBounds && !unit.isHero)
					{
						// With a front bound size of 10 and a unit 5 from the scroll offset,
						// normalizedOffset is 0.25 and offset is (0.25 + 0.1) * 2.25 = 0.7875
						// above the hero's max speed.
						float denominator = SingletonMonoBehaviour<BattleAreaBounds>.Instance.frontBoundSize * 2;
                        float normalizedOffset = Mathf.Abs(SingletonMonoBehaviour<BattleAreaBounds>.Instance.scrollOffset - unit.position.x) / denominator;

						float offset = (normalizedOffset + 0.1f) * 2.25f;

						float speed = hero.maxSpeed + offset;
						unit.ScrollLevelMaxSpeed(speed);
						unit.UpdateFormationStatus(false, false);
					}
					else
					{
						// A unit with neither a target nor a potential target turns its collisions
						// back on and returns to its slot.
						if (unit.target.unit == null && !unit.target.potentialTarget)
						{
							unit.unitBody.enablePlaneCollisions = true;
							unit.unitBody.enableUnitCollisions = true;
							GoToFormationPosition(unit);						
							unit.UpdateFormationStatus(true, true);
						}
						else
						{
							if (unit.alive)
							{
								unit.unitBody.enableUnitCollisions = true;
							}
							unit.UpdateFormationStatus(false, true);
						}
					}
				}
			}

			lastFrameWasInFormation = formation;
        }

		/// <summary>
		/// The slot becomes a world point, is moved off the hero's line, is kept from drifting too
		/// far left, and is then clamped to the unit's current x unless left moves are allowed.
		/// </summary>
		private void GoToFormationPosition(Unit character)
		{
			Vector3 formationPosition = getFormationPosition(character) + hero.transform.position;



			formationPosition = AvoidCollidingWithHero(formationPosition, character);

			formationPosition = AvoidUnnecessaryMoveLeft(formationPosition, character);

			if(!allowUnitsToMoveLeftToFormation)
			{
				Vector3 currentPosition = character.position;
				formationPosition.x = Mathf.Max(currentPosition.x, formationPosition.x);//Do not come marching to us from the left
			}

			character.RunToTarget(formationPosition);

			// Try to keep up with the hero
			float normalizedOffset = Mathf.Abs(formationPosition.x - character.position.x) / SingletonMonoBehaviour<BattleAreaBounds>.Instance.frontBoundSize;

			// A boost applies when the target is ahead, or less than the hero's max speed behind:
			// normalizedOffset 0.2 adds (0.2 + 0.1) * 2.25 = 0.675. Otherwise the speed shrinks
			// toward zero as the gap nears one front bound size.
			if (formationPosition.x + hero.maxSpeed > character.position.x)
			{
				float offset = (normalizedOffset + 0.1f) * 2.25f;
				float speed = hero.maxSpeed + offset;
				character.ScrollLevelMaxSpeed(speed);
			}
			else
			{
				float speed = hero.maxSpeed * Mathf.Clamp01(1.0f - normalizedOffset);
				character.ScrollLevelMaxSpeed(speed);
			}
		}

		/// <summary>
		/// The target x is kept no further left than the unit's x minus its z gap times tan 15
		/// degrees, so a unit 2 off in z may move about 0.54 left. When left moves are allowed, the
		/// target is returned unchanged.
		/// </summary>
		private Vector3 AvoidUnnecessaryMoveLeft(Vector3 formationPosition, Unit character)
		{
			// 15 degree limit for avoiding up/down corner moves
			float maximumAngleAllowed = 15;

			// Calculate distance to formation plane
			float distanceToFormationPlane = Math.Abs(formationPosition.z - character.position.z);

			// Current position plus maximum distance left at y should be the leftmost position for this character
			Vector3 orig = formationPosition;
			if (!allowUnitsToMoveLeftToFormation)
			{
				orig.x = Mathf.Max(character.position.x - distanceToFormationPlane * Mathf.Tan(maximumAngleAllowed * Mathf.Deg2Rad), formationPosition.x);
			}
			return orig;
		}

		/// <summary>
		/// This acts only when the unit and its target lie on opposite sides of the hero in x and
		/// the target z is within the hero's same-team radius. The z is then set to plus that
		/// radius if the target z is zero or more, otherwise to minus it.
		/// </summary>
		private Vector3 AvoidCollidingWithHero(Vector3 formationPosition, Unit character)
		{
			Vector3 orig = formationPosition;
			if ((character.position.x > hero.position.x && formationPosition.x < hero.position.x) || (character.position.x < hero.position.x && formationPosition.x > hero.position.x))
			{
				if (formationPosition.z > hero.position.z - hero.minXZRadiusSameTeam && formationPosition.z < hero.position.z + hero.minXZRadiusSameTeam)
				{
					orig.z = (hero.position.z + formationPosition.z >= hero.position.z) ? hero.minXZRadiusSameTeam : -hero.minXZRadiusSameTeam;
				}
			}
			return orig;
		}
		/// <summary>
		/// Clears angleUnitHero, adds every player A non-hero unit to the arc for its type and
		/// sorts both arcs. Unless both arcs are empty, it lays out the back arc first and then the
		/// forward arc.
		/// </summary>
		private void CaculateRadialFormation()
        {
			angleUnitHero.Clear ();
			foreach (var item in units)
			{			
				var unitEntity = item.Value;
				if (unitEntity.isHero == false && unitEntity.team == Team.PlayerA)
				{
					if (forwardFormation.IsValidType(unitEntity.CharacterConfig.CharacterType))
					{
						forwardFormation.Add(unitEntity);
					} else 
					{
						backFormation.Add(unitEntity);
					}
				}
			}

			forwardFormation.Sort();
			backFormation.Sort();

			if (forwardFormation.formation.Count == 0 && backFormation.formation.Count == 0)
			{
				return;
			}

			SetUpFormation(false, backFormation.formation, backFormation.previousFormation);
			SetUpFormation(true, forwardFormation.formation, forwardFormation.previousFormation);
        }

		/// <summary>
		/// Spreads the units over a half circle centred on 0 degrees (+x, ahead of the hero) for
		/// the forward arc or on 180 degrees for the back arc, then copies the list into
		/// previousFormation.
		/// </summary>
		private void SetUpFormation(bool forwardFormation, List<Unit> passedFormation, List<Unit> previousFormation)
		{
			int offsetAngle = forwardFormation ? 0 : 180;

			int totalUnits = passedFormation.Count;
			if(totalUnits > 0)
			{
				float dangle = 180 / totalUnits;
				float angleOffset = 0;

				// An odd count puts one unit on the centre line, while an even count shifts by
				// half a step. Three units give step 60 and angles -60, 0, 60; four give step 45
				// and angles -67.5, -22.5, 22.5, 67.5.
				bool toEven = totalUnits % 2 == 0;

				if (toEven) 
				{
					angleOffset = dangle / 2;
				}

				float angle = (-dangle) * (totalUnits / 2) + angleOffset + offsetAngle;
				Vector3 offsetVector = Vector3.right * formationRadius;

				for (int i = 0; i < totalUnits; i++) 
				{
					Unit item = passedFormation [i];
					float thisAngle = angle + dangle * i;
					// The rotation is about the vertical axis, so every slot offset has y 0 and
					// angle 0 gives formationRadius along +x.
					formationPositions [item] = Quaternion.AngleAxis (-thisAngle, Vector3.up) * offsetVector;
				}

				previousFormation.Clear();
				previousFormation.AddRange(passedFormation);
			}
		}

        /// <summary>
        /// Slots are built on demand when none exist. A unit without a slot gets hero minus its own
        /// position, and GoToFormationPosition adds the hero again: hero at x 10 and unit at x 6
        /// give a target at x 14.
        /// </summary>
        public Vector3 getFormationPosition(Unit unit)
        {
            if (formationPositions.Count == 0)
                CaculateRadialFormation();

			Vector3 unitPosition = new Vector3();
			if (formationPositions.TryGetValue(unit, out unitPosition)) {
				return unitPosition;
			} else {
				return hero.transform.position - unit.transform.position;
			}
        }
	}
}
