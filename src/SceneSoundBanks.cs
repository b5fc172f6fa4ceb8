using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;
using System.Linq;
using UnityEngine.SceneManagement;

#if UNITY_EDITOR
using UnityEditor;
#endif

namespace PrivoTro.DragonFire
{
    [CreateAssetMenu(menuName = "DragonFire/SceneSoundBanks", fileName = "SceneSoundBanks")]
    public class SceneSoundBanks : SingletonScriptableObject<SceneSoundBanks>
    {
        [Header("Scene soundbank requirements")]
        public List<Entry> entries = new List<Entry>();

        [System.Serializable]
        public class Entry
        {
            [Tooltip("ALL matches any scene. UI any popup. Any loading scene will be matched against the sceneName. ex: 'Level_' can be used for all the levels")]
            public string sceneName;
            [FormerlySerializedAs("soundBank")]
            public List<string> requiredSoundBanks;
            public List<string> fadingSoundBanks;

            public void AddRequirements(List<string> sceneSoundBanks, HashSet<string> fadingSoundBanks)
            {
                sceneSoundBanks.AddRange(requiredSoundBanks);
                sceneSoundBanks.AddRange(this.fadingSoundBanks);

                if (this.fadingSoundBanks.Count > 0)
                {
                    fadingSoundBanks.UnionWith(this.fadingSoundBanks);
                } else
                {
                    fadingSoundBanks.UnionWith(requiredSoundBanks);
                }
            }
        }

        public bool RequiredSounds(string scene, bool popupLoader, out List<string> sceneSoundBanks, HashSet<string> fadingSoundBanks)
        {
            if (string.IsNullOrEmpty(scene))
            {
                sceneSoundBanks = null;
                fadingSoundBanks = null;
                return false;
            }

            sceneSoundBanks = new List<string>();
            foreach (var entry in entries)
            {
                if (entry.sceneName == "UI")
                {
                    if (popupLoader)
                    {
                        entry.AddRequirements(sceneSoundBanks, fadingSoundBanks);
                    }
                }
                if (entry.sceneName == "ALL")
                {
                    entry.AddRequirements(sceneSoundBanks, fadingSoundBanks);
                }
                if (scene.Contains(entry.sceneName))
                {
                    entry.AddRequirements(sceneSoundBanks, fadingSoundBanks);
                }
            }

            return true;
        }
    }
}
