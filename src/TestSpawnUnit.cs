/*
 * Makes one row of a test-battle spawn list. Init binds a card, labels the row with its id and
 * localized name, and attaches a DragHandler to the spawn button. Dragging from the button shows a
 * cylinder that follows the pointer on the ground plane, clamped into the battle area. Releasing
 * broadcasts a spawn message with the card, side and drop point. The other actions broadcast
 * messages to open the card's tech-tree menu or to remove units by card id, and listeners
 * elsewhere act on them.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace PrivoTro.DragonFire
{
    public class TestSpawnUnit : MonoBehaviour
    {
        public Text cardName;
        public Image background;
        public Button spawnButton;

        public Card card { get; private set; }

        public void Init(Card card)
        {
            this.card = card;
            var cardNameString = LocalizationManager.Instance.GetCardNameText(card.config);
            cardName.text = string.Format("{0} {1}", card.config.Id, cardNameString);

            // GetOrAddComponent reuses an existing handler, so calling Init again adds no
            // duplicate and only repoints it to this row.
            var dragHandler = spawnButton.GetOrAddComponent<DragHandler>();
            dragHandler.spawnUnit = this;
        }

        public void Show(bool visible, bool even)
        {
            gameObject.SetActive(visible);
            // Alternates row colours by list position.
            background.color = even ? TestBattleConfig.EvenBg : TestBattleConfig.OddBg;
        }

        public void Spawn(bool enemy, Vector3 position)
        {
            Messenger<Card, bool, Vector3>.Broadcast("TestBattleUnitSpawn", card, enemy, position);
        }

        public void Stickers()
        {
            Messenger<string, object>.Broadcast("InSceneMenuState", "SimpleTechTreeMenu", card);
        }

        public void Remove()
        {
            Messenger<int>.Broadcast("TestBattleUnitRemove", card.config.Id);
        }

        public class DragHandler : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
        {
            public TestSpawnUnit spawnUnit;

            private GameObject visual;

            private bool enemy;

            public void OnBeginDrag(PointerEventData eventData)
            {
                visual = GameObject.CreatePrimitive(PrimitiveType.Cylinder);
            }

            public void OnDrag(PointerEventData eventData)
            {
                BattleAreaBounds bounds = BattleField.Instance.battleAreaBounds;
                Ray ray = BattleField.Instance.battleCamera.ScreenPointToRay(Input.mousePosition);

                // The pad of 1 plus the card's own radius keeps a character's footprint inside the
                // depth bounds. For example, a radius of 0.5 with front 0 and back 10 clamps z to
                // 1.5..8.5.
                float placementRadius = 1f;
                if (spawnUnit.card.config.Type == CardType.Character)
                {
                    placementRadius += spawnUnit.card.config.GetCardPlacementRadius();
                }

                // Ugly as hell and calculated based on y == 0 but who cares
                float t = -ray.origin.y / ray.direction.y;
                // t solves origin.y + t·direction.y = 0. A camera at y = 10 with direction.y =
                // -0.5 gives t = 20, so the point lies 20 units along the ray, at ground level.
                Vector3 position = ray.origin + t * ray.direction;
                position.z = Mathf.Clamp(position.z, bounds.frontBound + placementRadius, bounds.backBound - placementRadius);

                // The sideways limits depend on depth: x holds the minimum and y the maximum at
                // that z.
                Vector2 battleAreaBounds = bounds.GetBattleAreaBounds(position.z);
                position.x = Mathf.Clamp(position.x, battleAreaBounds.x, battleAreaBounds.y);

                visual.transform.position = position;
                // Right of the midpoint counts as the enemy side. With limits -4..6 the midpoint
                // is 1, so x = 2 means enemy.
                enemy = position.x > (battleAreaBounds.y + battleAreaBounds.x) * 0.5f;
            }

            public void OnEndDrag(PointerEventData eventData)
            {
                Vector3 position = visual.transform.position;

                if (visual != null)
                    UnityEngine.Object.Destroy(visual.gameObject);

                // Only characters can land on the enemy side; any other card type spawns with
                // enemy set to false.
                spawnUnit.Spawn(spawnUnit.card.config.Type == CardType.Character && enemy, position);
            }
        }
    }
}
