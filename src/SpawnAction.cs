using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace PrivoTro.DragonFire
{
	/// <summary>
	/// Brings the listed cards onto the field at this object's position when triggered. The cards
	/// grow with the level's stickers plus their own first level entry.
	/// </summary>
	[AddComponentMenu("Levels/Actions/SpawnAction")]
	public class SpawnAction : LevelAction
	{
		/// <summary>
		/// Distance along the depth between cards spawned together.
		/// </summary>
		private const float CardSpacing = 1f;

		public static List<SpawnAction> spawners = new List<SpawnAction>();

		public event Action<SpawnAction> OnActivated;

		public Team team = Team.PlayerB;

		public List<CardSerializedData> CardSerializedList = new List<CardSerializedData>();

		public IEnumerable<Card> Cards
		{
			get
			{
				int stickers = 0;
				if (BattleField.Instance != null && BattleField.Instance.handler != null && BattleField.Instance.handler.Logic.Level != null)
				{
					stickers = BattleField.Instance.handler.Logic.Level.GetStickerAmount();
				}
				return CardSerializedList.Select(data => data.getLeveledCard(stickers));
			}
		}

		void Awake()
		{
			spawners.Add(this);
		}

		void OnDestroy()
		{
			spawners.Remove(this);
		}

		protected override void Run(ILevelTrigger trigger)
		{
			BattleLogic battle = BattleField.Instance.handler.Logic;
			List<Card> cards = Cards.Where(card => card != null).ToList();

			for (int i = 0; i < cards.Count; i++)
			{
				// Cards spread around the spawner along the depth: three cards go to -1, 0 and 1.
				Vector3 position = transform.position;
				position.z += (i - (cards.Count - 1) * 0.5f) * CardSpacing;
				battle.AddUnit(cards[i], position, team);
			}

			if (OnActivated != null)
			{
				OnActivated(this);
			}
		}

		public IEnumerable<CardRequirementInfo> requiredCards()
		{
			foreach (CardSerializedData data in CardSerializedList)
			{
				CardConfig config = CardConfigs.GetCardById(data.cardId);
				yield return new CardRequirementInfo { cardId = data.cardId, isBoss = config != null && config.isBoss, notRequired = false };
			}
		}

		public IEnumerable<SoundNameAndBank> requiredSounds()
		{
			foreach (CardSerializedData data in CardSerializedList)
			{
				CardConfig config = CardConfigs.GetCardById(data.cardId);
				if (config != null && !string.IsNullOrEmpty(config.soundBank))
				{
					yield return new SoundNameAndBank { soundName = string.Empty, soundBankName = config.soundBank };
				}
			}
		}

		public static IEnumerable<CardRequirementInfo> allRequiredCards()
		{
			return spawners.Where(spawner => spawner != null).SelectMany(spawner => spawner.requiredCards()).ToList();
		}

		public static IEnumerable<SoundNameAndBank> allRequiredSounds()
		{
			return spawners.Where(spawner => spawner != null).SelectMany(spawner => spawner.requiredSounds()).ToList();
		}
	}
}
