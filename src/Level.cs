using System;
using System.Linq;
using UnityEngine;

namespace PrivoTro.DragonFire
{
	/// <summary>
	/// The battle being played, built from its level config: where heroes start, who the boss is
	/// and how many stickers its cards grow with. Each mode decides when it is finished and how it
	/// scrolls.
	/// </summary>
	[Serializable]
	public abstract class Level
	{
		/// <summary>
		/// How far inside the visible edge of the field a hero starts.
		/// </summary>
		public const float HeroStartInset = 1.5f;

		protected Level(BattleLogic logic, LevelConfig config)
		{
			Logic = logic;
			Config = config;
			LevelId = config.Id;
		}

		/// <summary>
		/// Config stays null when the id is unknown or no levels are loaded yet.
		/// </summary>
		protected Level(BattleLogic logic, string id)
		{
			Logic = logic;
			LevelId = id;
			if (LevelConfigs.Levels != null && id != null)
			{
				Config = LevelConfigs.GetLevel(id);
			}
		}

		public BattleLogic Logic { get; protected set; }

		public LevelConfig Config { get; protected set; }

		public string LevelId { get; private set; }

		/// <summary>
		/// The config's numeric id, -1 without a config.
		/// </summary>
		public int Id
		{
			get { return Config != null ? Config.IntId : -1; }
		}

		public abstract bool Finished { get; }

		public abstract string environment { get; }

		public virtual string ambience
		{
			get { return Config != null ? Config.ambience : null; }
		}

		public abstract float ScrollOffset { get; set; }

		private LevelStage LastStage
		{
			get { return Config != null && Config.Stages != null ? Config.Stages.LastOrDefault() : null; }
		}

		/// <summary>
		/// The boss card of the last stage; null when the level has no stages.
		/// </summary>
		public virtual Card Boss
		{
			get
			{
				LevelStage stage = LastStage;
				CardConfig config = stage != null ? CardConfigs.GetCardById(stage.Boss) : null;
				return config != null ? new Card(config) : null;
			}
		}

		/// <summary>
		/// The opponent's profile: the last stage's player.
		/// </summary>
		public virtual MetaPlayer BossMetaPlayer
		{
			get
			{
				LevelStage stage = LastStage;
				return stage != null ? stage.MetaPlayer : null;
			}
		}

		/// <summary>
		/// A hero starts on the middle line, HeroStartInset inside its own edge of the unscrolled
		/// field: team A on the left, team B on the right.
		/// </summary>
		public Vector3 GetInitialHeroPosition(Team team)
		{
			BattleAreaBounds bounds = SingletonMonoBehaviour<BattleAreaBounds>.Instance;
			if (bounds == null)
			{
				return Vector3.zero;
			}

			float z = 0.5f * (bounds.frontBound + bounds.backBound);
			Vector2 edges = bounds.GetBattleAreaBounds(0f, z);
			float x = team == Team.PlayerA ? edges.x + HeroStartInset : edges.y - HeroStartInset;
			return new Vector3(x, 0f, z);
		}

		public virtual Vector3 GetInitialHeroPositionWithScroll(Team team)
		{
			Vector3 position = GetInitialHeroPosition(team);
			position.x += ScrollOffset;
			return position;
		}

		/// <summary>
		/// The stickers each enemy card grows with here: the level's base plus its step for every
		/// star the player has earned on it.
		/// </summary>
		public int GetStickerAmount()
		{
			if (Config == null)
			{
				return 0;
			}
			return Config.GetStickerAmount(ClientMetaGame.MetaPlayer.GetEpisodeStarLevel(Config.IntId));
		}
	}
}
