using System;
using System.Collections.Generic;
using System.Globalization;

namespace PrivoTro.DragonFire
{
	/// <summary>
	/// A formula of card stats and powers, parsed once and evaluated on demand. It knows numbers,
	/// + - * / % ^, comparisons, &amp;&amp; || !, parentheses, the functions RandomInt, RandomFloat,
	/// Min, Max, Abs, Floor, Ceil and Round, and names. A name reads the card stat of that name
	/// while OverrideGetProperty holds one, else the global constant of that name, else 0. A
	/// malformed formula throws a FormatException when it is set.
	/// </summary>
	public class Expression
	{
		public enum RandomType
		{
			Random,
			Min,
			Max
		}

		/// <summary>
		/// Min and Max make the random functions return the ends of their range, so a stat can show
		/// it.
		/// </summary>
		public static RandomType Randomness = RandomType.Random;

		public static CardStats OverrideGetProperty;

		private static Dictionary<string, float> globalConstants = new Dictionary<string, float>();

		private string text;
		private Func<double> root;

		public string[] usedConstants { get; private set; }

		public Expression(string formula)
		{
			this.formula = formula;
		}

		public Expression(int value) : this(value.ToString(CultureInfo.InvariantCulture))
		{
		}

		/// <summary>
		/// "R" writes a float that parses back to the same value. That can include an exponent such
		/// as 1E-05, which Number accepts.
		/// </summary>
		public Expression(float value) : this(value.ToString("R", CultureInfo.InvariantCulture))
		{
		}

		public string formula
		{
			get { return text; }
			set
			{
				// Parsing comes before any assignment, so a formula that throws leaves the
				// previous formula, root and usedConstants in place.
				var parser = new Parser(value);
				root = parser.Parse();
				// Every name read in the formula, once each and in first-seen order; card stat
				// names are included.
				usedConstants = parser.names.ToArray();
				text = value;
			}
		}

		public static void SetGlobalConstant(string name, float value)
		{
			globalConstants[name] = value;
		}

		public static void ClearGlobalConstants()
		{
			globalConstants.Clear();
		}

		public float EvaluateFloat()
		{
			return (float)root();
		}

		/// <summary>
		/// Truncates toward zero after dropping float noise, so "0.7*10" gives 7.
		/// </summary>
		public int EvaluateInt()
		{
			// Math.Round to 4 places, then the cast truncates: 6.99999 becomes 7, while -2.7
			// becomes -2.
			return (int)Math.Round(root(), 4);
		}

		public bool EvaluateBool()
		{
			// Any non-zero value is true, and so is NaN.
			return root() != 0;
		}

		public override string ToString()
		{
			return text;
		}

		private static double ReadName(string name)
		{
			CardStat stat;
			if (OverrideGetProperty != null && OverrideGetProperty.TryGetValue(name, out stat))
			{
				// Both Random and Min read currentMin; only Max reads currentMax.
				return Randomness == RandomType.Max ? stat.currentMax : stat.currentMin;
			}

			float value;
			// Constants are read at evaluation time, so SetGlobalConstant changes results of
			// formulas already parsed. An unknown name reads 0.
			return globalConstants.TryGetValue(name, out value) ? value : 0;
		}

		private static double RandomValue(double min, double max, bool integer)
		{
			if (Randomness == RandomType.Min)
			{
				return min;
			}
			if (Randomness == RandomType.Max)
			{
				return max;
			}
			if (integer)
			{
				// Both ends can come up: RandomInt(1, 3) gives 1, 2 or 3.
				return UnityEngine.Random.Range((int)min, (int)max + 1);
			}
			return UnityEngine.Random.Range((float)min, (float)max);
		}

		private static Func<double> Call(string name, List<Func<double>> args)
		{
			Func<double> a = args.Count > 0 ? args[0] : null;
			Func<double> b = args.Count > 1 ? args[1] : null;
			int count = args.Count;

			// Function names are matched in any case, but true and false must be lower case.
			switch (name.ToLowerInvariant())
			{
				case "randomint":
					// The ends are rounded half to even first, so RandomInt(0.5, 2.5) draws from 0
					// to 2.
					if (count == 2) return () => RandomValue(Math.Round(a()), Math.Round(b()), true);
					break;
				case "randomfloat":
					if (count == 2) return () => RandomValue(a(), b(), false);
					break;
				case "min":
					if (count == 2) return () => Math.Min(a(), b());
					break;
				case "max":
					if (count == 2) return () => Math.Max(a(), b());
					break;
				case "abs":
					if (count == 1) return () => Math.Abs(a());
					break;
				case "floor":
					if (count == 1) return () => Math.Floor(a());
					break;
				case "ceil":
					if (count == 1) return () => Math.Ceiling(a());
					break;
				case "round":
					// Unlike the RandomInt ends, this rounds halves away from zero: 2.5 gives 3
					// and -2.5 gives -3.
					if (count == 1) return () => Math.Round(a(), MidpointRounding.AwayFromZero);
					break;
				default:
					throw new FormatException("Unknown function " + name);
			}
			throw new FormatException("Wrong number of arguments for " + name);
		}

		private class Parser
		{
			public readonly List<string> names = new List<string>();
			private readonly string s;
			private int pos;

			public Parser(string formula)
			{
				// An empty string passes this check and fails later with "Missing operand".
				if (formula == null)
				{
					throw new FormatException("Empty formula");
				}
				s = formula;
			}

			public Func<double> Parse()
			{
				Func<double> result = Or();
				SkipSpaces();
				if (pos < s.Length)
				{
					throw Error("Unexpected '" + s[pos] + "'");
				}
				return result;
			}

			private FormatException Error(string message)
			{
				return new FormatException(message + " at " + pos + " in formula \"" + s + "\"");
			}

			private void SkipSpaces()
			{
				while (pos < s.Length && char.IsWhiteSpace(s[pos]))
				{
					pos++;
				}
			}

			private bool Accept(string op)
			{
				SkipSpaces();
				if (string.CompareOrdinal(s, pos, op, 0, op.Length) == 0)
				{
					pos += op.Length;
					return true;
				}
				return false;
			}

			private Func<double> Or()
			{
				Func<double> left = And();
				while (Accept("||"))
				{
					Func<double> l = left, r = And();
					// C# || short-circuits, so when the left side is non-zero the right side,
					// including any random draw in it, is never evaluated.
					left = () => (l() != 0 || r() != 0) ? 1 : 0;
				}
				return left;
			}

			private Func<double> And()
			{
				Func<double> left = Comparison();
				while (Accept("&&"))
				{
					Func<double> l = left, r = Comparison();
					left = () => (l() != 0 && r() != 0) ? 1 : 0;
				}
				return left;
			}

			private Func<double> Comparison()
			{
				Func<double> l = Sum();
				// Two-character operators are tried before their one-character prefixes.
				if (Accept("==")) { Func<double> r = Sum(); return () => l() == r() ? 1 : 0; }
				// Only one comparison is taken, so "a < b < c" leaves "< c" behind and Parse
				// throws.
				if (Accept("!=")) { Func<double> r = Sum(); return () => l() != r() ? 1 : 0; }
				if (Accept("<=")) { Func<double> r = Sum(); return () => l() <= r() ? 1 : 0; }
				if (Accept(">=")) { Func<double> r = Sum(); return () => l() >= r() ? 1 : 0; }
				if (Accept("<")) { Func<double> r = Sum(); return () => l() < r() ? 1 : 0; }
				if (Accept(">")) { Func<double> r = Sum(); return () => l() > r() ? 1 : 0; }
				return l;
			}

			private Func<double> Sum()
			{
				Func<double> left = Product();
				while (true)
				{
					Func<double> l = left;
					// The loop makes these left-associative: 10-3-2 is 5.
					if (Accept("+")) { Func<double> r = Product(); left = () => l() + r(); }
					else if (Accept("-")) { Func<double> r = Product(); left = () => l() - r(); }
					else return left;
				}
			}

			private Func<double> Product()
			{
				Func<double> left = Power();
				while (true)
				{
					Func<double> l = left;
					// Dividing by zero gives infinity or NaN, never an exception. % keeps the sign
					// of the left side: -7 % 3 is -1.
					if (Accept("*")) { Func<double> r = Power(); left = () => l() * r(); }
					else if (Accept("/")) { Func<double> r = Power(); left = () => l() / r(); }
					else if (Accept("%")) { Func<double> r = Power(); left = () => l() % r(); }
					else return left;
				}
			}

			private Func<double> Power()
			{
				// The sign is read before ^, so -2^2 is 4.
				Func<double> l = Unary();
				if (Accept("^"))
				{
					// Right-associative: 2^3^2 is 2^9.
					Func<double> r = Power();
					return () => Math.Pow(l(), r());
				}
				return l;
			}

			private Func<double> Unary()
			{
				if (Accept("-")) { Func<double> v = Unary(); return () => -v(); }
				if (Accept("+")) { return Unary(); }
				if (Accept("!") ) { Func<double> v = Unary(); return () => v() == 0 ? 1 : 0; }
				return Primary();
			}

			private Func<double> Primary()
			{
				SkipSpaces();
				if (pos >= s.Length)
				{
					throw Error("Missing operand");
				}

				char c = s[pos];
				if (c == '(')
				{
					pos++;
					Func<double> inner = Or();
					if (!Accept(")"))
					{
						throw Error("Missing ')'");
					}
					return inner;
				}
				// A leading dot is allowed (".5"). A token like "1.2.3" is read whole and then
				// rejected as a bad number.
				if (char.IsDigit(c) || c == '.')
				{
					return Number();
				}
				if (char.IsLetter(c) || c == '_')
				{
					int start = pos;
					while (pos < s.Length && (char.IsLetterOrDigit(s[pos]) || s[pos] == '_'))
					{
						pos++;
					}
					string name = s.Substring(start, pos - start);

					// A name followed by "(" is always a call, so an unknown function throws
					// instead of reading a stat.
					if (Accept("("))
					{
						var args = new List<Func<double>>();
						// Empty parentheses give zero arguments, which every known function
						// rejects.
						if (!Accept(")"))
						{
							do
							{
								args.Add(Or());
							} while (Accept(","));
							if (!Accept(")"))
							{
								throw Error("Missing ')' after arguments of " + name);
							}
						}
						return Call(name, args);
					}
					if (name == "true") return () => 1;
					if (name == "false") return () => 0;

					// Names are recorded when parsed, even in parts of the formula that are never
					// evaluated.
					if (!names.Contains(name))
					{
						names.Add(name);
					}
					return () => ReadName(name);
				}
				throw Error("Unexpected '" + c + "'");
			}

			private Func<double> Number()
			{
				int start = pos;
				while (pos < s.Length && (char.IsDigit(s[pos]) || s[pos] == '.'))
				{
					pos++;
				}
				// An exponent, as float.ToString writes small and large values: 1E-05.
				if (pos < s.Length && (s[pos] == 'e' || s[pos] == 'E'))
				{
					int mark = pos++;
					if (pos < s.Length && (s[pos] == '+' || s[pos] == '-'))
					{
						pos++;
					}
					if (pos < s.Length && char.IsDigit(s[pos]))
					{
						while (pos < s.Length && char.IsDigit(s[pos]))
						{
							pos++;
						}
					}
					else
					{
						// An "e" not followed by digits is not part of the number. In "2e" the "e"
						// is then left over and Parse throws.
						pos = mark;
					}
				}

				double value;
				string token = s.Substring(start, pos - start);
				if (!double.TryParse(token, NumberStyles.Float, CultureInfo.InvariantCulture, out value))
				{
					throw Error("Bad number '" + token + "'");
				}
				return () => value;
			}
		}
	}
}
