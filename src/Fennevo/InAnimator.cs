/*
 * A persistent singleton that runs MEC coroutines to animate scale, transparency, canvas-group
 * alpha, shader opacity and audio volume over time. Most animations pass a per-frame step to
 * _Transition, which feeds it a progress from 0 to 1 and then runs an optional end callback;
 * CloseUp runs its own loop instead. Each coroutine is started with CancelWith on the target's
 * GameObject, so it ends along with that object. A null target gives back an empty CoroutineHandle
 * instead of starting anything. The fade-in-out methods chain their two halves through the end
 * callback of the first.
 */
using System;
using System.Collections.Generic;
using MEC;
using UnityEngine;

namespace Fennevo
{
    public sealed class InAnimator : MonoBehaviour
    {
        /// <summary>
        /// Set by the first instance to wake; other components reach the animations through it, so
        /// an instance must exist in a loaded scene before they call.
        /// </summary>
        public static InAnimator Instance;
        /// <summary>
        /// Looked up once so the renderer fades need no string-based property lookup on each frame.
        /// </summary>
        private static readonly int ID_OPACITY = Shader.PropertyToID("_Opacity");

        #region **************************************************  Built-in  ***************************

        void Awake()
        {
            if (Instance == null)
            {
                // The first instance survives scene loads; any later copy disables itself below
                // and leaves Instance untouched.
                DontDestroyOnLoad(gameObject);
                Instance = this;
            }
            else if (Instance != this)
            {
                enabled = false;
                return;
            }
        }

        #endregion

        #region *************************************************  Animations  ****************************

        #region *****************************  CloseUp  ***************

        /// <summary>
        /// Applies a force animation to the object where it will get scaled up and back down, increasing
        /// the size depending on the intensity.
        /// </summary>
        /// <param name="target">The object to transition</param>
        /// <param name="duration">The time for the object to get to normal size</param>
        /// <param name="intensity">A value between 0 and 1</param>
        /// <param name="times">How many times the animation should be repeated</param>
        public CoroutineHandle CloseUp(GameObject target, float duration, float intensity, int times = 1)
        {
            if (target == null)
            {
                // A default handle refers to no coroutine.
                return new CoroutineHandle();
            }

            // If the target is destroyed mid-pulse, CancelWith stops the loop and the scale stays
            // where it was.
            return Timing.RunCoroutine(_CloseUp(target, duration, intensity, times).CancelWith(target));
        }

        IEnumerator<float> _CloseUp(GameObject target, float duration, float intensity, int times = 1)
        {
            Vector3 originalScale = target.transform.localScale;
            Vector3 currentScale = originalScale;
            // Each axis grows by the same amount, so comparing only x below is enough to tell when
            // the peak or the start size is reached. Example: scale 1, intensity 0.2 and duration
            // 0.5 change the scale by 0.4 units per second, so it takes about 0.5 s to reach 1.2
            // and 0.5 s to come back.
            Vector3 targetScale = originalScale + new Vector3(intensity, intensity, intensity);
            // times counts full up-and-down cycles; with 0 or less the loop body never runs.
            while (times-- > 0)
            {
                // expand
                while (currentScale.x < targetScale.x)
                {
                    // Yielding before each change spreads the growth over frames, and scaling the
                    // step by the frame's delta time keeps the speed independent of frame rate.
                    yield return 0;
                    float scaleChange = (intensity * Timing.DeltaTime / duration);
                    currentScale += new Vector3(scaleChange, scaleChange, scaleChange);
                    target.transform.localScale = currentScale;
                }

                while (currentScale.x > originalScale.x) // return to original size
                {
                    yield return 0;
                    float scaleChange = (intensity * Timing.DeltaTime / duration);
                    currentScale -= new Vector3(scaleChange, scaleChange, scaleChange);
                    target.transform.localScale = currentScale;
                }

                // One idle frame separates cycles.
                yield return 0;
            }
        }
        #endregion

        #region *****************************  Scale  ***************

        /// <summary>
        /// Scale up or down the game object to a target scale
        /// </summary>
        public CoroutineHandle Scale(GameObject target, float duration, Vector3 targetScale, Action onTransitionEnd = null)
        {
            if (target == null)
            {
                return new CoroutineHandle();
            }
            // The starting scale is captured now, so a scale changed by other code during the
            // transition is overwritten on each frame by the interpolation.
            Vector3 startScale = target.transform.localScale;
            return Timing.RunCoroutine(_Transition(
                (float progress) => { target.transform.localScale = Vector3.Lerp(startScale, targetScale, progress); },
                target, duration, onTransitionEnd
            ).CancelWith(target));
        }

        #endregion

        #region *****************************  Fades  ***************

        #region  *****************************  Fades - GameObject  ***************
        public CoroutineHandle FadeIn(GameObject target, float duration = .35f, float targetAlpha = 1f, Action onTransitionEnd = null)
        {
            if (target == null)
            {
                return new CoroutineHandle();
            }

            // Transparency is forced to 0 first, so the fade always starts from invisible whatever
            // the current alpha is; FadeOut instead starts from the alpha it reads.
            Coloring.SetTransparency(target, 0f);
            return Timing.RunCoroutine(_Transition(
                (float progress) => { Coloring.SetTransparency(target, Mathf.Lerp(0, targetAlpha, progress)); },
                target, duration, onTransitionEnd
            ).CancelWith(target));
        }

        public CoroutineHandle FadeOut(GameObject target, float duration = .35f, Action onTransitionEnd = null)
        {
            if (target == null)
            {
                return new CoroutineHandle();
            }

            float startAlpha = Coloring.GetColor(target).a;
            return Timing.RunCoroutine(_Transition(
                (float progress) => { Coloring.SetTransparency(target, Mathf.Lerp(startAlpha, 0, progress)); },
                target, duration, onTransitionEnd
            ).CancelWith(target));
        }

        public CoroutineHandle FadeInOut(GameObject target, float duration = .35f, float targetAlpha = 1f, Action onTransitionEnd = null)
        {
            // Each half takes half the duration, and the fade-out is started from the fade-in's
            // end callback, so onTransitionEnd fires after both halves; the returned handle covers
            // only the fade-in.
            return FadeIn(target, duration / 2, targetAlpha, () => FadeOut(target, duration / 2, onTransitionEnd));
        }
        #endregion
        #region  *****************************  Fades - Renderer  ***************
        public CoroutineHandle FadeIn(MeshRenderer target, float duration = .35f, float targetAlpha = 1f, Action onTransitionEnd = null)
        {
            if (target == null || target.gameObject == null)
            {
                return new CoroutineHandle();
            }

            // The renderer's material must expose _Opacity; otherwise this throws instead of
            // returning a handle.
            if (!target.material.HasProperty(ID_OPACITY))
            {
                throw new UnityException("The material \"" + target.material.name + "\" of \"" + target.name + "\" does not contain the property \"_Opacity\" to transition");
            }
            // Opacity goes through a property block read from the renderer, so other per-renderer
            // overrides are kept and the material itself is not edited; the same block is changed
            // and reapplied on each step.
            MaterialPropertyBlock properties = new MaterialPropertyBlock();
            target.GetPropertyBlock(properties);
            properties.SetFloat(ID_OPACITY, 0f);
            target.SetPropertyBlock(properties);
            return Timing.RunCoroutine(_Transition(
                (float progress) =>
                {
                    properties.SetFloat(ID_OPACITY, Mathf.Lerp(0, targetAlpha, progress));
                    target.SetPropertyBlock(properties);
                },
                target.gameObject, duration, onTransitionEnd
            ).CancelWith(target.gameObject));
        }

        public CoroutineHandle FadeOut(MeshRenderer target, float duration = .35f, Action onTransitionEnd = null)
        {
            if (target == null || target.gameObject == null)
            {
                return new CoroutineHandle();
            }

            if (!target.material.HasProperty(ID_OPACITY))
            {
                throw new UnityException("The material \"" + target.material.name + "\" of \"" + target.name + "\" does not contain the property \"_Opacity\" to transition");
            }
            MaterialPropertyBlock properties = new MaterialPropertyBlock();
            target.GetPropertyBlock(properties);
            float startAlpha = target.material.GetFloat(ID_OPACITY);
            return Timing.RunCoroutine(_Transition(
                (float progress) =>
                {
                    properties.SetFloat(ID_OPACITY, Mathf.Lerp(startAlpha, 0, progress));
                    target.SetPropertyBlock(properties);
                },
                target.gameObject, duration, onTransitionEnd
            ).CancelWith(target.gameObject));
        }
        #endregion
        #region  *****************************  Fades - CanvasGroup  ***************
        public CoroutineHandle FadeIn(CanvasGroup target, float duration = .35f, float targetAlpha = 1f, Action onTransitionEnd = null)
        {
            if (target == null || target.gameObject == null)
            {
                return new CoroutineHandle();
            }

            target.alpha = 0f;
            return Timing.RunCoroutine(_Transition(
                (float progress) => { target.alpha = Mathf.Lerp(0, targetAlpha, progress); },
                target.gameObject, duration, onTransitionEnd
            ).CancelWith(target.gameObject));
        }

        public CoroutineHandle FadeOut(CanvasGroup target, float duration = .35f, Action onTransitionEnd = null)
        {
            if (target == null || target.gameObject == null)
            {
                return new CoroutineHandle();
            }

            float startAlpha = target.alpha;
            return Timing.RunCoroutine(_Transition(
                (float progress) => { target.alpha = Mathf.Lerp(startAlpha, 0, progress); },
                target.gameObject, duration, onTransitionEnd
            ).CancelWith(target.gameObject));
        }

        public CoroutineHandle FadeInOut(CanvasGroup target, float duration = .35f, Action onTransitionEnd = null)
        {
            // Unlike the GameObject version, the fade-in here always goes up to alpha 1.
            return FadeIn(target, duration / 2, 1f, () => FadeOut(target, duration / 2, onTransitionEnd));
        }
        #endregion
        #region  *****************************  Fades - AudioSource  ***************
        public CoroutineHandle FadeIn(AudioSource target, float duration = .35f, float targetVolume = 1f, Action onTransitionEnd = null)
        {
            if (target == null || target.gameObject == null)
            {
                return new CoroutineHandle();
            }

            // Volume is zeroed before Play so the clip starts silent; Play starts the clip from
            // its beginning.
            target.volume = 0f;
            target.Play();
            return Timing.RunCoroutine(_Transition(
                (float progress) => { target.volume = Mathf.Lerp(0, targetVolume, progress); },
                target.gameObject, duration, onTransitionEnd
            ).CancelWith(target.gameObject));
        }

        public CoroutineHandle FadeOut(AudioSource target, float duration = .35f, Action onTransitionEnd = null)
        {
            if (target == null || target.gameObject == null)
            {
                return new CoroutineHandle();
            }

            // The starting volume is stored so the end callback can restore it after pausing,
            // leaving the source ready to be played again at its former level.
            float startVolume = target.volume;
            // UnPause lets a paused source be heard fading out; a playing one goes on where it is.
            target.UnPause();
            return Timing.RunCoroutine(_Transition(
                (float progress) => { target.volume = Mathf.Lerp(startVolume, 0, progress); },
                target.gameObject, duration, () =>
                {
                    // The source is paused before the volume is restored, so the restored level is
                    // not heard; the caller's callback runs last.
                    target.Pause();
                    target.volume = startVolume;
                    if (onTransitionEnd != null)
                    {
                        onTransitionEnd();
                    }
                }
            ).CancelWith(target.gameObject));
        }

        public CoroutineHandle FadeInOut(AudioSource target, float duration = .35f, Action onTransitionEnd = null)
        {
            return FadeIn(target, duration / 2, 1f, () => FadeOut(target, duration / 2, onTransitionEnd));
        }
        #endregion
        #endregion

        #region  *****************************  Custom Transition  ***************
        /// <summary>
        /// Lets callers supply their own step, which receives a progress from 0 to 1 on each frame.
        /// </summary>
        public CoroutineHandle Transition(GameObject target, float duration, Action<float> step, Action onTransitionEnd = null)
        {
            return Timing.RunCoroutine(_Transition(step, target, duration, onTransitionEnd).CancelWith(target));
        }

        IEnumerator<float> _Transition(Action<float> step, GameObject target, float duration, Action onTransitionEnd = null)
        {
            // A target that is null or inactive when the coroutine first runs produces no steps
            // and no end callback.
            if (target != null && target.activeInHierarchy)
            {
                float timeElapsed = 0f;
                // While we haven't reached the target
                while (timeElapsed <= duration)
                {
                    yield return 0f;
                    timeElapsed += Timing.DeltaTime;
                    step(Mathf.Min(1f, timeElapsed / duration));
                }

                if (onTransitionEnd != null)
                {
                    onTransitionEnd();
                }
            }
        }
        #endregion

        #endregion

        #region **************************  Utilities  ***********************

        /// <summary>
        /// Increase the input rate as it approachs to the output. It's the way an object fades quicker at the end of a fade in
        /// </summary>
        public float EaseIn(float value)
        {
            // Example: 0.5 gives 0.25, while 0 and 1 map to themselves.
            return value * value;
        }

        /// <summary>
        /// Decrease the input rate as it approachs to the output. It's the way an object starts to fade slower an ends faster at a fade out.
        /// </summary>
        public float EaseOut(float value)
        {
            // Mirror of EaseIn: 0.5 gives 0.75 and 0.9 gives 0.99.
            return 1f - ((1 - value) * (1 - value));
        }

        public float BellEasing(float value)
        {
            // Product of the two curves: 0.5 gives 0.75 × 0.25 = 0.1875, while 0 gives 0 and 1
            // gives 1.
            return EaseOut(value) * EaseIn(value);
        }
        #endregion
    }
}
