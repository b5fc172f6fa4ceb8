/*
 * On Awake, builds one swatch per color in the SkinColors palette asset. It refreshes every
 * swatch's selection mark on demand and picks random skin colors from the same list.
 */
using UnityEngine;
using UnityEngine.UI;

using System.Collections.Generic;

namespace PrivoTro.DragonFire {

    public class SkinColorPalette : MonoBehaviour {
        public GameObject skinColorPalettePrefab;
        PaletteDataAsset skinColors;
        List<SkinColorPaletteItem> colors = new List<SkinColorPaletteItem>();

        void Awake() {
            skinColors = Resources.Load("SkinColors") as PaletteDataAsset;

            foreach(Color color in skinColors.colors) {
                GameObject go = Instantiate(skinColorPalettePrefab);
                go.transform.SetParent(transform, false);
                var newItem = go.GetComponentInChildren<SkinColorPaletteItem>();
                newItem.Init(color);
                colors.Add(newItem);
            }
        }

        public void UpdatePalette() {
            foreach(var c in colors) {
                c.UpdateSelection();
            }
        }

        public Color GetRandomColor() {
            // The int overload of Random.Range excludes its upper bound, so the index stays within
            // 0 to Length-1.
            return skinColors.colors[Random.Range(0, skinColors.colors.Length)];
        }
    }
}
