// Stand-in for the engine's player loop: runs the MonoBehaviour lifecycle, coroutines, Invoke and deferred destruction, one frame at a time.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;

namespace UnityEngine
{
	internal static class PlayerLoop
	{
		internal sealed class PendingInvoke
		{
			public MonoBehaviour owner;
			public string methodName;
			public float time;
			public float repeatRate;
		}

		internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
		internal static readonly List<PendingInvoke> invokes = new List<PendingInvoke>();
		internal static readonly List<Task> pendingTasks = new List<Task>();
		private static readonly List<KeyValuePair<Object, float>> destroyQueue = new List<KeyValuePair<Object, float>>();
		private static readonly Dictionary<string, MethodInfo> methodCache = new Dictionary<string, MethodInfo>();
		internal static bool deferLifecycle;
		internal static bool inEndOfFrame;
		internal static event Action endOfFrame;

		internal static void Reset()
		{
			behaviours.Clear();
			coroutines.Clear();
			invokes.Clear();
			pendingTasks.Clear();
			destroyQueue.Clear();
			endOfFrame = null;
			deferLifecycle = false;
		}

		internal static MethodInfo FindMethod(Type type, string name, int parameters)
		{
			string key = type.FullName + "." + name + "/" + parameters;
			MethodInfo found;
			if (methodCache.TryGetValue(key, out found))
			{
				return found;
			}
			for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
			{
				found = t.GetMethods(BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.FirstOrDefault(m => m.Name == name && !m.IsGenericMethodDefinition && (parameters < 0 || m.GetParameters().Length == parameters));
				if (found != null)
				{
					break;
				}
			}
			methodCache[key] = found;
			return found;
		}

		internal static object Call(MonoBehaviour mb, string name)
		{
			MethodInfo m = FindMethod(mb.GetType(), name, 0);
			return m == null ? null : Call(mb, m, null);
		}

		private static object Call(MonoBehaviour mb, MethodInfo m, object[] args)
		{
			try
			{
				return m.Invoke(mb, args);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException ?? e);
				return null;
			}
		}

		internal static object CallMethod(MonoBehaviour mb, string name, object value, out bool found)
		{
			MethodInfo m = FindMethod(mb.GetType(), name, value == null ? 0 : 1) ?? FindMethod(mb.GetType(), name, value == null ? 1 : 0);
			found = m != null;
			if (m == null)
			{
				return null;
			}
			object[] args = m.GetParameters().Length == 0 ? null : new[] { value };
			return Call(mb, m, args);
		}

		internal static bool InvokeMessage(MonoBehaviour mb, string name, object value)
		{
			object result = CallMethod(mb, name, value, out bool found);
			IEnumerator routine = result as IEnumerator;
			if (routine != null && mb.gameObject.activeInHierarchy)
			{
				StartCoroutine(mb, routine, name);
			}
			return found;
		}

		internal static void Awaken(Component c)
		{
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb == null || mb.isDestroyed)
			{
				return;
			}
			if (!mb.awoken)
			{
				mb.awoken = true;
				behaviours.Add(mb);
				Call(mb, "Awake");
			}
			if (!mb.isDestroyed && mb.enabled && !mb.enabledState && mb.gameObject.activeInHierarchy)
			{
				mb.enabledState = true;
				if (!mb.started && !mb.onStartList)
				{
					mb.onStartList = true;
				}
				Call(mb, "OnEnable");
			}
		}

		private static void Disable(MonoBehaviour mb)
		{
			if (mb.enabledState)
			{
				mb.enabledState = false;
				Call(mb, "OnDisable");
			}
		}

		internal static void Activate(GameObject go)
		{
			foreach (Component c in go.components.ToArray())
			{
				if (go.activeInHierarchy)
				{
					Awaken(c);
				}
			}
			foreach (Transform child in go.transform.children.ToArray())
			{
				if (child.gameObject.activeSelf && go.activeInHierarchy)
				{
					Activate(child.gameObject);
				}
			}
		}

		internal static void Deactivate(GameObject go)
		{
			foreach (Component c in go.components.ToArray())
			{
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb != null)
				{
					Disable(mb);
					StopCoroutines(mb);
				}
			}
			foreach (Transform child in go.transform.children.ToArray())
			{
				if (child.gameObject.activeSelf)
				{
					Deactivate(child.gameObject);
				}
			}
		}

		internal static void EnabledChanged(Behaviour b)
		{
			MonoBehaviour mb = b as MonoBehaviour;
			if (mb == null)
			{
				return;
			}
			if (mb.enabled)
			{
				// Awake runs here even when the object is inactive, while Unity holds it back
				// until the object becomes active.
				Awaken(mb);
			}
			else
			{
				Disable(mb);
			}
		}

		internal static void DestroyComponent(Component c)
		{
			if (c.isDestroyed)
			{
				return;
			}
			EndLifecycle(c);
			c.isDestroyed = true;
			c.gameObject?.components.Remove(c);
		}

		// OnDisable and OnDestroy, once; the component stays alive until it is marked destroyed.
		internal static void EndLifecycle(Component c)
		{
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb != null && !mb.isDestroying)
			{
				mb.isDestroying = true;
				Disable(mb);
				if (mb.awoken)
				{
					Call(mb, "OnDestroy");
				}
				StopCoroutines(mb);
				invokes.RemoveAll(i => i.owner == mb);
				behaviours.Remove(mb);
			}
		}

		internal static void ScheduleDestroy(Object obj, float delay)
		{
			destroyQueue.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));
		}

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			Coroutine co = new Coroutine { owner = owner, root = routine, methodName = methodName };
			co.stack.Push(routine);
			coroutines.Add(co);
			Step(co);
			return co;
		}

		internal static void StopCoroutines(MonoBehaviour owner)
		{
			foreach (Coroutine co in coroutines.ToArray())
			{
				if (co.owner == owner)
				{
					co.Stop();
				}
			}
		}

		private static void Step(Coroutine co)
		{
			co.waitingOn = null;
			while (!co.done)
			{
				IEnumerator top = co.stack.Peek();
				bool moved;
				try
				{
					moved = top.MoveNext();
				}
				catch (Exception e)
				{
					Debug.LogException(e);
					co.Stop();
					return;
				}
				if (co.done)
				{
					return;
				}
				if (!moved)
				{
					co.stack.Pop();
					if (co.stack.Count == 0)
					{
						co.Stop();
					}
					continue;
				}
				object current = top.Current;
				IEnumerator nested = current as IEnumerator;
				if (nested != null)
				{
					co.stack.Push(nested);
					continue;
				}
				co.waitingOn = current;
				co.waitFrame = Time.frameCount;
				WaitForSeconds seconds = current as WaitForSeconds;
				if (seconds != null)
				{
					co.resumeTime = Time.time + seconds.seconds;
				}
				return;
			}
		}

		private static bool Ready(Coroutine co)
		{
			object w = co.waitingOn;
			if (w is WaitForEndOfFrame)
			{
				return inEndOfFrame;
			}
			if (inEndOfFrame || w is WaitForFixedUpdate)
			{
				return false;
			}
			if (w is WaitForSeconds)
			{
				return Time.time + 0.0001f >= co.resumeTime;
			}
			if (w is Coroutine)
			{
				return ((Coroutine)w).done;
			}
			if (w is AsyncOperation)
			{
				return ((AsyncOperation)w).isDone;
			}
			return Time.frameCount > co.waitFrame;
		}

		private static void ResumeCoroutines(Func<Coroutine, bool> ready)
		{
			foreach (Coroutine co in coroutines.ToArray())
			{
				if (!co.done && ready(co))
				{
					Step(co);
				}
			}
		}

		internal static void AddInvoke(MonoBehaviour owner, string methodName, float time, float repeatRate)
		{
			invokes.Add(new PendingInvoke { owner = owner, methodName = methodName, time = Time.time + time, repeatRate = repeatRate });
		}

		private static void RunInvokes()
		{
			foreach (PendingInvoke i in invokes.ToArray())
			{
				if (!invokes.Contains(i) || Time.time < i.time)
				{
					continue;
				}
				if (i.repeatRate > 0f)
				{
					i.time += i.repeatRate;
				}
				else
				{
					invokes.Remove(i);
				}
				if (!i.owner.isDestroyed && i.owner.gameObject.activeInHierarchy)
				{
					CallMethod(i.owner, i.methodName, null, out bool found);
				}
			}
		}

		private static void ForEachBehaviour(string method, Func<MonoBehaviour, bool> when)
		{
			foreach (MonoBehaviour mb in behaviours.ToArray())
			{
				if (!mb.isDestroyed && mb.enabledState && when(mb))
				{
					MethodInfo m = FindMethod(mb.GetType(), method, 0);
					if (m != null)
					{
						Call(mb, m, null);
					}
				}
			}
		}

		private static void RunStarts()
		{
			foreach (MonoBehaviour mb in behaviours.ToArray())
			{
				if (mb.onStartList && !mb.started && mb.enabledState && !mb.isDestroyed)
				{
					mb.started = true;
					mb.onStartList = false;
					IEnumerator routine = Call(mb, "Start") as IEnumerator;
					if (routine != null && !mb.isDestroyed && mb.gameObject.activeInHierarchy)
					{
						StartCoroutine(mb, routine, "Start");
					}
				}
			}
		}

		private static void WaitForTasks()
		{
			pendingTasks.RemoveAll(t => t.IsCompleted);
			if (pendingTasks.Count > 0)
			{
				Task.WaitAll(pendingTasks.ToArray(), TimeSpan.FromSeconds(60));
				pendingTasks.RemoveAll(t => t.IsCompleted);
			}
		}

		internal static void RunFrame()
		{
			// Blocks the frame until pending web requests finish, for up to 60 seconds, while
			// Unity never waits on the network between frames.
			WaitForTasks();
			Time.Advance();
			while (Time.fixedTime + Time.fixedDeltaTime <= Time.time)
			{
				Time.fixedTime += Time.fixedDeltaTime;
				ForEachBehaviour("FixedUpdate", mb => mb.started);
				ResumeCoroutines(co => co.waitingOn is WaitForFixedUpdate);
			}
			RunStarts();
			ForEachBehaviour("Update", mb => mb.started);
			RunInvokes();
			// Animation advances before coroutines resume, while Unity resumes yield-based
			// coroutines first.
			Animator.AdvanceAll();
			ResumeCoroutines(Ready);
			ForEachBehaviour("LateUpdate", mb => mb.started);
			GUILayout.BeginFrame();
			// OnGUI runs once per frame here, while Unity calls it once per GUI event, layout and
			// repaint among them.
			ForEachBehaviour("OnGUI", mb => mb.started);
			GUILayout.EndFrame();
			SceneManagement.SceneManager.ProcessPendingLoads();
			inEndOfFrame = true;
			try
			{
				ResumeCoroutines(Ready);
				endOfFrame?.Invoke();
			}
			finally
			{
				inEndOfFrame = false;
			}
			// Destruction comes after the end-of-frame step, so objects destroyed this frame are
			// still alive in WaitForEndOfFrame code, while Unity destroys them before rendering,
			// which comes first.
			ProcessDestroys();
		}

		private static void ProcessDestroys()
		{
			foreach (KeyValuePair<Object, float> entry in destroyQueue.ToArray())
			{
				if (entry.Value <= Time.time)
				{
					destroyQueue.Remove(entry);
					if (!entry.Key.isDestroyed)
					{
						entry.Key.DestroyNow();
					}
				}
			}
		}

		internal static void BroadcastApplicationMessage(string method, object arg)
		{
			foreach (MonoBehaviour mb in behaviours.ToArray())
			{
				if (!mb.isDestroyed && mb.gameObject.activeInHierarchy)
				{
					MethodInfo m = FindMethod(mb.GetType(), method, arg == null ? 0 : 1);
					if (m != null)
					{
						Call(mb, m, arg == null ? null : new[] { arg });
					}
				}
			}
		}
	}
}
