/*
 * Level for scrolling battles. Finished reads the finish flag on the ScrollBattleConfig singleton,
 * while the boss and boss player come from the config passed to the constructor. ScrollOffset is a
 * plain stored value that the moving-battle state writes each tick.
 */
using System;
using UnityEngine;

namespace PrivoTro.DragonFire
{
	[Serializable]
	public class ScrollLevel : Level
	{
		public ScrollLevel(ScrollBattleConfig config, BattleLogic logic, string id) : base(logic, id)
		{
			sceneConfig = config;
		}

		public override bool Finished { get { return SingletonMonoBehaviour<ScrollBattleConfig>.Instance.finish; } }

		public override string environment { get { return null; } }

		public override float ScrollOffset { get { return _ScrollOffset; } set { _ScrollOffset = value; } }

		public override Vector3 GetInitialHeroPositionWithScroll(Team team)
		{
			Vector3 p = GetInitialHeroPosition(team);
			// Example: an initial hero x of 2 with battleScreenOffset 10 gives x = 12, with y and
			// z unchanged.
			p.x += sceneConfig.battleScreenOffset;
			return p;
		}

		public override Card Boss { get { return sceneConfig.boss; } }
		public override MetaPlayer BossMetaPlayer { get { return sceneConfig.bossMetaPlayer; } }

		ScrollBattleConfig sceneConfig;

		float _ScrollOffset;
	}
}
