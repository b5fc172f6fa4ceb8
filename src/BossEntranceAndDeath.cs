/*
 * Runs the boss entrance, boss death and player defeat camera sequences, each started by a
 * Messenger broadcast. The entrance hides the boss from targeting and waits a delay. It then
 * focuses the camera on the boss and shows a name banner when the boss's entrance animation fires
 * its "BossName" trigger. Once the banner finishes it focuses out, then after a second delay
 * restores targeting and announces that the entrance is complete. The death sequence zooms to the
 * boss for at least its dying animation, then to the hero, then broadcasts completion. The defeat
 * sequence waits three seconds. The sequences share the hero, boss and single pending-command
 * fields, so starting one overwrites what an earlier one stored.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using Assertions = UnityEngine.Assertions.Assert;

namespace PrivoTro.DragonFire
{

public class BossEntranceAndDeath : MonoBehaviour
{
	private const float UnitRectRadiusScale = 0.7f; // 0.7 means a bit less than the actual model width must be visible, if not hiding the unit
	private const float UnitRectHeightScale = 0.8f; // 0.8 means a bit less than the actual model height from the eyes must be visible, if not hiding the unit

	public Animator animator;
	public string entranceTrigger1;
	public string entranceTrigger2;
	public string bossDeathTrigger;
	public string playerDeathTrigger;

	[Range(-5, 5)]
	public float heighOffSet;
	public AnimationCurve translationToBoss;
	public AnimationCurve translationFromBoss;


	[Header("Boss entrance")]
	public float entranceHighlighDelay = 1f;
	public float entranceCompletedDelay = 0.2f;

	[Range(0, 1)]
	public float toBossCentering = 1;
	public float bossNameOffSet = 1f;

	[Header("Boss death")]
	public AnimationCurve translationToPlayer;
	[Range(0, 1)]
	public float toBossDeathCentering = 1;
	[Range(0, 1)]
	public float toHeroCentering = 1;

	/// <summary>
	/// Hero and boss as passed by whichever sequence started most recently; every later step of all
	/// three sequences reads these.
	/// </summary>
	private Unit hero;
	private Unit boss;
	/// <summary>
	/// The single delayed action: first is seconds left, second is the action. Scheduling a new one
	/// replaces any pending one.
	/// </summary>
	private Pair<float, Action> nextCommand;
	/// <summary>
	/// Static, so it spans instances. It is set by the first accepted entrance and cleared only in
	/// OnDestroy, so later entrance broadcasts are ignored until then.
	/// </summary>
	public static bool bossEntranceStarted;

	/// <summary>
	/// Static and public so other code can set it before an entrance. Null means default behaviour,
	/// and EntranceCompleted sets it back to null.
	/// </summary>
	public static Options optionsOverride = null;
	private bool hasOptionOverride {  get { return optionsOverride != null; } }
	
	public class Options
	{
		/// <summary>
		/// When true, the banner finishing keeps the camera and switches to boss music instead of
		/// focusing out. The end of the entrance animation then also broadcasts
		/// BossEntranceNameBannerComplete.
		/// </summary>
		public bool interruptSequence;
		public bool showHighlights;
		/// <summary>
		/// When true, EntranceEnableBoss leaves the boss body hidden.
		/// </summary>
		public bool spawnedByCharacter;
		public bool triggeredByCutscene;
	}
	
	void Start()
	{
		Messenger.AddListener ("CutsceneCompleted", CutsceneCompleted);
		Messenger.AddListener ("CutsceneStarted", CutsceneStarted);
		Messenger<Unit, Unit>.AddListener ("BossEntranceStarted", StartEntranceSequence);
		Messenger<Unit, Unit>.AddListener ("BossDeathStarted", StartDeathSequence);
		Messenger<Unit, Unit>.AddListener ("PlayerDefeatStarted", StartDefeatSequence);
		Messenger<Unit>.AddListener ("OnUnitDeathStart", CheckUnitDeath);
	}
	
	void OnDestroy()
	{
		Messenger.RemoveListener ("CutsceneStarted", CutsceneStarted);
		Messenger.RemoveListener ("CutsceneCompleted", CutsceneCompleted);
		Messenger<Unit, Unit>.RemoveListener ("BossEntranceStarted", StartEntranceSequence);
		Messenger<Unit, Unit>.RemoveListener ("BossDeathStarted", StartDeathSequence);
		Messenger<Unit, Unit>.RemoveListener ("PlayerDefeatStarted", StartDefeatSequence);
		Messenger<Unit>.RemoveListener ("OnUnitDeathStart", CheckUnitDeath);
		// Resets the static flag so a new instance can run an entrance again.
		bossEntranceStarted = false;
	}

	void Update()
	{
		// A null action means nothing is pending. Time is unscaled, so time scale does not stretch
		// delays: a 1-second delay at 60 fps fires after about 60 frames.
		if (nextCommand.second != null) {
			nextCommand.first -= Time.unscaledDeltaTime;
			if (nextCommand.first <= 0) {
				nextCommand.second();
				// Clearing follows the call, so a command scheduled from inside the action would
				// be wiped. None of the actions scheduled in this class schedule another.
				nextCommand.second = null;
			}
		}
	}

	void CutsceneStarted()
	{
		DragonFireSound.PostEvent ("Sequence_Boss_ZoomIn");
	}
	
	// Start Entrance sequence
	void StartEntranceSequence(Unit unitHero, Unit unitBoss)
	{
		if (bossEntranceStarted) {
			return;
		}
		hero = unitHero;
		boss = unitBoss;
		// Keeps the boss untargetable for the whole entrance; EntranceCompleted removes the tag.
		boss.AddTag (StringHash.NotValidForTargeting);
		EntranceHighlightHero ();
		bossEntranceStarted = true;
	}



	// Prepare for Entrance sequence
	private void EntranceHighlightHero()
	{
		// If either unit is null, nothing is scheduled and the rest of the entrance chain does not
		// run.
		if (hero != null && boss != null) {
			nextCommand = new Pair<float, Action> (entranceHighlighDelay, EntranceEnableBoss);
			// Music stays in "None" until the boss music is set, either in EntranceOnNameFinished
			// (interrupt mode) or in EntranceCompleted.
			Music.Instance.SetState("None");
		}
	}
		
	private void EntranceEnableBoss()
	{
		if (boss != null) {
			EntranceFocusOnBoss ();
			if (!hasOptionOverride || !optionsOverride.spawnedByCharacter) {
				boss.HideBody (false, true);
			}
			// These are static Unit events, so the handlers filter by boss and animation name. The
			// trigger handler is removed in EntranceOnNameFinished and the completion handler when
			// BossEntrance completes.
			Unit.OnUnitAnimationTriggerCallbacks += EntranceOnUnitAnimationTrigger;
			Unit.OnUnitAnimationCompletedCallbacks += EntranceOnUnitAnimationComplete;
		}
	}
	
	private void EntranceFocusOnBoss()
	{
		if (boss != null) {
			FocusInOptions options;
			options.unit = boss;
			options.translationCurve = options.zoomCurve = translationToBoss;
			options.minimumDuration = 0;
			options.heighOffSet = heighOffSet;
			options.centering = toBossCentering;
			options.callbacks = true;
			options.focusType = FocusInOptions.FocusType.None;
			options.dontUpdateCameraOrigin = false;
			
			Messenger<FocusInOptions>.Broadcast("FocusInUnitOptions", options);
		}
	}
	
	private void EntranceOnUnitAnimationTrigger(Unit sourceUnit, string animationName, string triggerName)
	{
		// Only the boss's "BossEntrance" animation with the "BossName" trigger opens the banner.
		if (sourceUnit == boss && animationName == "BossEntrance" && triggerName == "BossName") {
			EntranceShowName();
		}
	}

	private void EntranceShowName()
	{
		if (boss != null) {
			// Freezes the animation while the banner shows; EntranceOnNameFinished unfreezes it.
			Messenger<bool>.Broadcast ("FreezeAnimationBossTrigger", true);
			DragonFireSound.PostEvent ("Sequence_Boss_03_BannerAppear");
			
			GameObject bossNamePrefab = OnDemandSingletonMonoBehaviour<AssetManagement>.Instance.AssetCache.GetAsset<GameObject> ("BossNamePrefab");
			GameObject bossNameObject = Instantiate (bossNamePrefab);
			BossName bossName = bossNameObject.GetComponent<BossName> ();
			bossName.SetName (LocalizationManager.Instance.GetCardNameText(boss.card.config, false));

			bossNameObject.transform.SetParent (boss.transform, false);

			// The anchor sits in the boss's local space, bossNameOffSet above its model height.
			Vector3 offset = new Vector3 (0, boss.sourceHeight + bossNameOffSet);
			Vector3 pointA = boss.transform.TransformPoint (offset);
			Vector3 pointAOnScreen = SingletonMonoBehaviour<BattleField>.Instance.battleCamera.WorldToViewportPoint (pointA);

			// If the anchor would land above 95% of viewport height, the offset shrinks to half
			// the viewport gap above the head times bossNameOffSet. Example: head at viewport y
			// 0.8 gives newOffset 0.1, so with bossNameOffSet 1 the banner sits 0.1 above
			// sourceHeight instead of 1.
			if (pointAOnScreen.y > 0.95) {
				Vector3 zeroOffset = new Vector3 (0,  boss.sourceHeight);
				Vector3 zeroPoint = boss.transform.TransformPoint (zeroOffset);
				Vector3 zeroPointOnScreen = SingletonMonoBehaviour<BattleField>.Instance.battleCamera.WorldToViewportPoint (zeroPoint);
				float newOffset = (1 - zeroPointOnScreen.y) / 2;
				offset = new Vector3 (0, boss.sourceHeight + newOffset * bossNameOffSet);
				Debug.Log (newOffset);
			}
			
			// Added after SetParent with worldPositionStays false, so the offset is relative to
			// the boss.
			bossNameObject.transform.localPosition += offset;

			// A negative lossy x scale means the boss is mirrored; flipping the child's x scale
			// undoes that mirroring for the banner.
			if (boss.transform.lossyScale.x < 0) {
				bossNameObject.transform.localScale = new Vector3 (-bossNameObject.transform.localScale.x, bossNameObject.transform.localScale.y, bossNameObject.transform.localScale.z);
			}
			
			bossName.SetCallbackFinished (EntranceOnNameFinished);
			bossName.SetCallbackDisappear (EntranceOnNameDisappeared);
		} else {
			// With no boss, the code goes straight to the finish step so the unfreeze and handler
			// removal still happen.
			EntranceOnNameFinished ();
		}
	}

	private void EntranceOnNameDisappeared()
	{
		DragonFireSound.PostEvent ("Sequence_Boss_04_BannerDisappear");
	}
	
	private void EntranceOnNameFinished()
	{
		Messenger<bool>.Broadcast ("FreezeAnimationBossTrigger", false);
		Unit.OnUnitAnimationTriggerCallbacks -= EntranceOnUnitAnimationTrigger;
		// By default the camera focuses out. In interrupt mode the camera stays and only the music
		// changes.
		if (!hasOptionOverride || !optionsOverride.interruptSequence) {
			FocusOut ();
		} else if (boss != null) {
			Music.Instance.SetState (ScrollBattleConfig.BossMusic (boss));
		}
	}
	
	private void EntranceOnUnitAnimationComplete(Unit sourceUnit, string animationName)
	{
		if (sourceUnit == boss && animationName == "BossEntrance") {
			Unit.OnUnitAnimationCompletedCallbacks -= EntranceOnUnitAnimationComplete;
			if (hasOptionOverride && optionsOverride.interruptSequence) {
				Messenger.Broadcast ("BossEntranceNameBannerComplete");
			}
		}
	}

	/// <summary>
	/// Used both by the banner finishing and by CutsceneCompleted. Either way it schedules
	/// EntranceCompleted after entranceCompletedDelay, replacing any pending command.
	/// </summary>
	private void FocusOut()
	{
		FocusInOptions options;
		// A null unit with zero centering and offset asks for a plain focus-out.
		options.unit = null;
		options.translationCurve = options.zoomCurve = translationFromBoss;
		options.minimumDuration = 0;
		options.heighOffSet = 0;
		options.centering = 0;
		options.callbacks = true;
		options.focusType = FocusInOptions.FocusType.None;
		options.dontUpdateCameraOrigin = false;
		
		Messenger<FocusInOptions>.Broadcast("FocusOutUnitOnlyOptions", options);
		nextCommand = new Pair<float, Action> (entranceCompletedDelay, EntranceCompleted);
	}

	private void EntranceCompleted()
	{
		DragonFireSound.PostEvent ("Sequence_Boss_06_Resume");
		if (!hasOptionOverride || !optionsOverride.interruptSequence) {
			if (boss != null) {
				Music.Instance.SetState (ScrollBattleConfig.BossMusic (boss));
			}
		}

		if (boss != null) {
			boss.RemoveTag (StringHash.NotValidForTargeting);
		}
		Messenger.Broadcast ("FocusOutUnit");
		Messenger.Broadcast ("BossEntranceComplete");
		if (boss != null) {
			Messenger<Unit, bool>.Broadcast ("SetupBattleHealthBar", boss, boss.isFriendly);
		}
		Messenger<BattleNotification.NotifMessage>.Broadcast ("BattleNotification", BattleNotification.NotifMessage.Fight);
		// Clearing here makes an override apply to one entrance only.
		optionsOverride = null;
	}


	private void CutsceneCompleted()
	{
		FocusOut ();
		DragonFireSound.PostEvent ("Sequence_Boss_ZoomOut");
	}

	private void CheckUnitDeath(Unit unit)
	{
		if (unit == boss) {
			DragonFireSound.PostEvent ("Sequence_Boss_07_BossDead");
		}
	}

	// Death sequence

	private void StartDeathSequence(Unit unitHero, Unit unitBoss)
	{
		// Does not check bossEntranceStarted and overwrites the stored units.
		hero = unitHero;
		boss = unitBoss;

		BossDeathZoomToBoss ();
		if (hero != null) {
			hero.speedMultiplier.Reset ();
			hero.SetState (Unit.State.StandingStill, false);
		}
		if (boss != null) {
			boss.speedMultiplier.Reset ();
		}
	}

	private void BossDeathZoomToBoss()
	{
		if (boss != null) {
			FocusInOptions options;
			options.unit = boss;
			options.translationCurve = options.zoomCurve = translationToBoss;
			// The camera holds on the boss for at least the dying animation's length.
			options.minimumDuration = boss.animationHandler.GetDurationForAnimation (Unit.State.Dying);
			options.heighOffSet = heighOffSet;
			options.centering = toBossCentering;
			options.callbacks = true;
			options.focusType = FocusInOptions.FocusType.Both;
			options.dontUpdateCameraOrigin = false;
			
			Messenger<FocusInOptions>.Broadcast("FocusInUnitOptions", options);
			
			// One-shot listener removed by BossDeathAnimationDone, so the next FocusInCompleted
			// moves on to the hero. With no boss, no listener is added and the sequence stops
			// here.
			Messenger.AddListener("FocusInCompleted", BossDeathAnimationDone);
		}
	}

	private void BossDeathAnimationDone()
	{
		Messenger.RemoveListener("FocusInCompleted", BossDeathAnimationDone);
		BossDeathZoomToPlayer ();
	}

	private void BossDeathZoomToPlayer()
	{
		if (hero != null) {
			FocusInOptions options;
			options.unit = hero;
			options.translationCurve = options.zoomCurve = translationToPlayer;
			options.minimumDuration = 0;
			options.heighOffSet = heighOffSet;
			options.centering = toHeroCentering;
			options.callbacks = true;
			options.focusType = FocusInOptions.FocusType.Both;
			options.dontUpdateCameraOrigin = false;
			Messenger<FocusInOptions>.Broadcast ("FocusInUnitOptions", options);
			Messenger<Unit, bool, bool>.Broadcast ("FocusInOverlayOnly", hero, false, false);
			HideUnitsOverlappingHero ();
			// One-shot, like the boss step; OnDisplayBanner removes it before broadcasting.
			Messenger.AddListener("FocusInCompleted", OnDisplayBanner);
		}
	}
	
	private void OnDisplayBanner()
	{
		Messenger.RemoveListener("FocusInCompleted", OnDisplayBanner);
		if (hero != null) {
			Messenger.Broadcast("BossDeathCompleted");
		}
	}

	private void StartDefeatSequence(Unit unitHero, Unit unitBoss)
	{
		hero = unitHero;
		boss = unitBoss;
		// Three unscaled seconds, replacing any pending command.
		nextCommand = new Pair<float, Action> (3, DefeatCompleted);
		DragonFireSound.PostEvent("Play_PB_DEFEAT_JINGLE");
	}

	private void DefeatCompleted()
	{
		Messenger.Broadcast ("PlayerDefeatCompleted");
	}

	/// <summary>
	/// Hides other units whose z is at or below the hero's and whose viewport rectangle overlaps
	/// the hero's. Nothing here shows them again.
	/// </summary>
	private void HideUnitsOverlappingHero()
	{
		Rect heroRect = GetUnitViewportRect (hero);
		Dictionary<int, Unit> units = SingletonMonoBehaviour<BattleField>.Instance.handler.Logic.units;
		foreach(KeyValuePair<int, Unit> entry in units) {
			Unit unit = entry.Value;
			if (unit != hero) {
				Vector3 unitPosZ = unit.visualRoot.transform.position;
				if (unitPosZ.z <= hero.visualRoot.transform.position.z) {
					Rect unitRect = GetUnitViewportRect (unit);
					if (unitRect.Overlaps (heroRect)) {
						unit.HideBody (true, true);
					}
				}
			}
		}
	}

	/// <summary>
	/// The box spans ±0.7 of the collision radius horizontally and rises 0.8 of the model height
	/// from the root, projected through Camera.main. Example: radius 1 and height 2 at the origin
	/// give corners (-0.7, 1.6) and (0.7, 0).
	/// </summary>
	private Rect GetUnitViewportRect(Unit unit)
	{
		Vector3 topLeft = unit.visualRoot.transform.position;
		topLeft.x -= unit.sidelineCollisionRadius * UnitRectRadiusScale;
		topLeft.y += unit.sourceHeight * UnitRectHeightScale;

		Vector3 bottomRight = unit.visualRoot.transform.position;
		bottomRight.x += unit.sidelineCollisionRadius * UnitRectRadiusScale;

		Vector2 uvTopLeft =  Camera.main.WorldToViewportPoint(topLeft).XY();
		Vector2 uvBottomRight = Camera.main.WorldToViewportPoint(bottomRight).XY();
		// Absolute differences keep width and height non-negative whichever way the projection
		// orders the corners.
		return new Rect (
			uvBottomRight.x, 
			uvTopLeft.y, 
			Mathf.Abs(uvBottomRight.x - uvTopLeft.x), 
			Mathf.Abs(uvTopLeft.y - uvBottomRight.y) 
		);
	}
}

}
