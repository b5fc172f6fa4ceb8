// Stand-in for the engine's ScriptableObject: data objects created by CreateInstance, with Awake and OnEnable.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class ScriptableObject : Object
	{
		internal static readonly List<ScriptableObject> liveInstances = new List<ScriptableObject>();

		public static T CreateInstance<T>() where T : ScriptableObject
		{
			return (T)CreateInstance(typeof(T));
		}

		public static ScriptableObject CreateInstance(Type type)
		{
			ScriptableObject so = (ScriptableObject)Activator.CreateInstance(type, true);
			liveInstances.Add(so);
			foreach (string message in new[] { "Awake", "OnEnable" })
			{
				System.Reflection.MethodInfo m = PlayerLoop.FindMethod(type, message, 0);
				if (m != null)
				{
					m.Invoke(so, null);
				}
			}
			return so;
		}

		public static ScriptableObject CreateInstance(string className)
		{
			// Only this assembly is searched; Unity also finds game script classes.
			foreach (Type t in typeof(ScriptableObject).Assembly.GetTypes())
			{
				if (t.Name == className && typeof(ScriptableObject).IsAssignableFrom(t))
				{
					return CreateInstance(t);
				}
			}
			return null;
		}

		internal override void DestroyNow()
		{
			liveInstances.Remove(this);
			base.DestroyNow();
		}
	}
}
