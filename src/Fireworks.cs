/*
 * Scene-wide firework launcher that emits one particle at a time at random points in the upper
 * part of the screen. Each emission schedules the next one through an MEC timer with a random
 * delay. Start caches the viewport corners at this object's depth, and Emit maps random ratios
 * into that rectangle. Play restarts the timer chain. Stop pauses the particle system, which makes
 * the next scheduled Emit return and ends the chain. The static methods all go through the single
 * Instance set in Awake.
 */
using DropnUp;
using Fennevo.Audio;
using MEC;
using Sirenix.OdinInspector;
using UnityEngine;

[RequireComponent(typeof(ParticleSystem))]
public class Fireworks : MonoBehaviour
{
	/// <summary>
	/// Assigned in Awake, so the last Fireworks to wake is the one the static methods drive.
	/// </summary>
	private static Fireworks Instance;
	
	
	[Tooltip("The minimum screen height to emit fireworks"), Range(0, 1)]
	public float minScreenHeight = 0.4f;
	[Tooltip("The screen margin to limit the firework emission area"), Range(0, 1)]
	public float screenMargin = 0.18f;
	[Tooltip("The interval of seconds between each firework"), MinMaxSlider(0.05f, 1, true), LabelText("Interval")]
	public Vector2 intervalRange = new Vector2(0.3f, 1f);

	[FoldoutGroup("SFX"), LabelText("Explosion")] public AudioClip explosionSound;
	[FoldoutGroup("SFX"), MinMaxSlider(0, 3, true)] public Vector2 pitchRange = new Vector2(0.4f, 0.7f);

	[FoldoutGroup("References"), Required] public ParticleSystem particles;
	[FoldoutGroup("References"), SuffixLabel("Optional")] public AudioSource audioSource;

	/// <summary>
	/// World-space corners of the viewport at this object's z, filled in Start and used by every
	/// Emit.
	/// </summary>
	private Vector3 screenStart;
	private Vector3 screenEnd;
	private CoroutineHandle emitHandle;
	
	private void Awake()
	{
		Instance = this;
	}

	void Start ()
	{
		screenStart = ViewportManager.Instance.BottomLeft(transform.position.z);
		screenEnd = ViewportManager.Instance.TopRight(transform.position.z);
	}

	void Emit()
	{
		// A paused or stopped system reports not playing, so this check ends the self-rescheduling
		// chain after Stop.
		if (!IsPlaying()) return;
		
		// The ratios keep bursts inside the margins. For example, a margin of 0.18 limits x to
		// 0.18–0.82, and y runs from minScreenHeight up to 1 minus the margin.
		float ratioX = Random.Range(0 + screenMargin, 1 - screenMargin);
		float ratioY = Random.Range(minScreenHeight, 1 - screenMargin);

		float screenX = Mathf.Lerp(screenStart.x, screenEnd.x, ratioX);
		float screenY = Mathf.Lerp(screenStart.y, screenEnd.y, ratioY);

		var emitParams = new ParticleSystem.EmitParams();
		emitParams.position = new Vector3(screenX, screenY, emitParams.position.z);
		particles.Emit(emitParams, 1);
		
		if (SFX.Enabled && audioSource != null)
		{
			audioSource.pitch = Random.Range(pitchRange.x, pitchRange.y);
			audioSource.PlayOneShot(explosionSound);
		}

		// The handle is kept so Play can kill a pending call before starting a new chain.
		emitHandle = Timing.CallDelayed(Random.Range(intervalRange.x, intervalRange.y), Emit);
	}

	public static bool IsPlaying()
	{
		return Instance.particles.isPlaying;
	}

	public static void Play()
	{
		if (Instance == null) return;
		Instance.particles.Play();
		// A chain still pending from an earlier Play is replaced, not run beside the new one.
		Timing.KillCoroutines(Instance.emitHandle);
		Instance.Emit();
	}

	public static void Stop()
	{
		Instance.particles.Pause();
		Instance.particles.Clear(true);
	}

	[ContextMenu("Play")]
	void _Test_Play()
	{
		Play();
	}

	[ContextMenu("Stop")]
	void _Test_Stop()
	{
		Stop();
	}
}
