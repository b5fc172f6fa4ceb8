/*
 * Pairs one loaded Unity object with the name of the bundle it came from; the asset name is read
 * from the object itself.
 */
using UnityEngine;

namespace PrivoTro.DragonFire
{
    public class AssetLoadedMessage
    {
        UnityEngine.Object obj;

        public string BundleName
        {
            get;
            private set;
        }

        public string AssetName
        {
            get
            {
                return obj.name;
            }
        }

        /// <summary>
        /// Uses an as-cast, so it returns null instead of throwing when the object is not a T.
        /// </summary>
        public T GetAsset<T>() where T : UnityEngine.Object
        {
            return (obj as T);
        }

        public AssetLoadedMessage(string bundleName, UnityEngine.Object obj)
        {
            this.BundleName = bundleName;
            this.obj = obj;
        }

        public override string ToString()
        {
            return "AssetLoadedMessage: Bundle: " + this.BundleName + " Asset: " + this.AssetName;
        }
    }
}
