/*
 * Drives a Spine skeleton from the state and direction that an IAnimatedObject on the same
 * GameObject reports. Each UpdateAnimation call compares these with the last values it applied.
 * When they differ, or a restart was asked for, it picks a clip from a state-by-direction name
 * table and falls back across directions and states when the skeleton lacks a name. Spine start,
 * end, complete and event callbacks go back to the animated object, and an end callback that
 * changes its state forces a new clip on the next update. Playback speed can be raised so that a
 * named event lands on a network-synchronized time.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Spine;

namespace PrivoTro.DragonFire
{
	public class CharacterAnimationHandler : MonoBehaviour
	{
		public struct AnimationKeys
		{
			public const string PLAY_SOUND = "PlaySound";
			public const string ATTACK = "Attack";
			public const string SUPERPOWER = "SuperPower";
			public const string SPAWNPOWER = "SpawnPower";
			public const string DEATHPOWER = "DeathPower";
			public const string LAND = "Land";
			public const string CAST_CARD = "CastCard";
			public const string CAST_SPELL = "CastSpell";
			public const string JUMP = "Jump";
			public const string BOSS_ZOOM = "BossZoom";
			public const string BOSS_NAME = "BossName";
			public const string DEATHFALLING = "DeathFalling";
		}

		public SkeletonAnimation skeletonAnimation;
		/// <summary>
		/// Used as the local scale to mirror the skeleton on X when a left-facing unit has to use a
		/// right-facing clip.
		/// </summary>
		private static readonly Vector3 flipScale = new Vector3(-1f, 1f, 1f);

		public delegate void AnimationChanged(IAnimatedObject unit, string oldAnimation, string newAnimation);
		/// <summary>
		/// Static, so subscribers hear from every handler instance. It is raised before the
		/// missing-clip check, so the new name passed may still be replaced afterwards.
		/// </summary>
		public static event AnimationChanged OnAnimationChanged;

		/// <summary>
		/// Holds the last state and direction that UpdateAnimation applied; a mismatch with the
		/// object's current values starts a new clip.
		/// </summary>
		[SerializeField]
		private Unit.State animationState;
		[SerializeField]
		private Direction animationDirection;
		//WARNING: If Direction enum is changed to include values left/right this needs to be modified accordingly.
		private static Dictionary<int, Dictionary<int, string[]>> defaultAnimations = new Dictionary<int, Dictionary<int, string[]>>()
		{
			{//Standing
				0, new Dictionary<int, string[]>()
				{
					{0, new string[] {"Idle_Up", "Idle_Side", "Idle"}},
					{1, new string[] {"Idle_Down", "Idle_Side", "Idle"}},
					{2, new string[] {"Idle_Side_Left"}},
					{3, new string[] {"Idle_Side", "Idle"}}
				}
			},
			{//Walking
				1, new Dictionary<int, string[]>()
				{
					{0, new string[] {"Walk_Up"}},
					{1, new string[] {"Walk_Down"}},
					{2, new string[] {"Walk_Side_Left"}},
					{3, new string[] {"Walk_Side"}}
				}
			},
			{//Hurt
				2, new Dictionary<int, string[]>()
				{
					{0, new string[] {"GotHit_Up", "GotHit"}},
					{1, new string[] {"GotHit_Down", "GotHit"}},
					{2, new string[] {"GotHit_Side_Left", "GotHit"}},
					{3, new string[] {"GotHit_Side", "GotHit"}}
				}
			},
			{//Attacking
				3, new Dictionary<int, string[]>()
				{
					{0, new string[] {"Attack_Up", "Attack_Side", "Attack"}},
					{1, new string[] {"Attack_Down", "Attack_Side", "Attack"}},
					{2, new string[] {"Attack_Side_Left"}},
					{3, new string[] {"Attack_Side", "Attack"}}
				}
			},
			{//AttackWhileHurt
				4, new Dictionary<int, string[]>()
				{
					{0, new string[] {"AttackGotHit_Up", "AttackGotHit_Up_Throw", "Attack_Up"}},
					{1, new string[] {"AttackGotHit_Down","AttackGotHit_Down_Throw", "Attack_Down"}},
					{2, new string[] {"AttackGotHit_Side_Left", "AttackGotHit_Side_Left_Throw", "Attack_Side_Left"}},
					{3, new string[] {"AttackGotHit_Side", "AttackGotHit_Side_Throw", "Attack_Side"}}
				}
			},
			{//Dying
				5, new Dictionary<int, string[]>()
				{
					{0, new string[] {"Death", "Death_1", "Death_2"}},
					{1, new string[] {"Death", "Death_1", "Death_2"}},
					{2, new string[] {"Death_Left", "Death_2_Left"}},
					{3, new string[] {"Death", "Death_1", "Death_2"}}
				}
			},
			{//Superpower
				6, new Dictionary<int, string[]>()
				{
					{0, new string[] {"SuperPower"}},
					{1, new string[] {"SuperPower"}},
					{2, new string[] {"SuperPower_Left"}},
					{3, new string[] {"SuperPower"}}
				}
			},
			{//Spawning (Entering level)
				7, new Dictionary<int, string[]>()
				{
					{0, new string[] {"Spawn", "Idle_Side", "Idle"}},
					{1, new string[] {"Spawn", "Idle_Side", "Idle"}},
					{2, new string[] {"Spawn_Left"}},
					{3, new string[] {"Spawn", "Idle_Side", "Idle"}}
				}
			},
			{//CastingSpell
				12, new Dictionary<int, string[]>() //This should be called CastingSpellPhone but compatibility
				{
					{0, new string[] {"Cast_Spell_Phone"}},
					{1, new string[] {"Cast_Spell_Phone"}},
					{2, new string[] {"Cast_Spell_Phone"}},
					{3, new string[] {"Cast_Spell_Phone"}}
				}
			},
			{//CastingCard
				11, new Dictionary<int, string[]>() //This should be called CastingCardPhone but compatibility
				{
					{0, new string[] {"Cast_Card_Phone_Up"}},
					{1, new string[] {"Cast_Card_Phone_Front"}},
					{2, new string[] {"Cast_Card_Phone_Side_Left"}},
					{3, new string[] {"Cast_Card_Phone_Side"}}
				}
			},
			{//StandingStill
				13, new Dictionary<int, string[]>() //Same as standing
				{
					{0, new string[] {"Idle_Up", "Idle_Side", "Idle"}},
					{1, new string[] {"Idle_Down", "Idle_Side", "Idle"}},
					{2, new string[] {"Idle_Side_Left"}},
					{3, new string[] {"Idle_Side", "Idle"}}
				}
			},
			{//Victory
				14, new Dictionary<int, string[]>()
				{
					{0, new string[] {"Victory"}},
					{1, new string[] {"Victory"}},
					{2, new string[] {"Victory"}},
					{3, new string[] {"Victory"}}
				}
			}
		};
		/// <summary>
		/// The table maps a state value to a direction index (0 to 3) to candidate clip names in
		/// priority order. The constructor makes states 15 and 10 share state 0's inner dictionary,
		/// and states 8 and 9 share state 1's, as the same objects. The table then has keys 0
		/// through 15, so the fallback's wrap to Count-1 lands on an existing key.
		/// </summary>
		static CharacterAnimationHandler()
		{
			defaultAnimations.Add(15, defaultAnimations[0]);
			defaultAnimations.Add(8, defaultAnimations[1]);
			defaultAnimations.Add(9, defaultAnimations[1]);
			defaultAnimations.Add(10, defaultAnimations[0]);
		}

		private Dictionary<int, Dictionary<int, string[]>> animations
		{
			get
			{
				return overriddenAnimations == null ? defaultAnimations : overriddenAnimations;
			}
		}
		private Dictionary<int, Dictionary<int, string[]>> overriddenAnimations;
		/// <summary>
		/// Speed factor set by RequestAnimationRestartSyncTrigger. It returns to 1 when the sync
		/// event fires or when a clip change happens without a request, and it is multiplied into
		/// timeScale on every update.
		/// </summary>
		private float animationMultiplier = 1f;
		public float animationMultiplierOverride = 1f;
		private string animationSyncTrigger = string.Empty;

		private IAnimatedObject _animatedObject;
		private IAnimatedObject animatedObject 
		{
			get
			{
				if(_animatedObject == null)
				{
					_animatedObject = GetComponent<IAnimatedObject>();
				}
				return _animatedObject;
			}
		}
		
		private HeroGearHandler _gearHandler;
		private HeroGearHandler gearHandler
		{
			get
			{
				if(_gearHandler == null)
				{
					_gearHandler = GetComponent<HeroGearHandler>();
				}
				return _gearHandler;
			}
		}
	
		private bool forceAnimationStart; //Set to true when unit state is changed as a result of animation end function
		/// <summary>
		/// Both are read by the next UpdateAnimation, which clears restartAnimRequested after
		/// switching clips; keepTimeAtRestart lets a restart of the same clip resume at its current
		/// time.
		/// </summary>
		private bool keepTimeAtRestart;
		private bool restartAnimRequested;

		private ProjectionSingleZDiv projectionSingleZDiv;
		private int _colotHitPropId = -1;
		private int _unitAlphaPropId = -1;
		public int ColotHitPropId
		{
			get
			{
				if(_colotHitPropId < 0)
				{
					_colotHitPropId = Shader.PropertyToID("_ColorHit");
				}
				return _colotHitPropId;
			}
		}
		public int UnitAlphaPropId
		{
			get
			{
				if(_unitAlphaPropId < 0)
				{
					_unitAlphaPropId = Shader.PropertyToID("_UnitAlpha");
				}
				return _unitAlphaPropId;
			}
		}
		public float CurrentAnimationTime
		{
			get
			{
				var current = skeletonAnimation.state.GetCurrent(0);
				if (current != null)
				{
					return current.time;
				}
				return 0;
			}
			set
			{
				var current = skeletonAnimation.state.GetCurrent(0);
				if (current != null)
				{
					current.time = value;
				}
			}
		}

		private CardConfig _cardConfig;
		/// <summary>
		/// A null card is not cached, so the lookup repeats on each access until a card exists.
		/// </summary>
		private CardConfig cardConfig
		{
			get
			{
				if(_cardConfig == null)
				{
					var c = animatedObject.GetCard();
					_cardConfig = c == null ? null : c.config;
				}
				return _cardConfig;
			}
		}

		/// <summary>
		/// Only sets flags; the restart itself happens in the next UpdateAnimation.
		/// </summary>
		public void RequestAnimationRestart(bool keepTime = false)
		{
			restartAnimRequested = true;
			keepTimeAtRestart = keepTime;
		}
		/// <summary>
		/// Speeds up the restarted clip so the syncTrigger event arrives when it would have without
		/// the delay. passed is the delay, given directly when simulationDelay is set and otherwise
		/// measured from the network timestamp. Example: total 1.0 s and passed 0.25 s give
		/// 1.0/0.75 ≈ 1.33; when passed is at least total, the divisor clamps to 0.001 and gives
		/// 1000. A negative timeStamp or empty trigger still requests a restart at normal speed.
		/// </summary>
		public void RequestAnimationRestartSyncTrigger(double timeStamp, string syncTrigger, bool simulationDelay)
		{
			animationMultiplier = 1f;
			animationSyncTrigger = string.Empty;

			if(timeStamp >= 0 && syncTrigger != string.Empty)
			{
				var total = GetRemainingDurationForAnimationUntilTrigger(animatedObject.GetState(), syncTrigger);
				var passed = 0f;
				if(simulationDelay)
				{
					passed = (float)timeStamp;
				}
				else
				{
					passed = (float)NetworkTime.GetTimePassedSince(timeStamp);
				}
				animationMultiplier = total > 0f ? total/ Mathf.Max(0.001f,(total-passed)) : 1f;
				animationSyncTrigger = syncTrigger;
			}

			restartAnimRequested = true;
		}

		void Start()
		{
			// The material property block on this component feeds SetUnitHitColor and
			// SetUnitAlpha; until Start runs, those calls do nothing.
			projectionSingleZDiv = skeletonAnimation.gameObject.GetOrAddComponent<ProjectionSingleZDiv>();
		}
		
		public void Setup()
		{
			forceAnimationStart = false;
			SetLinearAnimationCurve(false);
			SetSkinColor();
		}
		/// <summary>
		/// The first override copies the outer table, so the inner dictionaries stay shared with
		/// the defaults and only the replaced slots differ. States 8, 9 and 10 are re-pointed after
		/// each call so they follow a replacement of state 1 or 0. No restart is requested.
		/// </summary>
		public void SetOverrideAnimation(Unit.State state, Dictionary<int, string[]> dict)
		{
			if(overriddenAnimations == null)
			{
				overriddenAnimations = new Dictionary<int, Dictionary<int, string[]>>(defaultAnimations);
			}
			overriddenAnimations[(int)((byte)state)] = dict;
			overriddenAnimations[8] = overriddenAnimations[1];
			overriddenAnimations[9] = overriddenAnimations[1];
			overriddenAnimations[10] = overriddenAnimations[0];
		}
		public void ResetOverriddenAnimations()
		{
			overriddenAnimations = null;
			RequestAnimationRestart();
		}
		/// <summary>
		/// Restores one slot without re-pointing the aliased states or requesting a restart.
		/// </summary>
		public void ResetOverriddenAnimations(Unit.State state)
		{
			if(overriddenAnimations != null)
			{
				overriddenAnimations[(int)((byte)state)] = defaultAnimations[(int)((byte)state)];
			}
		}

		/// <summary>
		/// A "PlaySound" event posts its string payload. Any event name containing "Sound",
		/// "PlaySound" included, is also posted with "Sound" replaced by "Play" plus the sound bank
		/// name when a card config exists. Reaching the sync trigger restores normal speed before
		/// the event is forwarded.
		/// </summary>
		private void HandleEvent (Spine.AnimationState state, int trackIndex, Spine.Event e)
		{
			if (e.Data.name == "PlaySound")
			{
				string eventName = e.Data.String;
				Debug.Log("Play sound: " + eventName);
				eventName.PostEvent(gameObject);
			}
			if(e.Data.name.Contains("Sound") && cardConfig != null)
			{
				e.Data.name.Replace("Sound", "Play"+cardConfig.CharacterConfig.soundBankName).PostEvent(gameObject);
			}
			if(e.Data.Name == animationSyncTrigger)
			{
				animationMultiplier = 1f;
				animationSyncTrigger = string.Empty;
			}
			animatedObject.OnAnimationTrigger(state.GetCurrent(trackIndex).Animation.Name, e.Data.Name, e.Data.String);
		}
		/// <summary>
		/// A restart is forced only when OnAnimationEnd changed the object's state, so the next
		/// UpdateAnimation picks the new state's clip.
		/// </summary>
		private void HandleEnd (Spine.AnimationState state, int trackIndex)
		{
			//This happens only synchronously in the same frame we're setting restart animation flag true (OK)
			var stateBeforeEnd = animatedObject.GetState();
			animatedObject.OnAnimationEnd(state.GetCurrent(trackIndex).Animation.Name);
			var stateAfterEnd = animatedObject.GetState();
			if(stateBeforeEnd != stateAfterEnd)
			{
				forceAnimationStart = true;
			}
		}
		private void HandleStart (Spine.AnimationState state, int trackIndex)
		{
			animatedObject.OnAnimationStart(state.GetCurrent(trackIndex).Animation.Name);
		}
		private void HandleComplete (Spine.AnimationState state, int trackIndex, int loopCount)
		{
			animatedObject.OnAnimationComplete(state.GetCurrent(trackIndex).Animation.Name);
		}

		public bool HasAnimation(string animName)
		{
			return skeletonAnimation.state != null && skeletonAnimation.state.Data.SkeletonData.FindAnimation(animName) != null;
		}

		public bool HasTrigger(string trigger)
		{
			return skeletonAnimation.state != null && skeletonAnimation.state.Data.SkeletonData.FindEvent(trigger.ToString()) != null;
		}

		/// <summary>
		/// The time scale is refreshed on every call; the clip is re-evaluated only on a requested
		/// or forced restart, or when the state or direction differs from the last applied.
		/// </summary>
		public void UpdateAnimation()
		{
			var direction = animatedObject.GetDirection();
			var calculatedDirection = direction;
			string animation = null;
			var time = -1f;
			var state = animatedObject.GetState();
			skeletonAnimation.timeScale = animatedObject.GetTimeScale()*animationMultiplier*animationMultiplierOverride;
			if(restartAnimRequested || forceAnimationStart || state != animationState || direction != animationDirection)
			{
				// A requested restart keeps any speed set by RequestAnimationRestartSyncTrigger;
				// any other re-evaluation returns to normal speed.
				if(!restartAnimRequested)
				{
					animationMultiplier = 1f;
				}
				// The fallback may set calculatedDirection to the direction whose clip it found; a
				// left-facing unit given a right-facing clip is mirrored.
				animation = animatedObject.GetAnimationOverride() ?? GetDefaultFallbackAnimation(ref calculatedDirection, state);
				var needsFlip = (direction == Direction.Left && calculatedDirection == Direction.Right);
				if((direction == Direction.Left && animation.Contains("BossEntrance")))
				{
					needsFlip = true;
				}
				time  = skeletonAnimation.state != null && skeletonAnimation.state.GetCurrent(0) != null ? CurrentAnimationTime : 0f;
				// Switches when the clip name differs, a restart was requested or the state
				// changed; a direction change that maps to the same clip only updates the flip.
				if((animation != null && animation != skeletonAnimation.AnimationName) || (restartAnimRequested || state != animationState))
					{
					var currentState = animatedObject.GetState();
					var animationLoop = IsLooping(currentState);
					// Playback time carries over when an Attack clip gives way to a GotHit clip,
					// or when a keepTime restart replays the same clip; otherwise the new clip
					// starts from its beginning.
					var restartIgnoreGotHit = skeletonAnimation.AnimationName != null && ((skeletonAnimation.AnimationName.Contains("Attack") && animation.Contains("GotHit")) || (restartAnimRequested && keepTimeAtRestart && skeletonAnimation.AnimationName == animation));
					if(OnAnimationChanged != null)
					{
						OnAnimationChanged(animatedObject, skeletonAnimation.AnimationName, animation);
					}
					// An override name the skeleton lacks falls back to the table clip for the
					// current state.
					if(!HasAnimation(animation))
					{
						Debug.LogError("Overriden animation '"+animation+"' not found in - falling to default" + animatedObject);
						animation = GetDefaultFallbackAnimation(ref calculatedDirection, animatedObject.GetState());
					}
					if(animation != null)
					{
						skeletonAnimation.loop = animationLoop;
						skeletonAnimation.AnimationName = animation;
						skeletonAnimation.Reset();

						skeletonAnimation.state.Start += HandleStart;
						skeletonAnimation.state.Complete += HandleComplete;
						skeletonAnimation.state.End += HandleEnd;
						skeletonAnimation.state.Event += HandleEvent;
						// animationState still holds the previous state here, so PlaySound
						// receives both ends of the transition.
						PlaySound(animationState, state);
					}
					else
					{
						Debug.LogError("I was really trying, but couldn't find animation you have requested for this character - " + name);
					}
					if(gearHandler != null)
					{
						gearHandler.UpdateGear();
						// Update(0) applies the new clip and the gear without advancing time.
						skeletonAnimation.Update(0);
					}
					if(time >= 0)
					{
						if(restartIgnoreGotHit && skeletonAnimation.state != null)
						{
							CurrentAnimationTime = time;
						}
					}
					restartAnimRequested = false;
				}
				Vector3 transformScale = needsFlip ? flipScale : Vector3.one;
				if (transformScale != skeletonAnimation.transform.localScale)
				{
					skeletonAnimation.transform.localScale = transformScale;
				}
				
				animationState = animatedObject.GetState();
				animationDirection = direction;

				SetTintColor();
				SetSkinColor();
				SetUnitHitColor();
			}
			// Cleared on every call, so a forced start lasts for one update.
			forceAnimationStart = false;
		}
		public void SetTintColor()
		{
			skeletonAnimation.skeleton.SetColor(animatedObject.GetTint());
		}
		/// <summary>
		/// Writes to shared materials whose names start with "Hero", so every renderer using them
		/// gets this skin color.
		/// </summary>
		public void SetSkinColor()
		{
			if(gearHandler == null) return;
			var mesh = skeletonAnimation.gameObject.GetComponent<MeshRenderer>();
			foreach(var m in mesh.sharedMaterials)
			{
				if(m.name.StartsWith("Hero"))
				{
					m.SetColor(GearCustomizer.ColorCProperty,gearHandler.GetSkinColor());
				}
			}
		}
		public void SetUnitHitColor()
		{
			if(projectionSingleZDiv != null && projectionSingleZDiv.materialBlock != null)
			{
				projectionSingleZDiv.materialBlock.SetColor(ColotHitPropId, animatedObject.GetHitColor());
			}
		}

		public void SetUnitAlpha()
		{
			if(projectionSingleZDiv != null && projectionSingleZDiv.materialBlock != null)
			{
				projectionSingleZDiv.materialBlock.SetFloat(UnitAlphaPropId, animatedObject.GetAlpha());
			}
		}

		/// <summary>
		/// Shows a state's clip at time zero right away, without updating animationState or
		/// animationDirection, attaching handlers or playing sounds. A name Spine rejects with
		/// ArgumentException is rethrown as a plain Exception.
		/// </summary>
		public void SetForceAnimation(Unit.State state, Direction animDirection, Direction characterDirection)
		{
			skeletonAnimation.Reset();
			var animation = GetDefaultFallbackAnimation(ref animDirection, state);
			var needsFlip = (characterDirection == Direction.Left && animDirection == Direction.Right);
			if(!HasAnimation(animation))
			{
				Debug.LogError("Animation '"+animation+"' not found in "+animatedObject);
			}
			try
			{
				skeletonAnimation.AnimationName = animation;
			} 
			catch(ArgumentException)
			{
				throw new Exception("Animation '"+animation+"' not found in "+animatedObject);
			}
			skeletonAnimation.Reset();
			CurrentAnimationTime = 0f;

			// The animant needs to be in the correct direction.
			Vector3 transformScale = needsFlip ? flipScale : Vector3.one;
			if (transformScale != skeletonAnimation.transform.localScale)
			{
				skeletonAnimation.transform.localScale = transformScale;
			}
		}

		/// <summary>
		/// Tries each candidate for the state and direction, then steps direction: even starts
		/// count up with 4 wrapping to 0, odd starts count down with 0 wrapping to 3. From 0 the
		/// order is 0,1,2,3; from 1 it is 1,3,2,1. After four failed directions it logs and moves
		/// to the next lower state, where below 0 wraps to Count-1, keeping the direction.
		/// animDirection ends at the returned clip's direction. If nothing matches, the last name
		/// tried is returned.
		/// </summary>
		private string GetDefaultFallbackAnimation(ref Direction animDirection, Unit.State state)
		{
			var animationExists = false;
			string animation = null;
			var currentAnimDirection = (int)animDirection;
			var currentAnimState = (int)((byte)state);
			var directionStep = currentAnimDirection%2 != 0 ? -1 : 1;
			//loop for each state possibility until we find some animation that corresponds to some available direction, loop ends when we're out of states
			for(int i=0;i < animations.Count; i++)
			{
				//allow multiple directions to fail
				for(int j = 0; j < 4; j++)
				{
					//if there're more than one animation with same direction, check all of them
					foreach(var a in animations[currentAnimState][(int)animDirection])
					{
						animation = a;
						animationExists = HasAnimation(animation);
						if(animationExists)
						{
							return animation;
						}
					}
					currentAnimDirection += directionStep;
					if(currentAnimDirection == 4)
					{
						currentAnimDirection = 0;
					}
					else if(currentAnimDirection <= 0)
					{
						currentAnimDirection = 3;
					}
					animDirection = (Direction)currentAnimDirection;
				}
				Debug.LogError("No animation in " + gameObject.name + "! " + (Unit.State)(byte)currentAnimState + "/" + animDirection + ") - Trying to fall back to other state");
				currentAnimState--;
				if(currentAnimState < 0)
				{
					currentAnimState = animations.Count-1;
				}
			}
			return animation;
		}

		/// <summary>
		/// With filtering, only clips named in the Standing or Walking rows are changed. Each curve
		/// timeline's segments between its FrameCount keys become linear or stepped.
		/// </summary>
		public void SetLinearAnimationCurve(bool linear, bool filterOnlyValidAnimations = true)
		{
			var stateFilter = new Unit.State[] {Unit.State.Standing, Unit.State.Walking};
			foreach(var a in skeletonAnimation.skeleton.data.animations)
			{
				if(filterOnlyValidAnimations && !StateHasAnimation(stateFilter, a))
				{
					continue;
				}
				foreach(var t in a.timelines)
				{
					if(t is CurveTimeline && !(t is ScaleTimeline)) //Scale timeline is not supported because there's no set method
					{
						var curveTimeLine = t as CurveTimeline;
						for(int i=0;i<curveTimeLine.FrameCount-1;i++)
						{
							if(linear)
							{
								curveTimeLine.SetLinear(i);
							}
							else
							{
								curveTimeLine.SetStepped(i);
							}
						}
					}
				}
			}
		}

		private bool StateHasAnimation(Unit.State[] stateFilter, Spine.Animation animation)
		{
			foreach(var s in stateFilter)
			{
				foreach(var a in animations[(int)((byte)s)].Values)
				{
					foreach(var af in a)
					{
						if(af == animation.Name)
						{
							return true;
						}
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Uses the last applied direction. If no candidate has a nonzero duration, it tries the
		/// Right row (when the direction is Left; otherwise the same row again), then the Down row.
		/// 0 means nothing was found.
		/// </summary>
		public float GetDurationForAnimation(Unit.State state)
		{
			string[] animation = animations[(int)((byte)state)][(int)(animationDirection)];
			
			float animationLength = 0;
			animationLength = FindDurationFromAnimations(animation);	

			if(animationLength == 0){ //if we can't find the animation anim, try direction right
				if(animationDirection == Direction.Left)
				{
					animation = animations[(int)((byte)state)][(int)(Direction.Right)];
				}					
				animationLength = FindDurationFromAnimations(animation);
			}

			if(animationLength == 0){ //Direction left has only one animation so we have to set direction to down if right animation doesn't exist (see hero card phone up animation) 							
				if(animationDirection != Direction.Down)
				{
					animation = animations[(int)((byte)state)][(int)(Direction.Down)];
				}		
				animationLength = FindDurationFromAnimations(animation);
			}

			if(animationLength == 0)
			{
				Debug.LogWarning("Could not find animation for state " + state + " for " + gameObject);
			}

			return animationLength;
		}

		/// <summary>
		/// With an empty animationName every clip is scanned and the last clip having the event
		/// wins. Within a clip the first matching event's time is used. An event at time 0 looks
		/// the same as not found.
		/// </summary>
		public float GetTimeForTrigger(string triggerKey, string animationName = "")
		{
			float triggerTime = 0;
			
			foreach(var a in skeletonAnimation.skeleton.data.animations)
			{
				if(animationName == string.Empty || animationName == a.Name)
				{
					foreach(var t in a.timelines)
					{
						if(t is EventTimeline)
						{
							var eventTimeLine = t as EventTimeline;
							var index = 0;
							foreach(var ev in eventTimeLine.Events)
							{
								if(ev.Data.name == triggerKey)
								{
									triggerTime = eventTimeLine.frames[index];
									break;
								}
								index++;
							}
							if(triggerTime != 0)
							{
								break;
							}
						}
					}
				}
			}
			return triggerTime;
		}

		/// <summary>
		/// Returns the duration of the last listed name the skeleton has: for Idle_Up, Idle_Side,
		/// Idle with Idle_Up and Idle present, it returns Idle's duration.
		/// </summary>
		private float FindDurationFromAnimations(string[] animations)
		{
			float animationLength = 0;
			Spine.Animation animation = null;
			for (int i = 0; i < animations.Length; ++i){
				animation = skeletonAnimation.skeleton.data.FindAnimation(animations[i]);
				if(animation != null)
				{
					animationLength = animation.duration;
				}
			}	
			return animationLength;
		}

		/// <summary>
		/// Subtracts the playback time only when the last applied state equals stateFilter, and
		/// never goes below 0. Example: a trigger at 0.6 s and a current time of 0.2 s give 0.4.
		/// </summary>
		public float GetRemainingDurationForAnimationUntilTrigger(Unit.State stateFilter, string triggerKey)
		{
			float deltaTime = 0;
			if(animationState == stateFilter)
			{
				deltaTime = CurrentAnimationTime;
			}
			float triggerTime = GetTimeForTrigger(triggerKey);
			
			float animationLength =  Mathf.Max(0,(triggerTime - deltaTime));
		
			return animationLength;
		}

		/// <summary>
		/// For the state already playing, the result is track 0's end time minus its current time;
		/// for any other state, it is the full duration.
		/// </summary>
		public float GetRemainingDurationForAnimation(Unit.State stateFilter)
		{
			float animationLength = 0;
			if(animationState != stateFilter)
			{
				animationLength = GetDurationForAnimation(stateFilter);
			}
			else
			{
				var current = skeletonAnimation.state.GetCurrent(0);
				animationLength = current.endTime - current.time;
			}
			return animationLength;
		}

		/// <summary>
		/// Replaces the object used for all queries and callbacks; a card config already cached is
		/// kept.
		/// </summary>
		public void OverrideAnimatedObject(IAnimatedObject obj)
		{	
			_animatedObject = obj;
		}

		/// <summary>
		/// States not listed also return false.
		/// </summary>
		bool IsLooping(Unit.State state)
		{
			switch(state)
			{
				case Unit.State.Standing:
				case Unit.State.Walking:
				case Unit.State.RunAway:
				case Unit.State.RunToNextStage:
				case Unit.State.StandingStill:
					return true;
				case Unit.State.Hurt:
				case Unit.State.Attacking:
				case Unit.State.AttackingWhileHurt:
				case Unit.State.Dying:
				case Unit.State.Superpower:
				case Unit.State.EnteringLevel:
				case Unit.State.CastCard:
				case Unit.State.CastSpell:
				case Unit.State.Spawning:
					return false;
			}
			return false;
		}

		/// <summary>
		/// Leaving Attacking or AttackingWhileHurt first plays the matching stop sound, ranged or
		/// melee by the config flag, then the new state's sound plays. Restarting Attacking plays
		/// both the stop and the start sound.
		/// </summary>
		public void PlaySound(Unit.State fromState, Unit.State toState)
		{
			if(cardConfig == null) return;
			if(fromState == Unit.State.Attacking || fromState == Unit.State.AttackingWhileHurt)
			{
				animatedObject.PlaySound(cardConfig.CharacterConfig.shouldPlayRangedSounds ? cardConfig.CharacterConfig.soundInfo.stopRangedAttack :  cardConfig.CharacterConfig.soundInfo.stopMeleeAttack);
			}
			switch(toState)
			{
				case Unit.State.Attacking: 
					animatedObject.PlaySound(cardConfig.CharacterConfig.shouldPlayRangedSounds ? cardConfig.CharacterConfig.soundInfo.rangedAttack : cardConfig.CharacterConfig.soundInfo.meleeAttack);
				break;
				case Unit.State.AttackingWhileHurt: 
					animatedObject.PlaySound(cardConfig.CharacterConfig.soundInfo.takeDamage);
				break;
				case Unit.State.Hurt: 
					animatedObject.PlaySound(cardConfig.CharacterConfig.soundInfo.takeDamage);
				break;
				case Unit.State.Dying:
					animatedObject.PlaySound(cardConfig.CharacterConfig.soundInfo.defeat);
				break;
				case Unit.State.Superpower:
					animatedObject.PlaySound(cardConfig.CharacterConfig.soundInfo.super);
				break;
			}
		}
	}
}
