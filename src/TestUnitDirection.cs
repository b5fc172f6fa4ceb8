/*
 * Makes a clickable test button that shows a direction's name and, on click, broadcasts that
 * direction for test unit handlers to apply.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace PrivoTro.DragonFire
{
	public class TestUnitDirection : MonoBehaviour, IPointerClickHandler
	{
		public Text stateText;
		public Direction direction;
		
		public void Init(Direction direction)
		{
			this.direction = direction;
			stateText.text = direction.ToString();
		}

		public void OnPointerClick(PointerEventData eventData)
		{
			Messenger<Direction>.Broadcast("TestBattleUnitSetDirection", direction);
		}
	}
}
