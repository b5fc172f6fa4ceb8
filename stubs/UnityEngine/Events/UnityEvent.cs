// Stand-in for the engine's UnityEvent family: the calls an inspector sets (kept by Instantiate and aimed at the copy's objects), then the listeners added at run time, in the order they were added.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine.Events
{
	[Serializable]
	public abstract class UnityEventBase
	{
		/// <summary>
		/// A call the inspector sets: a method of an object, called with its parameters' defaults.
		/// </summary>
		[Serializable]
		private class PersistentCall
		{
			public Object target;
			public string method;
		}

		[SerializeField]
		private List<PersistentCall> persistentCalls = new List<PersistentCall>();

		[NonSerialized]
		private List<Delegate> calls = new List<Delegate>();

		internal void AddPersistentListener(Object target, string method)
		{
			persistentCalls.Add(new PersistentCall { target = target, method = method });
		}

		protected void InvokePersistent()
		{
			foreach (PersistentCall call in persistentCalls.ToArray())
			{
				MethodInfo method = call.target.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance).First(m => m.Name == call.method && m.GetParameters().All(p => p.IsOptional));
				method.Invoke(call.target, method.GetParameters().Select(p => p.DefaultValue).ToArray());
			}
		}

		internal void Add(Delegate call)
		{
			if (call != null)
			{
				calls.Add(call);
			}
		}

		internal void Remove(Delegate call)
		{
			calls.Remove(call);
		}

		internal Delegate[] Calls()
		{
			return calls.ToArray();
		}

		public void RemoveAllListeners()
		{
			calls.Clear();
		}
	}

	[Serializable]
	public class UnityEvent : UnityEventBase
	{
		public void AddListener(UnityAction call)
		{
			Add(call);
		}

		public void RemoveListener(UnityAction call)
		{
			Remove(call);
		}

		public void Invoke()
		{
			InvokePersistent();
			foreach (Delegate call in Calls())
			{
				((UnityAction)call)();
			}
		}
	}

	[Serializable]
	public class UnityEvent<T0> : UnityEventBase
	{
		public void AddListener(UnityAction<T0> call)
		{
			Add(call);
		}

		public void RemoveListener(UnityAction<T0> call)
		{
			Remove(call);
		}

		public void Invoke(T0 arg0)
		{
			InvokePersistent();
			foreach (Delegate call in Calls())
			{
				((UnityAction<T0>)call)(arg0);
			}
		}
	}
}
