/*
 * Asks MetaServer to load the level named by LevelLoader.LevelName once at start.
 */
using PrivoTro.DragonFire;
using UnityEngine;

namespace PrivoTro.DragonFire
{
    public class LoadGameSettings : MonoBehaviour
    {
        void Start()
        {
            MetaServer.Instance.LoadLevel(LevelLoader.LevelName);
        }
    }
}
