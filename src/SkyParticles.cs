/*
 * Starts and stops a looping particle effect with optional audio. Play ramps emission up from zero
 * over transitionDuration and fades the audio in. Stop turns looping off so live particles finish
 * their cycle, while StopImmediate clears them at once.
 */
using System;
using Fennevo;
using MEC;
using Sirenix.OdinInspector;
using UnityEngine;

[RequireComponent(typeof(ParticleSystem))]
public class SkyParticles : MonoBehaviour
{
    [FoldoutGroup("References"), Required]
    public ParticleSystem particles;

    [Tooltip("How many seconds the rain will take to reach its maximum intensity"), Range(0, 30)]
    public float transitionDuration = 15;
    
    [FoldoutGroup("References"), SuffixLabel("Optional")]
    public AudioSource audioSource;

    public bool IsPlaying => particles != null && particles.isPlaying;

    public void Play(bool withAudio = true)
    {
        if (withAudio && audioSource != null && !audioSource.isPlaying)
            PlayAudio();

        // If it is already looping there is nothing to do; if it is playing but not looping, Stop
        // was called, and only looping is switched back on below.
        if (IsPlaying && particles.main.loop)
            return;
        
        var main = particles.main;
        main.loop = true;

        if (!IsPlaying)
        {
            if (transitionDuration > 0)
            {
                var emission = particles.emission;

                var timeElapsed = 0f;

                // The configured rate becomes the ramp target before the rate is zeroed.
                var targetRate = emission.rateOverTimeMultiplier;
                emission.rateOverTimeMultiplier = 0;
                
                // Period 0 runs the callback every frame for transitionDuration seconds, and the
                // easing is quadratic, so with 15 seconds the rate at 7.5 seconds is a quarter of
                // the target.
                Timing.CallPeriodically(transitionDuration, 0, () =>
                {
                    timeElapsed += Timing.DeltaTime;
                    emission.rateOverTimeMultiplier =
                        Mathf.Lerp(0, targetRate, timeElapsed / transitionDuration * (timeElapsed / transitionDuration));
                });
            }
            
            particles.Play();
        }
    }

    public void Stop()
    {
        if (particles != null)
        {
            var main = particles.main;
            main.loop = false;
        }

        StopAudio();
    }

    public void StopImmediate()
    {
        if (particles != null)
        {
            particles.Pause();
            particles.Clear();
        }
        StopAudio();
    }

    public void PlayAudio()
    {
        // Passes the source's current volume along with transitionDuration.
        if (audioSource)
            InAnimator.Instance.FadeIn(audioSource, transitionDuration, audioSource.volume);
    }

    public void StopAudio()
    {
        if (audioSource)
            audioSource.Stop();
    }

    [ContextMenu("Play")]
    private void __Editor_Play()
    {
        Play();
    }

    [ContextMenu("Stop")]
    private void __Editor_Stop()
    {
        Stop();
    }
}
