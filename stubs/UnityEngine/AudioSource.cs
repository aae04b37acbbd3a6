// Stand-in for UnityEngine.AudioSource, AudioClip, AudioListener, AudioSettings and UnityEngine.Audio.AudioMixerGroup: sources keep their settings and play for the clip's length in time; nothing is heard, and the listener's output is the level of what plays.
using UnityEngine.Audio;

namespace UnityEngine
{
	public sealed class AudioClip : Object
	{
		private int m_Samples;
		private int m_Frequency;

		/// <summary>The clip's length in seconds.</summary>
		public float length => m_Frequency > 0 ? (float)m_Samples / m_Frequency : 0f;

		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
		{
			return new AudioClip { name = name, m_Samples = lengthSamples, m_Frequency = frequency };
		}
	}

	public sealed class AudioSource : Behaviour
	{
		private bool m_Playing;
		private bool m_Paused;
		// Seconds of the clip played so far, brought up to date by Advance.
		private float m_Position;
		private float m_LastTime;
		private float m_Pitch = 1f;

		public AudioClip clip { get; set; }
		public float volume { get; set; } = 1f;
		public bool loop { get; set; }
		public bool mute { get; set; }
		public bool playOnAwake { get; set; } = true;
		public AudioMixerGroup outputAudioMixerGroup { get; set; }

		public float pitch
		{
			get => m_Pitch;
			set
			{
				Advance();
				m_Pitch = value;
			}
		}

		/// <summary>True from Play until Stop or Pause, or until a clip that does not loop has played to its end.</summary>
		public bool isPlaying
		{
			get
			{
				Advance();
				return m_Playing && !m_Paused;
			}
		}

		// Moves the play position on by the time gone since the last look, at the source's pitch,
		// and ends a clip that does not loop once it is through.
		private void Advance()
		{
			float now = Time.unscaledTime;
			if (m_Playing && !m_Paused)
			{
				m_Position += (now - m_LastTime) * Mathf.Abs(m_Pitch);
				if (clip == null || (!loop && m_Position >= clip.length))
				{
					m_Playing = false;
					m_Position = 0f;
				}
			}
			m_LastTime = now;
		}

		public void Play()
		{
			Advance();
			m_Position = 0f;
			m_Paused = false;
			m_Playing = clip != null;
		}

		public void Stop()
		{
			Advance();
			m_Playing = false;
			m_Paused = false;
			m_Position = 0f;
		}

		public void Pause()
		{
			Advance();
			m_Paused = m_Playing;
		}

		public void UnPause()
		{
			Advance();
			m_Paused = false;
		}

		/// <summary>A one-shot plays beside the source's own clip and does not change its state.</summary>
		public void PlayOneShot(AudioClip clip)
		{
		}

		internal override void Internal_OnActiveChanged(bool active)
		{
			if (active && playOnAwake && !m_Playing)
			{
				Play();
			}
			else if (!active)
			{
				Stop();
			}
		}

		internal override void Internal_OnCloned(Component original)
		{
			// The copy has the original's settings and starts silent; it plays on awake once it is active.
			RenderCommon.CopyEngineFields(original, this);
			m_Playing = false;
			m_Paused = false;
			m_Position = 0f;
		}
	}

	public sealed class AudioSettings
	{
		/// <summary>The output rate of a mid-range phone.</summary>
		public static int outputSampleRate => 48000;
	}

	public enum FFTWindow
	{
		Rectangular,
		Triangle,
		Hamming,
		Hanning,
		Blackman,
		BlackmanHarris
	}

	public sealed class AudioListener : Behaviour
	{
		/// <summary>Nothing is heard: the output is a steady level, the sum of the volumes of the enabled sources that play unmuted.</summary>
		public static void GetOutputData(float[] samples, int channel)
		{
			float level = 0f;
			foreach (var source in FindObjectsOfType<AudioSource>())
			{
				if (source.enabled && !source.mute && source.isPlaying)
				{
					level += source.volume;
				}
			}
			global::System.Array.Fill(samples, level);
		}

		public static void GetSpectrumData(float[] samples, int channel, FFTWindow window)
		{
			global::System.Array.Clear(samples, 0, samples.Length);
		}
	}
}

namespace UnityEngine.Audio
{
	public class AudioMixerGroup : Object
	{
	}
}
