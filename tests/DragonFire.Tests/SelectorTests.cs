using System;
using System.Collections.Generic;
using System.Linq;
using FullSerializer;
using PrivoTro.DragonFire;
using PrivoTro.DragonFire.PowerSystem;
using UnityEngine;
using Xunit;

namespace DragonFire.Tests
{
	public class SelectorTests
	{
		/// <summary>
		/// Every build uses the UniqueId "Selection", so the registry is cleared first.
		/// </summary>
		private static Power Build(string nodes)
		{
			Power.powers.Clear();
			return new Power(fsJsonParser.Parse(@"{ ""UniqueId"": ""Selection"", ""Trigger"": {}, ""Nodes"": [" + nodes + "] }"));
		}

		private static Selection Run(Power power, Dictionary<string, object> namedValues)
		{
			var selection = new Selection();
			foreach (Selector selector in power.nodes.OfType<Selector>())
			{
				// Only selectors run, in node order, on one shared selection.
				selector.Transform(namedValues, selection);
			}
			return selection;
		}

		[Fact]
		public void PositionSelectorsPickTheCastAndHitPoints()
		{
			var cast = new Vector3(1f, 0f, 2f);
			var hit = new Vector3(-4f, 0f, 1f);
			// Both positions are given, so each test shows which of the two a selector reads.
			var namedValues = new Dictionary<string, object> { { NamedValues.CastPosition, cast }, { NamedValues.HitPosition, hit } };

			Selection atCast = Run(Build(@"{ ""Type"": ""PlayCardPositionSelector"" }"), namedValues);
			Assert.Equal(Selectable.Type.Position, atCast.type);
			Assert.Equal(new[] { cast }, atCast.Select(s => s.position).ToArray());

			// A later selector replaces what the earlier one chose.
			Selection atHit = Run(Build(@"{ ""Type"": ""PlayCardPositionSelector"" }, { ""Type"": ""HitPositionSelector"" }"), namedValues);
			Assert.Equal(new[] { hit }, atHit.Select(s => s.position).ToArray());
		}

		[Fact]
		public void NamedValueSelectorTakesAPositionValue()
		{
			var spot = new Vector3(3f, 0f, -1f);
			// The output type asks for "Unit", but a Vector3 value still gives a Position
			// selection, so the value's type decides.
			Power power = Build(@"{ ""Type"": ""NamedValueSelector"", ""Params"": { ""NamedValueName"": ""Spot"", ""SelectableOutputType"": ""Unit"" } }");

			Selection selection = Run(power, new Dictionary<string, object> { { "Spot", spot } });
			Assert.Equal(Selectable.Type.Position, selection.type);
			Assert.Equal(spot, selection[0].position);

			// A missing named value is an ArgumentException, not an empty selection.
			Assert.Throws<ArgumentException>(() => Run(power, new Dictionary<string, object>()));
		}

		[Fact]
		public void FriendlyTeamSelectorTakesTheCastingTeam()
		{
			Power power = Build(@"{ ""Type"": ""FriendlyTeamSelector"" }");

			// The casting team is passed as an int.
			Selection selection = Run(power, new Dictionary<string, object> { { NamedValues.CastTeam, (int)Team.PlayerB } });
			Assert.Equal(Selectable.Type.Team, selection.type);
			Assert.Equal(Team.PlayerB, selection.Single().team);

			Assert.Throws<ArgumentException>(() => Run(power, new Dictionary<string, object>()));
		}

		[Fact]
		public void FiltersWithoutConditionsKeepEveryTarget()
		{
			var target = new Selectable(7, Vector3.zero);
			// Side.Both keeps targets of either team.
			Assert.False(new SideFilter(Side.Both, Team.PlayerA).ShouldFilterOut(target));
			// A blank id list keeps the target whichever way the second argument is set.
			Assert.False(new CardIdFilter(" ", false).ShouldFilterOut(target));
			Assert.False(new CardIdFilter("", true).ShouldFilterOut(target));
			Assert.False(new TargetFilter().PreferTarget(null));
		}

		[Fact]
		public void TagListsAreTrimmedAndDeduplicated()
		{
			// Spaces are trimmed, and a repeated tag is kept once, where it first appears.
			Assert.Equal(new[] { "Boss", "Tank" }, TagTools.ParseTags(" Boss, Tank,Boss"));
			// A list of only spaces gives null, not an empty array.
			Assert.Null(TagTools.ParseTags("  "));
			Assert.Equal("TemporaryMarkedP7", TagTools.CreateTemporaryTag("P7"));
		}
	}
}
