using UnityEngine;

namespace PrivoTro.DragonFire
{
	///<summary>
	/// A computer controlled player. While enabled it picks the best scored card of its hand
	/// with AICardEvaluator and plays it as soon as it has the mana for it.
	///</summary>
	public class AIPlayer : Player
	{
		///<summary>
		/// Seconds of game time between two decisions.
		///</summary>
		public float decisionInterval = 1f;

		private float decisionDelay = 0f;

		private AICardEvaluator evaluator;

		public override void Setup(BattleLogic logic, MetaPlayer meta, Team team)
		{
			base.Setup(logic, meta, team);
			evaluator = new AICardEvaluator(this);
		}

		///<summary>
		/// The game ticks players whether or not they are enabled, so a disabled AI keeps its
		/// mana and hand going but plays nothing.
		///</summary>
		public override void Tick(float delta)
		{
			base.Tick(delta);

			if(!enabled || evaluator == null)
				return;

			decisionDelay += delta;
			if(decisionDelay < decisionInterval)
				return;
			decisionDelay = 0f;

			AICardEvaluator.CardResult result = evaluator.ComputeCardWithHighScore();
			Card card = result.card;
			// The best card is waited for until its mana is there, instead of spending on a lesser one.
			if(card == null || !Mana.HasMana(card.config.ManaCost))
				return;

			Vector3 position = result.position;
			// The evaluator places spells only; units go to a free spot on this player's side.
			if(card.config.Type == CardType.Character)
			{
				position = GetRandomPositionInsidePlayBounds(card);
			}

			PlayCard(card.config.Id, position);
		}
	}
}
