/*
 * Runs the map scene's three views (main menu, episode overview and single level node) and the
 * moves between them. The mode and the last-played level live in static fields, so a caller can
 * set the mode before the map loads. Start then applies it through SetupMode, which also resolves
 * the return from a battle. Later transitions go through EnterMode, start a MapCameraController
 * animation and finish in callbacks that place the hero and show deferred UI. Picking a level ends
 * in StartSinglePlayerLevel, which opens the pre-battle popup, and each change of episode index
 * restarts the music and broadcasts the move.
 */
using UnityEngine;
using PrivoTro.DragonFire;
using System;
using PrivoTro.DragonFire.SinglePlayerEpisodes;
using PrivoTro.TelnoRio;

namespace PrivoTro.DragonFire
{
/// <summary>
/// A handler for the map view. Controls what and when sprites become active and such.
/// </summary>
public class MapManager : SingletonMonoBehaviour<MapManager>
{
	public MapHero hero;

	public GameObject levelPositionPrefab;

	public MapButtonHandler buttonHandler;

	public static string lastPlayedLevelName;

	/// <summary>
	/// Set by SaveLastPlayerLevel and returned to (-1, -1) by Reset.
	/// </summary>
	public static StoryPoint lastPlayedLevelNode = new StoryPoint(-1, -1);

	/// <summary>
	/// Static, so the mode outlives this instance and the next map load starts in it.
	/// </summary>
	private static MapMode _mapMode = MapMode.MainMenuView;
	public static MapMode mapMode
	{
		get { return _mapMode; }
		private set { _mapMode = value; }
	}

	public MapCameraController cameraController;

	public EpisodeHandler episodeHandler;

	/// <summary>
	/// While true, GetLastPlayedLevelSlot returns null; entering the episode view through SetupMode
	/// sets it and Reset clears it.
	/// </summary>
	public static bool ignoreLastPlayedLevel = false;

	public GameObject inBetweenNodes;
	private Building selectedBuilding;

	public LevelSlot previousLevel;

	private LevelSlot _currentLevel;
	public LevelSlot currentLevel
	{ 
		// Lazily resolves to the slot of the active episode's revealed node, and sets
		// previousLevel to the same slot so a later hero walk has a start point.
		get
		{
			if (_currentLevel == null)
			{
				RevealLevelNode revealNode = episodeHandler.GetActiveEpisodeRevealedNode() as RevealLevelNode;
				int currentLevelIndex = Episodes.Instance.GetLevelNumberForLevelId(revealNode.levelId);
				int currentEpisodeIndex = Episodes.Instance.GetEpisodeNumberForLevelId(revealNode.levelId);
				
				_currentLevel = episodeHandler.GetLevelSlot(currentEpisodeIndex, currentLevelIndex);
				previousLevel = _currentLevel;
			}
			
			return _currentLevel;
		}
		// The outgoing slot becomes previousLevel, which the hero walk methods use as the start.
		// Null only sets the index to -1, with no music change or broadcast; any other slot goes
		// through the index setter, which restarts the music and broadcasts even when the episode
		// stays the same.
		private set
		{
			previousLevel = _currentLevel;
			_currentLevel = value;
			if (value == null)
			{
				_currentEpisodeIndex = -1;
			}
			else
			{
				currentEpisodeIndex = value.episodeIndex;
			}
		}
	}

	private int _currentEpisodeIndex = -1;
	public int currentEpisodeIndex
	{
		get
		{
			// A negative value means not yet known; it is then taken from currentLevel, which may
			// itself resolve lazily.
			if (_currentEpisodeIndex < 0)
			{
				LevelSlot level = currentLevel;
				if (level != null)
				{
					_currentEpisodeIndex = level.episodeIndex;
				}
			}
			return _currentEpisodeIndex;
		}
		private set
		{
			// The old value is kept so the broadcast carries both, e.g. (2, 3) when
			// ShowNextEpisode moves on from episode 2.
			int prev = _currentEpisodeIndex;
			_currentEpisodeIndex = value;

			// The episode has changed, so reset the background music
			Music bgm = Music.Instance;
			string musicStateName = string.Format ("Village_{0}", ThemeUtil.GetThemeFromEpisodeIndex(_currentEpisodeIndex));
			bgm.SetState(musicStateName);
			
			Messenger<int, int>.Broadcast("OnMapNavigateToEpisode", prev, value);
		}
	}

	protected override void OnAwake()
	{
	}

	void OnEnable()
	{
		// Listeners exist only while the manager is enabled, so a disabled manager ignores episode
		// reveal ends and returns to the loading screen.
		Messenger<int>.AddListener("OnMapEpisodeRevealEnd", SetEpisodeMode);
		Messenger.AddListener("ReturnToLoadingScreen", Reset);
	}

	void OnDisable()
	{
		Messenger<int>.RemoveListener("OnMapEpisodeRevealEnd", SetEpisodeMode);
		Messenger.RemoveListener("ReturnToLoadingScreen", Reset);
	}

	/// <summary>
	/// Puts the static map state back to its defaults; SetupMode also calls it when a level node
	/// view is entered with no battle data.
	/// </summary>
	void Reset() {
		mapMode = MapMode.MainMenuView;
		lastPlayedLevelName = null;
		lastPlayedLevelNode = new StoryPoint(-1, -1);
		ignoreLastPlayedLevel = false;
	}

	// Use this for initialization
	void Start ()
	{
		lastPlayedLevelNode.episodeIndex = -1;

		hero.Init();
		SetupMode(mapMode);

		// Check, if there is an open deeplink from Push Notification, if yes open it
		OnDemandSingletonMonoBehaviour<PushNotificationManager>.Instance.LoadDeepLink();

		OnDemandSingletonMonoBehaviour<ReviewPopupManager>.Instance.ShowReviewPopup("0");
		
		// Offers are checked only when LoadNewOffers returns false.
		if(!Store.Instance.offerManager.LoadNewOffers())
			Store.Instance.offerManager.CheckForOffers();
	}

	public MenuState menuState {
		// Looked up on each access from the button handler's GameObject.
		get { return	buttonHandler.gameObject.GetComponent<MenuState>(); }
	}

	public MapMode currentMode
	{
		get {return mapMode;}
	}

	/// <summary>
	/// Sets the mode without transitioning.
	/// </summary>
	/// <param name="mode">Mode.</param>
	public void SetModeWithoutTransitions(MapMode mode)
	{
		EnterMode (mode);
	}

	/// <summary>
	/// Use this method to hint the MapManager which map mode should be set, when we return to the map. Do not use
	/// this method while in the map.
	/// </summary>
	/// <param name="mode">Mode.</param>
	public static void SetMapModeForNextMapEntering(MapMode mode)
	{
		// Only stores the mode; Start passes it to SetupMode on the next map load.
		mapMode = mode;
	}

	public void SetupMode(MapMode mode)
	{
		// Without a network connection the map opens in the main menu, whatever mode was
		// requested.
		bool noConnection = !Online.Instance.CheckNetworkConnection();

		if(noConnection)
		{
			mapMode = MapMode.MainMenuView;
		}
		else
		{
			mapMode = mode;
		}

		// A level node view with no active battle data has nothing to return to, so Reset drops
		// back to the main menu; because of this, the LevelNodeView branch below always has battle
		// data.
		bool returningAfterBattle = (mapMode == MapMode.LevelNodeView && ClientMetaGame.MetaPlayer.activeBattleData == null);
		if(returningAfterBattle) {

			Reset();
		}

		episodeHandler.ContinueAllReachedEpisodes(EpisodeNode.LaunchMode.Setup);
		switch (mapMode)
		{
			case MapMode.MainMenuView :
				
				hero.SetToMenuModePosition();
				ShowAllLevelSlots(false);
				EventTrackingManager.Instance.LogMainMenu ();

			break;
			case MapMode.EpisodeView :
				
				ShowAllLevelSlots(true);
				SingletonMonoBehaviour<MapCameraController>.Instance.GoToEpisodeView(currentEpisodeIndex);
				// Makes OnAnimateToNextEpisodeViewEnd skip the last-played slot when it places the
				// hero.
				ignoreLastPlayedLevel = true;

			break;
			case MapMode.LevelNodeView :
				
				ShowAllLevelSlots(false);
				BattleMetaData battle =  ClientMetaGame.MetaPlayer.activeBattleData;
				int levelIndex = Episodes.Instance.GetLevelNumberForLevelId(battle.levelId);
				int episodeIndex = Episodes.Instance.GetEpisodeNumberForLevelId(battle.levelId);
				LevelSlot node = episodeHandler.GetLevelSlot(episodeIndex, levelIndex);
				currentLevel = node;
				currentEpisodeIndex = currentLevel.episodeIndex;

				SingletonMonoBehaviour<MapCameraController>.Instance.GoToLevelNodeView(MapMode.MainMenuView, Episodes.Instance.GetTotalLevelNumber(episodeIndex,levelIndex));
				hero.SetPositionTo(node, true);
				
				// After a win, if the next level in the episode is the current one, it is revealed
				// with an animation. Otherwise a star level-up shows a tooltip, clears the flag
				// and returns to the episode view, and in the remaining case the popup for the
				// played level opens again.
				if(battle.results != null && battle.results.victory) {
					int nextLevelnumber = levelIndex + 1;
					LevelSlot nextNode = episodeHandler.GetLevelSlot(episodeIndex, nextLevelnumber);
					
					if (nextNode != null)
					{
						currentEpisodeIndex = nextNode.episodeIndex;
						if (nextNode.isCurrentLevel)
						{
							StartRevealNextLevelNodeAnimation(episodeIndex, levelIndex, nextLevelnumber);
						}
						else if (ClientMetaGame.MetaPlayer.EpisodeNodeMetaData[currentEpisodeIndex].starLevelUpdated)
						{
							OnEpisodeLevelUp();
							ClientMetaGame.MetaPlayer.EpisodeNodeMetaData[currentEpisodeIndex].starLevelUpdated = false;
							GoBackFromPreBattlePopup(battle.levelId);
						}
						else
						{
							StartSinglePlayerLevel(node);
						}
					}
					else
					{
						// the next level is part of another episode or nonexistent since it doesn't live in the episodehandler
						int nextEpisodeNum = episodeIndex + 1;
						// Level 1 of the next episode decides. A new theme triggers a theme
						// reveal, and a current or locked first level triggers an episode reveal;
						// otherwise the same level-up or replay rules apply.
						nextNode = episodeHandler.GetLevelSlot(nextEpisodeNum, 1);
						if (nextNode != null)
						{
							currentEpisodeIndex = nextNode.episodeIndex;
							if (ThemeUtil.GetThemeFromEpisodeIndex(episodeIndex) != ThemeUtil.GetThemeFromEpisodeIndex(nextEpisodeNum))
							{
								Messenger<int>.Broadcast("MapThemeReveal", nextEpisodeNum);
								currentEpisodeIndex = nextEpisodeNum;
							}
							else if (nextNode.isCurrentLevel || nextNode.levelState == LevelSlot.LevelState.Locked) 
							{
								// Means the next episode should be opened with the animation. 
								Messenger<int>.Broadcast("MapEpisodeReveal", nextEpisodeNum);
								currentEpisodeIndex = nextEpisodeNum;
							}
							else if (ClientMetaGame.MetaPlayer.EpisodeNodeMetaData[currentEpisodeIndex].starLevelUpdated)
							{
								OnEpisodeLevelUp();
								ClientMetaGame.MetaPlayer.EpisodeNodeMetaData[currentEpisodeIndex].starLevelUpdated = false;
								GoBackFromPreBattlePopup(battle.levelId);
							}
							else
							{
								StartSinglePlayerLevel(node);
							}
						}
						else if (ClientMetaGame.MetaPlayer.EpisodeNodeMetaData[currentEpisodeIndex].starLevelUpdated)
						{
							OnEpisodeLevelUp();
							ClientMetaGame.MetaPlayer.EpisodeNodeMetaData[currentEpisodeIndex].starLevelUpdated = false;
							GoBackFromPreBattlePopup(battle.levelId);
						}
						else
						{
							StartSinglePlayerLevel(node);
						}

					}
				
				}
				else
				{
					StartSinglePlayerLevel(node);
				}

			break;
		}

		// The UI follows the resolved mapMode, while the broadcast carries the requested mode,
		// which differs when the offline or after-battle rules changed it.
		buttonHandler.ShowUIElements(mapMode);
		Messenger<MapMode>.Broadcast("MapModeEntered", mode);
	}
	#region EpisodeLevelUp
	/// <summary>
	/// Shows a two-second level-up tooltip that is only active in MapState.
	/// </summary>
	private void OnEpisodeLevelUp()
	{
		TooltipMessageView.TooltipMessageData tooltipMessage = new TooltipMessageView.TooltipMessageData
		{
			activeInMenuStateOptional = "MapState",
			duration = 2f,
			tooltipMessageLocalizationKey = "DF_EPISODE_LEVELUP"
		};
		
		Messenger<TooltipManager.TooltipData>.Broadcast("DisplayTooltip", tooltipMessage);
	}
	#endregion
	
	private void StartRevealNextLevelNodeAnimation(int episodeIndex, int currentLevelIndex, int toRevealLevelNodeIndex)
	{
			LevelSlot nextNode = episodeHandler.GetLevelSlot(episodeIndex, toRevealLevelNodeIndex);
			// Moving currentLevel here makes the played slot previousLevel, so
			// OnRevealAnimationStart walks the hero from it to the revealed slot; StartNextLevel,
			// passed as a callback, opens that slot's popup.
			currentLevel = nextNode;
			
			StartCoroutine(SingletonMonoBehaviour<MapCameraController>.Instance.StartRevealNextLevelAnimation(currentLevelIndex, Episodes.Instance.GetTotalLevelNumber(episodeIndex,toRevealLevelNodeIndex), HeroIsWalking(hero), StartNextLevel, OnRevealAnimationStart));

	}
	
	private Func<bool> HeroIsWalking(MapHero hero)
	{
		// The lambda reads the property each time it is called, so the camera coroutine sees the
		// hero's live walking state.
		return () => hero.IsWalkingTowardsTarget;
	}
	
	private void OnAnimateToLevelNodeEnded()
	{
		hero.WalkToTargetFromOutsideScreen(this.previousLevel, this.currentLevel);
	}
	
	private void OnRevealAnimationStart()
	{
		hero.WalkToTarget(this.previousLevel, this.currentLevel);
	}
	
	private void StartNextLevel()
	{
		StartSinglePlayerLevel(currentLevel);
	}
	
	private void SetEpisodeMode (int episode)
	{
		// Handles OnMapEpisodeRevealEnd: it runs the full episode view setup, then places the hero
		// as after an episode animation.
		SetupMode(MapMode.EpisodeView);
		OnAnimateToNextEpisodeViewEnd();		
	}
	
	/// <summary>
	/// Use this method when transitioning between modes
	/// </summary>
	/// <param name="mode">Mode.</param>
	public void EnterMode(MapMode mode)
	{
		// Entering the current mode does nothing, not even the broadcast. The main menu hides all
		// UI until OnAnimateToMainMenuEnd shows it; the other views show their UI at once.
		if (mapMode != mode)
		{
			mapMode = mode;
			switch(mapMode)
			{
				case MapMode.MainMenuView:
				{
					DragonFireSound.PlaySoundEvent(this,"Play_VILLAGE_RETURN_TO_GROUND");
					buttonHandler.ShowUIElements(MapMode.None);
					ShowAllLevelSlots(false);
					hero.ShowOrHide(false, false);
					break;
				}
				case MapMode.EpisodeView:
				{
					ShowAllLevelSlots(true);
					buttonHandler.ShowUIElements(mapMode);
					hero.ShowOrHide(false, false);
					break;
				}
				case MapMode.LevelNodeView:
				{
					ShowAllLevelSlots(false);
					buttonHandler.ShowUIElements(mapMode);
					break;
				}
			}
			Messenger<MapMode>.Broadcast("MapModeEntered", mode);
		}
	}
	
	private void EnterModeCameraAnimationEnded()
	{
		// Only the main menu defers its UI to the end of the camera animation; the other views
		// need nothing here.
		switch(mapMode)
		{
		case MapMode.MainMenuView:
		{
			buttonHandler.ShowUIElements(mapMode);
			break;
		}
		case MapMode.EpisodeView:
		{
			break;
		}
		case MapMode.LevelNodeView:
		{
			break;
		}
		}
	}
	
	public void StartSinglePlayerLevel(LevelSlot obj)
	{
		// Nothing happens when the handler has no node at the slot's episode and node indices.
		EpisodeNode node = episodeHandler.GetNode(obj.episodeIndex, obj.nodeIndex);

		if (node)
		{
			PreBattlePopup.InitData popUpData = new PreBattlePopup.InitData();
			popUpData.episode = obj.episodeIndex;
			popUpData.levelId = obj.levelId;
			
			SaveLastPlayerLevel(obj);

			// When level is selected, set level in game settings
			LevelLoader.gameSettings.SetLevel(obj.levelId);

			// Stage counts reveal nodes from node 0 through the slot's node, inclusive: with
			// reveal nodes at 0 and 2 and a nodeIndex of 2, stage is 2.
			popUpData.stage = 0;
			int i = 0;
			for (; episodeHandler.GetNode(obj.episodeIndex, i) != null; i++)
			{
				if (episodeHandler.GetNode(obj.episodeIndex, i) is RevealLevelNode)
				{
					popUpData.stage++;
				}
				
				if (i == obj.nodeIndex)
				{
					break;
				}
			}
			
			// Max stage counts started reveal nodes along the run from node 0 and stops at the
			// first node that is not started; with nodes 0 to 3 started and node 4 not, only
			// reveal nodes among 0 to 3 count. Without metadata for the episode it stays at its
			// initial value.
			i = 0;
			ClientMetaPlayer.EpisodeMetaDataContainer container = null;
			ClientMetaGame.MetaPlayer.EpisodeNodeMetaData.TryGetValue(obj.episodeIndex, out container);
			for (; episodeHandler.GetNode(obj.episodeIndex, i) != null && container != null; i++)
			{
				if (episodeHandler.GetNode(obj.episodeIndex, i) is RevealLevelNode && container.IsNodeStarted(i))
				{
					popUpData.maxStage++;
				}
				
				if (!container.IsNodeStarted(i))
				{
					break;
				}			
			}
			
			menuState.PushChild ("PreBattlePopup", popUpData, false);
		}
	}

	public void SaveLastPlayerLevel(LevelSlot obj)
	{
		lastPlayedLevelNode = new StoryPoint(obj.episodeIndex, obj.nodeIndex);
		lastPlayedLevelName = obj.levelId;
	}

	LevelSlot GetLastPlayedLevelSlot(){
		// Returns null when no level was played or when the ignore flag is set.
		if(!string.IsNullOrEmpty(lastPlayedLevelName) && !ignoreLastPlayedLevel)
		{
			int episodeIndex = Episodes.Instance.GetEpisodeNumberForLevelId(lastPlayedLevelName);
			int levelIndex = Episodes.Instance.GetLevelNumberForLevelId(lastPlayedLevelName);
			return episodeHandler.GetLevelSlot(episodeIndex, levelIndex);
		}
		else
		{
			return null;
		}
	}
	
	public void ShowAllLevelSlots(bool show)
	{
		for (int i = 0; i < episodeHandler.levelSlots.Count; i++)
		{
			episodeHandler.levelSlots[i].Show(show);
		}
		// The connectors between nodes are shown and hidden together with the slots.
		inBetweenNodes.SetActive(show);
	}

	public void OnLevelSlotClicked (LevelSlot obj)
	{
		// Locked slots ignore clicks. currentLevel is set before the mode change so the callbacks
		// use the clicked slot: the camera animation ends in OnLevelNodeReached, which walks the
		// hero, and OnHeroTargetReached then opens the popup.
		if (obj.levelState != LevelSlot.LevelState.Locked)
		{
			DragonFireSound.PlaySoundEvent(obj, "Play_VILLAGE_SELECT_LEVEL");
			
			currentLevel = obj;
			
			int unlockIndex = episodeHandler.GetLevelIndex(obj.node);
			EnterMode(MapMode.LevelNodeView);
			
			SingletonMonoBehaviour<MapCameraController>.Instance.AnimateToLevelNodeView(MapMode.EpisodeView, unlockIndex, OnLevelNodeReached);
		}
	}
	
	private void OnLevelNodeReached()
	{
		hero.WalkToTargetFromOutsideScreen(this.previousLevel, this.currentLevel,OnHeroTargetReached);
		
		EnterModeCameraAnimationEnded();
	}
	
	private void OnHeroTargetReached()
	{			
		StartSinglePlayerLevel(currentLevel);
	}

	public void GoBackFromPreBattlePopup (string levelId)
	{
		int levelNumber = Episodes.Instance.GetLevelNumberForLevelId(levelId);
		int episodeNumber = Episodes.Instance.GetEpisodeNumberForLevelId(levelId);
		
		LevelSlot levelSlot = episodeHandler.GetLevelSlot (episodeNumber, levelNumber);
		
		if (levelSlot != null)
		{
			hero.SetPositionTo(levelSlot, false);
			currentLevel = levelSlot;
		}
		
		// EnterMode runs after the animation starts; OnAnimateToEpisodeViewEnded shows the hero
		// only if the mode is still EpisodeView when it fires.
		SingletonMonoBehaviour<MapCameraController>.Instance.AnimateToEpisodeView(MapMode.LevelNodeView,
		                                                                          episodeNumber,
		                                                                          episodeNumber,
		                                                                          OnAnimateToEpisodeViewEnded, levelNumber);
		
		EnterMode (MapMode.EpisodeView);
	}
	
	private void OnAnimateToEpisodeViewEnded()
	{
		if(mapMode != MapMode.EpisodeView)
			return;
		
		hero.ShowOrHide(true, false);
		
		EnterModeCameraAnimationEnded();
	}
	
	public bool OnBuildingClicked(Building building)
	{	
		// Buildings react only in the main menu; there every building returns true, including one
		// whose name key matches no case.
		bool ret = false;
		switch (mapMode)
		{
			case MapMode.MainMenuView :
			{
				string nameKey = building.buildingNameKey;

				switch(nameKey)
				{
					case "DeckBuilder":
					{
						DragonFireSound.PlaySoundEvent(building, "Play_VILLAGE_ENTER_DB");
						EnteringDeckBuilder();
						break;
					}
					case "DailyShop":
					{
						DragonFireSound.PlaySoundEvent(building, "Play_VILLAGE_ENTER_SHOP");
						EnteringDailyShop();
						break;
					}
					case "BoardGameStore":
					{
						DragonFireSound.PlaySoundEvent(building, "Play_VILLAGE_ENTER_PVP");
						EnteringBoardGameStore();
						break;
					}
				}
				ret = true;
				break;
			}
		}
		return ret;
	}
	
	/// <summary>
	/// Use these 3 entering methods when transitioning between deckbuilding / dailyshop / boardgamestore entering.
	/// </summary>
	public void EnteringDeckBuilder()
	{
		LevelLoader.LoadDeckBuilding(GameMode.SinglePlayer);
	}
	
	public void EnteringDailyShop()
	{
		EventTrackingManager.ShopTrackedData.Currency = "Coins";
		EventTrackingManager.ShopTrackedData.Source = "DailyShop";
		LevelLoader.LoadScene("DailyShopScene");
	}
	
	public void EnteringBoardGameStore()
	{
		EventTrackingManager.ShopTrackedData.Currency = "PVPCurrency";
		EventTrackingManager.ShopTrackedData.Source = "BoardGameStore";

		// The store scene is loaded with the game settings switched to multiplayer.
		LevelLoader.gameSettings.Mode = GameMode.MultiPlayer;
		
		LevelLoader.LoadScene("BoardGameStoreScene");
	}

	public void ShowNextEpisode()
	{
		if (CanNavigateToNextEpisode())
		{
			// The index setter restarts the music and broadcasts before the camera moves from the
			// old episode to the new one; the hero stays hidden until
			// OnAnimateToNextEpisodeViewEnd places it.
			currentEpisodeIndex = currentEpisodeIndex + 1;
			
			SingletonMonoBehaviour<MapCameraController>.Instance.AnimateToEpisodeView(MapMode.EpisodeView,
			                                                                          currentEpisodeIndex - 1,
			                                                                          currentEpisodeIndex,
			                                                                          OnAnimateToNextEpisodeViewEnd);
			hero.ShowOrHide(false, false);
		}
	}

	public void ShowPreviousEpisode()
	{
		if (CanNavigateToPreviousEpisode())
		{
			currentEpisodeIndex = currentEpisodeIndex - 1;
			
			SingletonMonoBehaviour<MapCameraController>.Instance.AnimateToEpisodeView(MapMode.EpisodeView,
			                                                                          currentEpisodeIndex + 1,
			                                                                          currentEpisodeIndex,
			                                                                          OnAnimateToNextEpisodeViewEnd);
			hero.ShowOrHide(false, false);
		}
	}
	
	private void OnAnimateToNextEpisodeViewEnd()
	{
		// Does nothing outside the episode view, for example once the player has returned to the
		// main menu.
		if(mapMode != MapMode.EpisodeView)
		{
			return;
		}
		
		RevealLevelNode revealNode = episodeHandler.GetActiveEpisodeRevealedNode() as RevealLevelNode;
		LevelSlot levelSlot = GetLastPlayedLevelSlot();
		// The hero goes to the active revealed level if it is in this episode, otherwise to the
		// last played slot if that is in this episode, otherwise to level 1 of the episode.
		LevelSlot newLevelSlot = null;

		if (revealNode.episodeIndex == currentEpisodeIndex)
		{
			int currentLevelIndex = Episodes.Instance.GetLevelNumberForLevelId(revealNode.levelId);
			// This local shadows the property for the rest of the block.
			int currentEpisodeIndex = Episodes.Instance.GetEpisodeNumberForLevelId(revealNode.levelId);
			newLevelSlot = episodeHandler.GetLevelSlot(currentEpisodeIndex, currentLevelIndex);
		}
		else if (levelSlot != null && levelSlot.episodeIndex == currentEpisodeIndex)
		{
			newLevelSlot = levelSlot;
		}
		else
		{
			newLevelSlot = episodeHandler.GetLevelSlot(currentEpisodeIndex, 1);
		}
		
		hero.SetPositionTo(newLevelSlot, false);
		hero.ShowOrHide(true, false);
		currentLevel = newLevelSlot;
		EnterModeCameraAnimationEnded();
	}
	
	public bool CanNavigateToPreviousEpisode()
	{
		// The lowest reachable index is 1: from episode 2 the check is 1 > 0 and passes, and from
		// episode 1 it fails.
		return currentEpisodeIndex - 1 > 0;
	}
	
	public bool CanNavigateToNextEpisode()
	{
		// With the UNLOCK_ALL_LEVELS preference set, navigation runs up to the count of Episodes
		// levels; otherwise it stops at the episode of the active revealed node.
		if(PlayerPrefs.GetInt("UNLOCK_ALL_LEVELS", 0) > 0)
		{
			return currentEpisodeIndex < Episodes.Instance.levels.Count;
		}
		
		return currentEpisodeIndex < episodeHandler.GetActiveEpisodeRevealedNode().episodeIndex;
	}

	public void OnBackButtonPressed()
	{
		if (mapMode != MapMode.MainMenuView)
		{
			GoToMainMenuMode();

			DragonFireSound.PostEvent("Play_Back", gameObject,null,null);
		}
	}
	
	private void GoToMainMenuMode()
	{
		// The camera animation starts first, then EnterMode hides the UI and hero until
		// OnAnimateToMainMenuEnd restores them.
		SingletonMonoBehaviour<MapCameraController>.Instance.AnimateToMainMenuView(OnAnimateToMainMenuEnd, currentEpisodeIndex);
		
		EnterMode(MapMode.MainMenuView);
	}
	
	private void OnAnimateToMainMenuEnd()
	{
		hero.SetToMenuModePosition();
		hero.ShowOrHide(true, false);
		EnterModeCameraAnimationEnded();
	}

	public void HandleContinueButtonClick(){
		
		// Outside the episode view, this jumps to the episode of the last played slot and animates
		// there from the main menu view.
		if (mapMode != MapMode.EpisodeView)
		{
			LevelSlot levelSlot = GetLastPlayedLevelSlot();			
			currentLevel = (levelSlot != null) ? levelSlot : null;
			currentEpisodeIndex = currentLevel.episodeIndex;
			SingletonMonoBehaviour<MapCameraController>.Instance.AnimateToEpisodeView(MapMode.MainMenuView, currentEpisodeIndex, currentEpisodeIndex,OnAnimateToNextEpisodeViewEnd);
			
			EnterMode(MapMode.EpisodeView);
		}
	}
	
	protected override void OnDestroy()
	{
		base.OnDestroy();
	}
}
}
