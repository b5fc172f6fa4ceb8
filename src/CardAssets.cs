/*
 * Builds a CardAsset for a card from the shared AssetManagement cache. The simplified graphic
 * takes precedence over the low-resolution one. A found material stands for the graphic, and
 * otherwise a sprite does.
 */
#pragma warning disable 1591
namespace PrivoTro.DragonFire
{
    using UnityEngine;
    
    public class CardAssets : MonoBehaviour
    {
        public CardAsset GetCardAsset(CardConfig card, bool lowRes = false, bool powerToken = false, bool simplified = false)
        {
            var CardAsset = new CardAsset();
            
            // If both simplified and lowRes are true, the simplified names win, because this
            // branch needs simplified to be false.
            if (!simplified && lowRes != false)
            {
                this.assignGraphic(ref CardAsset, card.MaterialLowRes, card.ImageLowRes);
            }
            else if (!simplified)
            {
                this.assignGraphic(ref CardAsset, card.Material, card.Image);
            }
            else
            {
                this.assignGraphic(ref CardAsset, card.MaterialSimplified, card.ImageSimplified);
            }
            
            if (powerToken && card.Type == CardType.Character)
            {
                // Only character cards get a token, and its sprite name is nameAndTheme followed
                // by "Bubble".
                var nameAndTheme = card.CharacterConfig.nameAndTheme;
                CardAsset.PowerToken = OnDemandSingletonMonoBehaviour<AssetManagement>.Instance.AssetCache.GetAsset<Sprite>(nameAndTheme + "Bubble", false);
            }

            return CardAsset;
        }

        private void assignGraphic(ref CardAsset asset, string materialName, string imageName)
        {
            asset.Material = OnDemandSingletonMonoBehaviour<AssetManagement>.Instance.AssetCache.GetAsset<Material>(materialName, true);
            // The sprite is looked up only when no material was found.
            if (asset.Material == null)
            {
                asset.Sprite = OnDemandSingletonMonoBehaviour<AssetManagement>.Instance.AssetCache.GetAsset<Sprite>(imageName, false);
            }
        }
    }
}
