using UnityEngine;

namespace PrivoTro.DragonFire
{
	/// <summary>
	/// A player the computer plays. While enabled and its hero stands, it looks at its hand every
	/// thinkInterval seconds of battle time and plays the card the evaluator rates best, once it
	/// has the mana for it. Units go to a random spot on its side; spells go where the evaluator
	/// aims them.
	/// </summary>
	public class AIPlayer : Player
	{
		public float thinkInterval = 1f;

		private float thinkTimer;
		private AICardEvaluator evaluator;

		public override void Tick(float delta)
		{
			base.Tick(delta);

			if (!enabled || Hero == null)
			{
				return;
			}

			thinkTimer -= delta;
			if (thinkTimer > 0f)
			{
				return;
			}
			thinkTimer = thinkInterval;

			if (evaluator == null)
			{
				evaluator = new AICardEvaluator(this);
			}

			AICardEvaluator.CardResult result = evaluator.ComputeCardWithHighScore();
			Card card = result.card;
			if (card == null || !Mana.HasMana(card.config.ManaCost))
			{
				return;
			}

			Vector3 position = card.config.Type == CardType.Spell ? result.position : GetRandomPositionInsidePlayBounds(card);
			PlayCard(card.config.Id, position);
		}
	}
}
