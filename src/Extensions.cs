using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace PrivoTro.DragonFire
{
	/// <summary>
	/// General helpers on collections and game objects.
	/// </summary>
	public static class Extensions
	{
		/// <summary> Lazily keeps the items the predicate accepts, in order.</summary>
		public static IEnumerable<T> Filter<T>(this IEnumerable<T> source, Func<T, bool> predicate)
		{
			return source.Where(predicate);
		}

		public static T Find<T>(this T[] array, Predicate<T> match)
		{
			return Array.Find(array, match);
		}

		public static int FindLastIndex<T>(this T[] array, Predicate<T> match)
		{
			return Array.FindLastIndex(array, match);
		}

		/// <summary> Copies every entry of source into target; keys already in target are overwritten.</summary>
		public static void Merge<TKey, TValue, TSource>(this IDictionary<TKey, TValue> target, IEnumerable<KeyValuePair<TKey, TSource>> source) where TSource : TValue
		{
			foreach (KeyValuePair<TKey, TSource> entry in source)
			{
				target[entry.Key] = entry.Value;
			}
		}

		/// <summary> Copies every entry of source into target; keys already in target are overwritten.</summary>
		public static void Merge(this Hashtable target, Hashtable source)
		{
			foreach (DictionaryEntry entry in source)
			{
				target[entry.Key] = entry.Value;
			}
		}

		public static T GetOrAddComponent<T>(this GameObject gameObject) where T : Component
		{
			T component = gameObject.GetComponent<T>();
			return component != null ? component : gameObject.AddComponent<T>();
		}

		public static T GetOrAddComponent<T>(this Component component) where T : Component
		{
			return component.gameObject.GetOrAddComponent<T>();
		}

		/// <summary> The object's own active flag, as set by SetActive.</summary>
		public static bool GetActive(this GameObject gameObject)
		{
			return gameObject.activeSelf;
		}

		/// <summary> Puts the object and all its children on the layer.</summary>
		public static void MoveToLayer(this GameObject gameObject, int layer)
		{
			MenuManager.MoveToLayer(gameObject.transform, layer);
		}

		/// <summary> Active components of type T in the children, without those on the object itself.</summary>
		public static T[] GetComponentsInChildrenWithoutParent<T>(this GameObject gameObject) where T : Component
		{
			return gameObject.GetComponentsInChildren<T>().Where(c => c.gameObject != gameObject).ToArray();
		}
	}
}
