/*
 * A CardStat for a card's tech-tree slots that always reports itself as changed and upgradable,
 * and renders "current/max" from the card's tech tree rather than from stored values. Both methods
 * dereference card, so a card must be passed.
 */
namespace PrivoTro.DragonFire
{
	public class CardStatUpgradeLevel : CardStat
	{
		public CardStatUpgradeLevel(CardStatConfig config) : base(config)
		{
		}
		
		public override bool HasChanged
		{
			get
			{
				return true;
			}
		}
		
		public override bool HasUpgrade
		{
			get
			{
				return true;
			}
		}
		
		public override string Format(CardStatConfig.ValueType current, CardStatConfig.FormatType formatType, Card card = null)
		{
			// Example: 2 stickered slots and 4 non-stickered stickers in the level give currentNum
			// 3, maxNum 7 and the text "3/7".
			int currentNum = card.techTree.GetNumStickeredSlots() + 1;
			int numNonStickeredStickersInCurrentLvl = card.techTree.NonStickeredStickersInLevel();
			int numNonStickeredStickersInNextLvl = card.techTree.NonStickeredStickersInLevel(card.starLevel + 1);
			int maxNum = currentNum + numNonStickeredStickersInCurrentLvl;
			bool filledTreeNoSlots = numNonStickeredStickersInCurrentLvl == 0;
			
			if (current == CardStatConfig.ValueType.CurrentValue)
			{
				return currentNum + "/" + maxNum;
			}
			else if (card.techTree.IsStarLevelFilled() && filledTreeNoSlots && numNonStickeredStickersInNextLvl > 0)
			{
				return "+" + numNonStickeredStickersInNextLvl;
			}
			return string.Empty;
		}
		
		public override string LerpFromPrevious(float t, CardStatConfig.FormatType format, Card card = null)
		{
			int currentNum = card.techTree.GetNumStickeredSlots() + 1;
			int numNonStickeredStickersInLevel = card.techTree.NonStickeredStickersInLevel();
			int maxNum = currentNum + numNonStickeredStickersInLevel;
			
			// If the stored minimum moved, the first number animates between the previous and
			// current maxima; otherwise the maximum counts up from currentNum to maxNum as t goes
			// from 0 to 1.
			if (statusPreviousMin != statusCurrentMin)
			{
				return UnityEngine.Mathf.Round(UnityEngine.Mathf.Lerp(statusPreviousMax, statusCurrentMax, t)) + "/" + maxNum;
			}
			
			return currentNum + "/" + UnityEngine.Mathf.Round(UnityEngine.Mathf.Lerp(currentNum, maxNum, t));
		}
	}
}
