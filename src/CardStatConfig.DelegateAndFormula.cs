/*
 * Two CardStatConfig variants fill a CardStat with one value, or with a min/max pair in slots 0
 * and 1 when isRange is set. The delegate variant calls a supplied function, passing true for slot
 * 0 and false for slot 1. The formula variant is built by parse from JSON and evaluates its
 * Expression once per slot, forcing random functions to their minimum for slot 0 and their maximum
 * for slot 1.
 */
using System;
using System.Collections.Generic;
using FullSerializer;
using System.Linq;
using UnityEngine;

namespace PrivoTro.DragonFire
{
	public class CardStatConfigDelegate : CardStatConfig
	{
		public Func<Card, bool, float> func;
		
		public CardStatConfigDelegate(string name, bool isRange, Func<Card, bool, float> func, Func<CardStatConfig, CardStat> createStats = null) : base(name, isRange)
		{
			this.func = func;
			
			// When no factory is passed, the stat is created by CreateStatDelegate.
			CreateStat = createStats ?? CreateStatDelegate;
		}
		
		public override bool Evaluate (Card cardConfig, bool current, Dictionary<string, object> namedValues, CardStat cardStat, CardStats cardStats)
		{
			var changed = false;
			
			if (isRange)
			{
				changed = cardStat.Set(func(cardConfig, true), current, 0);
				
				// Set runs before the || so the second slot is always written; with the operands
				// swapped, a change in slot 0 would skip it.
				changed = cardStat.Set(func(cardConfig, false), current, 1) || changed;
			}
			else
			{
				changed = cardStat.Set(func(cardConfig, true), current, 0);
			}
			
			return changed;
		}
	}
	
	public class CardStatConfigFormula : CardStatConfig
	{
		public Expression formula;
		
		CardStatConfigFormula(string name, bool isRange) : base(name, isRange)
		{
		}
		
		public static CardStatConfigFormula parse(string nodeFormulaName, Dictionary<string, fsData> dict, ICardStatProvider provider)
		{
			return parse(nodeFormulaName, dict, provider.GetType().Name + nodeFormulaName);
		}
		
		public static CardStatConfigFormula parse(string nodeFormulaName, Dictionary<string, fsData> dict, string providerName)
		{
			// An explicit "VariableId" entry wins; otherwise, for nodeFormulaName "Damage" and a
			// provider class "FireProvider", the name becomes "_FireProviderDamage".
			var nodeName = JSONUtils.ParseString(nodeFormulaName + "VariableId", dict) ?? "_" + providerName;
			
			Expression formula = null;
			
			var simpleFormula = JSONUtils.ParseString("Simple" + nodeFormulaName, dict);
			
			// A non-empty "Simple" entry takes precedence over the regular formula key, which
			// falls back to "0" when absent.
			if (!string.IsNullOrEmpty(simpleFormula))
			{
				formula = new Expression(simpleFormula);
			}
			else
			{
				formula = JSONUtils.ParseExpression(nodeFormulaName, dict, "0");
			}
			
			// Range detection is a plain substring test on the formula text, so any RandomInt or
			// RandomFloat call makes the stat a min/max pair.
			var isRange = formula.formula.Contains("RandomInt") || formula.formula.Contains("RandomFloat");
			
			var config = new CardStatConfigFormula(nodeName, isRange);
			config.formula = formula;
			
			return config;
		}
		
		public override bool Evaluate (Card card, bool current, Dictionary<string, object> namedValues, CardStat cardStat, CardStats cardStats)
		{
			if (formula != null)
			{
				if (isRange)
				{
					EvaluateInternal(card, namedValues, current, 0, cardStat, cardStats);
					EvaluateInternal(card, namedValues, current, 1, cardStat, cardStats);
				}
				else
				{
					return EvaluateInternal(card, namedValues, current, 0, cardStat, cardStats);
				}
			}
			else
			{
				Debug.LogWarning("Missing formula " + name);
			}
			
			return false;
		}
		
		bool EvaluateInternal(Card card, Dictionary<string, object> namedValues, bool current, int index, CardStat cardStat, CardStats cardStats)
		{
			try
			{
				// Slot 0 stores the lowest possible roll and slot 1 the highest, giving the
				// displayed range.
				if (index == 0)
					Expression.Randomness = Expression.RandomType.Min;
				else
					Expression.Randomness = Expression.RandomType.Max;
				
				// These are static settings shared by every Expression, so the finally block must
				// restore them even when evaluation throws.
				Expression.OverrideGetProperty = cardStats;
				
				PowerSystem.PowerTools.OverrideConstants(formula, namedValues);
				
				var value = formula.EvaluateFloat();
				
				return cardStat.Set(value, current, index);
			}
			catch
			{
			}
			finally
			{
				Expression.OverrideGetProperty = null;
				Expression.Randomness = Expression.RandomType.Random;
			}
			
			return false;
		}
	}
}
