/*
 * Holds per-scene settings for scroll battles. It works out the theme and music from the scene
 * name and level config, tracks game start and boss state, and computes card and sound-bank
 * requirements from the level triggers. OnAwake hooks the StartGame message and the battle-handler
 * request so the battle field gets a ScrollBattleHandler, and OnDestroy unhooks both. Start sets a
 * boss from the meta player's "Hero" card when none is set, then builds bossMetaPlayer from the
 * required card ids. Both requirement properties collect from firstTriggers through
 * AddTriggerRequirements and differ in how notRequired is merged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;

namespace PrivoTro.DragonFire {
	[RequireComponent(typeof(ScrollBattleLoader))]
	public class ScrollBattleConfig : SingletonMonoBehaviour<ScrollBattleConfig> {
		public const string LevelSimulation = "DeckStarSimulation";
		public const string WinLoseCheat = "WinLoseCheat";

		private string _theme;
		/// <summary>
		/// Group 2 is the segment just before the last underscore that still has one after it,
		/// because greedy group 1 swallows earlier underscores: "A_B_C_D" gives group 1 "A_B" and
		/// group 2 "C".
		/// </summary>
		public Regex parseLevelNameRE = new Regex(@"^(\w+)_(\w+)_.*", RegexOptions.IgnoreCase);

		private Level level { get { return BattleField.Instance.handler.Logic.Level; } }
		public string theme {
			get {
				// The theme is cached after the first match; if the scene name never matches, it
				// stays null and is re-parsed on every read.
				if (_theme == null) {
					string sceneName = gameObject.scene.name; //("Scroll06_Darwin_1")
					var levelTypeAndTheme = parseLevelNameRE.Match(sceneName);
					if (levelTypeAndTheme.Success)
					{
						string themeName = levelTypeAndTheme.Groups[2].ToString(); // "Darwin")
						int themeIndex = ThemeUtil.GetThemes().FindLastIndex(s => themeName.IndexOf(s, StringComparison.OrdinalIgnoreCase) >= 0);
						_theme = ThemeUtil.GetThemes()[Mathf.Max(themeIndex, 0)];
					}
				}

				return _theme;
			}
		}

		public string CurrentMusic {
			get {
				// Priority is boss override (only while a boss is on the field), then the level's
				// sound-state override, then "Battle_" plus the theme.
				if(BattleField.Instance.handler.Logic.bossOnBattleField && !String.IsNullOrEmpty(bossMusicOverride))
					return bossMusicOverride;
				if (!string.IsNullOrEmpty(level.Config.overrideSoundState))
					return level.Config.overrideSoundState;
				return "Battle_" + theme;
			}
		}

		public static string bossMusicOverride;
		/// <summary>
		/// Stores the result in the static field so CurrentMusic returns it while a boss is
		/// present; being static, it is shared by every instance and survives between battles until
		/// reassigned.
		/// </summary>
		public static string BossMusic(Unit boss) {
			bossMusicOverride = "Boss_" + boss.card.config.theme;
			return bossMusicOverride;
		}

		[NonSerialized]
		public Card boss;

		[NonSerialized]
		public float battleScreenOffset;

		[NonSerialized]
		public float playerACameraOffset = -3.5f;

		[NonSerialized]
		public MetaPlayer bossMetaPlayer;

		[NonSerialized]
		public bool finish = false;

		[NonSerialized]
		public bool? winOverride;

		[NonSerialized]
		public bool gameStarted = false;

		[NonSerialized]
		public bool bossIsPhoneCommander;

		[NonSerialized]
		public bool onlyBosses;

		protected override void OnAwake()
		{
			Messenger<int>.AddListener("StartGame", OnGameStarted);
			enabled = GameManagers.Loaded;

			// The handler returns the ScrollBattleHandler component, reusing one already on the
			// battle field if present.
			BattleField.BattleHandlerCreationRequest += OnBattleHandlerCreationRequest;
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();
			Messenger<int>.RemoveListener("StartGame", OnGameStarted);
			BattleField.BattleHandlerCreationRequest -= OnBattleHandlerCreationRequest;
		}

		void Start()
		{
			if (boss == null && ClientMetaGame.MetaPlayer != null)
			{
				var bossSerializedCardStub = new CardSerializedData();
				{
					bossSerializedCardStub.cardId = ClientMetaGame.MetaPlayer.FindCardByNameKey("Hero").config.Id; // use the player boss
				}
				boss = bossSerializedCardStub.getCard();
			}

			// Deferred query over SpawnAction.allRequiredCards, passed as both MetaPlayer
			// arguments.
			var requiredCardIds = requiredCards.Select(cardRequirementInfo => cardRequirementInfo.cardId);

			bossMetaPlayer = new MetaPlayer(requiredCardIds, requiredCardIds);
		}

		private void OnGameStarted(int arg1)
		{
			gameStarted = true;
		}

		private BattleHandler OnBattleHandlerCreationRequest(BattleField battleField)
		{
			return battleField.GetOrAddComponent<ScrollBattleHandler>();
		}

		public IEnumerable<CardRequirementInfo> requiredCards { get{ return SpawnAction.allRequiredCards(); } }

		public IEnumerable<SoundNameAndBank> allRequiredSounds() { return SpawnAction.allRequiredSounds().Concat(SoundAction.allRequiredSounds()).ToList(); }

		/// <summary>
		/// Enabled, non-null triggers ordered left to right by x position, so the first one is the
		/// leftmost.
		/// </summary>
		public IEnumerable<LevelTrigger> triggers { get { return LevelTrigger.triggers.Where(trigger => trigger != null && trigger.enabled).OrderBy(trigger => trigger.transform.position.x); } }

		public IEnumerable<LevelTrigger> firstTriggers  {
			get {
				// Non-collider triggers are always kept; collider triggers are kept only within
				// one front-bound width of the leftmost trigger, e.g. first at x=10 with width 20
				// keeps colliders at x up to 30.
				var firstTrigger = triggers.FirstOrDefault();
				var screenSize = BattleAreaBounds.Instance.frontBoundSize;
				return LevelTrigger.triggers
					.Where(trigger => trigger != null && trigger.enabled)
					.Select(trigger => new { trigger, everStop = !(trigger is ColliderTrigger)})
					.Select(a => new { a, isCloseToTheFirst = (a.trigger is ColliderTrigger) && (((ColliderTrigger)a.trigger).transform.position.x <= firstTrigger.transform.position.x + screenSize)})
					.Where(a => a.a.everStop || a.isCloseToTheFirst)
					.Select(a => a.a.trigger);
			}
		}

		public LevelRequirements levelRequirements {
			get {
				List<CardRequirementInfo> requiredCards = new List<CardRequirementInfo> ();
				HashSet<string> requiredSoundBanks = new HashSet<string> ();
				// Unlike firstLevelRequirements, banks from every spawn and sound action are
				// included, and the set removes duplicates.
				requiredSoundBanks.UnionWith(allRequiredSounds().Select(entry => entry.soundBankName));

				foreach (var trigger in firstTriggers)
					AddTriggerRequirements (trigger, requiredCards, requiredSoundBanks);

				requiredCards = requiredCards // ignore notRequired setting when two cards with the same ID have differently set requirements. Used in DS_CrownRerun_3 by BossEnrage and BossWeaken - originally both bosses were probably meant to periodically return. In any case they should not be required anymore.
					.Select(info => new CardRequirementInfo { cardId = info.cardId, isBoss = info.isBoss, notRequired = false })
					.ToList();

				// Every card from any spawn action is appended as not required, so cards outside
				// the first triggers stay optional.
				foreach (var card in this.requiredCards)
					requiredCards.Add(new CardRequirementInfo { cardId = card.cardId, isBoss = card.isBoss, notRequired = true });
				// Entries are grouped by id and boss flag, and a group is optional only if none of
				// its entries is required: card X in a first trigger plus the full list is
				// required, while card Y only in the full list is optional.
				return new LevelRequirements {
					requiredCardsInfo = requiredCards.GroupBy(card => new { card.cardId, card.isBoss }, card => card)
						.Select(g => new CardRequirementInfo {cardId=g.Key.cardId, isBoss=g.Key.isBoss, notRequired=g.Where(info => !info.notRequired).Count() == 0})
						.ToArray(),
					requiredSoundBanks = requiredSoundBanks.Select(x => new SoundNameAndBank {soundName=string.Empty, soundBankName=x}).ToArray(),
				};
			}
		}

		public LevelRequirements firstLevelRequirements {
			get {
				List<CardRequirementInfo> requiredCards = new List<CardRequirementInfo> ();
				HashSet<string> requiredSoundBanks = new HashSet<string> ();

				foreach (var trigger in firstTriggers)
					AddTriggerRequirements (trigger, requiredCards, requiredSoundBanks);

				// Only cards and banks from the first triggers are listed, all marked required,
				// and sound names are left empty.
				return new LevelRequirements {
					requiredCardsInfo = requiredCards.GroupBy(card => new { card.cardId, card.isBoss }, card => card)
						.Select(g => new CardRequirementInfo {cardId=g.Key.cardId, isBoss=g.Key.isBoss, notRequired = false})
						.ToArray(),
					requiredSoundBanks = requiredSoundBanks.Select(x => new SoundNameAndBank {soundName=string.Empty, soundBankName=x}).ToArray(),
				};
			}
		}

		private void AddTriggerRequirements(LevelTrigger trigger, List<CardRequirementInfo> requiredCards, HashSet<string> requiredSoundBanks) {
			foreach (LevelTrigger.Entry entry in trigger.levelActions) {
				LevelAction action = entry.action;
				// Actions that are not SpawnActions cast to null, and AddRequirements skips them.
				AddRequirements (action as SpawnAction, requiredCards, requiredSoundBanks);
			}
		}
			
		private void AddRequirements(SpawnAction spawnAction, List<CardRequirementInfo> requiredCards, HashSet<string> requiredSoundBanks) {
			if (spawnAction != null) {
				requiredCards.AddRange (spawnAction.requiredCards ());
				requiredSoundBanks.UnionWith (spawnAction.requiredSounds().Select (entry => entry.soundBankName));
			}
		}
	}
}
