/*
 * Animates a row of lights in a chase pattern by switching paired on and off objects every 0.2
 * seconds while the object runs.
 */
using System.Collections;
using UnityEngine;

namespace PrivoTro.DragonFire
{
    public class DailyShopCardPackLights : MonoBehaviour
    {
        public GameObject[] OnLight;
        public GameObject[] OffLight;
        private float delay = 0.2f;

        void Start()
        {
            StartCoroutine(ShowSeriesLights());
        }

        IEnumerator ShowSeriesLights()
        {
            bool evenLight = false;
            while (true)
            {
                // Lights the odd indices first, then the even ones, with the matching off objects
                // shown the other way round. OffLight must be at least as long as OnLight.
                for (int i = 0; i < OnLight.Length; i++)
                {
                    if (evenLight)
                    {
                        OnLight[i].SetActive(i % 2 == 0);
                        OffLight[i].SetActive(!(i % 2 == 0));
                    }
                    else
                    {
                        OnLight[i].SetActive(!(i % 2 == 0));
                        OffLight[i].SetActive(i % 2 == 0);
                    }
                }
                evenLight = !evenLight;
            
                yield return new WaitForSeconds(delay);
            }
        }
    }
}
