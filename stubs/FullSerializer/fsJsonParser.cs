// Stand-in for FullSerializer's fsJsonParser: reads JSON text into an fsData tree (tokens read by Newtonsoft.Json).
using System.Collections.Generic;
using System.IO;
using System.Numerics;
using Newtonsoft.Json;

namespace FullSerializer
{
	public static class fsJsonParser
	{
		// Throws when the text is not JSON.
		public static fsData Parse(string input)
		{
			using (JsonTextReader reader = new JsonTextReader(new StringReader(input ?? string.Empty)))
			{
				reader.DateParseHandling = DateParseHandling.None;
				reader.FloatParseHandling = FloatParseHandling.Double;
				reader.MaxDepth = null;
				Next(reader);
				return ReadValue(reader);
			}
		}

		// Leaves data null when the text is not JSON.
		public static void Parse(string input, out fsData data)
		{
			try
			{
				data = Parse(input);
			}
			catch (JsonException)
			{
				data = null;
			}
		}

		private static void Next(JsonTextReader reader)
		{
			do
			{
				if (!reader.Read())
				{
					throw new JsonReaderException("Unexpected end of JSON input");
				}
			}
			while (reader.TokenType == JsonToken.Comment);
		}

		private static fsData ReadValue(JsonTextReader reader)
		{
			switch (reader.TokenType)
			{
				case JsonToken.StartObject:
					Dictionary<string, fsData> dict = new Dictionary<string, fsData>();
					for (Next(reader); reader.TokenType != JsonToken.EndObject; Next(reader))
					{
						string key = (string)reader.Value;
						Next(reader);
						dict[key] = ReadValue(reader);
					}
					return new fsData(dict);
				case JsonToken.StartArray:
					List<fsData> list = new List<fsData>();
					for (Next(reader); reader.TokenType != JsonToken.EndArray; Next(reader))
					{
						list.Add(ReadValue(reader));
					}
					return new fsData(list);
				case JsonToken.Integer:
					if (reader.Value is BigInteger big) return new fsData((double)big);
					return new fsData((long)reader.Value);
				case JsonToken.Float:
					return new fsData((double)reader.Value);
				case JsonToken.String:
					return new fsData((string)reader.Value);
				case JsonToken.Boolean:
					return new fsData((bool)reader.Value);
				case JsonToken.Null:
				case JsonToken.Undefined:
					return new fsData((string)null);
				default:
					throw new JsonReaderException("Unexpected JSON token " + reader.TokenType + " at " + reader.Path);
			}
		}
	}
}
