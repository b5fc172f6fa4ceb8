/*
 * Supplies the battle handler for player-versus-player modes by answering BattleField's creation
 * request while this component exists. Multiplayer gets an OnlineBattleHandler and local PvP gets
 * a LocalPvpBattleHandler, each obtained from the battle field through GetOrAddComponent. Any
 * other mode gets null.
 */
using UnityEngine;


namespace PrivoTro.DragonFire
{

    public class PvPBattleConfig : MonoBehaviour
    {

        protected void Awake()
        {
            BattleField.BattleHandlerCreationRequest += OnBattleHandlerCreationRequest;
        }

        protected void OnDestroy()
        {
            BattleField.BattleHandlerCreationRequest -= OnBattleHandlerCreationRequest;
        }


        private BattleHandler OnBattleHandlerCreationRequest(BattleField battleField)
        {

            if (LevelLoader.gameSettings.Mode == GameMode.MultiPlayer)
            {
                return battleField.GetOrAddComponent<OnlineBattleHandler>();

            }
            else if (LevelLoader.gameSettings.Mode == GameMode.LocalPvp)
            {
                return battleField.GetOrAddComponent<LocalPvpBattleHandler>();
            }

            return null;
        }

    }

}
