/*
 * While this component exists, the battle field's handler creation request gets back a
 * LocalPvpBattleHandler obtained through GetOrAddComponent on the battle field.
 */
using UnityEngine;


namespace PrivoTro.DragonFire
{
    public class LocalPvpBattleConfig : MonoBehaviour
    {
        protected void Awake()
        {
            BattleField.BattleHandlerCreationRequest += OnBattleHandlerCreationRequest;
        }

        protected void OnDestroy()
        {
            // Unsubscribes so the static event keeps no handler for a destroyed config.
            BattleField.BattleHandlerCreationRequest -= OnBattleHandlerCreationRequest;
        }

        private BattleHandler OnBattleHandlerCreationRequest( BattleField battleField )
        {
           return battleField.GetOrAddComponent<LocalPvpBattleHandler>();
        }
    }
}
