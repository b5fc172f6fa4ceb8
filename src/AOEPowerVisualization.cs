/*
 * Visualization for area-of-effect cards that uses the base prefab unchanged and takes no action
 * when its card is released.
 */
using UnityEngine;

namespace PrivoTro.DragonFire
{
    public class AOEPowerVisualization : PowerVisualization
    {
        public AOEPowerVisualization(Card card) : base(card)
        {
            
        }

        protected override GameObject GetPrefab()
        {
            return base.GetPrefab();
        }

        public override void OnCardReleased(PowerSystem.ActivePowerData powerData)
        {
        }
    }


}
