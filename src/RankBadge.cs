using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

namespace PrivoTro.DragonFire
{
    public class RankBadge : MonoBehaviour
    {
        public DragonFireText rankNumber;
        public List<GameObject> starsList;
        public Sprite activeStar;
        public Sprite deactiveStar;

        /// <summary>
        /// Sets the text and the stars image.
        /// </summary>
        /// <param name="stars">Number of stars and wins should always be the same value!</param>
        public void Setup(int stars, int rank, int maxStartsInRank)
        {
            rankNumber.Text = rank.ToString();
            SetStartImages(stars, maxStartsInRank);
        }

        /// <summary>
        /// Fills the star images with full stars or empty stars depending on how many stars the user has.
        /// </summary>
        private void SetStartImages(int stars, int maxStars)
        {
            bool done = false;
            foreach (GameObject star in starsList)
            {
                if (!done)
                {
                    Image[] images = star.GetComponentsInChildren<Image>();
                    if (images.Length >= maxStars)
                    {
                        done = true;
                        for (int i = 0; i < images.Length; i++)
                        {
                            images[i].sprite = (i < stars) ? activeStar : deactiveStar;
                        }
                        star.SetActive(true);
                        continue;
                    }
                }
                star.SetActive(false);
            }
        }
    }
}
