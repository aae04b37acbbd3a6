// Stand-in for UnityEngine.ParticleSystem: its modules keep their values and it plays, stops and pauses in game time; particles are not simulated or drawn.
namespace UnityEngine
{
	public sealed class ParticleSystem : Component
	{
		// Settings, written through the modules.
		private bool m_Loop = true;
		private float m_Duration = 5f;
		private int m_MaxParticles = 1000;
		private float m_StartSizeMultiplier = 1f;
		private float m_StartLifetimeMultiplier = 5f;
		private float m_SimulationSpeed = 1f;
		private bool m_PlayOnAwake = true;
		private float m_RateOverTimeMultiplier = 10f;
		private Vector3 m_ShapePosition;

		// Playback, in the system's own time, brought up to date by Advance.
		private bool m_Playing;
		private bool m_Paused;
		private bool m_Stopped;
		private float m_Time;
		private float m_StopTime;
		private float m_CycleEnd;
		private float m_LastTime;

		public MainModule main => new MainModule(this);
		public EmissionModule emission => new EmissionModule(this);
		public ShapeModule shape => new ShapeModule(this);

		/// <summary>True from Play until it is paused, or until it stopped emitting and its last particles have lived out.</summary>
		public bool isPlaying
		{
			get
			{
				Advance();
				return m_Playing && !m_Paused;
			}
		}

		// When emission ends: at Stop, at the end of the current cycle when not looping, or never.
		private float EmissionEnd => m_Stopped ? m_StopTime : (m_Loop ? float.PositiveInfinity : m_CycleEnd);

		private bool IsEmitting => m_Playing && m_Time < EmissionEnd;

		private void Advance()
		{
			// Time runs behind in a fixed step, so only time that has moved on is counted.
			float now = Mathf.Max(Time.time, m_LastTime);
			if (m_Playing && !m_Paused)
			{
				m_Time += (now - m_LastTime) * m_SimulationSpeed;
				if (m_Time >= EmissionEnd + m_StartLifetimeMultiplier)
				{
					m_Playing = false;
				}
			}
			m_LastTime = now;
		}

		private void SetLoop(bool loop)
		{
			Advance();
			if (m_Loop && !loop)
			{
				// The cycle under way is finished before emission ends.
				m_CycleEnd = m_Duration > 0f ? (Mathf.Floor(m_Time / m_Duration) + 1f) * m_Duration : 0f;
			}
			m_Loop = loop;
		}

		private System.Collections.Generic.IEnumerable<ParticleSystem> Systems(bool withChildren)
		{
			if (!withChildren)
			{
				return new[] { this };
			}
			return GetComponentsInChildren<ParticleSystem>();
		}

		public void Play(bool withChildren = true)
		{
			foreach (var system in Systems(withChildren))
			{
				system.PlayThis();
			}
		}

		private void PlayThis()
		{
			Advance();
			if (m_Playing && m_Paused)
			{
				m_Paused = false;
				return;
			}
			if (m_Playing && IsEmitting)
			{
				return;
			}
			m_Playing = true;
			m_Paused = false;
			m_Stopped = false;
			m_Time = 0f;
			m_CycleEnd = m_Duration;
		}

		/// <summary>Stops emitting; the particles already out live on until their lifetime ends.</summary>
		public void Stop(bool withChildren = true)
		{
			foreach (var system in Systems(withChildren))
			{
				system.Advance();
				if (system.m_Playing && !system.m_Stopped)
				{
					system.m_Stopped = true;
					system.m_StopTime = system.m_Time;
				}
			}
		}

		public void Pause(bool withChildren = true)
		{
			foreach (var system in Systems(withChildren))
			{
				system.Advance();
				system.m_Paused = system.m_Playing;
			}
		}

		/// <summary>Removes the particles; a system that no longer emits is then done playing.</summary>
		public void Clear(bool withChildren = true)
		{
			foreach (var system in Systems(withChildren))
			{
				system.Advance();
				if (system.m_Playing && !system.IsEmitting)
				{
					system.m_Playing = false;
					system.m_Paused = false;
				}
			}
		}

		/// <summary>Particles are not simulated here, so emitting by hand changes no state.</summary>
		public void Emit(int count)
		{
		}

		public void Emit(EmitParams emitParams, int count)
		{
		}

		private void PlayOnAwake()
		{
			if (m_PlayOnAwake)
			{
				PlayThis();
			}
		}

		internal override void Internal_OnActiveChanged(bool active)
		{
			if (active)
			{
				PlayOnAwake();
			}
			else
			{
				Advance();
				m_Playing = false;
				m_Paused = false;
			}
		}

		internal override void Internal_OnCloned(Component original)
		{
			// The copy has the original's settings and starts afresh; it plays on awake once it is active.
			RenderCommon.CopyEngineFields(original, this);
			m_Playing = false;
			m_Paused = false;
			m_Stopped = false;
			m_Time = 0f;
		}

		public struct MainModule
		{
			private readonly ParticleSystem m_System;

			internal MainModule(ParticleSystem system)
			{
				m_System = system;
			}

			public bool loop
			{
				get => m_System.m_Loop;
				set => m_System.SetLoop(value);
			}

			public float duration
			{
				get => m_System.m_Duration;
				set => m_System.m_Duration = value;
			}

			public int maxParticles
			{
				get => m_System.m_MaxParticles;
				set => m_System.m_MaxParticles = value;
			}

			public float startSizeMultiplier
			{
				get => m_System.m_StartSizeMultiplier;
				set => m_System.m_StartSizeMultiplier = value;
			}

			public float startLifetimeMultiplier
			{
				get => m_System.m_StartLifetimeMultiplier;
				set => m_System.m_StartLifetimeMultiplier = value;
			}

			public float simulationSpeed
			{
				get => m_System.m_SimulationSpeed;
				set
				{
					m_System.Advance();
					m_System.m_SimulationSpeed = value;
				}
			}

			public bool playOnAwake
			{
				get => m_System.m_PlayOnAwake;
				set => m_System.m_PlayOnAwake = value;
			}
		}

		public struct EmissionModule
		{
			private readonly ParticleSystem m_System;

			internal EmissionModule(ParticleSystem system)
			{
				m_System = system;
			}

			public float rateOverTimeMultiplier
			{
				get => m_System.m_RateOverTimeMultiplier;
				set => m_System.m_RateOverTimeMultiplier = value;
			}
		}

		public struct ShapeModule
		{
			private readonly ParticleSystem m_System;

			internal ShapeModule(ParticleSystem system)
			{
				m_System = system;
			}

			public Vector3 position
			{
				get => m_System.m_ShapePosition;
				set => m_System.m_ShapePosition = value;
			}
		}

		public struct EmitParams
		{
			public Vector3 position { get; set; }
		}
	}
}
