/*
 * Stands in for the normal local unit handler in test battles, so units can be dragged, selected
 * and driven by debug messages. Awake subscribes four listeners and OnDestroy removes the same
 * four, so a destroyed handler gets no further broadcasts. In animation-simulation mode, broadcast
 * states and directions are applied straight to the unit. Otherwise the base update, physics and
 * kickback logic run, except for the player's hero. When onlySelectedActive is set, either mode
 * applies only to the selected unit, and deaths and destruction are processed only outside
 * simulation mode.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace PrivoTro.DragonFire
{
    public class TestUnitHandler : LocalUnitHandler, IDragHandler, IPointerClickHandler
    {
        private Unit.State state;
        private Direction direction;

        private CharacterAnimationHandler animationHandler;

        public TestBattleLogic logic;

        private GameObject selectionVisual;

        /// <summary>
        /// Moves the unit itself under the pointer, with the same ground-plane clamp as the spawn
        /// drag. Here the radius pad is added for every card type, and the ray comes from
        /// Camera.main.
        /// </summary>
        void IDragHandler.OnDrag(PointerEventData eventData)
        {
            BattleAreaBounds bounds = BattleField.Instance.battleAreaBounds;
            Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);

            float placementRadius = unit.card.config.GetCardPlacementRadius() + 1f;

            // Ugly as hell and calculated based on y == 0 but who cares
            float t = -ray.origin.y / ray.direction.y;
            Vector3 position = ray.origin + t * ray.direction;
            position.z = Mathf.Clamp(position.z, bounds.frontBound + placementRadius, bounds.backBound - placementRadius);

            Vector2 battleAreaBounds = bounds.GetBattleAreaBounds(position.z);
            position.x = Mathf.Clamp(position.x, battleAreaBounds.x, battleAreaBounds.y);

            transform.position = position;
        }

        void IPointerClickHandler.OnPointerClick(PointerEventData eventData)
        {
            // A zap takes precedence over selection whenever CheckZap allows it.
            if (CheckZap())
            {
                HandleClickZap(unit.team);
            }
            else if (eventData.clickCount > 1)
            {
                if (logic.selectedUnit == unit)
                    Messenger<Unit>.Broadcast("TestBattleUnitSelected", null);
                else
                    Messenger<Unit>.Broadcast("TestBattleUnitSelected", unit);
            }
        }

        private bool simulateAnimations
        {
            get
            {
                // Example: with simulation on and onlySelectedActive on, an unselected unit gets
                // false and ignores state and direction messages.
                return logic.simulateAnimations && (!logic.onlySelectedActive || logic.selectedUnit == unit);
            }
        }

        private bool isHero
        {
            get
            {
                // Only PlayerA's hero counts, so an enemy hero is handled like any other unit.
                return unit.isHero && unit.team == Team.PlayerA;
            }
        }

        private bool active
        {
            get
            {
                // Requires simulation off while simulateAnimations requires it on, so the two are
                // never true together.
                return !isHero && !logic.simulateAnimations && (!logic.onlySelectedActive || logic.selectedUnit == unit);
            }
        }

        protected void Awake()
        {
            Messenger<Unit.State>.AddListener("TestBattleUnitSetState", OnUnitSetState);
            Messenger<TestUnitState.State>.AddListener("TestBattleUnitSetExtraState", OnUnitSetExtraState);
            Messenger<Direction>.AddListener("TestBattleUnitSetDirection", OnUnitSetDirection);
            Messenger<Unit>.AddListener("TestBattleUnitSelected", OnUnitSelection);

            animationHandler = GetComponent<CharacterAnimationHandler>();
        }

        protected void OnDestroy()
        {
            Messenger<Unit.State>.RemoveListener("TestBattleUnitSetState", OnUnitSetState);
            Messenger<TestUnitState.State>.RemoveListener("TestBattleUnitSetExtraState", OnUnitSetExtraState);
            Messenger<Direction>.RemoveListener("TestBattleUnitSetDirection", OnUnitSetDirection);
            Messenger<Unit>.RemoveListener("TestBattleUnitSelected", OnUnitSelection);
        }

        public override void Init()
        {
            base.Init();
            unit.HideBody(false, false);
        }

        private void OnUnitSelection(Unit unit)
        {
            // Every handler receives each selection broadcast. The matching one creates its marker
            // once, and all the others destroy theirs.
            if (this.unit == unit)
            {
                if (selectionVisual == null)
                {
                    selectionVisual = GameObject.CreatePrimitive(PrimitiveType.Cylinder);
                    selectionVisual.transform.SetParent(this.unit.transform);
                    selectionVisual.transform.localPosition = Vector3.zero;
                    // Squashes the unit cylinder into a flat disc, one unit wide, at the unit's
                    // origin.
                    selectionVisual.transform.localScale = new Vector3(1f, 0.001f, 1f);
                }                
            }
            else
            {
                Destroy(selectionVisual);
            }
        }

        private void OnUnitSetDirection(Direction direction)
        {
            // The direction is stored even when not simulating, but it is applied only while
            // simulateAnimations holds.
            this.direction = direction;

            if (simulateAnimations)
            {
                unit.SetDirection(this.direction, false);
            }
        }

        private void OnUnitSetState(Unit.State state)
        {
            this.state = state;

            if (simulateAnimations)
            {
                unit.SetState(this.state, false);

                Debug.Log(animationHandler);
            }
        }

        private void OnUnitSetExtraState(TestUnitState.State state)
        {
            if (simulateAnimations)
            {
                switch (state)
                {
                    case TestUnitState.State.SpawnActivation:
                        // Clears the base class's spawnPowerActivated flag before Activate, so
                        // each click starts from an unactivated state. Other extra states are
                        // ignored here.
                        spawnPowerActivated = false;
                        unit.Activate();
                        break;
                }
            }
        }

        public override void HandleUpdate()
        {
            if (active)
            {
                base.HandleUpdate();
            }

            // Runs whether or not the unit is active, and keeps PlayerA's charged power full on
            // every update.
            if (unit.team == Team.PlayerA)
            {
                unit.chargedPowerCharge = 1f;
            }
        }

        public override void HandleFixedUpdate()
        {
            if (active)
            {
                base.HandleFixedUpdate();
            }
        }

        public override void HandleDeath()
        {
            if (!logic.simulateAnimations)
            {
                // The kill message goes out for a unit of either team. In simulation mode the
                // death is skipped and the unit stays.
                Messenger<Unit>.Broadcast("OnEnemyKilled", unit);
                unit.HandleDeathInternal();
            }
        }

        public override void HandleDestroy()
        {
            if (!logic.simulateAnimations)
            {
                unit.logic.DestroyUnit(unit);
            }
        }

        public override void HandleDamageKickback(int attackerId, int amount, Vector3 direction, float impulse, bool hideDamage, bool showBlood = true)
        {
            if (active)
            {
                base.HandleDamageKickback(attackerId, amount, direction, impulse, hideDamage, showBlood);
            }
        }

        protected override bool CheckZap()
        {
            // PlayerA's hero can never be zapped, even while zapping is enabled.
            return !isHero && logic.zapEnabled;
        }
    }
}
