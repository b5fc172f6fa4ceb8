using System;
using System.IO;
using System.Linq;
using PrivoTro.DragonFire;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace DragonFireHost
{
	/// <summary>
	/// The editor's part of the character tool, as one short example. The editor has the
	/// project's assets at hand; here they are the asset server's bundles, which the tool's
	/// catalogs and characters are read from, loaded first through the game's manifest. Then the
	/// tool is initialised, a character of the card catalog spawned and an animation of it played,
	/// and the hero, spawned with the tool's gear parts, dressed in gear of the gear lists.
	/// </summary>
	public static class CharacterToolExample
	{
		private static readonly string[] Bundles = { "configs", "cards", "ingamemessages", "characters", "ingame_vfx", "hero_gear/startergear", "hero_gear/avatarpieces", "hero_gear/nakedshirtbodygear", "hero_gear/nakedladybodygear" };

		public static int Run(TextWriter output)
		{
			// The tool's scene holds the game's menu manager, which the bundle downloads report to.
			SceneManager.LoadScene("CharacterToolScene");
			EngineHost.RunFrame();
			ManifestLoader manifest = new GameObject("ManifestLoader").AddComponent<ManifestLoader>();
			manifest.StartCoroutine(manifest.LoadManifest());
			AssetBundleManager bundles = AssetManagement.Instance.AssetBundleManager;
			RunUntil(() => bundles.manifestLoaded);
			// Loaded at once, without the download stages a player's start goes through.
			foreach (string bundle in Bundles)
			{
				bundles.LoadAssetBundle(bundle);
			}
			RunUntil(() => Bundles.All(bundle => bundles.IsAssetBundleLoaded(bundle)));

			CharacterTool tool = new CharacterTool();
			tool.Initialize();
			output.WriteLine("Characters: " + string.Join(", ", tool.GetCharacterNames()));

			string card = tool.GetCharacterVariationNames("Knight").First();
			string[] animations;
			GameObject character;
			tool.LoadCharacter(card, out animations, out character);
			output.WriteLine(card + " animations: " + string.Join(", ", animations));
			bool looped;
			tool.SetAnimation("Attack_Side", out looped);
			EngineHost.RunFrame();
			output.WriteLine(card + " plays " + character.GetComponent<CharacterAnimationHandler>().skeletonAnimation.AnimationName + (looped ? ", looped" : ", once"));

			GameObject hero;
			CharSpawner.Instance.SpawnAsset(GameManagers.Instance.AssetConfigs.FindAssetConfig("HeroPrefab"), out hero);
			hero.AddComponent<HeroGearHandler>();
			CharToolHero dressed = hero.AddComponent<CharToolHero>();
			tool.LoadCharacter("Hero", hero, out animations);
			// Each body the tool offers, from its last to "-", which leaves the hero in the default body.
			for (int body = CharacterTool.gearsBody.Length - 1; body >= 0; body--)
			{
				tool.ChangeOutfit(Array.IndexOf(CharacterTool.gearsHead, "StarterHat"), body, Array.IndexOf(CharacterTool.gearsWeapon, "-"));
				EngineHost.RunFrame();
				output.WriteLine("Hero wears: " + string.Join(", ", dressed.activeGear.Select(gear => gear.nameKey)));
			}
			return 0;
		}

		private static void RunUntil(Func<bool> condition)
		{
			for (int frame = 0; !condition(); frame++)
			{
				if (frame > Game.IdleFrameLimit)
				{
					throw new TimeoutException("The character tool's assets did not load.");
				}
				EngineHost.RunFrame();
			}
		}
	}
}
