/*
 * Runs one InAnimator animation on its own GameObject each time it is enabled, optionally after a
 * delay, and puts the alpha or scale back when it is disabled. The inspector fields pick the
 * animation and its settings, and targetValue and repetitions are shown only for the types that
 * use them. InAnimator.Instance has to exist when the transition starts.
 */
using System;
using MEC;
using Sirenix.OdinInspector;
using UnityEngine;

namespace Fennevo
{
    [TypeInfoBox("Allows to perform a `InAnimator` transition in Editor.")]
    public class InAnimatorElement : MonoBehaviour
    {
        [Tooltip("The type of animation to execute on the element.")]
        [EnumToggleButtons]
        public AnimationType type;
        [MinValue(0)]
        public float duration = .35f;
        [MinValue(0)]
        public float delay;

        #region **************************  Only for FadeIn / Scale / CloseUp ***********************

        [ShowIf("HasTargetValue", true)]
        [Range(0, 1)]
        public float targetValue = 1f;

        #endregion

        #region **************************  Only for CloseUp ***********************
        [ShowIf("IsCloseUp", true)]
        [MinValue(0)]
        public int repetitions;

        #endregion

        /// <summary>
        /// The alpha for fade types, or the x scale for the others, recorded in OnEnable and
        /// restored uniformly in OnDisable.
        /// </summary>
        float originalValue;

        /// <summary>
        /// Handle of the pending delayed start; it is killed on disable so that a delayed
        /// transition does not begin after the object is turned off.
        /// </summary>
        CoroutineHandle delayedTransition;

        /// <summary>
        /// True for FadeIn, Scale and CloseUp, the types that read targetValue.
        /// </summary>
        bool HasTargetValue => !type.Equals(AnimationType.FadeOut) && !type.Equals(AnimationType.FadeInOut);
        public bool IsFade => type.Equals(AnimationType.FadeIn) || type.Equals(AnimationType.FadeOut) || type.Equals(AnimationType.FadeInOut);
        public bool IsCloseUp => type.Equals(AnimationType.CloseUp);

        void OnEnable()
        {
            Initialize();
      
            // With no delay the transition starts at once; otherwise it starts after the delay,
            // unless the object is disabled or destroyed before then.
            if (delay == 0)
            {
                Transition();
                return;
            }
            delayedTransition = Timing.CallDelayed(delay, () => Transition());
        }

        void OnDisable()
        {
            Timing.KillCoroutines(delayedTransition);
            Reset();
        }

        void Initialize()
        {
            if (IsFade)
            {
                originalValue = Coloring.GetColor(gameObject).a;
            }
            else
            {
                originalValue = transform.localScale.x;
            }
        }

        void Reset()
        {
            if (IsFade)
            {
                Coloring.SetTransparency(gameObject, originalValue);
            }
            else
            {
                transform.localScale = new Vector3(originalValue, originalValue, originalValue);
            }
        }

        void Transition()
        {
            switch (type)
            {
                case AnimationType.FadeIn:
                    InAnimator.Instance.FadeIn(gameObject, duration, targetValue);
                    break;
                case AnimationType.FadeOut:
                    InAnimator.Instance.FadeOut(gameObject, duration);
                    break;
                case AnimationType.FadeInOut:
                    // Uses the default target alpha of 1, so targetValue is not read here.
                    InAnimator.Instance.FadeInOut(gameObject, duration);
                    break;
                case AnimationType.Scale:
                    // targetValue becomes the same scale on all three axes.
                    InAnimator.Instance.Scale(gameObject, duration, new Vector3(targetValue, targetValue, targetValue));
                    break;

                case AnimationType.CloseUp:
                    // targetValue is used as the pulse intensity, and repetitions counts extra
                    // pulses, so 0 plays the pulse once.
                    InAnimator.Instance.CloseUp(gameObject, duration, targetValue, repetitions + 1);
                    break;
            }
        }
    }
}
