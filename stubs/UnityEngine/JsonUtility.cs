// Stand-in for UnityEngine.JsonUtility: JSON over a type's serialized fields (public or [SerializeField], never properties), as the engine's serializer sees them.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
	/// <summary>
	/// Unlike Unity's JsonUtility, this has no FromJsonOverwrite and no ToJson overload taking
	/// prettyPrint.
	/// </summary>
	public static class JsonUtility
	{
		// Nested serializable classes deeper than this are not followed, as in the engine.
		private const int MaxDepth = 10;

		private static readonly ConcurrentDictionary<Type, FieldInfo[]> fieldsByType = new ConcurrentDictionary<Type, FieldInfo[]>();

		public static T FromJson<T>(string json)
		{
			object result = FromJson(json, typeof(T));
			return result == null ? default(T) : (T)result;
		}

		public static object FromJson(string json, Type type)
		{
			if (string.IsNullOrEmpty(json))
			{
				return null;
			}
			if (type == null)
			{
				throw new ArgumentNullException("type");
			}
			// Unity also throws here for MonoBehaviour and ScriptableObject types; this stub
			// refuses only abstract types and interfaces.
			if (type.IsAbstract || type.IsInterface)
			{
				throw new ArgumentException("Cannot deserialize JSON to new instances of type '" + type.Name + ".'");
			}
			JToken token;
			try
			{
				using (JsonTextReader reader = new JsonTextReader(new StringReader(json)))
				{
					reader.DateParseHandling = DateParseHandling.None;
					reader.FloatParseHandling = FloatParseHandling.Double;
					token = JToken.ReadFrom(reader);
				}
			}
			catch (JsonException e)
			{
				throw new ArgumentException("JSON parse error: " + e.Message, e);
			}
			JObject obj = token as JObject;
			if (obj == null)
			{
				throw new ArgumentException("JSON must represent an object type.");
			}
			object target = Create(type);
			Populate(target, obj, 0);
			return target;
		}

		public static string ToJson(object obj)
		{
			if (obj == null)
			{
				return string.Empty;
			}
			StringWriter text = new StringWriter(CultureInfo.InvariantCulture);
			using (JsonTextWriter writer = new JsonTextWriter(text))
			{
				WriteObject(writer, obj, 0);
			}
			return text.ToString();
		}

		private static object Create(Type type)
		{
			if (type.IsValueType || type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
			{
				return Activator.CreateInstance(type, true);
			}
			return RuntimeHelpers.GetUninitializedObject(type);
		}

		// The serialized fields, base class first: public or [SerializeField], not static, readonly, const or [NonSerialized], of a type the serializer handles.
		private static FieldInfo[] Fields(Type type)
		{
			return fieldsByType.GetOrAdd(type, t =>
			{
				List<Type> chain = new List<Type>();
				for (Type c = t; c != null && c != typeof(object) && c != typeof(ValueType); c = c.BaseType)
				{
					chain.Insert(0, c);
				}
				List<FieldInfo> fields = new List<FieldInfo>();
				foreach (Type c in chain)
				{
					foreach (FieldInfo f in c.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					{
						if (!f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute), false) && (f.IsPublic || HasSerializeField(f)) && IsSerializable(f.FieldType))
						{
							fields.Add(f);
						}
					}
				}
				return fields.ToArray();
			});
		}

		// Looked up by name, so this file doesn't depend on where the attribute is declared.
		private static bool HasSerializeField(FieldInfo field)
		{
			foreach (CustomAttributeData attribute in field.CustomAttributes)
			{
				if (attribute.AttributeType.FullName == "UnityEngine.SerializeField")
				{
					return true;
				}
			}
			return false;
		}

		private static bool IsSimple(Type type)
		{
			return type == typeof(string) || type.IsEnum || (type.IsPrimitive && type != typeof(char) && type != typeof(IntPtr) && type != typeof(UIntPtr));
		}

		private static Type ElementType(Type type)
		{
			if (type.IsArray)
			{
				return type.GetArrayRank() == 1 ? type.GetElementType() : null;
			}
			return type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>) ? type.GetGenericArguments()[0] : null;
		}

		private static bool IsComposite(Type type)
		{
			if (type.IsAbstract || type.IsInterface || type.IsPrimitive || type.IsArray || type.ContainsGenericParameters || type.Assembly == typeof(object).Assembly)
			{
				return false;
			}
			return type.IsDefined(typeof(SerializableAttribute), false) || (type.IsValueType && type.Namespace == "UnityEngine");
		}

		private static bool IsSerializable(Type type)
		{
			Type element = ElementType(type);
			if (element != null)
			{
				return ElementType(element) == null && (IsSimple(element) || IsComposite(element));
			}
			return IsSimple(type) || IsComposite(type);
		}

		private static void Populate(object target, JObject obj, int depth)
		{
			foreach (FieldInfo field in Fields(target.GetType()))
			{
				JToken token;
				object value;
				if (obj.TryGetValue(field.Name, out token) && Read(token, field.FieldType, field.GetValue(target), depth, out value))
				{
					field.SetValue(target, value);
				}
			}
		}

		// Converts a JSON value to the field's type; false when the value doesn't fit, leaving the field as it was.
		private static bool Read(JToken token, Type type, object existing, int depth, out object value)
		{
			value = null;
			if (type == typeof(string))
			{
				if (token.Type != JTokenType.String) return false;
				value = (string)token;
				return true;
			}
			if (type == typeof(bool))
			{
				if (token.Type != JTokenType.Boolean) return false;
				value = (bool)token;
				return true;
			}
			if (type.IsEnum || type.IsPrimitive)
			{
				if (token.Type != JTokenType.Integer && token.Type != JTokenType.Float) return false;
				try
				{
					object number = ((JValue)token).Value;
					value = type.IsEnum ? Enum.ToObject(type, Convert.ToInt64(number, CultureInfo.InvariantCulture)) : Convert.ChangeType(number, type, CultureInfo.InvariantCulture);
					return true;
				}
				catch (OverflowException)
				{
					return false;
				}
			}
			Type element = ElementType(type);
			if (element != null)
			{
				JArray array = token as JArray;
				if (array == null) return false;
				IList items = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(element));
				foreach (JToken item in array)
				{
					object itemValue;
					items.Add(Read(item, element, null, depth + 1, out itemValue) ? itemValue : (element.IsValueType ? Activator.CreateInstance(element) : null));
				}
				if (type.IsArray)
				{
					Array result = Array.CreateInstance(element, items.Count);
					items.CopyTo(result, 0);
					value = result;
				}
				else
				{
					value = items;
				}
				return true;
			}
			JObject obj = token as JObject;
			if (obj == null || depth >= MaxDepth) return false;
			value = existing ?? Create(type);
			Populate(value, obj, depth + 1);
			return true;
		}

		private static void WriteObject(JsonTextWriter writer, object obj, int depth)
		{
			writer.WriteStartObject();
			if (depth <= MaxDepth)
			{
				foreach (FieldInfo field in Fields(obj.GetType()))
				{
					writer.WritePropertyName(field.Name);
					Write(writer, field.GetValue(obj), field.FieldType, depth);
				}
			}
			writer.WriteEndObject();
		}

		// Null strings are written empty, null lists empty and null objects with their defaults, since the engine's serializer has no null.
		private static void Write(JsonTextWriter writer, object value, Type type, int depth)
		{
			if (type == typeof(string))
			{
				writer.WriteValue((string)value ?? string.Empty);
			}
			else if (type.IsEnum)
			{
				writer.WriteValue(Convert.ToInt64(value, CultureInfo.InvariantCulture));
			}
			else if (type.IsPrimitive)
			{
				writer.WriteValue(value);
			}
			else if (ElementType(type) != null)
			{
				writer.WriteStartArray();
				if (value != null)
				{
					foreach (object item in (IEnumerable)value)
					{
						Write(writer, item, ElementType(type), depth + 1);
					}
				}
				writer.WriteEndArray();
			}
			else
			{
				WriteObject(writer, value ?? Create(type), depth + 1);
			}
		}
	}
}
