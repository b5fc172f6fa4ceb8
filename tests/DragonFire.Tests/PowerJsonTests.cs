using System;
using System.Collections.Generic;
using FullSerializer;
using PrivoTro.DragonFire;
using PrivoTro.DragonFire.PowerSystem;
using Xunit;

namespace DragonFire.Tests
{
	public class PowerJsonTests
	{
		/// <summary>
		/// Five JSON entries become six nodes, because the composite's two children are built as
		/// separate nodes.
		/// </summary>
		private const string LoopingPower = @"{
			""UniqueId"": ""TestLoopingPower"",
			""Trigger"": { ""Type"": ""Spawned"", ""Params"": { ""Delay"": ""1.5"", ""EnabledByTechTree"": true } },
			""Nodes"": [
				{ ""Type"": ""PlayCardPositionSelector"" },
				{ ""Type"": ""EveryXSecondsLoop"", ""Params"": { ""Time"": ""2"" },
				  ""EndTriggers"": [ { ""Type"": ""IterationCountReached"", ""Params"": { ""Iterations"": ""3"" } } ] },
				{ ""Type"": ""CompositeEffect"", ""EffectImpact"": ""Positive"",
				  ""EndTriggers"": [ { ""Type"": ""ElapsedTimeSinceActivation"", ""Params"": { ""ElapsedTime"": ""4"" } } ],
				  ""Nodes"": [
					{ ""Type"": ""FocusEffect"", ""Params"": { ""OnStart"": true } },
					{ ""Type"": ""SoundEffect"", ""EndTriggers"": [], ""Params"": { ""SoundEvent"": ""Play_Test"", ""SoundBankName"": ""Bank"" } } ] },
				{ ""Type"": ""CreateNamedValueEffect"", ""Params"": { ""Name"": ""Twice"", ""Value"": ""SelectionCount * 2"" } },
				{ ""Type"": ""ConditionEffect"", ""Params"": { ""Formula"": ""Twice > 1"" } }
			]
		}";

		/// <summary>
		/// xUnit creates a new instance for every test. The static power registry and global
		/// constants are cleared here, because every test registers the same UniqueId.
		/// </summary>
		public PowerJsonTests()
		{
			Power.powers.Clear();
			Expression.ClearGlobalConstants();
		}

		[Fact]
		public void NodesAreBuiltInOrderWithTheirIndices()
		{
			var power = new Power(fsJsonParser.Parse(LoopingPower));

			Assert.Equal(TriggerType.Spawned, power.triggerType);
			// Parameter values are strings that are parsed as expressions, so "1.5" evaluates to
			// 1.5f.
			Assert.Equal(1.5f, power.trigger.GetParameter<Expression>("Delay").EvaluateFloat());
			// "EnabledByTechTree": true marks the power as locked by the tech tree.
			Assert.True(power.lockedByTechTree);

			// The composite itself builds no node: its two children take indices 2 and 3, and the
			// nodes after them move up by one.
			Assert.Collection(power.nodes,
				node => Assert.IsType<PlayCardPositionSelector>(node),
				node => Assert.IsType<EveryXSecondsLoop>(node),
				node => Assert.IsType<EffectNode>(node),
				node => Assert.IsType<EffectNode>(node),
				node => Assert.IsType<CreateNamedValueEffect>(node),
				node => Assert.IsType<ConditionEffect>(node));
			for (int i = 0; i < power.nodes.Count; i++)
			{
				Assert.Equal(i, power.nodes[i].indexInsidePower);
				Assert.Same(power, power.nodes[i].power);
			}

			Assert.True(power.hasLoop);
			// The loop is the second entry, at index 1, because the selector comes before it.
			Assert.Equal(1, power.loopNodeIndex);
			Assert.Equal(LoopEndTriggerType.IterationCountReached, power.loopNode.endTriggers[0].type);
			Assert.Same(power, Power.GetPower("TestLoopingPower"));
		}

		[Fact]
		public void EffectNodesMakeTheirEffectsPerInstance()
		{
			var power = new Power(fsJsonParser.Parse(LoopingPower));
			var node = (EffectNode)power.nodes[2];

			// Every call builds a new effect, so instances of the same node share no effect state.
			ActiveEffectData first = node.CreateInstance();
			ActiveEffectData second = node.CreateInstance();
			var focus = Assert.IsType<FocusEffect>(first.effect);
			Assert.NotSame(first.effect, second.effect);
			Assert.Same(node, focus.owner);
			Assert.True(focus.activateOnStart);

			// The composite's impact and end trigger reach the nodes that lack their own.
			Assert.Equal(Effect.Impact.Positive, focus.impact);
			Assert.False(focus.isOneShot);
			Assert.Single(focus.GetEndTriggersOfType(EndTriggerType.ElapsedTimeSinceActivation));

			// The sound node's own empty EndTriggers list counts as its own, so it inherits
			// nothing and is one-shot.
			var sound = Assert.IsType<SoundEffect>(((EffectNode)power.nodes[3]).CreateInstance().effect);
			Assert.True(sound.isOneShot);
			// The bank named in the parameters is reported as an in-game asset the effect needs.
			Assert.Equal(new[] { "Bank" }, sound.GetRequiredIngameAssets().first);
		}

		[Fact]
		public void NamedValueAndConditionNodesReadTheSelection()
		{
			var power = new Power(fsJsonParser.Parse(LoopingPower));
			var namedValue = (CreateNamedValueEffect)power.nodes[4];
			var condition = (ConditionEffect)power.nodes[5];
			var selection = new Selection();
			// Two selected items: SelectionCount * 2 = 4, stored as a float.
			selection.Add(new Selectable(1));
			selection.Add(new Selectable(2));
			var namedValues = new Dictionary<string, object>();

			namedValue.Activate(namedValues, selection);
			Assert.Equal(4f, namedValues["Twice"]);
			Assert.True(condition.Evaluate(namedValues, selection));

			// The condition is a strict "greater than", so a value of exactly 1 fails it.
			namedValues["Twice"] = 1f;
			Assert.False(condition.Evaluate(namedValues, selection));
		}

		/// <summary>
		/// An unknown node type and a missing Trigger must both stop the build. Any exception type
		/// passes.
		/// </summary>
		[Theory]
		[InlineData(@"{ ""UniqueId"": ""Bad"", ""Trigger"": {}, ""Nodes"": [ { ""Type"": ""NoSuchEffect"" } ] }")]
		[InlineData(@"{ ""UniqueId"": ""Bad"", ""Trigger"": {}, ""Nodes"": [ { ""Type"": ""NoSuchSelector"" } ] }")]
		[InlineData(@"{ ""UniqueId"": ""Bad"", ""Nodes"": [] }")]
		public void UnknownNodesAndMissingTriggersThrow(string json)
		{
			Assert.ThrowsAny<Exception>(() => new Power(fsJsonParser.Parse(json)));
		}
	}
}
