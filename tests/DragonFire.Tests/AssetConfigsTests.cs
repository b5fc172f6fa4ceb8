using PrivoTro.DragonFire;
using UnityEngine;
using Xunit;

namespace DragonFire.Tests
{
	public class AssetConfigsTests
	{
		[Fact]
		public void AssetListEntriesAreFoundByIdIgnoringCase()
		{
			EngineHost.Reset();
			var configs = new AssetConfigs();
			configs.FromJSON("{\"Assets\": [" +
				"{\"Id\": \"CardItemUI\", \"Bundle\": \"ui/cards\", \"Name\": \"CardItemUI\"}," +
				"{\"Id\": \"TagFire\", \"Bundle\": \"theme_icons\", \"Name\": \"TagFire\", \"ParentAsset\": \"ThemeAtlas\"}," +
				"{\"Id\": \"carditemui\", \"Bundle\": \"other\", \"Name\": \"Other\"}]}");

			// Three entries are parsed and two kept: "carditemui" clashes with "CardItemUI"
			// ignoring case and is dropped, so the first entry's Bundle is the one found.
			AssetConfig card = configs.FindAssetConfig("carditemUI");
			Assert.Equal("ui/cards", card.Bundle);
			Assert.Equal("CardItemUI", card.Name);
			Assert.Null(card.ParentAsset);
			Assert.Equal("ThemeAtlas", configs.FindAssetConfig("TagFire").ParentAsset);
			Assert.Null(configs.FindAssetConfig("Missing"));
			Assert.Equal(2, configs.Assets.Length);
			EngineHost.Reset();
		}
	}
}
