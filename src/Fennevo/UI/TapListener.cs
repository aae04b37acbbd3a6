/*
 * Invokes onTap when a tap gesture reaches the chosen state over this object's collider. Start
 * registers this listener's own TapGestureRecognizer with FingersScript, and the state handler is
 * attached only while the component is enabled. On each state change, the handler checks the state
 * against triggerMoment and tests the focus point through TouchManager before invoking.
 */
namespace Fennevo.UI
{
    using DigitalRubyShared;
    using Sirenix.OdinInspector;
    using UnityEngine;
    using UnityEngine.Events;

    [RequireComponent(typeof(Collider))]
    public class TapListener : MonoBehaviour
    {
        public enum TriggerMoment
        {
            /// <summary>
            /// OnStart fires in the Possible state, before the tap is confirmed, and OnEnd fires
            /// once the gesture has Ended.
            /// </summary>
            OnStart,
            OnEnd
        }

        [Tooltip("The tap state moment to trigger the listener")]
        public TriggerMoment triggerMoment;
        [Required]
        public UnityEvent onTap;

        TapGestureRecognizer tapRecognizer = new TapGestureRecognizer();
        Collider _collider;

        protected void Start()
        {
            _collider = GetComponent<Collider>();
            // Each listener adds its own recognizer to the shared FingersScript instance.
            FingersScript.Instance.AddGesture(tapRecognizer);
        }

        protected void OnEnable()
        {
            // Paired with OnDisable, so a disabled listener never reacts.
            tapRecognizer.StateUpdated += TapGestureUpdated;
        }

        protected void OnDisable()
        {
            tapRecognizer.StateUpdated -= TapGestureUpdated;
        }

        void TapGestureUpdated(GestureRecognizer gesture)
        {
            if (triggerMoment == TriggerMoment.OnStart && gesture.State == GestureRecognizerState.Possible && IsTappingObject())
            {
                onTap.Invoke();
            }

            if (triggerMoment == TriggerMoment.OnEnd && gesture.State == GestureRecognizerState.Ended && IsTappingObject())
            {
                onTap.Invoke();
            }
        }

        private bool IsTappingObject()
        {
            // Tests the recognizer's focus point against this collider, with a maximum ray
            // distance of 20.
            return TouchManager.IsInteractingWithObject(tapRecognizer, _collider, DropnUp.System.MainCamera, 20);
        }
    }
}
