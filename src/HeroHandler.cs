/*
 * Runs a hero's card and spell casting in battle. PlayUnitCard and PlaySpellCard put the hero into
 * a cast state and queue entries timed to the animation's cast trigger. Update releases each entry
 * once Time.fixedTime reaches it. A due unit is shown as a pooled placeholder that animates in,
 * and the unit is activated when the static OnUnitSpawnAnimated event is raised with that
 * placeholder. Spells play a sound and a spellcast effect. The hero's single attack per attack
 * state and its attack, summon and spell effects are pooled objects parented to this handler, and
 * the latest of each is reclaimed on destroy.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

namespace PrivoTro.DragonFire
{
	public class HeroHandler : MonoBehaviour
	{
		public delegate void UnitSpawnAnimated(GameObject placeholder);
		/// <summary>
		/// Starts with an empty handler so it can be invoked without a null check. Being static,
		/// every subscribed hero receives every placeholder.
		/// </summary>
		public static UnitSpawnAnimated OnUnitSpawnAnimated = delegate(GameObject a) { };

		public Unit unit;

		/// <summary>
		/// Items are (fixedTime when due, payload). Update only looks at the head, so an entry
		/// waits behind any earlier-queued entry with a later time.
		/// </summary>
		Queue<Pair<float, Unit>> spawnedUnitQueue = new Queue<Pair<float, Unit>>();
		Queue<Pair<float, string>> spawnedSpellQueue = new Queue<Pair<float, string>>();
		/// <summary>
		/// Placeholders that are still animating, each with the unit to activate when it finishes.
		/// </summary>
		Dictionary<GameObject, Unit> activateUnitQueue = new Dictionary<GameObject, Unit>();

		float fillTimeDelay = 0.3f;

		GameObject heroAttackVisual = null;
		GameObject cachedSummonBeam = null;
		/// <summary>
		/// Only the most recent effect of each kind is kept, because each call overwrites these
		/// fields.
		/// </summary>
		GameObject cachedSpellcastEffect = null;

		public void Init( Unit unit )
		{
			this.unit = unit;
			// Subscribes once per call; OnDestroy removes one subscription.
			OnUnitSpawnAnimated += ActivateSpawnedUnit;
		}
		
		public void PlayUnitCard( Unit createdUnit, Vector3 position, double timeStamp )
		{
			if( unit == null || !unit.isReadyToPlay )
			{
				return;
			}

			// Backwards compatibility: if timeStamp is -1 (means we're not using it), and this is a test battle,
			// use the artificial latency value to correspond to what "real use" would be like.
			if( timeStamp == -1 && unit.logic is TestBattleLogic )
			{
				timeStamp = ((TestBattleLogic)unit.logic).latencySimulationValue;
			}

			// Already casting means the animation is not restarted, so cards played quickly in a
			// row share one cast.
			if( unit.CurrentState != Unit.State.CastCard )
			{
				unit.SetState( Unit.State.CastCard, true );
				unit.SetDirection( GetDirectionToCastingPosition( position ), true );
				unit.animationHandler.RequestAnimationRestartSyncTrigger(timeStamp, "CastCard", unit.logic is TestBattleLogic);
			}

			if( createdUnit != null )
			{
				// when is the attack signal coming?
				float deltaTime = 0;

				// A timeStamp of -1 leaves the delay at zero.
				if (timeStamp >= 0)
				{
					deltaTime = (float)NetworkTime.GetTimePassedSince(timeStamp);
				}

				//  timedelta from now, and correct it if command came with delay
				float timeToUnitAttackFrame = Time.fixedTime + unit.animationHandler.GetTimeForTrigger( "CastCard", "Cast_Card_Phone_Front" ) - deltaTime;
				
				spawnedUnitQueue.Enqueue( new Pair<float, Unit>( timeToUnitAttackFrame, createdUnit ) );
			}
		}

		public void PlaySpellCard( string spellName )
		{
			if( unit == null || !unit.isReadyToPlay ) { return; }

			// A spell played while already in CastSpell is neither queued nor cast.
			if( unit.CurrentState != Unit.State.CastSpell )
			{
				unit.SetState( Unit.State.CastSpell, false );
				unit.animationHandler.RequestAnimationRestart(false);
		
				float timeToSpellEffectTrigger = Time.fixedTime + unit.animationHandler.GetTimeForTrigger( "CastSpell", string.Empty );
				spawnedSpellQueue.Enqueue( new Pair<float, string>( timeToSpellEffectTrigger, spellName ) );
			}
		}

		public void OnDestroy()
		{
			OnUnitSpawnAnimated -= ActivateSpawnedUnit;
			// Units still waiting in the queue would never be activated, so they are killed and
			// destroyed here.
			foreach( Pair<float, Unit> entry in spawnedUnitQueue )
			{
				entry.second.handler.HandleDeath();
				entry.second.handler.HandleDestroy();
				Destroy( entry.second.gameObject );
			}

			// Pooled effects can only be returned while the battle field still exists.
			if( BattleField.Instance != null )
			{
				if( heroAttackVisual != null )
				{
					BattleField.Instance.prefabPool.Reclaim( heroAttackVisual );
				}

				if( cachedSummonBeam != null )
				{
					BattleField.Instance.prefabPool.Reclaim( cachedSummonBeam) ;
				}

				if( cachedSpellcastEffect != null )
				{
					BattleField.Instance.prefabPool.Reclaim( cachedSpellcastEffect );
				}
			}
		}
		
		public void Update()
		{
			int index = 0;
			int itemId = -1;
			// index counts consecutive due units from the same card config in this frame. Three
			// due units from one card get 0, 1 and 2, and only index 0 plays the spawn sound and
			// summon beam.
			while( spawnedUnitQueue.Count > 0 && spawnedUnitQueue.Peek().first <= Time.fixedTime )
			{
				Pair<float, Unit> entry = spawnedUnitQueue.Dequeue();
				if (itemId != entry.second.card.config.Id)
				{
					index = 0;
					itemId = entry.second.card.config.Id;
				}
				PlayAnimation( entry.second, index );
				index++;
			}
			
			while( spawnedSpellQueue.Count > 0 && spawnedSpellQueue.Peek().first <= Time.fixedTime )
			{
				Pair<float, string> entry = spawnedSpellQueue.Dequeue();
				
				DragonFireSound.PostEvent( "Play" + entry.second.CombineToOneWord() + "Trigger", unit.gameObject );

				DoSpellcastVisual();
			}
		}

		private void PlayAnimation( Unit u, int index )
		{
			StartCoroutine( Animate( u, index ) );
		}

		IEnumerator Animate( Unit unit, int index )
		{
			yield return null; // Prevent crash when destroyed immediately

			// INGAME ANIMATE
			GameObject placeholder = BattleField.Instance.prefabPool.Spawn("PlaceholderCharacter", unit.visualRoot.transform.position, unit.transform.rotation );

			// Still animate even if the VFX is disabled, so the sequence of events is predictable.
			// If VFX is disabled (for performance) the actual performance hit comes from 
			// certain use of objects that cause brief stalls on the first time use.
			if( !CheatSceneHandler.IsVFXDisabled() || placeholder != null )
			{
				// index picks which in-game asset of the card this unit is shown with.
				string assetId = unit.card.config.GetIngameAsset( index );

				if( index == 0 )
				{
					DragonFireSound.PostEvent("Play_SpawnFX", placeholder);

					// Compensate for height above ground
					Vector3 summonVisualHeightAdjustment = new Vector3( 0.0f, unit.sourceHeight / 2f, 0.0f );
					DoSummonVisual( unit.visualRoot.transform.position + summonVisualHeightAdjustment );
				}

				CharacterSprite cachedCharacterSprite = placeholder.GetComponent<CharacterSprite>();

				cachedCharacterSprite.PrepareForSpawning( assetId, unit.shadow.transform.localScale.x, unit.visualRoot.transform.position.y, unit.team, 256 );

				cachedCharacterSprite.Animate( fillTimeDelay );
				// The unit stays here until OnUnitSpawnAnimated is raised with this placeholder.
				activateUnitQueue.Add( placeholder, unit );
			}
		}

		void ActivateSpawnedUnit( GameObject placeholder )
		{
			Unit spawnedUnit = null;
			// Placeholders that another hero spawned are ignored.
			if(!activateUnitQueue.TryGetValue(placeholder, out spawnedUnit))
			{
				return;
			}

			activateUnitQueue.Remove( placeholder );

			// Return to Standing state when all cards has been activated.
			if( spawnedUnitQueue.Count == 0 )
			{
				unit.SetState( Unit.State.Standing, true );
			}

			BattleField.Instance.prefabPool.Reclaim( placeholder );
			spawnedUnit.Activate( true );
		}

		public Direction GetDirectionToCastingPosition(Vector3 pos)
		{
			if( this.unit == null ) { return Direction.Down; }

			Vector3 deltaPos = pos - this.unit.visualRoot.transform.position;
			return this.unit.GetDirectionFromDelta(deltaPos);
		}

		public bool DoAttack()
		{
			bool hit = false;
			// Only the first attack since entering the attack state has any effect; later calls
			// return false.
			if( this.unit.handler.attacksSinceEnteredAttackState == 0 )
			{
				this.unit.handler.attacksSinceEnteredAttackState++;
				if( this.unit.heroHandler != null )
				{
					int damage = this.unit.GetCurrentDamage();

					// With no target, no damage is dealt, but the attack time and hit sound below
					// are still set.
					if( this.unit.target.unit != null )
					{
						this.unit.SetPropertyValue( Unit.Property.AttackCounter, this.unit.GetPropertyValue< int >( Unit.Property.AttackCounter ) + 1 );

						// Knockback points from this hero toward the target, normalized to unit
						// length.
						Vector3 direction = this.unit.target.unit.transform.position - this.transform.position;
						direction.Normalize();

						this.unit.target.unit.handler.HandleDamageKickback( this.unit.id, damage, direction, this.unit.GetProperty<RevertablePropertyRandomFloat>( Unit.Property.KnockbackImpulse ).value.value, false );

						Unit.OnUnitAttackedCallbacks( this.unit, this.unit.target.unit, damage );

						hit = true;
					}
				}

				this.unit.handler.lastAttackTime = this.unit.gameTime;
				DragonFireSound.PostEvent( unit.CharacterConfig.soundInfo.attackHits, gameObject);
			}

			// True only when damage was applied to a target.
			return hit;
		}

		public void DoAttackVisual(Vector3 targetPos)
		{
			heroAttackVisual = PrepareEffect("HeroAttackOnceFX");

			if (!CheatSceneHandler.IsVFXDisabled() || heroAttackVisual != null)
			{
				// Starts at the hero's visual root, offset by the "Projectile" bone's world
				// position when the skeleton has that bone.
				Vector3 startPos = unit.visualRoot.transform.position;
				Spine.Bone bone = unit.animationHandler.skeletonAnimation.skeleton.FindBone("Projectile");
				if (bone != null)
				{
					startPos.x += bone.worldX;
					startPos.y += bone.worldY;
				}
				heroAttackVisual.transform.position = startPos;
				heroAttackVisual.GetComponent<ZapBeam>().Zap(targetPos);
			}
		}

		public void DoSummonVisual(Vector3 targetPos)
		{
			cachedSummonBeam = PrepareEffect("HeroSummonBeamOnceFX");

			if (!CheatSceneHandler.IsVFXDisabled() || cachedSummonBeam != null)
			{
				Vector3 startPos = unit.visualRoot.transform.position;
				Spine.Bone bone = unit.animationHandler.skeletonAnimation.skeleton.FindBone("Projectile");
				if (bone != null)
				{
					startPos.x += bone.worldX;
					startPos.y += bone.worldY;
				}
				cachedSummonBeam.transform.position = startPos;
				cachedSummonBeam.GetComponent<ParticleBeamVFX>().DoSummonBeamVisual(targetPos);
			}
		}

		public void DoSpellcastVisual()
		{
			cachedSpellcastEffect = PrepareEffect("GenericSpellsOncePowerFX");

			if (!CheatSceneHandler.IsVFXDisabled() || cachedSpellcastEffect != null)
			{
				AttachToBone spellEffect = cachedSpellcastEffect.GetOrAddComponent<AttachToBone>();
				spellEffect.AttachToUnitBone(unit, "Projectile");
			}
		}

		private GameObject PrepareEffect(string effectName)
		{
			// Returns null when the pool yields nothing. Otherwise the effect is parented to this
			// hero at its local origin.
			GameObject visual = BattleField.Instance.prefabPool.Spawn(effectName);

			if (visual != null)
			{
				visual.transform.SetParent(transform);
				visual.transform.localPosition = Vector3.zero;
			}

			return visual;
		}
	}
}
