/*
 * A MonoBehaviour whose Awake is empty, so adding it changes nothing.
 */
using UnityEngine;

namespace PrivoTro.DragonFire
{
    public class BattleConfigChecker : MonoBehaviour
    {
        private void Awake()
        {
        }
    }
}
