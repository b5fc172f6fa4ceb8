/*
 * Looks up a tint color for a stat icon by sprite name. The colors come from a serialized list in
 * a singleton asset. The lookup dictionary is built on first use and is not rebuilt if the list
 * changes later. Names that are not in the list get defaultColor.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace PrivoTro.DragonFire
{
    [CreateAssetMenu(menuName = "DragonFire/CardStatIcons", fileName = "CardStatIcons")]
    public class CardStatIcons : SingletonScriptableObject<CardStatIcons>
    {
        [System.Serializable]
        public class StatIconInfo
        {
            public string spriteName;
            public Color color;
        }

        public Color defaultColor;

        [SerializeField]
        StatIconInfo[] icons;

        Dictionary<string, StatIconInfo> _iconDict;
        Dictionary<string, StatIconInfo> iconDict
        {
            get
            {
                if (_iconDict == null)
                {
                    _iconDict = new Dictionary<string, StatIconInfo>();

                    foreach (var item in icons)
                    {
                        // With duplicate sprite names, the last entry wins.
                        _iconDict[item.spriteName] = item;
                    }
                }

                return _iconDict;
            }
        }

        public Color GetIconColor(string name)
        {
            StatIconInfo info = null;
            // A null name throws here, as with any Dictionary lookup.
            if (iconDict.TryGetValue(name, out info))
            {
                return info.color;
            }

            return defaultColor;
        }
    }
}
