/*
 * Makes a clickable test button with three modes, chosen by which Init overload ran: broadcast a
 * unit state, push the boss-entrance game state, or broadcast spawn activation. The Unit.State
 * overload leaves state unchanged, and its default is UnitState, the enum's first member.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace PrivoTro.DragonFire
{
    public class TestUnitState : MonoBehaviour, IPointerClickHandler
    {
        public enum State
        {
            UnitState,
            BossEntrance,
            SpawnActivation
        }

        public Text stateText;
        public Unit.State unitState;
        public State state;

        public void Init(Unit.State state)
        {
            unitState = state;
            stateText.text = state.ToString();
        }

        public void Init(State state)
        {
            this.state = state;
            stateText.text = state.ToString();
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            switch (state)
            {
                case State.UnitState:
                    Messenger<Unit.State>.Broadcast("TestBattleUnitSetState", unitState);
                    break;
                case State.BossEntrance:
                    // Boss entrance goes directly to the battle logic's state stack, not through a
                    // message.
                    BattleField.Instance.handler.Logic.PushState(GameState.State.BossEntrance);
                    break;
                case State.SpawnActivation:
                    Messenger<State>.Broadcast("TestBattleUnitSetExtraState", state);
                    break;
            }
        }
    }
}
