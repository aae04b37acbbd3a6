/*
 * Emits a particle burst at random intervals for as long as the object lives. Start schedules a
 * delayed call whose callback emits and then schedules the next one, forming a loop. The static
 * Instance lets other code emit or reset, and setting IntervalModifier cancels the pending delay
 * and schedules a new one at once.
 */
using MEC;
using Sirenix.OdinInspector;
using UnityEngine;

[RequireComponent(typeof(ParticleSystem))]
public class FallingStars : MonoBehaviour
{
    [Tooltip("The number of seconds between each emission")] 
    [MinMaxSlider(0.1f, 30, true)]
    public Vector2 interval = new Vector2(6, 20);

    public static FallingStars Instance;

    private ParticleSystem particles;
    private CoroutineHandle coroutineHandle;

    public float IntervalModifier
    {
        get => _intervalModifier;
        set
        {
            _intervalModifier = value;
            StopCurrentEmission();
            ScheduleNextEmission();
        }   
    }
    
    private float _intervalModifier = 1;

    private void Awake()
    {
        Instance = this;
    }

    void Start()
    {
        particles = GetComponent<ParticleSystem>();

        ScheduleNextEmission();
    }

    public static void Emit()
    {
        if (Instance == null || Instance.particles == null) return;
        
        Instance.particles.Play();
    }

    public static void Reset()
    {
        if (Instance == null) return;

        Instance.IntervalModifier = 1;
    }

    void ScheduleNextEmission()
    {
        // The delay is drawn between the scaled bounds, e.g. interval (6, 20) with modifier 0.5
        // gives 3 to 10 seconds; the handle is replaced on every call so StopCurrentEmission
        // always cancels the pending one.
        coroutineHandle = Timing.CallDelayed(Random.Range(interval.x * IntervalModifier, interval.y * IntervalModifier), () =>
        {
            Emit();
            ScheduleNextEmission();
        }, gameObject);
    }
    
    public void StopCurrentEmission()
    {
        Timing.KillCoroutines(coroutineHandle);
    }
}
