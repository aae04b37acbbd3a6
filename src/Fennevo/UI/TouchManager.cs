namespace Fennevo.UI
{
    using DigitalRubyShared;
    using Sirenix.OdinInspector;
    using System;
    using UnityEngine;

    public class TouchManager : MonoBehaviour
    {
        private struct Cache
        {
            public Vector2 position;
            public GestureRecognizerState state;
            public string interactionObjectName;
            public Collider testedObject;
        }

        static Cache cache;
        /// <summary>
        /// Caches the last focus point and the collider tested there, so a listener that tests the
        /// same touch again reuses its raycast result.
        /// </summary>
        public static bool IsInteractingWithObject(GestureRecognizer gesture, Collider obj, Camera camera, float maxDistance = 20)
        {
            if (cache.position.x == gesture.FocusX && cache.position.y == gesture.FocusY && cache.testedObject == obj)
            {
                // The cached name is this object's when its own raycast hit, else null.
                return obj.name.Equals(cache.interactionObjectName);
            }

            Ray touchRay = camera.ScreenPointToRay(new Vector3(gesture.FocusX, gesture.FocusY, -camera.transform.position.z));
            RaycastHit hit;
            // Collider.Raycast only hits this collider, so a cached name is always this object's
            // or null.
            obj.Raycast(touchRay, out hit, maxDistance);

            cache.position = new Vector2(gesture.FocusX, gesture.FocusY);
            cache.state = gesture.State;
            cache.testedObject = obj;

            if (hit.collider != null)
            {
                cache.interactionObjectName = hit.collider.name;
                return hit.collider == obj;
            }

            cache.interactionObjectName = null;
            return false;
        }
    }
}
