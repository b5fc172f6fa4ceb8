/*
 * Defines tutorial steps as TutorialDef subclasses, each paired with a TABehaviour component. Most
 * steps add DelegateRequirement conditions in ActivateInstantly that read battle, player or
 * statistics state. The base class drives the lifecycle on coroutines hosted by fsm: Activate
 * waits for delay, then ActivateInstantly runs, then it waits for progressDuration, then
 * StartFinish polls exitRequirements every frame. FinishInternal then records completion. fsm must
 * be assigned before Activate or Reset. TutorialConditionGroupDef runs several sub-steps at once
 * behind one shared proxy condition. RestoreProgress marks steps before the last completed
 * checkpoint as skipped.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using PrivoTro.DragonFire;

namespace PrivoTro.DragonFire
{
///<summary>
/// TUTORIAL UNIT CONDITIONS START
///</summary>

[System.Serializable]
public class TutorialWaitForUnitSpawnedDef : TutorialDef
{
	public int unitid;
	public Side side;
	public SpawnType spawnType;
	/// <summary>
	/// Restrict the spawned unit by the specified tag.
	/// </summary>
	public string tagFilter;

	public enum SpawnType { Spawned, EnteredView, SpawnedAndLanded };

	/// <summary>
	/// Resolved once in ActivateInstantly and reused by every HasSpawned poll, so changing side
	/// after activation has no effect.
	/// </summary>
	private Team team;
	/// <summary>
	/// Checks the unit once right away. If it already passes every filter, no requirement is added,
	/// the exit list stays empty, and StartFinish ends on its first pass.
	/// </summary>
	protected override void ActivateInstantly()
	{
		switch (side) {
			case Side.Friendly: team = SingletonMonoBehaviour<BattleField>.Instance.handler.Logic.LocalPlayer.Team; break;
			case Side.Enemy: team = SingletonMonoBehaviour<BattleField>.Instance.handler.Logic.OpponentPlayer.Team; break;
			case Side.Both: team = Team.Both; break;
		}

		// The third argument is false here and in HasSpawned, so both lookups use the same search.
		Unit unit = SingletonMonoBehaviour<BattleField>.Instance.handler.Logic.FindUnit(unitid, team, false);
		if (unit == null ||
			(spawnType == SpawnType.EnteredView && !InsideBattleView(unit)) ||
			(spawnType == SpawnType.SpawnedAndLanded && !unit.unitHasLanded) ||
		    (!string.IsNullOrEmpty(tagFilter) && unit.gameObject.tag != tagFilter))
		{
			exitRequirements.Add(new DelegateRequirement(HasSpawned));
		}
	}

	/// <summary>
	/// The tag filter is tested first, so a unit with the wrong tag never counts whatever spawnType
	/// is set. For example, with EnteredView and no tag filter, this returns true once the unit is
	/// inside the camera bounds.
	/// </summary>
	public bool HasSpawned()
	{
		Unit unit = SingletonMonoBehaviour<BattleField>.Instance.handler.Logic.FindUnit(unitid, team, false);
		if (unit != null) {
			if (!string.IsNullOrEmpty(tagFilter) && unit.gameObject.tag != tagFilter) {
				return false;
			}
			if (spawnType == SpawnType.Spawned) {
				return true;
			}
			if (spawnType == SpawnType.EnteredView && InsideBattleView(unit)) {
				return true;
			}
			if (spawnType == SpawnType.SpawnedAndLanded && unit.unitHasLanded) {
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Only the left and right camera bounds are tested; vertical position plays no part.
	/// </summary>
	public bool InsideBattleView(Unit u)
	{
		return u.isBetweenLeftAndRightCameraBounds;

	}
}

///<summary>
/// TUTORIAL UNIT CONDITIONS END
///</summary>



///<summary>
/// TUTORIAL ACHIEVEMENTCONDITIONS START
///</summary>

public class TAWaitForAchievementCompleted : TABehaviour<TutorialWaitForAchievementCompletedDef>
{
}

[System.Serializable]
public class TutorialWaitForAchievementCompletedDef : TutorialDef, IConstructableFromJsonAuto
{
	public string achievementId;

	/// <summary>
	/// Set only by the handler and cleared by Reset.
	/// </summary>
	bool messageReceived = false;
	
	/// <summary>
	/// Only messages sent after this call set the flag, so an achievement completed before
	/// activation does not satisfy the step.
	/// </summary>
	protected override void ActivateInstantly()
	{
		exitRequirements.Add(new DelegateRequirement(HasReceivedAchievementMessage));
		Messenger<PlayerGameStatsManager.Achievement>.AddListener("OnAchievementCompleted", OnAchievementCompletedHandler);
	}

	/// <summary>
	/// Removes itself on the first matching id so later messages are ignored. Non-matching ids
	/// leave it listening.
	/// </summary>
	private void OnAchievementCompletedHandler(PlayerGameStatsManager.Achievement achievement) {
		if (achievement.Id == achievementId) {
			Messenger<PlayerGameStatsManager.Achievement>.RemoveListener("OnAchievementCompleted", OnAchievementCompletedHandler);
			messageReceived = true;
		}
	}

	/// <summary>
	/// Detaches the listener when the step ends, so it does not stay subscribed after completion.
	/// </summary>
	public override void Finish()
	{
		Messenger<PlayerGameStatsManager.Achievement>.RemoveListener("OnAchievementCompleted", OnAchievementCompletedHandler);
	}

	/// <summary>
	/// Detaches and clears the flag so a later activation waits for a fresh message.
	/// </summary>
	public override void Reset() {
		base.Reset();
		Messenger<PlayerGameStatsManager.Achievement>.RemoveListener("OnAchievementCompleted", OnAchievementCompletedHandler);
		messageReceived = false;
	}

	private bool HasReceivedAchievementMessage()
	{
		return messageReceived;
	}
}

///<summary>
/// TUTORIAL ACHIEVEMENTCONDITIONS END
///</summary>



///<summary>
/// TUTORIAL CARDS START
///</summary>

public class TAWaitForCardUpgradeState : TABehaviour<TutorialWaitForCardUpgradeStateDef>
{
}

[System.Serializable]
public class TutorialWaitForCardUpgradeStateDef : TutorialDef, IConstructableFromJsonAuto
{
	/// <summary>
	/// 0 disables the card id filter.
	/// </summary>
	public int cardIdFilter;
	public Themes stickerThemeFilter = Themes.Any;

	public int stickerLevelFilter = 0;
	public int cardStarLevelFilter = 0;
	public int cardLevelFilter = 0;

	public int cardCount;
	public int stickerCount;

	/// <summary>
	/// Any and Gen both have the value 0, so a filter set to Gen compares equal to Any in the
	/// checks below.
	/// </summary>
	public enum Themes
	{
		Any = 0, 
		Gen = 0,
		Adv,
		Mys,
		Sci,
		Fan
	}

	protected override void ActivateInstantly()
	{
		exitRequirements.Add(new DelegateRequirement(HasCardStatus));
	}

	/// <summary>
	/// Example: cardCount 2 and stickerCount 3, with all filters off except cardStarLevelFilter 1.
	/// Card A has star 2 and 2 stickered slots, card B has star 1 and 1 slot. Both cards count and
	/// the stickers total 3, so this returns true.
	/// </summary>
	private bool HasCardStatus()
	{
		int filteredCardCount = 0;
		int filteredStickerCount = 0;
		List<Card> filteredCards = ClientMetaGame.MetaPlayer.Cards;
		if (cardIdFilter != 0) {
			filteredCards = filteredCards.FindAll(card => card.config.Id == cardIdFilter);
		}
		for (int i = 0; i < filteredCards.Count; i++) {
			Card card = filteredCards[i];
			if (card.starLevel >= cardStarLevelFilter) {
				// cardLevelFilter is compared with the number of stickered slots on the card's
				// tech tree.
				if (card.techTree.GetNumStickeredSlots() >= cardLevelFilter) {
					int cardStickerCount = GetNumberOfFilteredStickers(card);
					filteredStickerCount += cardStickerCount;
					// When both sticker filters are off, a card with no stickers still counts
					// toward cardCount.
					if (cardStickerCount > 0 || (stickerThemeFilter == Themes.Any && stickerLevelFilter == 0)) {
						filteredCardCount++;
					}
				}
			}
		}
		if (filteredCardCount >= cardCount) {
			if (filteredStickerCount >= stickerCount) {
				return true;
			}
		}
		return false;
	}

	private int GetNumberOfFilteredStickers(Card card)
	{
		int numStickers = 0;
		// The theme matches when the card's theme string contains the enum name. For example, Sci
		// matches any theme text containing "Sci".
		if (stickerThemeFilter == Themes.Any || card.config.theme.Contains(stickerThemeFilter.ToString())) {
			if (stickerLevelFilter == 0) {
				numStickers = card.techTree.GetNumStickeredSlots();
			}
		}
		return numStickers;
	}
}

///<summary>
/// TUTORIAL CARDS END
///</summary>



///<summary>
/// TUTORIAL PACKSOPENED START
///</summary>

public class TAWaitForPacksOpenedCount : TABehaviour<TutorialWaitForPacksOpenedCountDef>
{
}

[System.Serializable]
public class TutorialWaitForPacksOpenedCountDef : TutorialDef, IConstructableFromJsonAuto
{
	public int packsOpenedCount;

	/// <summary>
	/// Polled every frame, so packs opened after activation also count toward the total.
	/// </summary>
	protected override void ActivateInstantly()
	{
		exitRequirements.Add(new DelegateRequirement(HasAchievedRank));
	}

	private bool HasAchievedRank()
	{
		return Singleton<PhoneUIData>.Instance.statistics.cardPacksOpened[4] >= packsOpenedCount;
	}
}

///<summary>
/// TUTORIAL PACKSOPENED END
///</summary>



///<summary>
/// TUTORIAL PVP START
///</summary>

public class TAWaitForPvpRankAchieved : TABehaviour<TutorialWaitForPvpRankAchievedDef>
{
}

[System.Serializable]
public class TutorialWaitForPvpRankAchievedDef : TutorialDef, IConstructableFromJsonAuto
{
	public int rank;

	protected override void ActivateInstantly()
	{
		exitRequirements.Add(new DelegateRequirement(HasAchievedRank));
	}

	/// <summary>
	/// Compares against the season's maximum rank, so reaching the rank once keeps this true even
	/// if the current rank later drops.
	/// </summary>
	private bool HasAchievedRank()
	{
		return Singleton<PhoneUIData>.Instance.statistics.currentSeasonPvpStats.pvpMaxRank >= rank;
	}
}

///<summary>
/// TUTORIAL PVP END
///</summary>



///<summary>
/// TUTORIAL PVPSTARS START
///</summary>

public class TAWaitForPvpStars : TABehaviour<TutorialWaitForPvpStarsDef>
{
}

[System.Serializable]
public class TutorialWaitForPvpStarsDef : TutorialDef, IConstructableFromJsonAuto
{
	/// <summary>
	/// True if only the stars of the current season should be checked.
	/// </summary>
	public bool onlyCurrentSeason;
	public int stars;

	protected override void ActivateInstantly()
	{
		exitRequirements.Add(new DelegateRequirement(HasStars));
	}

	private bool HasStars()
	{
		// onlyCurrentSeason chooses between the current-season counter and the all-seasons
		// counter.
		return onlyCurrentSeason ? Singleton<PhoneUIData>.Instance.statistics.currentSeasonPvpStats.totalStarsGained >= stars : Singleton<PhoneUIData>.Instance.statistics.allSeasonsPvpStats.totalStarsGained >= stars;
	}
}

///<summary>
/// TUTORIAL PVPSTARS END
///</summary>



///<summary>
/// TUTORIAL WINCONDITIONS START
///</summary>

public class TAWaitForWinCount : TABehaviour<TutorialWaitForWinCountDef>
{
}

[System.Serializable]
public class TutorialWaitForWinCountDef : TutorialDef, IConstructableFromJsonAuto
{
	/// <summary>
	/// Defaults to the total across all PvE levels; pveLevelId is read only for pveLevel.
	/// </summary>
	public LevelType levelType = LevelType.pveTotal;
	public WinOrLose winOrLose;
	public int count;
	public int pveLevelId;
	
	public enum LevelType { pvp, pveTotal, pveLevel };
	public enum WinOrLose { Win, Lose };

	protected override void ActivateInstantly()
	{
		exitRequirements.Add(new DelegateRequirement(HasWinCount, new string[] { "OnBattleResult" }));
	}

	/// <summary>
	/// Each valid levelType and winOrLose pair returns directly. result stays false only for values
	/// no branch matches. For example, pveLevel with Win and count 3 passes once that level has
	/// been completed three times.
	/// </summary>
	private bool HasWinCount()
	{
		bool result = false;
		switch (levelType) {
			case LevelType.pveTotal: 
				if (winOrLose == WinOrLose.Win) {
					return Singleton<PhoneUIData>.Instance.statistics.GetTotalPVEWinCount() >= count;
				} else if (winOrLose == WinOrLose.Lose) {
					return Singleton<PhoneUIData>.Instance.statistics.GetTotalPVELoseCount() >= count;
				}
				break;
			case LevelType.pveLevel:
				if (winOrLose == WinOrLose.Win) {
					return ClientMetaGame.MetaPlayer.GetLevelData(pveLevelId).amountLevelCompleted >= count;
				} else if (winOrLose == WinOrLose.Lose) {
					return ClientMetaGame.MetaPlayer.GetLevelData(pveLevelId).amountLevelLost >= count;
				}
				break;
			case LevelType.pvp:
				if (winOrLose == WinOrLose.Win) {
					return Singleton<PhoneUIData>.Instance.statistics.wins[1] >= count;
				} else if (winOrLose == WinOrLose.Lose) {
					return Singleton<PhoneUIData>.Instance.statistics.pvpLosses >= count;
				}
				break;
			default: UnityEngine.Debug.Log("Invalid wintype"); break;
		}
		return result;
	}
}

///<summary>
/// TUTORIAL WINCONDITIONS END
///</summary>

}

namespace PrivoTro.DragonFire {

///<summary>
/// TUTORIAL CONDITIONGROUP START
///</summary>

public class TAConditionGroup : TABehaviour<TutorialConditionGroupDef>
{
	/// <summary>
	/// Rebuilds the group from its active children on every call. It reuses the same actionDef and
	/// clears its lists first, so repeated calls do not pile up duplicates. Each TABehaviour on an
	/// active child adds one def.
	/// </summary>
	public override TutorialDef GetAction()
	{
		if (actionDef == null) {
			actionDef = new TutorialConditionGroupDef();
		}
		TutorialConditionGroupDef action = actionDef;

		action.subConditions.Clear();
		action.subActions.Clear();

		foreach (Transform child in transform) {
			if (!child.gameObject.activeInHierarchy) {
				continue;
			}
			foreach (TABehaviour ta in child.GetComponents<TABehaviour>()) {
				action.subActions.Add(ta.GetAction());
			}
		}
		return action;
	}
}

/// <summary>
/// Activates all sub-steps together. The group passes when every sub-requirement passes, and that
/// sets ready so the shared proxy lets the sub-steps finish too.
/// </summary>
public class TutorialConditionGroupDef : TutorialDef
{
	public List<TutorialDef> subActions = new List<TutorialDef>();
	public List<TriggerRequirement> subConditions = new List<TriggerRequirement>();
	/// <summary>
	/// Written only by CheckConditions and read through the proxy.
	/// </summary>
	bool ready = false;
	DelegateRequirement proxyCondition = null;

	/// <summary>
	/// subActions is kept because GetAction repopulates it. The proxy is dropped so the next
	/// activation creates a new one.
	/// </summary>
	public override void Reset()
	{
		base.Reset();
		subConditions.Clear();
		ready = false;
		proxyCondition = null;
	}

	protected override void ActivateInstantly()
	{
		// A single proxy is shared by every sub-step and added before each Activate. Unity runs a
		// coroutine up to its first yield inside StartCoroutine. So with delay 0, a sub-step's own
		// requirements already exist when they are copied below. With a positive delay, only the
		// proxy is copied.
		proxyCondition = new DelegateRequirement(ProxyCondition);
		foreach (TutorialDef action in subActions) {
			action.exitRequirements.Add(proxyCondition);
			action.fsm = this.fsm;
			action.Activate();

			foreach(TriggerRequirement req in action.exitRequirements) {
				subConditions.Add(req);
			}
		}
		exitRequirements.Add(new DelegateRequirement(CheckConditions));
	}

	/// <summary>
	/// The proxy is skipped because it only returns ready, which this method sets. A delegate
	/// requirement with a null condition is logged and does not fail the group.
	/// </summary>
	private bool CheckConditions()
	{
		bool result = true;
		foreach (TriggerRequirement req in subConditions) {
			if (req is DelegateRequirement && (req as DelegateRequirement).condition == null) {
				UnityEngine.Debug.LogError("Something went wrong.");
			} else if (req != proxyCondition && !req.CheckRequirement()) {
				result = false;
				break;
			}
		}
		// Once true, each sub-step's proxy requirement passes on its next poll.
		ready = result;
		return result;
	}

	private bool ProxyCondition()
	{
		return ready;
	}
}

///<summary>
/// TUTORIAL CONDITIONGROUP END
///</summary>

///<summary>
/// TUTORIAL WAIT START
///</summary>

public class TAWait : TABehaviour<TutorialWaitDef>
{
}

[System.Serializable]
public class TutorialWaitDef : TutorialDef
{
	/// <summary>
	/// Adds no requirements, so the step finishes on the first poll after delay and
	/// progressDuration.
	/// </summary>
	protected override void ActivateInstantly()
	{
	}
}

///<summary>
/// TUTORIAL WAIT END
///</summary>


///<summary>
/// TUTORIAL MESSAGE QUEUE EMPTY START
///</summary>

public class TAWaitForMessageQueueEmpty : TABehaviour<TutorialWaitForMessageQueueEmptyDef>
{
}

[System.Serializable]
public class TutorialWaitForMessageQueueEmptyDef : TutorialDef
{
	IMessageQueueHandler tutorialMessageManager;

	protected override void ActivateInstantly()
	{
		GameObject messageObject;
		// The handler is searched upward from the stored "ingameMessage" object. If that object is
		// missing or the queue is already empty, no requirement is added and the step ends
		// immediately.
		if (TutorialReferenceStorage.storage.TryGetValue("ingameMessage", out messageObject)) {
			tutorialMessageManager = messageObject.GetComponentInParent<IMessageQueueHandler>();
		}
		if (tutorialMessageManager != null && !tutorialMessageManager.emptyQueue) {
			exitRequirements.Add(new DelegateRequirement(CheckQueue));
		}
	}

	/// <summary>
	/// Only added when tutorialMessageManager was found, so it is not null here.
	/// </summary>
	private bool CheckQueue()
	{
		return tutorialMessageManager.emptyQueue;
	}
}

///<summary>
/// TUTORIAL MESSAGE QUEUE EMPTY END
///</summary>



///<summary>
/// TUTORIAL SOFTCURRENCY WAIT START
///</summary>

public class TAWaitForSoftCurrency : TABehaviour<TutorialWaitForSoftCurrencyDef>
{
}

[System.Serializable]
public class TutorialWaitForSoftCurrencyDef : TutorialDef
{
	public int softCurrency;

	protected override void ActivateInstantly()
	{
		exitRequirements.Add(new DelegateRequirement(HasCurrency));
	}

	private bool HasCurrency()
	{
		return ClientMetaGame.MetaPlayer.SoftCurrency >= softCurrency;
	}
}

///<summary>
/// TUTORIAL SOFTCURRENCY WAIT END
///</summary>

///<summary>
///  BASE CLASSES START
///</summary>

public abstract class TutorialDef
{
	/// <summary>
	/// Hosts every coroutine of the step; must be set before Activate and before Reset.
	/// </summary>
	[NonSerialized]
	public TutorialFSM fsm;
	public List<TriggerRequirement> exitRequirements;
	public TutorialStatus.Event tutorialStepID;
	
	/// <summary>
	/// Seconds to wait before ActivateInstantly runs.
	/// </summary>
	public float delay;
	/// <summary>
	/// Minimum time after activation before exit requirements begin to be polled.
	/// </summary>
	protected float progressDuration;
	
	/// <summary>
	/// -1 means the step is not a numbered checkpoint.
	/// </summary>
	[NonSerialized]
	public int checkpointStepId = -1;

	public enum TutorialActionState
	{
		pending,
		inProgress,
		done
	}
	private TutorialActionState _state;
	public TutorialActionState state
	{
		get { return _state; }
		set { _state = value; UpdateProxyVisualization(); }
	}

	[NonSerialized]
	public bool skip;
	/// <summary>
	/// Holds the coroutine currently running in the delay, activation and finish chain, so Reset
	/// can stop it.
	/// </summary>
	private List<Coroutine> ongoingRoutines = new List<Coroutine>();
	
	#region Properties 
	[NonSerialized]
	public GameObject inspectorProxy;

	/// <summary>
	/// MemberwiseClone copies references, so the copy shares exitRequirements and ongoingRoutines
	/// with the original.
	/// </summary>
	public virtual TutorialDef ShallowCopy() 
	{
		return (TutorialDef)this.MemberwiseClone(); 
	}
	
	public TutorialDef() { exitRequirements = new List<TriggerRequirement>(); }
	#endregion

	protected abstract void ActivateInstantly();
	
	/// <summary>
	/// Returns true at once for skipped steps. With zero delay and zero progressDuration, the whole
	/// chain runs inside StartCoroutine, so a step whose requirements already pass can also return
	/// true here.
	/// </summary>
	public virtual bool Activate()
	{
		if (skip) {
			state = TutorialActionState.done;
			return true;
		}
		
		state = TutorialActionState.inProgress;
		ongoingRoutines.Add(fsm.StartCoroutine(WaitToTrigger(delay)));
		return state == TutorialActionState.done;
	}

	private void UpdateProxyVisualization()
	{
	}

	/// <summary>
	/// Stops any chain coroutine and empties the requirements so the next activation starts from
	/// pending with only what ActivateInstantly adds.
	/// </summary>
	public virtual void Reset()
	{
		foreach (Coroutine routine in ongoingRoutines) {
			if (routine != null) {
				fsm.StopCoroutine(routine);
			}
		}
		exitRequirements.Clear();
		ongoingRoutines.Clear();
		state = TutorialActionState.pending;
	}
	
	/// <summary>
	/// The time base is picked once: scaled time normally, unscaled time if the game is paused at
	/// start. For example, a delay of 2 at timeScale 0.5 lasts 4 real seconds.
	/// </summary>
	public virtual IEnumerator WaitToTrigger(float delay)
	{
		if (Time.timeScale != 0) {
			var pauseEndTime = Time.time + delay;
			while (Time.time < pauseEndTime)
			{
				yield return null;
			}
		} else {
			var pauseEndTime = Time.unscaledTime + delay;
			while (Time.unscaledTime < pauseEndTime) {
				yield return null;
			}
		} 
		ActivateInternal();
	}

	/// <summary>
	/// The WaitToTrigger routine ends here, so its entry is replaced by the next stage.
	/// </summary>
	private void ActivateInternal()
	{
		state = TutorialActionState.inProgress;
		ActivateInstantly();
		ongoingRoutines.Clear();
		ongoingRoutines.Add(fsm.StartCoroutine(WaitToFinish(progressDuration)));
	}

	/// <summary>
	/// WaitForSeconds uses scaled time, so while timeScale is 0 a positive duration does not
	/// elapse.
	/// </summary>
	private IEnumerator WaitToFinish(float duration)
	{
		if (duration > 0) {
			yield return new WaitForSeconds(duration);
		}
		ongoingRoutines.Clear();
		ongoingRoutines.Add(fsm.StartCoroutine(StartFinish()));
	}

	/// <summary>
	/// The list is read live on each pass, so requirements added after activation are included. An
	/// empty list finishes immediately.
	/// </summary>
	private IEnumerator StartFinish()
	{
		bool end = false;
		while (!end) {
			end = true;
			foreach (TriggerRequirement req in exitRequirements) {
				if (!req.CheckRequirement()) {
					end = false;
					break;
				}
			}
			if (!end) {
				yield return null;
			}
		}
		FinishInternal();
		//This is invoked before the coroutine ends, so Clear is okay after Finish has been called.
		ongoingRoutines.Clear();
	}

	/// <summary>
	/// Finish runs before state becomes done and before the requirements are cleared.
	/// </summary>
	private void FinishInternal()
	{
		Finish();
		state = TutorialActionState.done;
		exitRequirements.Clear();
		// None and Always steps are never recorded as completed.
		if (tutorialStepID != TutorialStatus.Event.None && tutorialStepID != TutorialStatus.Event.Always) {
			// If first time tutorial is completed, log the event.
			if (!ClientMetaGame.MetaPlayer.tutorialStatus.HasCompletedTutorial(tutorialStepID)) {
				OnDemandSingletonMonoBehaviour<EventTrackingManager>.Instance.LogPlayerProgressionEvent("player.progression.tutorial", tutorialStepID.ToString(), null);
			}
			ClientMetaGame.MetaPlayer.tutorialStatus.SetTutorialCompleted(tutorialStepID);
			
		}
		if (checkpointStepId >= 0) {
			ClientMetaGame.MetaPlayer.tutorialStatus.SetCheckpointCompleted(checkpointStepId);
		}
	}

	public virtual void Finish()
	{
		//empty implementation, visuals and such
	}
	
	/// <summary>
	/// Example: the list is A (plain), B (completed checkpoint), C (plain), D (uncompleted
	/// checkpoint). Scanning stops at D with progressIndex 2, so A and B are skipped and C runs.
	/// The list is enumerated twice and must yield the same order both times.
	/// </summary>
	public static void RestoreProgress(IEnumerable<TutorialDef> actionList)
	{
		int progressIndex = 0;
		int i = 0;
		foreach (TutorialDef action in actionList) {
			if (IsCheckpoint(action)) {
				if (HasBeenCompleted(action)) {
					progressIndex = i + 1;
				} else {
					break;
				}
			}
			i++;
		}
		
		i = 0;
		foreach (TutorialDef action in actionList) {
			if (i < progressIndex) {
				// Always steps before the checkpoint still run, and their skip flag is set back to
				// false.
				action.skip = action.tutorialStepID != TutorialStatus.Event.Always;
			} else {
				break;
			}
			i++;
		}
	}

	private static bool IsCheckpoint(TutorialDef action)
	{
		return (action.tutorialStepID != TutorialStatus.Event.None && action.tutorialStepID != TutorialStatus.Event.Always)
			|| action.checkpointStepId > -1;
	}

	/// <summary>
	/// With no MetaPlayer, nothing counts as completed and no progress is restored. Either the
	/// tutorial step id or the checkpoint id is enough.
	/// </summary>
	private static bool HasBeenCompleted(TutorialDef action)
	{

		if (ClientMetaGame.MetaPlayer == null) {
			return false;
		} else if (ClientMetaGame.MetaPlayer.tutorialStatus.HasCompletedTutorial(action.tutorialStepID) 
		    || ClientMetaGame.MetaPlayer.tutorialStatus.HasCompletedCheckpoint(action.checkpointStepId)) {
			return true;
		}
		return false;
	}

	/// <summary>
	/// Runs ActivateInstantly directly, without delay, state changes or polling of the added
	/// requirements.
	/// </summary>
	public void TestRunAction(TutorialFSM fsm)
	{
		this.fsm = fsm;
		ActivateInstantly();
	}
}

}

	///<summary>
	///  BASE CLASSES END
	///</summary>
