/*
 * Gives a level its own copies of the materials used by its enabled child SpriteRenderers.
 * Renderers that shared a material before share one copy after. Example: five renderers using two
 * materials end up with two new materials, and no renderer points to the original assets any more.
 */
using System.Collections.Generic;
using UnityEngine;

namespace PrivoTro.DragonFire
{
    public class LevelMaterialManager: MonoBehaviour
    {
        private void Awake()
        {
            HashSet<Material> uniqueMaterials = new HashSet<Material>();
            Dictionary<int, int> levelIndexToUnqiueMaterial = new Dictionary<int, int>();
            SpriteRenderer[] levelSpriteRenderers;

            // Without includeInactive, renderers on inactive GameObjects are left out.
            levelSpriteRenderers = GetComponentsInChildren<SpriteRenderer>();

            foreach( SpriteRenderer renderer in levelSpriteRenderers )
            {
                if( renderer.enabled )
                {
                    uniqueMaterials.Add( renderer.sharedMaterial );
                }
            }

            Material[] uniqueMaterialArray = new Material[uniqueMaterials.Count];
            int i = 0;
            foreach( Material material in uniqueMaterials )
            {
                uniqueMaterialArray[i] = material;
                i++;
            }

            // Map unique materials
            foreach( SpriteRenderer renderer in levelSpriteRenderers)
            {
                if (renderer.enabled)
                {
                    i = 0;
                    foreach( Material mat in uniqueMaterialArray )
                    {
                        if( renderer.sharedMaterial == mat )
                        {
                            // Records, per renderer instance ID, the position of its material in
                            // uniqueMaterialArray.
                            levelIndexToUnqiueMaterial.Add( renderer.GetInstanceID(), i );
                        }
                        i++;
                    }
                }
            }

            // Instantiate materials and assign new materials
            for( i = 0; i < uniqueMaterialArray.Length; i++ )
            {
                // One copy per unique material, built from the original's settings.
                Material instantiatedMaterial = new Material( uniqueMaterialArray[i] );

                foreach( SpriteRenderer renderer in levelSpriteRenderers )
                {
                    if( renderer.enabled )
                    {
                        // Only enabled renderers were mapped, so only they are looked up.
                        int uniqueMapping = levelIndexToUnqiueMaterial[ renderer.GetInstanceID() ];
                        if( uniqueMapping == i )
                        {
                            renderer.sharedMaterial = instantiatedMaterial;
                        }
                    }
                }
            }
        }
    }
}
