/*
 * Maps actor ids 1 and 2 to PlayerA and PlayerB, logging an error and returning Team.Both for any
 * other id. Opponent returns PlayerA for every team other than PlayerA, Both included.
 */
using UnityEngine;

namespace PrivoTro.DragonFire {
    public class TeamUtil {
        public static Team GetTeamForActor(int actorId) {
            switch (actorId) {
                case 1:
                    return Team.PlayerA;
                case 2:
                    return Team.PlayerB;
            }
            Debug.LogError("Invalid actor: " + actorId);
            return Team.Both;
        }

        public static Team Opponent(Team self) {
            return self == Team.PlayerA ? Team.PlayerB : Team.PlayerA;
        }
    }
}
