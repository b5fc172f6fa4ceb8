/*
 * Range value types are parsed from text such as "5" or "2~6". The random variants draw a fresh
 * number each time value is read. Revertable properties keep a base value plus an ordered list of
 * text modifiers. Adding or removing a modifier, or setting the base, reruns UpdateModifiers. That
 * method chains the modifiers through Expression and stores the result, the total offset and the
 * last chain offset. SetPropertyUtility assigns only on change and reports whether it did.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Globalization;

using UnityEngine;



namespace PrivoTro.DragonFire
{
    public struct IntRange
    { 
	    public readonly MemInt min;
	    public readonly MemInt max;

	    public IntRange(int min, int max)
	    {
		    this.min = min;
		    this.max = max;
	    }

	    /// <summary>
	    /// Uses the same text rules as RandomIntValue.Parse.
	    /// </summary>
	    public IntRange(string str)
	    {
		    RandomIntValue.Parse(str, out min, out max);
	    }
    }
    public struct FloatRange
    { 
	    public readonly MemFloat min;
	    public readonly MemFloat max;

	    public FloatRange(float min, float max)
	    {
		    this.min = min;
		    this.max = max;
	    }

	    public FloatRange(string str)
	    {
		    RandomFloatValue.Parse(str, out min, out max);
	    }
    }
    

    /// <summary>
    /// A mutable struct, so Add on a copy leaves the original unchanged.
    /// </summary>
    public struct RandomIntValue
    {
        public MemInt min;
        public MemInt max;

        public RandomIntValue(int min, int max)
        {
            this.min = min;
            this.max = max;
        }

        public RandomIntValue(String str)
        {
            Parse(str, out min, out max);
        }
        
        public int value
        {
            get{ 
                int _min = min;
                int _max = max;
                // Unity's int Range excludes the upper end, so 1~3 yields 1 or 2; equal bounds
                // skip the draw.
                return _min != _max ? UnityEngine.Random.Range(_min, _max) : _min;}
        }
        public bool isRandom
        {
            get { return (int)min != (int)max; }
        }

        /// <summary>
        /// Text rules: "5" gives 5 and 5, and "2~6" gives 2 and 6. Null, or text with no '~' that
        /// is not a number, gives 0 and 0.
        /// </summary>
        public static void Parse(String str, out MemInt min, out MemInt max)
        {
            min = 0;
            max = 0;
            int result;
            // The whole string is tried first, so a single number keeps both bounds equal.
            if (int.TryParse(str, NumberStyles.Any, CultureInfo.InvariantCulture, out result))
            {
                min = result;
                max = result;
            } 
            else if (str != null)
            {
                string[] split = str.Split('~');
                // Only the first two parts count, so "1~2~3" gives 1 and 2.
                if (split.Length > 1)
                {
                    string minString = split[0].Trim();
                    int temp1 = 0;
                    int temp2 = 0;
                    if (!int.TryParse(minString, NumberStyles.Any, CultureInfo.InvariantCulture, out temp1))
                    {
                        UnityEngine.Debug.LogError("Failed to parse min: " + minString + " into an int.");
                    }
                    string maxString = split[1].Trim();
                    if (!int.TryParse(maxString, NumberStyles.Any, CultureInfo.InvariantCulture, out temp2))
                    {
                        UnityEngine.Debug.LogError("Failed to parse max: " + maxString + " into an int.");
                    }
                    // A part that fails to parse is logged and kept as 0, so "x~6" gives 0 and 6.
                    min = temp1;
                    max = temp2;
                } 
                else 
                {
                    min = 0;
                    max = 0;
                }
            }
        }

        public void Add(int t)
        {
            min += t;
            max += t;
        }
    }
    
    public struct RandomFloatValue
    {
        public MemFloat min;
        public MemFloat max;

        public RandomFloatValue(float min, float max)
	    {
            this.min = min;
		    this.max = max;
	    }

        public RandomFloatValue(String str)
	    {
            Parse(str, out min, out max);
	    }

        public float value
        {
            get
            { 
                float _min = min;
                float _max = max;
                // Unity's float Range includes both ends.
                return _min != _max ? UnityEngine.Random.Range(_min, _max) : _min;
            }
        }
        public bool isRandom
        {
            get { return (float)min != (float)max; }
        }

        /// <summary>
        /// Same rules as the int version, with float parsing.
        /// </summary>
        public static void Parse(String str, out MemFloat min, out MemFloat max)
        {
            min = 0;
            max = 0;
            float result;
            if (float.TryParse(str, NumberStyles.Any, CultureInfo.InvariantCulture, out result)) 
            {
                min = result;
                max = result;
            } 
            else if (str != null)
            {
                string[] split = str.Split('~');
                if (split.Length > 1)
                {
                    string minString    = split[0].Trim();
                    float temp1         = 0;
                    float temp2         = 0;
                    if (!float.TryParse(minString, NumberStyles.Any, CultureInfo.InvariantCulture, out temp1))
                    {
                        UnityEngine.Debug.LogError("Failed to parse min: " + minString + " into an int.");
                    }
                    string maxString    = split[1].Trim();
                    if (!float.TryParse(maxString, NumberStyles.Any, CultureInfo.InvariantCulture, out temp2))
                    {
                        UnityEngine.Debug.LogError("Failed to parse max: " + maxString + " into an int.");
                    }
                    min                 = temp1;
                    max                 = temp2;
                } 
                else 
                {
                    min = 0;
                    max = 0;
                }
            }
        }

        /// <summary>
        /// Scales both bounds: 2~6 times 1.5 becomes 3~9.
        /// </summary>
        public void Multiply(float f)
        {
            min *= f;
            max *= f;
        }

        public void Add(float f)
        {
            min += f;
            max += f;
        }
    }
    
    /// <summary>
    /// Stores the id as its string hash; RemoveModifier hashes its id the same way, so the id must
    /// not be null.
    /// </summary>
    public struct Modifier
    {
        public int uniqueId;
        public string expression;

        public Modifier(string id, string ex)
        {
            uniqueId = id.GetHashCode();
            expression = ex;
        } 
    }
        
	/// <summary>
	/// Runs the modifier chain separately on the base minimum and the base maximum.
	/// </summary>
	public class RevertablePropertyRandomInt : RevertableProperty<RandomIntValue> 
    {
		public RevertablePropertyRandomInt(RandomIntValue baseValue)
			: base(baseValue)
		{
		}

		protected override void UpdateModifiers()
		{
            float tempFloat     = 0;

            // Each modifier's text is appended to the formula, evaluated, and the formula replaced
            // by the result. Steps therefore apply in list order: 10 with "+3" then "*2" gives 13,
            // then 26.
            Expression e        = new Expression((int)baseValue.min);
		    for (int i = 0; i < modifiers.Count; i++)
		    {
			    e.formula       = e.formula + modifiers[i].expression;
			    float b         = e.EvaluateFloat();
			    // The running offset from the base, so after the loop it holds the whole chain's
			    // offset, and 0 with no modifiers.
			    tempFloat       = b - (int)baseValue.min;
			    e.formula       = b.ToString(CultureInfo.InvariantCulture);
		    }
		    lastModifierValue.min   = (int)tempFloat;
            val.min                 = e.EvaluateInt();

            tempFloat               = 0;
            // With equal base bounds the second chain is skipped and the maximum takes the
            // computed minimum.
            if (baseValue.max != baseValue.min)
            {
                e                   = new Expression((int)baseValue.max);
		        for (int i = 0; i < modifiers.Count; i++)
		        {
			        e.formula       = e.formula + modifiers[i].expression;
			        float b         = e.EvaluateFloat();
			        tempFloat       = b - (int)baseValue.max;
                    e.formula       = b.ToString(CultureInfo.InvariantCulture);
		        }
                val.max             = e.EvaluateInt();
                lastModifierValue.max   = (int)tempFloat;
            }
            else
            {
                val.max = value.min;
            }


            // Both offsets are measured from the base minimum: base 2~6 with "+1" gives value 3~7
            // and modifiersValue 1~5.
            modifiersValue = new RandomIntValue((int)value.min - (int)baseValue.min, (int)value.max - (int)baseValue.min);
		}

        /// <summary>
        /// MemberwiseClone copies only the list reference, so the clone and the original share one
        /// modifiers list.
        /// </summary>
        public RevertablePropertyRandomInt ShallowClone()
        {
            RevertablePropertyRandomInt r = (RevertablePropertyRandomInt)this.MemberwiseClone();
            return r;
        }
	}
    
	public class RevertablePropertyRandomFloat : RevertableProperty<RandomFloatValue> 
    {
		public RevertablePropertyRandomFloat(RandomFloatValue baseValue)
			: base(baseValue)
		{
		}

		/// <summary>
		/// Here lastModifierValue is written only inside the loops, so with no modifiers it keeps
		/// its earlier value.
		/// </summary>
		protected override void UpdateModifiers()
		{
            Expression e                = new Expression((float)baseValue.min);
		    for (int i = 0; i < modifiers.Count; i++)
		    {
			    e.formula               = e.formula + modifiers[i].expression;
			    float b                 = e.EvaluateFloat();
			    lastModifierValue.min   = b - (float)baseValue.min;
			    e.formula               = b.ToString(CultureInfo.InvariantCulture);
		    }
		    val.min                     = e.EvaluateFloat();

            if (baseValue.max != baseValue.min)
            {
                e                       = new Expression((float)baseValue.max);
		        for (int i = 0; i < modifiers.Count; i++)
		        {
			        e.formula           = e.formula + modifiers[i].expression;
			        float b             = e.EvaluateFloat();
                    lastModifierValue.max   = b - (float)baseValue.max;
                    e.formula           = b.ToString(CultureInfo.InvariantCulture);
		        }
                val.max                 = e.EvaluateFloat();
            }
            else
            {
                val.max     = value.min;
            }


		    modifiersValue  = new RandomFloatValue((float)value.min - (float)baseValue.min, (float)value.max - (float)baseValue.min);
		}

        public RevertablePropertyRandomFloat ShallowClone()
        {
            RevertablePropertyRandomFloat r = (RevertablePropertyRandomFloat)this.MemberwiseClone();
            return r;
        }
	}
	
	/// <summary>
	/// Single int version. The chain offset is truncated to int, and modifiersValue is the total
	/// change from the base.
	/// </summary>
	public class RevertablePropertyInt : RevertableProperty<int> 
    {
		public RevertablePropertyInt(int baseValue)
			: base(baseValue)
		{
		}

        protected override void UpdateModifiers()
		{
            float tempFloat     = 0;

			Expression e        = new Expression(baseValue);
		    for (int i = 0; i < modifiers.Count; i++)
		    {
			    e.formula       = e.formula + modifiers[i].expression;
			    float b         = e.EvaluateFloat();
			    tempFloat       = b - baseValue;
			    e.formula       = b.ToString(CultureInfo.InvariantCulture);
		    }
		    lastModifierValue   = (int)tempFloat;
		    val                 = e.EvaluateInt();
		    modifiersValue      = value - baseValue;
		}

		public RevertablePropertyInt ShallowClone()
		{
			RevertablePropertyInt r = (RevertablePropertyInt) this.MemberwiseClone();
			return r;
		}
	}
	
	
	public class RevertablePropertyFloat : RevertableProperty<float> 
	{
		public RevertablePropertyFloat(float baseValue)
			: base(baseValue)
		{
		}

		protected override void UpdateModifiers()
		{
			Expression e        = new Expression(baseValue);
		    for (int i = 0; i < modifiers.Count; i++)
		    {
			    e.formula       = e.formula + modifiers[i].expression;
			    float b         = e.EvaluateFloat();
			    lastModifierValue   = b - baseValue;
			    e.formula       = b.ToString(CultureInfo.InvariantCulture);
		    }
		    val                 = e.EvaluateFloat();
		    modifiersValue      = value - baseValue;
		}

		public RevertablePropertyFloat ShallowClone()
		{
			RevertablePropertyFloat r = (RevertablePropertyFloat) this.MemberwiseClone();
			return r;
		}
	}

	/// <summary>
	/// Base class whose UpdateModifiers does nothing, so a plain instance's value stays at the
	/// constructor's base.
	/// </summary>
	public class RevertableProperty<T> 
	{
		protected T val;
		public T modifiersValue;
		public T lastModifierValue;
		protected T _baseValue;
		protected List<Modifier> modifiers;

		public RevertableProperty(T baseValue)
		{
			_baseValue = baseValue;
			val = baseValue;
			modifiers = new List<Modifier>();
		}

		public T value
		{
			get { return val; }
		}

		/// <summary>
		/// Setting the base reruns the modifier chain against the new base.
		/// </summary>
		public T baseValue
		{
			get
			{
				return _baseValue;
			}
			set
			{
				_baseValue = value;
				UpdateModifiers();
			}
		}

		public void AddModifier(Modifier ex)
		{
			// An entry with the same id is replaced, whatever its expression.
			if (modifiers.Exists(m => m.uniqueId == ex.uniqueId))
			{
				RemoveModifier(ex.uniqueId);
			}
			// A replaced modifier moves to the end of the list, which can change the result
			// because steps apply in order.
			modifiers.Add(ex);
			UpdateModifiers();
		}

		public void RemoveModifier(string id)
		{
			RemoveModifier(id.GetHashCode());
			UpdateModifiers();
		}

		/// <summary>
		/// Does not recompute; both public callers run UpdateModifiers themselves.
		/// </summary>
		private void RemoveModifier(int id)
		{
			for (int i = 0; i < modifiers.Count; i++)
			{
				if (modifiers[i].uniqueId == id)
				{
					modifiers.RemoveAt(i);
				}
			}
		}

		virtual protected void UpdateModifiers()
		{
		}
	}
}

/// <summary>
/// Assign-if-changed helpers that return true only when the stored value was replaced.
/// </summary>
public static class SetPropertyUtility
{
	public static bool SetStruct<T>(ref T currentValue, T newValue) where T : struct
	{
		if (currentValue.Equals(newValue)) return false;

		currentValue = newValue;
		return true;
	}

	public static bool SetClass<T>(ref T currentValue, T newValue) where T : class
	{
		// Two nulls count as equal. A null current value with a non-null new one is always
		// assigned.
		if (currentValue == null && newValue == null || currentValue != null && currentValue.Equals(newValue)) return false;

		currentValue = newValue;
		return true;
	}
}
