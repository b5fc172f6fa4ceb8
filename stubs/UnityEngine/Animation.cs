// Stand-in for the engine's Animator and its controller: parameters kept by name, states played and timed, transitions the host declares.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public enum AnimatorControllerParameterType { Float = 1, Int = 3, Bool = 4, Trigger = 9 }

	public enum AnimatorCullingMode { AlwaysAnimate, CullUpdateTransforms, CullCompletely }

	public class AnimatorControllerParameter
	{
		public string name { get; set; }
		public AnimatorControllerParameterType type { get; set; }
	}

	public struct AnimatorStateInfo
	{
		internal string stateName;

		public float normalizedTime { get; internal set; }

		public bool IsName(string name)
		{
			return name == stateName || name == "Base Layer." + stateName;
		}
	}

	/// A controller asset: its parameters, its states (each with a length and the state that follows when it ends) and
	/// the transitions that a parameter starts. The host builds one per animated prefab; the first state is the default.
	public class RuntimeAnimatorController : Object
	{
		internal sealed class State
		{
			public string name;
			public float length;
			public string next;
			public readonly List<KeyValuePair<float, string>> events = new List<KeyValuePair<float, string>>();
		}

		internal sealed class Transition
		{
			public string from;
			public string parameter;
			public float value;
			public string to;
		}

		internal readonly List<AnimatorControllerParameter> parameterList = new List<AnimatorControllerParameter>();
		internal readonly List<State> states = new List<State>();
		internal readonly List<Transition> transitions = new List<Transition>();

		internal void AddParameter(string name, AnimatorControllerParameterType type)
		{
			parameterList.Add(new AnimatorControllerParameter { name = name, type = type });
		}

		internal void AddState(string name, float length, string next = null)
		{
			states.Add(new State { name = name, length = length, next = next });
		}

		/// An animation event: at that time of the state, the function of that name is called on the animated object.
		internal void AddEvent(string state, float time, string functionName)
		{
			states.First(s => s.name == state).events.Add(new KeyValuePair<float, string>(time, functionName));
		}

		/// from null: from any state. The condition holds when the trigger is set, the bool or int equals value, or the float exceeds it.
		internal void AddTransition(string from, string parameter, float value, string to)
		{
			transitions.Add(new Transition { from = from, parameter = parameter, value = value, to = to });
		}

		internal State FindState(int hash)
		{
			return states.FirstOrDefault(s => Animator.StringToHash(s.name) == hash);
		}
	}

	public class Animator : Behaviour
	{
		[SerializeField] private RuntimeAnimatorController m_Controller;
		[SerializeField] private AnimatorCullingMode m_CullingMode;
		private readonly Dictionary<int, float> values = new Dictionary<int, float>();
		private readonly Dictionary<int, AnimatorControllerParameterType> types = new Dictionary<int, AnimatorControllerParameterType>();
		private readonly List<string> names = new List<string>();
		private bool started;
		private string stateName = "";
		private float stateTime;
		private float sampledAt;

		public AnimatorCullingMode cullingMode { get { return m_CullingMode; } set { m_CullingMode = value; } }

		public RuntimeAnimatorController runtimeAnimatorController
		{
			get { return m_Controller; }
			set
			{
				m_Controller = value;
				Rebind();
			}
		}

		public bool isInitialized { get { return m_Controller != null && gameObject.activeInHierarchy; } }

		public AnimatorControllerParameter[] parameters
		{
			get
			{
				Begin();
				return names.Select(n => new AnimatorControllerParameter { name = n, type = types[StringToHash(n)] }).ToArray();
			}
		}

		public static int StringToHash(string name)
		{
			uint crc = 0xFFFFFFFF;
			foreach (char ch in name)
			{
				crc ^= ch;
				for (int k = 0; k < 8; k++)
				{
					crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320 : crc >> 1;
				}
			}
			return (int)~crc;
		}

		private void Set(string name, float value, AnimatorControllerParameterType type)
		{
			Begin();
			int hash = StringToHash(name);
			// A name the controller lacks is added here as a new parameter; Unity only logs a
			// warning and keeps none.
			if (!types.ContainsKey(hash))
			{
				names.Add(name);
				types[hash] = type;
			}
			Set(hash, value);
		}

		private void Set(int hash, float value)
		{
			Advance(0f);
			values[hash] = value;
			Advance(0f);
		}

		private float Get(int hash)
		{
			float v;
			return values.TryGetValue(hash, out v) ? v : 0f;
		}

		public void SetTrigger(string name) { Set(name, 1f, AnimatorControllerParameterType.Trigger); }
		public void SetTrigger(int id) { Set(id, 1f); }
		public void SetBool(string name, bool value) { Set(name, value ? 1f : 0f, AnimatorControllerParameterType.Bool); }
		public void SetBool(int id, bool value) { Set(id, value ? 1f : 0f); }
		public bool GetBool(string name) { return Get(StringToHash(name)) != 0f; }
		public void SetInteger(string name, int value) { Set(name, value, AnimatorControllerParameterType.Int); }
		public int GetInteger(string name) { return (int)Get(StringToHash(name)); }
		public void SetFloat(string name, float value) { Set(name, value, AnimatorControllerParameterType.Float); }
		public float GetFloat(string name) { return Get(StringToHash(name)); }

		public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity)
		{
			Begin();
			// The layer is ignored and the state changes at once, while Unity applies Play at the
			// animator's next update.
			Enter(stateName);
			stateTime = float.IsInfinity(normalizedTime) ? 0f : normalizedTime * Length;
		}

		public bool HasState(int layerIndex, int stateID)
		{
			// The layer index is ignored here; Unity looks for the state on that layer only.
			return m_Controller != null && m_Controller.FindState(stateID) != null;
		}

		public bool IsInTransition(int layerIndex)
		{
			// Transitions here switch state at once, so none is ever in progress; Unity reports
			// true while one blends.
			return false;
		}

		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
		{
			Advance(0f);
			return new AnimatorStateInfo { stateName = stateName, normalizedTime = stateTime / Length };
		}

		/// Back to the controller's default state with the triggers cleared.
		public void Rebind()
		{
			started = true;
			foreach (int hash in values.Keys.ToList())
			{
				if (types.ContainsKey(hash) && types[hash] == AnimatorControllerParameterType.Trigger)
				{
					values[hash] = 0f;
				}
			}
			if (m_Controller != null)
			{
				foreach (AnimatorControllerParameter p in m_Controller.parameterList)
				{
					int hash = StringToHash(p.name);
					if (!types.ContainsKey(hash))
					{
						names.Add(p.name);
						types[hash] = p.type;
					}
				}
			}
			Enter(m_Controller != null && m_Controller.states.Count > 0 ? m_Controller.states[0].name : "");
		}

		private void Begin()
		{
			if (!started)
			{
				Rebind();
			}
		}

		public void Update(float deltaTime)
		{
			Advance(deltaTime);
		}

		internal static void AdvanceAll()
		{
			foreach (GameObject go in GameObject.liveObjects.ToArray())
			{
				if (go.activeInHierarchy)
				{
					foreach (Animator animator in go.GetComponents<Animator>())
					{
						if (animator.m_Controller != null && animator.enabled)
						{
							animator.Advance(0f);
						}
					}
				}
			}
		}

		private RuntimeAnimatorController.State CurrentState { get { return m_Controller?.states.FirstOrDefault(s => s.name == stateName); } }

		private float Length
		{
			get
			{
				RuntimeAnimatorController.State state = CurrentState;
				return state != null && state.length > 0f ? state.length : 1f;
			}
		}

		private void Enter(string name)
		{
			stateName = name;
			stateTime = 0f;
			sampledAt = Time.time;
		}

		/// Brings the state up to now: time passes while enabled, transitions fire, ended states hand over to the next.
		private void Advance(float extra)
		{
			Begin();
			float now = Time.time;
			float before = stateTime;
			if (isActiveAndEnabled)
			{
				stateTime += now - sampledAt + extra;
			}
			sampledAt = now;
			if (m_Controller == null)
			{
				return;
			}
			RuntimeAnimatorController.State current = CurrentState;
			if (current != null)
			{
				foreach (KeyValuePair<float, string> e in current.events)
				{
					if (e.Key > before && e.Key <= stateTime || e.Key == 0f && before == 0f && stateTime > 0f)
					{
						gameObject.SendMessage(e.Value, SendMessageOptions.DontRequireReceiver);
					}
				}
			}
			for (int guard = 0; guard < 16; guard++)
			{
				RuntimeAnimatorController.Transition t = m_Controller.transitions.FirstOrDefault(x => (x.from == null || x.from == stateName) && x.to != stateName && Holds(x));
				RuntimeAnimatorController.State state = CurrentState;
				float left = 0f;
				if (t != null)
				{
					int hash = StringToHash(t.parameter);
					if (types[hash] == AnimatorControllerParameterType.Trigger)
					{
						values[hash] = 0f;
					}
					Enter(t.to);
				}
				else if (state != null && state.next != null && stateTime >= Length)
				{
					left = stateTime - Length;
					Enter(state.next);
				}
				else
				{
					return;
				}
				stateTime = left;
			}
		}

		private bool Holds(RuntimeAnimatorController.Transition t)
		{
			int hash = StringToHash(t.parameter);
			AnimatorControllerParameterType type;
			if (!types.TryGetValue(hash, out type))
			{
				return false;
			}
			float v = Get(hash);
			switch (type)
			{
				case AnimatorControllerParameterType.Float:
					return v > t.value;
				case AnimatorControllerParameterType.Trigger:
					return v != 0f;
				default:
					return v == t.value;
			}
		}
	}
}
