/*
 * Shows the mana of the player on PlayerTeam as two fill images and optional texts, recomputed
 * every frame. Each getter walks BattleField, handler and logic to the player, and yields 0 when
 * any link is missing, so the display stays empty until the battle is set up. The fill images show
 * only the fractional part of a value, while the texts show its whole part.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace PrivoTro.DragonFire
{
    public class ManaBottleHandler : MonoBehaviour
    {
        public TextMeshProUGUI ManaText;
        public TextMeshProUGUI MaxManaText;
        public Image ManaImage;
        public Image MaxManaImage;
        public Team PlayerTeam;

        void Start()
        {
            UpdateManaFills();
            UpdateManaTexts();
        }

        // Update is called once per frame
        void Update()
        {
            UpdateManaFills();
            UpdateManaTexts();
        }

        void UpdateManaFills()
        {
            ManaImage.fillAmount = GetCurrentManaFillAmount();
            MaxManaImage.fillAmount = GetCurrentMaxManaFillAmount();
        }

        void UpdateManaTexts()
        {
            if (ManaText != null)
            {
                // The cast truncates, so 3.75 mana shows as 3.
                ManaText.text = GetCurrentMana().ToString();
            }
            if (MaxManaText != null)
            {
                MaxManaText.text = GetCurrentMaxMana().ToString();
            }
        }

        int GetCurrentMana()
        {
            Player player = GetPlayer();
            return (player != null)
                ? (int)player.Mana.CurrentMana
                : 0;
        }

        int GetCurrentMaxMana()
        {
            Player player = GetPlayer();
            return (player != null)
                ? (int)player.Mana.CurrentMaxMana
                : 0;
        }

        Player GetPlayer()
        {
            BattleField bf = BattleField.Instance;
            if (bf == null)
            {
                return null;
            }
            BattleHandler bh = bf.handler;
            if (bh == null)
            {
                return null;
            }
            BattleLogic logic = bh.Logic;
            if (logic == null)
            {
                return null;
            }
            Player player = logic.GetPlayerForTeam(PlayerTeam);
            return player;
        }

        float GetCurrentManaFillAmount()
        {
            Player player = GetPlayer();
            return (player != null)
                ? GetFraction(player.Mana.CurrentMana)
                : 0f;
        }

        float GetCurrentMaxManaFillAmount()
        {
            Player player = GetPlayer();
            // The max-mana fill is shown only while HasMaxMana returns false; otherwise it is 0.
            return (player != null && !player.Mana.HasMaxMana())
                ? GetFraction(player.Mana.CurrentMaxMana)
                : 0f;
        }

        /// <summary>
        /// Returns the part after the whole number: 3.75 gives 0.75, 4.0 gives 0, so a fill image
        /// empties each time a whole point is reached.
        /// </summary>
        float GetFraction(float value)
        {
            return value - (int)value;
        }
    }
}
