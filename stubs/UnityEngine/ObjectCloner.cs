// Stand-in for the engine's Instantiate: copies a GameObject, its children and its components' serialized fields, pointing references inside the copy at the copy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	internal static class ObjectCloner
	{
		internal static Dictionary<Object, Object> CloneHierarchy(GameObject source, Transform parent, bool worldPositionStays, Vector3? position, Quaternion? rotation)
		{
			Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceComparer.Instance);
			bool outerDefer = PlayerLoop.deferLifecycle;
			PlayerLoop.deferLifecycle = true;
			GameObject clone;
			int outerAssetDepth = GameObject.assetDepth;
			GameObject.assetDepth = 0;
			try
			{
				clone = CreateCopy(source, null, map);
				clone.name = source.name + "(Clone)";
				foreach (KeyValuePair<Object, Object> pair in map)
				{
					if (pair.Key is Component && !(pair.Key is Transform))
					{
						CopyFields(pair.Key, pair.Value, map);
					}
				}
			}
			finally
			{
				GameObject.assetDepth = outerAssetDepth;
				PlayerLoop.deferLifecycle = outerDefer;
			}
			if (parent != null)
			{
				clone.transform.SetParent(parent, worldPositionStays);
			}
			if (position.HasValue)
			{
				clone.transform.position = position.Value;
				clone.transform.rotation = rotation.Value;
			}
			if (clone.activeInHierarchy && !PlayerLoop.deferLifecycle)
			{
				PlayerLoop.Activate(clone);
			}
			return map;
		}

		private static GameObject CreateCopy(GameObject source, Transform parent, Dictionary<Object, Object> map)
		{
			GameObject copy = new GameObject(source.name);
			map[source] = copy;
			copy.layer = source.layer;
			copy.tag = source.tag;
			if (!source.activeSelf)
			{
				copy.SetActive(false);
			}
			Transform st = source.transform;
			if (st is RectTransform)
			{
				copy.AddComponentInternal(typeof(RectTransform), false);
				((RectTransform)copy.transform).CopyRect((RectTransform)st);
			}
			Transform ct = copy.transform;
			ct.localPositionValue = st.localPositionValue;
			ct.localRotationValue = st.localRotationValue;
			ct.localScaleValue = st.localScaleValue;
			map[st] = ct;
			if (parent != null)
			{
				ct.AttachClone(parent);
			}
			foreach (Component c in source.components)
			{
				if (c is Transform || c.isDestroyed)
				{
					continue;
				}
				Component cc = copy.GetComponent(c.GetType());
				if (cc == null || map.ContainsValue(cc))
				{
					cc = copy.AddComponentInternal(c.GetType(), false);
				}
				map[c] = cc;
				Behaviour b = c as Behaviour;
				if (b != null && !b.enabled)
				{
					((Behaviour)cc).enabled = false;
				}
			}
			foreach (Transform child in st.children)
			{
				CreateCopy(child.gameObject, ct, map);
			}
			return copy;
		}

		internal static bool IsSerialized(FieldInfo f)
		{
			if (f.IsStatic || f.IsInitOnly || f.IsLiteral || f.IsDefined(typeof(NonSerializedAttribute), false))
			{
				return false;
			}
			if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), false))
			{
				return false;
			}
			return IsSerializableType(f.FieldType);
		}

		private static bool IsSerializableType(Type t)
		{
			// Any struct counts as serializable here, while Unity serializes a custom struct only
			// when it carries [Serializable].
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t) || t.IsValueType)
			{
				return true;
			}
			// Arrays of arrays and lists of lists pass this check, though Unity does not serialize
			// such nested collections.
			if (t.IsArray)
			{
				return t.GetArrayRank() == 1 && IsSerializableType(t.GetElementType());
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				return IsSerializableType(t.GetGenericArguments()[0]);
			}
			return t.IsClass && !t.IsAbstract && t.IsDefined(typeof(SerializableAttribute), false) && !typeof(Delegate).IsAssignableFrom(t);
		}

		internal static void InitSerializedFields(object target)
		{
			for (Type t = target.GetType(); t != null && t != typeof(Component) && t != typeof(object); t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (!IsSerialized(f) || f.GetValue(target) != null || typeof(Object).IsAssignableFrom(f.FieldType))
					{
						continue;
					}
					Type ft = f.FieldType;
					if (ft == typeof(string))
					{
						f.SetValue(target, "");
					}
					else if (ft.IsArray)
					{
						f.SetValue(target, Array.CreateInstance(ft.GetElementType(), 0));
					}
					else if (ft.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
					{
						f.SetValue(target, Activator.CreateInstance(ft, true));
					}
				}
			}
		}

		private static void CopyFields(object source, object target, Dictionary<Object, Object> map)
		{
			for (Type t = source.GetType(); t != null && t != typeof(Component) && t != typeof(object); t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (IsSerialized(f))
					{
						f.SetValue(target, CopyValue(f.GetValue(source), f.FieldType, map, 0));
					}
				}
			}
		}

		private static object CopyValue(object value, Type type, Dictionary<Object, Object> map, int depth)
		{
			if (value == null)
			{
				return null;
			}
			Object o = value as Object;
			if (o != null)
			{
				Object mapped;
				return map.TryGetValue(o, out mapped) ? mapped : o;
			}
			Type vt = value.GetType();
			if (vt.IsPrimitive || vt.IsEnum || value is string || depth > 10)
			{
				return value;
			}
			if (vt.IsArray)
			{
				Array src = (Array)value;
				Array dst = Array.CreateInstance(vt.GetElementType(), src.Length);
				for (int i = 0; i < src.Length; i++)
				{
					dst.SetValue(CopyValue(src.GetValue(i), vt.GetElementType(), map, depth + 1), i);
				}
				return dst;
			}
			if (vt.IsGenericType && vt.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList src = (IList)value;
				IList dst = (IList)Activator.CreateInstance(vt);
				foreach (object item in src)
				{
					dst.Add(CopyValue(item, vt.GetGenericArguments()[0], map, depth + 1));
				}
				return dst;
			}
			if (!IsSerializableType(vt))
			{
				return vt.IsValueType ? value : null;
			}
			if (vt.IsValueType)
			{
				object boxed = value;
				foreach (FieldInfo f in vt.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
				{
					f.SetValue(boxed, CopyValue(f.GetValue(value), f.FieldType, map, depth + 1));
				}
				return boxed;
			}
			object copy = vt.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
				? Activator.CreateInstance(vt, true)
				: System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(vt);
			for (Type t = vt; t != null && t != typeof(object); t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (IsSerialized(f))
					{
						f.SetValue(copy, CopyValue(f.GetValue(value), f.FieldType, map, depth + 1));
					}
				}
			}
			return copy;
		}

		private sealed class ReferenceComparer : IEqualityComparer<Object>
		{
			public static readonly ReferenceComparer Instance = new ReferenceComparer();

			public bool Equals(Object x, Object y)
			{
				return ReferenceEquals(x, y);
			}

			public int GetHashCode(Object obj)
			{
				return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(obj);
			}
		}
	}
}
