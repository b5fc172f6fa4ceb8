// Stand-in for FullSerializer's fsData: one JSON value (null, bool, double, long, string, object or array) and its kinds.
using System;
using System.Collections.Generic;

namespace FullSerializer
{
	public enum fsDataType
	{
		Array,
		Object,
		Double,
		Int64,
		Boolean,
		String,
		Null
	}

	/// <summary>
	/// This fsData keeps default reference equality, whereas FullSerializer's fsData compares by
	/// value in Equals and ==.
	/// </summary>
	public sealed class fsData
	{
		private readonly object value;

		public fsData(bool boolean)
		{
			value = boolean;
		}

		public fsData(double f)
		{
			value = f;
		}

		public fsData(long i)
		{
			value = i;
		}

		public fsData(string str)
		{
			value = str;
		}

		public fsData(Dictionary<string, fsData> dict)
		{
			value = dict;
		}

		public fsData(List<fsData> list)
		{
			value = list;
		}

		public static fsData CreateDictionary()
		{
			return new fsData(new Dictionary<string, fsData>());
		}

		public static fsData CreateList()
		{
			return new fsData(new List<fsData>());
		}

		public fsDataType Type
		{
			get
			{
				if (value == null) return fsDataType.Null;
				if (value is double) return fsDataType.Double;
				if (value is long) return fsDataType.Int64;
				if (value is bool) return fsDataType.Boolean;
				if (value is string) return fsDataType.String;
				if (value is Dictionary<string, fsData>) return fsDataType.Object;
				return fsDataType.Array;
			}
		}

		public bool IsNull { get { return value == null; } }
		public bool IsDouble { get { return value is double; } }
		public bool IsInt64 { get { return value is long; } }
		public bool IsString { get { return value is string; } }
		public bool IsDictionary { get { return value is Dictionary<string, fsData>; } }
		public bool IsList { get { return value is List<fsData>; } }

		public double AsDouble { get { return Cast<double>(); } }
		public long AsInt64 { get { return Cast<long>(); } }
		public bool AsBool { get { return Cast<bool>(); } }
		public string AsString { get { return Cast<string>(); } }
		public Dictionary<string, fsData> AsDictionary { get { return Cast<Dictionary<string, fsData>>(); } }
		public List<fsData> AsList { get { return Cast<List<fsData>>(); } }

		private T Cast<T>()
		{
			if (value is T t) return t;
			throw new InvalidCastException("Unable to cast <" + this + "> (with type = " + Type + ") to type " + typeof(T));
		}

		public override string ToString()
		{
			return fsJsonPrinter.CompressedJson(this);
		}
	}
}
