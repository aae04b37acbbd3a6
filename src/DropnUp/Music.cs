/*
 * Plays one music source whose track follows the current piece's music, and reapplies it when the
 * piece changes or social sign-in finishes. SetMusic swaps the clip and calls Restart, which
 * resets pitch and then calls Play. Play fades the volume up, and Stop cancels that fade. Volume
 * always aims at the track's volume times VolumeFactor, while pitch creeps up toward a target on a
 * slow real-time loop.
 */
using System.Collections;
using Fennevo.Audio;
using MEC;
using UnityEngine;
using Sirenix.OdinInspector;

namespace DropnUp
{
	public class Music : MonoBehaviour
	{
		public static Music Instance;

		[Tooltip(
			"Whether to allow the music to play before the game services authentication is completed. " +
			"This is not recommended as it causes the music to stop automatically when the authentication popup opens.")]
		public bool enableBeforeAuth;

		public float transitionDuration = 1.5f;

		[FoldoutGroup("References")][Required]
		public AudioSource source;

		/// <summary>
		/// Falls back to the current piece's music when nothing has been set or the stored sound
		/// has no clip, so callers never get an empty track.
		/// </summary>
		private Sound CurrentMusic
		{
			get => _current?.clip == null ? Theme.Piece.music : _current;
			set => _current = value;
		}

		/// <summary>
		/// Reading gives the live source pitch, but writing only sets the target, and _SlowUpdate
		/// then raises the pitch step by step without ever lowering it.
		/// </summary>
		public float Pitch
		{
			get => source.pitch;
			set => targetPitch = value;
		}

		/// <summary>
		/// Rescales the volume already on the source by the new factor over the old one, so a
		/// change also applies mid-fade: going from 1 to 0.5 halves whatever is playing.
		/// </summary>
		public float VolumeFactor
		{
			get { return _volumeFactor; }
			set
			{
				float ratio = value / _volumeFactor;
				_volumeFactor = value;
				// From a factor of 0 there is no volume left to rescale, so the track's volume times
				// the new factor is set instead.
				if (source != null) source.volume = float.IsFinite(ratio) ? source.volume * ratio : CurrentMusic.volume * value;
			}
		}
		public static float TargetVolume => Instance.CurrentMusic.volume * Instance.VolumeFactor;
		
		public static bool IsPlaying => Instance.source != null && Instance.source.isPlaying;

		public static bool Mute
		{
			get => Instance.source != null && Instance.source.mute;
			set
			{
				if (Instance == null || Instance.source == null)
					return;
				Instance.source.mute = value;
			}
		}

		void Awake()
		{
			Instance = this;
		}

		void OnEnable()
		{
			Theme.instance.OnPieceChanged += OnThemeChanged;
			EventManager.Instance.OnSocialAuthCompleted += OnSocialAuthCompleted;
		}
		void OnDisable()
		{
			Theme.instance.OnPieceChanged -= OnThemeChanged;
			EventManager.Instance.OnSocialAuthCompleted -= OnSocialAuthCompleted;
		}

		void Start()
		{
			source.mute = !Player.Instance.data.music;

			OnThemeChanged();

			StartCoroutine(_SlowUpdate());
		}

		/// <summary>
		/// Runs on real time, so it keeps going while the game is paused. Each 0.2 s adds 0.0005 to
		/// the pitch, so going from 1.0 to 1.1 takes 200 steps, about 40 seconds.
		/// </summary>
		IEnumerator _SlowUpdate()
		{
			while (this != null)
			{
				if (Pitch > 0 && targetPitch > Pitch && source.isPlaying)
				{
					source.pitch += 0.0005f;
				}

				yield return new WaitForSecondsRealtime(0.2f);
			}
		}

		void OnThemeChanged()
		{
			SetMusic(Theme.Piece.music);
		}
		void OnSocialAuthCompleted(bool success)
		{
			SetMusic(Theme.Piece.music);
		}
		public void SetMusic(Sound music)
		{
			if (music == null)
			{
				Stop();
				return;
			}
			if (source.clip != null && source.clip.Equals(music.clip) && source.isPlaying)
				return;

			CurrentMusic = music;
			source.clip = music.clip;
			source.volume = music.volume * VolumeFactor;

			Restart(transitionDuration);
		}

		private float _volumeFactor = 1;

		private Sound _current;

		private CoroutineHandle _fadeInHandle;

		private float targetPitch;

		public static void Play(float transitionDuration = 0.3f, float startVolume = 0f)
		{
			if (IsPlaying) return;
			// Playback is refused until game services have tried to sign in, unless
			// enableBeforeAuth is set; the auth-completed handler calls SetMusic again afterwards.
			if (!Instance.enableBeforeAuth && !GameServicesManager.HasAttemptedInSession)
				return;

			if (transitionDuration == 0f)
			{
				Instance.source.volume = TargetVolume;
				Instance.source.Play();
				return;
			}

			Instance.source.volume = startVolume;
			Instance.source.Play();
			float startTime = Time.realtimeSinceStartup;

			Instance._fadeInHandle = Timing.CallPeriodically(transitionDuration, 0.05f, () =>
			{
				float elapsed = Time.realtimeSinceStartup - startTime;
				// TargetVolume is read again on every 0.05 s tick, and Lerp clamps past the end:
				// with a 1.5 s fade, the volume is halfway at 0.75 s.
				Instance.source.volume = Mathf.Lerp(startVolume, TargetVolume, elapsed / transitionDuration);
			});
		}

		public static void Pause(float transitionDuration = 0f)
		{
			if (transitionDuration == 0f)
			{
				Instance.source.Pause();
				return;
			}

			float startTime = Time.realtimeSinceStartup;

			Timing.CallPeriodically(transitionDuration, 0.05f, () =>
			{
				float elapsed = Time.realtimeSinceStartup - startTime;
				Instance.source.volume = Mathf.Lerp(TargetVolume, 0, elapsed / transitionDuration);
			},
			() =>
			{
				Instance.source.Pause();
				Timing.CallDelayed(0.1f, () => { Instance.source.volume = TargetVolume; });
			});
		}

		public static void Stop()
		{
			// Cancels a running fade-in so it can't keep raising the volume after the stop.
			Timing.KillCoroutines(Instance._fadeInHandle);
			Instance.source.Stop();
		}

		public static void Restart(float transitionDuration = 1f)
		{
			Stop();
			if (Instance.CurrentMusic.clip == null)
			{
				Instance.CurrentMusic = Theme.Piece.music;
			}
			// Setting both pitch and target to the track's own pitch stops _SlowUpdate from
			// carrying an old ramp into the new track.
			Instance.source.pitch = Instance.CurrentMusic.pitch;
			Instance.targetPitch = Instance.CurrentMusic.pitch;
			Play(transitionDuration, 0f);
		}

		public void SetPitchImmediate(float pitch)
		{
			Pitch = pitch;
			source.pitch = pitch;
		}
	}
}
