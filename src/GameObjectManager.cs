/*
 * A lazily created singleton that sets up the game's helper objects once. It looks for the
 * AssetListener object to use as a UI parent, clones three prefabs from Resources, adds a
 * CrashReporter object, then initialises the social and stats services. InstantiatePrefabs is the
 * entry point, and every call after the first does nothing.
 */
using UnityEngine;

namespace PrivoTro.DragonFire
{
    public class GameObjectManager
    {
        private bool isGOIntialized = false;

        private static GameObjectManager m_Instance;
        private GameObject m_Canvas;

        private GameObjectManager()
        {

        }
        public static GameObjectManager Instance
        {
            get
            {
                if(m_Instance == null)
                {
                    m_Instance = new GameObjectManager();
                }
                return m_Instance;
            }
        }

        /// <summary>
        /// Loads the prefab at the given Resources path and clones it. With a parent, the clone is
        /// attached without keeping its world position. Without one, it stays at the scene root and
        /// is marked to survive scene loads.
        /// </summary>
        void InstantiateGO(string go, GameObject parent, bool worldPositionStays)
        {
            GameObject instantiatedGo = GameObject.Instantiate(Resources.Load(go, typeof(GameObject))) as GameObject;
            if (parent != null)
                instantiatedGo.transform.SetParent(parent.transform, worldPositionStays);
            if (parent == null)
                GameObject.DontDestroyOnLoad(instantiatedGo);
        }

        public void InstantiatePrefabs()
        {
            if (isGOIntialized == false)
            {
                // Set before any work, so a repeat call does not create duplicates, even if an
                // earlier call threw part-way.
                isGOIntialized = true;
                // searching for available canvas inside the scene
                if (m_Canvas == null)
                {
                    var asset = GameObject.FindObjectOfType<AssetListener>();
                    // If no AssetListener exists, m_Canvas stays null and the feedback prefab is
                    // created at the root and kept across loads like the other two.
                    if (asset != null)
                        m_Canvas = asset.gameObject;
                }

                /// instatiate go if required for all platform
                InstantiateGO("Android/HockeyAppAndroid/HockeyAppUnityAndroid", null, false);
                InstantiateGO("Android/HockeyAppAndroid/FeedBackAndroid", m_Canvas, false);

                InstantiateGO("Android/GeoFencingCallbackAndroid/GeoFencingCallbackAndroid", null, false);

                // Created at scene root; the reporter keeps itself across scene loads.
                GameObject obj = new GameObject("CrashReporter");
                obj.AddComponent<CrashReporter>();

                /// instatiate other sdk for all platform
                SocialManager.Facebook.Initialize();
                OnDemandSingletonMonoBehaviour<GameStatsManager>.Instance.Init();
            }
        }
    }
}
