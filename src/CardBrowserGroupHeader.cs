/*
 * Fills a group header with localized text. An episode number above 0 gives the unlocks-at text
 * followed by the episode label and number inside a rich-text color tag; 0 or below gives the
 * cards-not-found text.
 */
using System.Text;
using UnityEngine;

namespace PrivoTro.DragonFire {

    public class CardBrowserGroupHeader : MonoBehaviour {

        public DragonFireText text;

        private StringBuilder builder;

        public void Init(int episode) {

            // A new builder is made on each call, so calling Init again replaces the header text
            // instead of appending to it.
            builder = new StringBuilder();

            if (episode > 0) {
                builder.Append(LocalizationManager.Instance.GetText("DF_DB_UNLOCKS_AT", false));
                builder.Append(" <color=#DDAA00FF>");
                builder.Append(LocalizationManager.Instance.GetText("DF_EPISODE", false));
                builder.Append(" ");
                builder.Append(episode);
                builder.Append("</color>");
            } else {
                builder.Append(LocalizationManager.Instance.GetText("DF_DB_CARDS_NOT_FOUND", false));
            }

            text.Text = builder.ToString();

        }

    }

}
