/*
 * Keeps a fixed row of ThemeIcon objects in step with the themes the active deck uses. It
 * refreshes at start and whenever a deck is created or the active deck is modified.
 */
using System.Collections.Generic;
using UnityEngine;

namespace PrivoTro.DragonFire
{
    public class ThemeIconContainer : MonoBehaviour
    {
        [SerializeField]
        private ThemeIcon[] themeIconPrefab;

        void Start()
        {
            Refresh();

            Messenger.AddListener("NewDeckCreated", Refresh);
            Messenger.AddListener("ActiveDeckModified", Refresh);
        }

        void OnDestroy()
        {
            Messenger.RemoveListener("NewDeckCreated", Refresh);
            Messenger.RemoveListener("ActiveDeckModified", Refresh);
        }

        void Refresh()
        {
            Setup(DeckBuilder.activeDeck);
        }

        public void Setup(List<Card> activeDeck)
        {
            List<string> themes = ThemeUtil.GetUsedThemes(activeDeck);
            // For example, with 3 icons and 2 themes, icons 0 and 1 are set and shown and icon 2
            // is hidden. Themes beyond the icon count are not shown.
            for (int index = 0; index < themeIconPrefab.Length; index++)
            {
                if (index < themes.Count)
                {
                    themeIconPrefab[index].SetTheme(themes[index]);
                }
                themeIconPrefab[index].gameObject.SetActive(index < themes.Count);
            } 
        }        
    }
}
