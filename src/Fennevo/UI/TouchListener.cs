/*
 * Raises onStart when a tap gesture is in its Possible state and onEnd when it has Ended, each
 * only when the gesture's focus point raycasts onto this object's collider. Start registers a
 * separate TapGestureRecognizer with FingersScript, the handler is attached only while the
 * component is enabled, and TouchManager performs the hit test.
 */
namespace Fennevo.UI
{
    using DigitalRubyShared;
    using UnityEngine;
    using UnityEngine.Events;

    [RequireComponent(typeof(Collider))]
    public class TouchListener : MonoBehaviour
    {
        public UnityEvent onStart;
        public UnityEvent onEnd;

        TapGestureRecognizer touchRecognizer = new TapGestureRecognizer();
        Collider _collider;

        protected void Start()
        {
            _collider = GetComponent<Collider>();
            // Each listener registers its own recognizer with the shared FingersScript instance.
            FingersScript.Instance.AddGesture(touchRecognizer);
        }

        protected void OnEnable()
        {
            touchRecognizer.StateUpdated += TouchGestureUpdated;
        }

        protected void OnDisable()
        {
            touchRecognizer.StateUpdated -= TouchGestureUpdated;
        }

        void TouchGestureUpdated(GestureRecognizer gesture)
        {
            // Each event fires only when it is set and the focus point lies on this collider.
            if (onStart != null && gesture.State == GestureRecognizerState.Possible && IsTouchingObject())
            {
                onStart.Invoke();
            }

            if (onEnd != null && gesture.State == GestureRecognizerState.Ended && IsTouchingObject())
            {
                onEnd.Invoke();
            }
        }

        private bool IsTouchingObject()
        {
            // 20 is the maximum ray distance in world units.
            return TouchManager.IsInteractingWithObject(touchRecognizer, _collider, DropnUp.System.MainCamera, 20);
        }
    }
}
