/*
 * Holds a unit's serialized Spine animation summary and drives per-unit input, highlight effects
 * and NavMesh movement. AnimationData is built from a SkeletonAnimation: it maps each Spine
 * animation name to a state key, keeps one item per state with its duration, loop flag and event
 * triggers, then IsValid checks every animation of that state against that item. UnitGestures
 * turns pointer down and up on a unit into click or long-press callbacks, and UnitHighlightManager
 * attaches effect prefabs on PowerVisualizer events. UnitPathfinding picks area masks per unit
 * type and returns a per-frame steering point from NavMesh queries.
 */
using System;
using System.Linq;
using System.Collections.Generic;

using UnityEngine;

namespace PrivoTro.DragonFire
{
	public class UnitData : MonoBehaviour
	{
		public GameObject shadow;
		public GameObject body;
		public GameObject visualRoot;

		public UnitSerializableData data;

		/// <summary>
		/// Scans every item's triggers for a name equal to triggerKey and stops at the first match;
		/// returns false when data.animations, its item array or every trigger list is null or
		/// empty.
		/// </summary>
		public bool ContainsAnimationWithTrigger(string triggerKey) 
		{ 
			bool result = false;
			if (data.animations != null && data.animations.animationItems != null) 
			{
				foreach (AnimationDataItem item in data.animations.animationItems) 
				{
					if (item.triggers != null) 
					{
						foreach (Trigger trigger in item.triggers)
						{
							if (trigger.name == triggerKey) 
							{
								result = true;;
								break;
							}
						}
					}
					
					// The inner break only leaves the trigger loop, so this second check ends the
					// item loop as well.
					if (result) {
						break;
					}
				}
			}
			
			return result;
		}
	}

	[Serializable]
	public class UnitSerializableData {

		public float sourceHeight;
		public float sourceRadius;

		public float bodyPositionX;	//This is just to read the original position of the body inside the prefab, not for setting.
		public float bodyPositionY;

		public AnimationData animations;
	}

	[Serializable]
	public class AnimationData
	{

		/// <summary>
		/// Replaced on every IsValid call with one message per mismatch found in that run.
		/// </summary>
		public string[] invalidErrors;

		public AnimationDataItem[] animationItems;

		/// <summary>
		/// Maps each state key to the Spine animation names that play it; a name found in no list
		/// is skipped by the constructor and by IsValid.
		/// </summary>
		static Dictionary<string, string[]> stateMappings = new Dictionary<string, string[]>() {
			{ "Standing", new string[]{"Idle_Down", "Idle_Side", "Idle_Side_Left", "Idle_Up"} },
			{ "Walking", new string[]{"Walk_Down", "Walk_Side", "Walk_Side_Left", "Walk_Up"} },
			{ "Flying", new string[]{"GotHit_Down", "GotHit_Side", "GotHit_Side_Left", "GotHit_Up"} },
			{ "Attacking", new string[]{"Attack_Down", "Attack_Side", "Attack_Side_Left", "Attack_Up", "AttackGotHit_Down", "AttackGotHit_Side", "AttackGotHit_Side_Left", "AttackGotHit_Up"} },
			{ "Dying", new string[]{"Death", "Death_Left", "Death_2", "Death_2_Left"} },
			{ "Superpower", new string[]{"SuperPower"} },
			{ "EnteringLevel", new string[]{"Spawn"} },

		};

		/// <summary>
		/// The constructor indexes this with every key it finds in stateMappings, so both
		/// dictionaries must hold the same keys.
		/// </summary>
		static Dictionary<string, bool> shouldLoop = new Dictionary<string, bool>() {
			{ "Standing", true },
			{ "Walking", true },
			{ "Flying", false },
			{ "Attacking", false },
			{ "Dying", false },
			{ "Superpower", false },
			{ "EnteringLevel", false }
		};

		/// <summary>
		/// Only the first Spine animation met for each state becomes an item, so its duration and
		/// triggers are the reference that IsValid checks the other animations of that state
		/// against.
		/// </summary>
		public AnimationData(SkeletonAnimation animInstance) 
		{
			List<AnimationDataItem> animationItemsList = new List<AnimationDataItem>();

			foreach (Spine.Animation animation in animInstance.Skeleton.Data.animations) 
			{
				string stateKey = GetStateKeyForAnimation(animation);
				if (stateKey == null) {
					Debug.LogWarning("Found animation " + animation.name + ". Not recognized by current naming convention. Skipping.");
					continue;
				}

				bool alreadyHasItem = ListContainsItemForState(animationItemsList, stateKey);
				if (alreadyHasItem) {
					continue;
				}

				AnimationDataItem item = new AnimationDataItem();

				item.name = stateKey;
				item.duration = animation.duration;
				item.loop = shouldLoop[stateKey];
				// Events are counted in a first pass so the trigger array can be sized exactly
				// before the second pass fills it.
				int timelinesCount = 0;
				foreach (Spine.Timeline timeline in animation.timelines)
				{
					if (timeline is Spine.EventTimeline) 
					{
						timelinesCount += (timeline as Spine.EventTimeline).Events.Length;
					}
				}
				item.triggers = new Trigger[timelinesCount];

				int triggersIndex = 0;
				foreach (Spine.Timeline timeline in animation.timelines) 
				{
					if (timeline is Spine.EventTimeline) 
					{	
						Spine.EventTimeline eventTimeline = timeline as Spine.EventTimeline;
						int eventTimelineIndex = 0;
						foreach (Spine.Event eventInsted in eventTimeline.Events) 
						{
							item.triggers[triggersIndex] = new Trigger();
							item.triggers[triggersIndex].name = eventInsted.Data.Name;
							// Events and frames are read at the same index, pairing each event
							// with its time on the timeline.
							item.triggers[triggersIndex].time = eventTimeline.frames[eventTimelineIndex];
							triggersIndex ++;
							
							eventTimelineIndex ++;
						}
							
					}
				}

				animationItemsList.Add(item);
			}



			animationItems = animationItemsList.ToArray();

			// Validation runs after animationItems is set because IsValid looks up each state's
			// reference item there; a failure only logs and keeps the data.
			if (!IsValid(animInstance)) 
			{
				Debug.LogError("The animation contains invalid data.");
			}
		}
		
		/// <summary>
		/// True when any item already carries stateKey as its name; the constructor uses it to keep
		/// one item per state.
		/// </summary>
		private static bool ListContainsItemForState(IEnumerable<AnimationDataItem> animationItemsList, string stateKey) 
		{
			bool hasItem = false;
			foreach (AnimationDataItem item in animationItemsList) {
				if (item.name == stateKey) {
					hasItem = true;
				}
			}

			return hasItem;
		}

		/// <summary>
		/// Returns the key of the mapping whose name list holds the animation's exact name, or null
		/// when none does.
		/// </summary>
		string GetStateKeyForAnimation(Spine.Animation animation) 
		{
			string stateKey = null;
			foreach (KeyValuePair<string, string[]> mapping in stateMappings) 
			{
				foreach (string animationName in mapping.Value) {
					if (animationName == animation.name) {
						stateKey = mapping.Key;
						break;
					}
				}

				if (stateKey != null) {
					break;
				}
			}

			return stateKey;
		}

		/// <summary>
		/// Compares each mapped animation, the reference one included, with its state's item:
		/// durations must be equal and each event must match an item trigger by name and time.
		/// </summary>
		public bool IsValid(SkeletonAnimation animInstance) 
		{
			List<string> invalidErrorsList = new List<string>();

			bool isValid = true;

			/*
				Here we validate that all animations of the same state have same lenghts and events (triggers)
			*/

			foreach (Spine.Animation animation in animInstance.skeleton.Data.animations) 
			{
				string stateKey = GetStateKeyForAnimation(animation);
				AnimationDataItem animationItem = new AnimationDataItem();
				if (stateKey != null)
				{
					foreach (AnimationDataItem item in animationItems) 
					{
						if (item.name == stateKey) 
						{
							animationItem = item;
						}
					}
				} 
				else 
				{
					continue;
				}


				if (animationItem.duration != animation.duration) 
				{
					isValid = false;
					string errorstr = "Animation " + animation.name + " for state: " + stateKey + " must have same duration as other animation " + animationItem.name + " of same state";
					invalidErrorsList.Add(errorstr);
					Debug.LogError(errorstr);
				}


				{
					// triggersSumation starts as the sum of the item's trigger indices 0 to n-1;
					// each matched event subtracts the index it matched and each miss adds one,
					// since a miss returns -1. With three item triggers the start is 2+1=3, and
					// events matching indices 0, 1 and 2 bring it back to 0.
					int triggersToRemove = animationItem.triggers.Length - 1;
					int triggersSumation = 0;
					while (triggersToRemove > 0) 
					{
						triggersSumation += triggersToRemove;
						triggersToRemove --;
					}

					foreach (Spine.Timeline timeline in animation.timelines) 
					{
						if (timeline is Spine.EventTimeline) 
						{
							Spine.EventTimeline eventTimeline = timeline as Spine.EventTimeline;

							int eventTimelineIndex = 0;
							foreach (Spine.Event eventInstance in eventTimeline.Events) {
								Trigger trigger = new Trigger();
								trigger.name = eventInstance.Data.name;
								trigger.time = eventTimeline.frames[eventTimelineIndex];
								eventTimelineIndex ++;

								int removeResult = TriggerArrayContains(animationItem.triggers, trigger);
								if (removeResult < 0) 
								{
									string errorstr = "Trigger " + trigger.name + " time " + trigger.time + " for state: " + stateKey + " does not match with other triggers. Animations of same state must have equal triggers with equal names and times";
									invalidErrorsList.Add(errorstr);
									Debug.LogError(errorstr);
									isValid = false;
								}

								triggersSumation -= removeResult;
							}
						}
					}

					// Reported once per animation whose matched indices don't bring the sum back
					// to 0.
					if (triggersSumation != 0) 
					{
						isValid = false;
						string errorstr = "Triggers for state: " + stateKey + " do not match. Animations of same state must have equal triggers with equal names and times";
						invalidErrorsList.Add(errorstr);
						
						Debug.LogError(errorstr);
					}
				}
			}

			invalidErrors = invalidErrorsList.ToArray();

			return isValid;
		}

		/// <summary>
		/// Returns the position of the first trigger with the same name and exactly the same float
		/// time, or -1 when there is none.
		/// </summary>
		int TriggerArrayContains(Trigger[] array, Trigger trigger) 
		{
			int status = 0;
			foreach (Trigger item in array) 
			{
				if (item.name == trigger.name && item.time == trigger.time) 
				{
					return status;
				}

				status ++;
			}

			return -1;
		}
	}

	
	//Creating a new type of Gesture
	public class UnitGestures : Gestures<Unit>
	{
		/// <summary>
		/// Listens for units about to be destroyed so a gesture running on one of them is ended
		/// first.
		/// </summary>
		public UnitGestures()
		{
			Unit.OnUnitBeforeDestroyCallbacks += UnitDestroyHandler;
		}

		~UnitGestures()
		{
			Unit.OnUnitBeforeDestroyCallbacks -= UnitDestroyHandler;
		}

		/// <summary>
		/// Cancelling while the selected unit still exists lets PointerUp stop the coroutine
		/// running on it.
		/// </summary>
		void UnitDestroyHandler(Unit unit)
		{
			if (unit == currentlySelectedItem) 
			{
				CancelInput();
			}
		}

		/// <summary>
		/// Raising canceledInput around PointerUp sends the release to the long-press end callbacks
		/// instead of a click; the flag is cleared right after.
		/// </summary>
		public override void CancelInput()
		{
			canceledInput = true;
			PointerUp(null);
			canceledInput = false;
		}

		/// <summary>
		/// Acts on currentlySelectedItem, not on data, so a release anywhere ends the gesture
		/// started on the selected unit; nothing happens when no gesture is active.
		/// </summary>
		public override void PointerUp(Unit data)
		{
			if(currentlySelectedItem != null)
			{
				if (!longPressing && currentlySelectedItem.CanClick() && !canceledInput)
				{
					ClickCallback(currentlySelectedItem);
				}
				else
				{
					LongPressEndCallbacks(currentlySelectedItem);
				}
				// The updater coroutine was started on the selected unit, so it has to be stopped
				// on that same unit.
				if (currentGestureUpdater != null)
				{
					currentlySelectedItem.StopCoroutine(currentGestureUpdater);
				}
				currentGestureUpdater = null;
				currentlySelectedItem = null;
				pointerDown = false;
				longPressTimer = 0;
			}
		}

		public override void PointerDown(Unit data)
		{
			if (pointerDown)
			{
				//Already tracking finger on another item; ignore this item.
				//Need this, because pointerDown can be called from many different things, depending on the InputType.
				return;
			}
			currentlySelectedItem = data;
			pointerDown = true;
			longPressTimer = 0;
			currentGestureUpdater = currentlySelectedItem.StartCoroutine(GesturesUpdater());
		}

		public override void PointerEnter(Unit data)
		{
		}


		/// <summary>
		/// longPressTimer grows by unscaled time, so long-press timing ignores Time.timeScale;
		/// LongPressStartCallbacks runs on every update while longPressing holds, not once.
		/// </summary>
		protected override void GesturesUpdate()
		{
			if (pointerDown)
			{
				longPressTimer += Time.unscaledDeltaTime;
				if(currentlySelectedItem != null && longPressing)
				{
					LongPressStartCallbacks(currentlySelectedItem);
				}
			}
		}
	}

	public class UnitHighlightManager : MonoBehaviour
	{
		public GameObject highlightPositive;
		public GameObject highlightNegative;
		public GameObject highlightNeutral;

		private Dictionary<int, GameObject> highlightInstances = new Dictionary<int, GameObject>();

		void OnEnable () 
		{
			PowerVisualizer.OnUnitHighlightCallbacks += Highlight;
			PowerVisualizer.OnUnitDisableHighlightCallbacks += DeHighlight;
		}

		void OnDisable () 
		{
			PowerVisualizer.OnUnitHighlightCallbacks -= Highlight;
			PowerVisualizer.OnUnitDisableHighlightCallbacks -= DeHighlight;
		}

		void Highlight (Unit unit, DragonFire.PowerSystem.Effect.Impact impact)
		{
			GameObject effectToUse = null;
			switch (impact)
			{
				case PowerSystem.Effect.Impact.Negative:
					effectToUse = highlightNegative;
					break;
				case PowerSystem.Effect.Impact.Neutral:
					effectToUse = highlightNeutral;
					break;
				case PowerSystem.Effect.Impact.Positive:
					effectToUse = highlightPositive;
					break;
			}

			
			// SetParent with worldPositionStays false keeps the prefab's local offset relative to
			// the unit, so the effect follows it.
			GameObject vfx = Instantiate(effectToUse);
			vfx.transform.SetParent(unit.transform, false);
			// Dictionary.Add throws when the id is already present, so a unit must be
			// dehighlighted before it is highlighted again.
			highlightInstances.Add(unit.id, vfx);

		}

		void DeHighlight (Unit unit)
		{
			// The indexer throws KeyNotFoundException for an id with no highlight, so DeHighlight
			// must follow a Highlight of the same unit.
			Destroy(highlightInstances[unit.id]);
			highlightInstances.Remove(unit.id);
		}
	}

	public class UnitPathfinding : MonoBehaviour
	{
		/// <summary>
		/// With the value 1 the modulo test in UpdatePath passes every frame; a larger value would
		/// recompute paths only every Nth frame.
		/// </summary>
		const int frameCounter = 1;

		/// <summary>
		/// Each value is one bit matching a NavMesh area mask, where area index i is bit 1 &lt;&lt;
		/// i; SetAreaCost relies on Walkable and Lava sitting at indices 0 and 3.
		/// </summary>
		public enum NavigationArea
		{
			Walkable = 1 << 0,
			NotWalkable = 1 << 1,
			Jump = 1 << 2,
			Lava = 1 << 3,
		}

		public Unit unit;

		[SerializeField, HideInInspector] int canWalkArea;

		[SerializeField, HideInInspector]
		public int canTargetArea;

		[SerializeField, Header("Debug")] int activeIndexOnPath;

		/// <summary>
		/// Created only by SetupNavigation when pathfinding is enabled; UpdatePath reads it on
		/// every call.
		/// </summary>
		NavMeshPath path;
		Vector3 goToPosition;

		Vector3 direction = Vector3.zero;

		NavMeshHit hit;

		/// <summary>
		/// Null until the unit has been seen off lava once; until then UpdatePath heads for a
		/// character of its parent instead.
		/// </summary>
		Vector3? lastPositionOnWalkableArea;

		float timeToGetOutOfLava = 1f;

		bool init = false;

		float timeEnterdOnLava;
		bool waitOnLavaFlag;

		/// <summary>
		/// Keyed by CharacterType cast to int; SetupNavigation looks up the unit's type here and in
		/// canWalkAreaMap.
		/// </summary>
		static Dictionary<int, int> canTargetAreaMap = new Dictionary<int, int>{
			{(int) CharacterType.Melee, (int) NavigationArea.Walkable | (int) NavigationArea.Lava},
			{(int) CharacterType.Ranged, (int) NavigationArea.Walkable},
			{(int) CharacterType.Flying, (int) NavigationArea.Walkable | (int) NavigationArea.Lava},  
			{(int) CharacterType.Totem, (int) NavigationArea.Walkable}, 
			{(int) CharacterType.Tank, (int) NavigationArea.Walkable | (int) NavigationArea.Lava},  
			{(int) CharacterType.Elf, (int) NavigationArea.Walkable}		 
		};

		static Dictionary<int, int> canWalkAreaMap = new Dictionary<int, int>{
			{(int) CharacterType.Melee, (int) NavigationArea.Walkable},
			{(int) CharacterType.Ranged, (int) NavigationArea.Walkable},
			{(int) CharacterType.Flying, (int) NavigationArea.Walkable | (int) NavigationArea.Lava},  
			{(int) CharacterType.Totem, (int) NavigationArea.Walkable},
			{(int) CharacterType.Tank, (int) NavigationArea.Walkable},  
			{(int) CharacterType.Elf, (int) NavigationArea.Walkable}		 
		};

		/// <summary>
		/// Heroes walk like Ranged units but target like Melee ones, and flying units use Walkable
		/// | Lava for both; with pathfinding off it returns early and init stays false, so Update
		/// does nothing.
		/// </summary>
		public void SetupNavigation (Unit unit) 
		{
			this.unit = unit;

			if (!SingletonMonoBehaviour<BattleField>.Instance.handler.Logic.pathfindingIsEnabled )
				return;


			path = new NavMeshPath ();

			if (unit.isHero) 
			{
				canWalkArea = canWalkAreaMap [(int)CharacterType.Ranged];
				canTargetArea = canTargetAreaMap [(int)CharacterType.Melee];
			} else if (unit.isFlying) 
			{
				canWalkArea = (int)NavigationArea.Walkable | (int)NavigationArea.Lava;
				canTargetArea = (int)NavigationArea.Walkable | (int)NavigationArea.Lava;
			} else 
			{
				canWalkArea = canWalkAreaMap [(int)unit.CharacterConfig.CharacterType];
				canTargetArea = canTargetAreaMap [(int)unit.CharacterConfig.CharacterType];
			}

			SetAreaCost ();

			init = true;
		}

		void Update() 
		{
			if (init) 
			{
				unit.unitBody.onLava = CalculateIfOnLava ();
				
				if (!unit.unitBody.onLava) 
				{
					lastPositionOnWalkableArea = unit.position;
				}
				else if (lastPositionOnWalkableArea != null) 
				{
					// Normalized, so UpdatePath aims one unit from the unit back toward where it
					// last stood off lava.
					direction = (lastPositionOnWalkableArea.Value - unit.position).normalized;
				}
			}
		}

		/// <summary>
		/// Probes four points 0.5 away on X and Z and reports lava only when all four do; a unit
		/// with one probe on walkable ground counts 3 and is treated as off lava.
		/// </summary>
		bool CalculateIfOnLava () 
		{
			int index = 0;

			Vector3 pos = unit.position;
			pos.x += 0.5f;
			index += RaycastIfLava(pos) ? +1 : +0;
			pos = unit.position;
			pos.x -= 0.5f;
			index += RaycastIfLava(pos) ? +1 : +0;
			pos = unit.position;
			pos.z += 0.5f;
			index += RaycastIfLava(pos) ? +1 : +0;
			pos = unit.position;
			pos.z -= 0.5f;
			index += RaycastIfLava(pos) ? +1 : +0;
			return index == 4;
		}

		/// <summary>
		/// The zero-length raycast fills hit with the area mask at pos; the point counts as lava
		/// when that mask has a bit outside canWalkArea. With canWalkArea 1 and a Lava mask of 8, 8
		/// &amp; 1 is 0, not 8, so true; with a flying unit's 9, 8 &amp; 9 is 8, so false.
		/// </summary>
		bool RaycastIfLava (Vector3 pos) 
		{
			NavMesh.Raycast (pos, pos, out hit, -1);

			return (hit.mask & canWalkArea) != hit.mask; 
		}

		bool RaycastOnNavMesh (Vector3 pos) 
		{
			return NavMesh.Raycast (pos, pos, out hit, -1);
		}

		/// <summary>
		/// NavMesh.SetAreaCost is global, so the costs set by whichever unit ran last apply to
		/// every query; UpdatePath calls this again before its own queries. Areas this unit can
		/// walk cost 1, others 10.
		/// </summary>
		void SetAreaCost () 
		{
			int wdx = System.Array.IndexOf(System.Enum.GetValues(typeof(NavigationArea)), NavigationArea.Walkable);
			
			NavMesh.SetAreaCost (wdx, (canWalkArea & (int) NavigationArea.Walkable) > 0 ? 1 : 10);

			int ldx = System.Array.IndexOf(System.Enum.GetValues(typeof(NavigationArea)), NavigationArea.Lava);
			NavMesh.SetAreaCost (ldx, (canWalkArea & (int) NavigationArea.Lava) > 0 ? 1 : 10);
		}

		/// <summary>
		/// Returns false when the ray reaches target unblocked or stops on an area other than
		/// exactly Lava; only a stop on Lava computes a path into path, ending at the stop point.
		/// </summary>
		bool RetargetAndRecalculatePath (Vector3 target, int raycastArea, int pathArea) 
		{
			bool result = false;
			if (NavMesh.Raycast (unit.position, target, out hit, raycastArea)) 
			{
				if (hit.mask == (int)NavigationArea.Lava) 
				{
					target = hit.position;

					result = NavMesh.CalculatePath (unit.position, target, pathArea, path);

				}
				else
				{
					return false;
				}

			}
			return result;
		}

		public bool CanAttack() 
		{
			if (SingletonMonoBehaviour<BattleField>.Instance.handler.Logic.pathfindingIsEnabled && unit.unitBody.onLava)
			return false;

			return true;
		}

		/// <summary>
		/// Returns the point to steer toward this frame; it starts as the unit's own position,
		/// which totems and kinematic bodies always get.
		/// </summary>
		public Vector3 UpdatePath(Vector3 target) 
		{
			goToPosition = unit.position;

			if (unit.isTotem || unit.unitBody.kinematic)
				return goToPosition;

			bool pathResult = false;
			if (Time.frameCount % frameCounter == 0) {
				SetAreaCost ();

				// waitOnLavaFlag keeps this branch active for a short time after the unit has left
				// lava, see WaitOnLava.
				if ( unit.unitBody.onLava || waitOnLavaFlag ) 
				{
					WaitOnLava();

					if (lastPositionOnWalkableArea == null)
					{
						Unit anyCharacter = SingletonMonoBehaviour<BattleField>.Instance.handler.Logic.GetAnyCharacter(unit.parentId);
						Vector3 destination = anyCharacter != null ? anyCharacter.position : target;

					    // Paths over all areas toward any character returned for parentId, or
					    // toward target when there is none.
					    pathResult = NavMesh.CalculatePath(unit.position, destination, -1, path);
					}
					else
					{
						pathResult = NavMesh.CalculatePath (unit.position, unit.position + direction, -1, path);
					}

					SetDebugState("GoingOutOfLava");
					

				} 
				else 
				{
					// At some point, maybe we already found an obstacle on the navmesh that will not be able to hit by any character 
					// this check is to look for an specific point where u can go, in that case use that position as your target
					// this is to improve efficiancy, and we don't worry about that target anymore
					if (!RaycastOnNavMesh(target))
					{
						// An edge equal to the unit's own position is ignored and the original
						// target kept.
						Vector3 newTarget = FindNavMeshEdge(unit.position, target);
						if (newTarget != unit.position) {
							target = newTarget;
						}
					}

					pathResult = NavMesh.CalculatePath (unit.position, target, canWalkArea, path);

					SetDebugState("GoingToTarget");

					// Each fallback below that sets goToPosition to target steers straight at it,
					// but the corner step further down replaces that value whenever path holds
					// more than one corner.
					if (!pathResult) 
					{
						if (path.status == NavMeshPathStatus.PathInvalid) 
						{
							goToPosition = target;

						}
						else if (unit.tryingToWalkInFormation) 
						{

							//Maybe there is no straigh path since we are in formation, so just take no movement
							NavMeshHit formationHit;
							NavMesh.Raycast (target, target, out formationHit, -1);
							// Stays put only when the formation target itself lies on an area that
							// is exactly Lava.
							if (formationHit.mask == (int)NavigationArea.Lava) 
							{
								goToPosition = unit.position; // there is no direct path because character is trying to walk in formation and destination is behind the lava, don't move
							}
							else
							{
								goToPosition = target;
							}
							

						} 
						else 
						{
							SetDebugState("GoingToEdge");
							// Tries to path to where a straight ray toward target stops on lava;
							// when that fails too, the unit steers straight at target.
							pathResult = RetargetAndRecalculatePath (target, canWalkArea, canWalkArea);

							if (!pathResult)
							{
								goToPosition = target;
							}
						}
					}
					else if (path.status == NavMeshPathStatus.PathPartial)
					{
						goToPosition = target;
					}
				}
			}

			if (pathResult) 
			{
				// Corner 0 is the path's start point, so a fresh path is followed from corner 1.
				activeIndexOnPath = 1;
			}

			if (path.corners.Length > 1) 
			{
				goToPosition = path.corners [activeIndexOnPath];
				
				float diff = unit.sqrXZDistanceTo (path.corners [activeIndexOnPath]);

				// Moves to the next corner once sqrXZDistanceTo the current one is under 0.2,
				// never past the last corner.
				if (diff < 0.2f && activeIndexOnPath < path.corners.Length - 1) 
				{
					activeIndexOnPath++;
					goToPosition = path.corners [activeIndexOnPath];
				}

				// Height is taken from the unit so steering stays level.
				goToPosition.y = unit.position.y;
			}

			return goToPosition;
		}

		public bool IsTargetValid( Unit target ) 
		{
			//Attack if pathfinding is disabled on the battle
			if (!SingletonMonoBehaviour<BattleField>.Instance.handler.Logic.pathfindingIsEnabled)
			return true;

			//Attack if the target is in range because we are unable to compute any path
			Vector3 hitPosition = unit.position;

			bool result = IsTargetBehindLava (unit.position, target.position, ref hitPosition);

			// A target behind lava is still valid when HasOtherUnitInAttackRange accepts it from
			// the point where the ray stopped.
			return !result || unit.HasOtherUnitInAttackRange (target, hitPosition);
		}

		/// <summary>
		/// Raycasts over canWalkArea; when blocked, hitPosition gets the stop point and the result
		/// says whether the area there has bits outside canWalkArea; when clear, it returns false
		/// and leaves hitPosition unchanged.
		/// </summary>
		public bool IsTargetBehindLava( Vector3 pos, Vector3 targetPos, ref Vector3 hitPosition ) 
		{
			NavMeshHit hit;
			bool hasHit = NavMesh.Raycast (pos, targetPos, out hit, canWalkArea);

			if ( hasHit )
			{
				hitPosition = hit.position;

				return ( (hit.mask & canWalkArea) != hit.mask); 
			}
			else  { return hasHit; }
				
		}

		public bool IsTargetReachable( Unit target ) 
		{
			if (!SingletonMonoBehaviour<BattleField>.Instance.handler.Logic.pathfindingIsEnabled)
				return true;

			NavMeshPath nmPath = new NavMeshPath();
			// Partial paths count as unreachable; only PathComplete returns true.
			return NavMesh.CalculatePath(unit.position, target.position, canWalkArea, nmPath) && nmPath.status == NavMeshPathStatus.PathComplete;
		}

		public static bool IsPlaceValid (Vector3 position, bool canCastOnLava) 
		{
			// Samples within 1 unit over all areas and accepts only a mask exactly equal to
			// Walkable, so lava and combined masks are rejected.
			if (SingletonMonoBehaviour<BattleField>.Instance.handler.Logic.pathfindingIsEnabled  && !canCastOnLava) {
				NavMeshHit hit;
				NavMesh.SamplePosition (position, out hit, 1f, -1);

				return hit.mask == (int) NavigationArea.Walkable;
			}

			return true;
		}

		public static Vector3 FindNavMeshEdge( Vector3 position, Vector3 target ) 
		{
			if (!SingletonMonoBehaviour<BattleField>.Instance.handler.Logic.pathfindingIsEnabled)
				return target;

			NavMeshHit hit;
			// Returns the first blocking point on the ray with y set to 0, or target when the ray
			// is clear.
			if ( NavMesh.Raycast (position, target, out hit, -1) ) 
			{
				return new Vector3( hit.position.x, 0, hit.position.z );
			}
			else 
			{
				return target;
			}
		}

		public static Vector3[] GetLavaEdges (Vector3 source, float unitRadius) 
		{
			Vector3[] points = new Vector3[2];

			// With pathfinding off both points stay at Vector3.zero.
			if (!SingletonMonoBehaviour<BattleField>.Instance.handler.Logic.pathfindingIsEnabled)
				return points;

			int mask = (int) NavigationArea.Lava;
			
			NavMeshHit hitLava1;
			// Casts up to 30 units forward and back over Lava only, then pushes each stop point a
			// further unitRadius along its ray.
			if ( NavMesh.Raycast (source, source + Vector3.forward * 30, out hitLava1, mask) ) 
			{
				hitLava1.position += Vector3.forward * unitRadius;
				Debug.DrawLine (source, hitLava1.position, Color.blue);
			}

			NavMeshHit hitLava2;
			if ( NavMesh.Raycast (source, source + Vector3.back * 30, out hitLava2, mask) ) 
			{
				hitLava2.position += Vector3.back * unitRadius;
				Debug.DrawLine (source, hitLava2.position, Color.green);
			}


			// points[0] is the nearer of the two by hit distance.
			if (hitLava1.distance < hitLava2.distance)
			 {
				points[0] = hitLava1.position;
				points[1] = hitLava2.position;
			} 
			else 
			{
				points[0] = hitLava2.position;
				points[1] = hitLava1.position;
			}

			return points;
		}




		/// <summary>
		/// While on lava the entry time is refreshed on each call, so the timer counts from the
		/// last call made on lava; the flag clears once more than timeToGetOutOfLava seconds have
		/// passed. Last on lava at fixedTime 10.0 keeps the flag set until a call after 11.0.
		/// </summary>
		private void WaitOnLava()
		{
			if(unit.unitBody.onLava)
			{
				timeEnterdOnLava = Time.fixedTime;
			
				waitOnLavaFlag = true;
				return;
			}
			
			if(EnoughTimeHasPassedToSwitchState())
			{
				waitOnLavaFlag = false;
				return;
			}
		}

		private bool EnoughTimeHasPassedToSwitchState()
		{
			return Time.fixedTime - timeEnterdOnLava > timeToGetOutOfLava;
		}

		private void SetDebugState(string state)
		{
		}
	}
}
