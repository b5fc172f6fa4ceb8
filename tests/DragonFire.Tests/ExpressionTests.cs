using System;
using System.Collections.Generic;
using FullSerializer;
using PrivoTro.DragonFire;
using PrivoTro.DragonFire.PowerSystem;
using Xunit;

namespace DragonFire.Tests
{
	public class ExpressionTests
	{
		public ExpressionTests()
		{
			Expression.ClearGlobalConstants();
			Expression.Randomness = Expression.RandomType.Random;
		}

		[Theory]
		[InlineData("2 + 3 * 4", 14f)]
		[InlineData("(2 + 3) * 4", 20f)]
		[InlineData("2 ^ 3 ^ 2", 512f)]
		[InlineData("-2 * 3", -6f)]
		[InlineData("7 % 3", 1f)]
		[InlineData("10*0.5", 5f)]
		[InlineData("1E-05 * 100000", 1f)]
		[InlineData("Max(Min(4, 9), Abs(-3))", 4f)]
		[InlineData("Floor(2.7) + Ceil(0.2) + Round(1.5)", 5f)]
		public void NumbersAndOperators(string formula, float expected)
		{
			Assert.Equal(expected, new Expression(formula).EvaluateFloat(), 4);
		}

		[Fact]
		public void IntsTruncateAndBoolsCompare()
		{
			Assert.Equal(7, new Expression("0.7 * 10").EvaluateInt());
			Assert.Equal(2, new Expression("5 / 2").EvaluateInt());
			Assert.True(new Expression("3 >= 2 && !(1 == 2)").EvaluateBool());
			Assert.False(new Expression("1 > 2 || 0").EvaluateBool());
		}

		[Fact]
		public void ConstantsComeFromNamedValues()
		{
			var expression = new Expression("Base * (1 + PowerPoisonAmountPer)");
			Assert.Equal(new[] { "Base", "PowerPoisonAmountPer" }, expression.usedConstants);

			PowerTools.UpdateConstants(expression, new Dictionary<string, object> { { "Base", 10 }, { "PowerPoisonAmountPer", 0.5f } });
			Assert.Equal(15f, expression.EvaluateFloat());

			// Override resets what the named values lack.
			PowerTools.OverrideConstants(expression, new Dictionary<string, object> { { "Base", 4 } });
			Assert.Equal(4f, expression.EvaluateFloat());

			Expression.ClearGlobalConstants();
			Assert.Equal(0f, expression.EvaluateFloat());
		}

		[Fact]
		public void ModifiersAppendToTheFormula()
		{
			var damage = new RevertablePropertyInt(10);
			damage.AddModifier(new Modifier("boost", "+5"));
			damage.AddModifier(new Modifier("double", "*2"));
			Assert.Equal(30, damage.value);
		}

		[Fact]
		public void AModifierAddedAgainUnderItsIdReplacesTheFormerOne()
		{
			var damage = new RevertablePropertyInt(10);
			damage.AddModifier(new Modifier("boost", "+5"));
			damage.AddModifier(new Modifier("boost", "+7"));
			Assert.Equal(17, damage.value);
		}

		[Fact]
		public void CardStatFormulasReadOtherStatsAndRandomRanges()
		{
			var stats = new CardStats();
			var damageConfig = new CardStatConfigDelegate("Damage", true, (card, min) => min ? 10 : 12);
			var damage = damageConfig.CreateStat(damageConfig);
			damage.Set(10, true, 0);
			damage.Set(12, true, 1);
			stats["Damage"] = damage;

			var splash = CardStatConfigFormula.parse("Amount", new Dictionary<string, fsData> { { "Amount", new fsData("Damage * RandomFloat(1, 2)") } }, "Splash");
			Assert.True(splash.isRange);
			var stat = splash.CreateStat(splash);
			splash.Evaluate(null, true, new Dictionary<string, object>(), stat, stats);

			Assert.Equal(10f, stat.currentMin);
			Assert.Equal(24f, stat.currentMax);
			Assert.Null(Expression.OverrideGetProperty);
			Assert.Equal(Expression.RandomType.Random, Expression.Randomness);
		}

		[Fact]
		public void RandomIntKeepsToItsRange()
		{
			var expression = new Expression("RandomInt(2, 4)");
			var seen = new HashSet<int>();
			for (int i = 0; i < 200; i++)
			{
				seen.Add(expression.EvaluateInt());
			}
			Assert.Equal(new HashSet<int> { 2, 3, 4 }, seen);
		}

		[Theory]
		[InlineData("2 +")]
		[InlineData("(1")]
		[InlineData("Unknown(1)")]
		[InlineData("Min(1)")]
		[InlineData("Fire Ball")]
		[InlineData("3 $ 4")]
		public void MalformedFormulasThrow(string formula)
		{
			Assert.Throws<FormatException>(() => new Expression(formula));
		}

		[Fact]
		public void TriggerParametersKeepTextThatIsNoFormula()
		{
			var parameters = new TriggerCustomParameterContainer(fsJsonParser.Parse("{\"Tags\":\"Boss, Tank\",\"Delay\":\"0.5 + 1\",\"Count\":3}"), "Test");
			Assert.Equal("Boss, Tank", parameters.parameters["Tags"]);
			Assert.Equal(1.5f, parameters.GetParameter<Expression>("Delay").EvaluateFloat());
			Assert.Equal(3, parameters.GetParameter<int>("Count"));
		}
	}
}
