using System;
using System.Collections.Generic;
using System.IO;
using DragonFireHost;
using UnityEngine;
using Xunit;

namespace DragonFire.Tests
{
	/// <summary>
	/// The character tool's example, as the program runs it with DRAGONFIRE_TOOL=CharacterTool.
	/// </summary>
	public class CharacterToolTests
	{
		[Fact]
		public void TheExampleListsTheCharactersPlaysAnAnimationAndDressesTheHero()
		{
			Game.Setup(Path.Combine(Path.GetTempPath(), "dragonfire-test-" + Guid.NewGuid().ToString("N")));
			StringWriter output = new StringWriter();
			List<string> log = new List<string>();
			Application.logMessageReceived += (text, stack, type) => log.Add(text);
			Assert.Equal(0, CharacterToolExample.Run(output));
			// The spell cards, without a character, are listed as "-".
			Assert.Contains("Characters: -, Archer, Bat, Brawler, Cowboy, Hero, Knight, Mystic, Robot", output.ToString());
			Assert.Contains("DF_CARD_KNIGHT plays Attack_Side, once", output.ToString());
			Assert.Contains("Hero wears: StarterHat, StarterShirt", output.ToString());
			Assert.Contains("Hero wears: StarterHat, NakedLady", output.ToString());
			// Out of the last body, the hero wears the default body, which the example's bundles hold.
			Assert.DoesNotContain(log, line => line.StartsWith("Couldn't find gear asset") || line.Contains("requested while its bundle"));
		}
	}
}
