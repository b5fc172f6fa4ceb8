// Stand-in for FullSerializer's fsJsonPrinter: writes an fsData tree as compact or indented JSON (written by Newtonsoft.Json).
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Newtonsoft.Json;

namespace FullSerializer
{
	public static class fsJsonPrinter
	{
		public static string CompressedJson(fsData data)
		{
			return Print(data, Formatting.None);
		}

		public static string PrettyJson(fsData data)
		{
			return Print(data, Formatting.Indented);
		}

		private static string Print(fsData data, Formatting formatting)
		{
			StringWriter text = new StringWriter(CultureInfo.InvariantCulture);
			using (JsonTextWriter writer = new JsonTextWriter(text))
			{
				writer.Formatting = formatting;
				writer.IndentChar = '\t';
				writer.Indentation = 1;
				Write(writer, data);
			}
			return text.ToString();
		}

		private static void Write(JsonTextWriter writer, fsData data)
		{
			switch (data == null ? fsDataType.Null : data.Type)
			{
				case fsDataType.Object:
					writer.WriteStartObject();
					foreach (KeyValuePair<string, fsData> entry in data.AsDictionary)
					{
						writer.WritePropertyName(entry.Key);
						Write(writer, entry.Value);
					}
					writer.WriteEndObject();
					break;
				case fsDataType.Array:
					writer.WriteStartArray();
					foreach (fsData item in data.AsList)
					{
						Write(writer, item);
					}
					writer.WriteEndArray();
					break;
				case fsDataType.Double:
					writer.WriteValue(data.AsDouble);
					break;
				case fsDataType.Int64:
					writer.WriteValue(data.AsInt64);
					break;
				case fsDataType.Boolean:
					writer.WriteValue(data.AsBool);
					break;
				case fsDataType.String:
					writer.WriteValue(data.AsString);
					break;
				default:
					writer.WriteNull();
					break;
			}
		}
	}
}
