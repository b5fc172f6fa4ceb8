// Stand-in for the engine's ParticleSystem: its settings kept, and its playing state timed over the engine's frames (started, stopped, paused, simulated); no particles are drawn.
using System;

namespace UnityEngine
{
	public sealed class ParticleSystemRenderer : Renderer
	{
	}

	public sealed class ParticleSystem : Component
	{
		[SerializeField] private float m_Duration = 5f;
		[SerializeField] private bool m_Loop = true;
		[SerializeField] private bool m_PlayOnAwake = true;
		[SerializeField] private float m_StartDelay;
		[SerializeField] private float m_StartLifetime = 5f;
		[SerializeField] private float m_StartRotation;
		[SerializeField] private float m_StartSize = 1f;
		[SerializeField] private float m_StartSpeed = 5f;
		[SerializeField] private bool m_EmissionEnabled = true;
		[SerializeField] private float m_ShapeRadius = 1f;

		private bool wasActive;
		private bool playing;
		private bool paused;
		private float elapsed;
		private float emittingUntil = float.NegativeInfinity;
		private float sampledAt;

		public struct EmissionModule
		{
			internal ParticleSystem system;

			public bool enabled { get { return system.m_EmissionEnabled; } set { system.m_EmissionEnabled = value; } }
		}

		public struct ShapeModule
		{
			internal ParticleSystem system;

			public float radius { get { return system.m_ShapeRadius; } set { system.m_ShapeRadius = value; } }
		}

		public EmissionModule emission { get { return new EmissionModule { system = this }; } }
		public ShapeModule shape { get { return new ShapeModule { system = this }; } }

		public float duration { get { return m_Duration; } }
		public float startDelay { get { return m_StartDelay; } set { m_StartDelay = value; } }
		public float startLifetime { get { return m_StartLifetime; } set { m_StartLifetime = value; } }
		public float startRotation { get { return m_StartRotation; } set { m_StartRotation = value; } }
		public float startSize { get { return m_StartSize; } set { m_StartSize = value; } }
		public float startSpeed { get { return m_StartSpeed; } set { m_StartSpeed = value; } }

		public bool isPlaying { get { Sync(); return playing && !paused; } }

		/// Playing, or stopped with particles that haven't lived out their lifetime.
		private bool Alive { get { return playing || elapsed < emittingUntil + m_StartLifetime; } }

		/// Brings the system up to now: wakes with its object if it plays on awake, lets unpaused time pass, ends a finished cycle.
		private void Sync()
		{
			float now = Time.time;
			bool active = gameObject.activeInHierarchy;
			if (active && !wasActive && m_PlayOnAwake)
			{
				Restart();
			}
			else if (active && !paused)
			{
				elapsed += now - sampledAt;
			}
			wasActive = active;
			sampledAt = now;
			EndCycle();
		}

		private void EndCycle()
		{
			if (playing && !m_Loop && elapsed >= m_StartDelay + m_Duration)
			{
				playing = false;
				emittingUntil = m_StartDelay + m_Duration;
			}
		}

		private void Restart()
		{
			playing = true;
			paused = false;
			elapsed = 0f;
			emittingUntil = float.NegativeInfinity;
			sampledAt = Time.time;
		}

		private void ForEach(bool withChildren, Action<ParticleSystem> action)
		{
			foreach (ParticleSystem ps in withChildren ? GetComponentsInChildren<ParticleSystem>(true) : new[] { this })
			{
				ps.Sync();
				action(ps);
			}
		}

		public void Play()
		{
			Play(true);
		}

		public void Play(bool withChildren)
		{
			ForEach(withChildren, ps =>
			{
				ps.paused = false;
				if (!ps.playing)
				{
					ps.Restart();
				}
			});
		}

		public void Stop()
		{
			Stop(true);
		}

		public void Stop(bool withChildren)
		{
			ForEach(withChildren, ps =>
			{
				if (ps.playing)
				{
					ps.emittingUntil = ps.elapsed;
				}
				ps.playing = false;
				ps.paused = false;
			});
		}

		public void Pause(bool withChildren)
		{
			ForEach(withChildren, ps => ps.paused = ps.Alive);
		}

		public bool IsAlive(bool withChildren)
		{
			bool alive = false;
			ForEach(withChildren, ps => alive |= ps.Alive);
			return alive;
		}

		/// Moves the system t seconds on (from its start if restart) and leaves it paused there, as the engine does.
		public void Simulate(float t, bool withChildren, bool restart)
		{
			ForEach(withChildren, ps =>
			{
				if (restart || !ps.Alive)
				{
					ps.Restart();
				}
				ps.elapsed += t;
				ps.EndCycle();
				ps.paused = ps.Alive;
			});
		}
	}
}
