using System.Reflection;
using UnityEngine;

namespace Fennevo
{
    public class LerpResult
    {
        public Vector3 result;
        public float timeThisFrame;
        public LerpResult(Vector3 _result, float _timeThisFrame)
        {
            result = _result; timeThisFrame = _timeThisFrame;
        }
        public Vector3 Result()
        {
            return result;
        }
        public float TimeThisFrame()
        {
            return timeThisFrame;
        }
    }

    public class ObjectManager
    {

        /// <summary>
        /// Copies only public instance fields; properties and private serialized fields are not
        /// copied.
        /// </summary>
        public static T CopyComponent<T>(T original, GameObject destination) where T : Component
        {
            System.Type type = original.GetType();
            Component copy = destination.AddComponent(type);
            FieldInfo[] fields = type.GetFields();
            foreach (FieldInfo field in fields)
            {
                field.SetValue(copy, field.GetValue(original));
            }
            return copy as T;
        }

        public static void SetX(GameObject obj, float x)
        {
            if (obj == null)
            {
                return;
            }
            Vector3 pos = obj.transform.localPosition;
            pos.x = x;
            obj.transform.localPosition = pos;
        }

        public static void SetY(GameObject obj, float y)
        {
            if (obj == null)
            {
                return;
            }
            Vector3 pos = obj.transform.localPosition;
            pos.y = y;
            obj.transform.localPosition = pos;
        }

        public static void SetZ(GameObject obj, float z)
        {
            if (obj == null)
            {
                return;
            }
            Vector3 pos = obj.transform.localPosition;
            pos.z = z;
            obj.transform.localPosition = pos;
        }

        public static void SetWorldX(GameObject obj, float x)
        {
            if (obj == null)
            {
                return;
            }
            Vector3 pos = obj.transform.position;
            pos.x = x;
            obj.transform.position = pos;
        }

        public static void SetWorldY(GameObject obj, float y)
        {
            if (obj == null)
            {
                return;
            }
            Vector3 pos = obj.transform.position;
            pos.y = y;
            obj.transform.position = pos;
        }

        public static void SetWorldZ(GameObject obj, float z)
        {
            if (obj == null)
            {
                return;
            }
            Vector3 pos = obj.transform.position;
            pos.z = z;
            obj.transform.position = pos;
        }

        public static void MoveX(GameObject obj, float amount)
        {
            if (obj == null || amount == 0)
            {
                return;
            }
            Vector3 pos = obj.transform.localPosition;
            pos.x += amount;
            obj.transform.localPosition = pos;
        }

        public static void MoveY(GameObject obj, float amount)
        {
            if (obj == null || amount == 0)
            {
                return;
            }
            Vector3 pos = obj.transform.localPosition;
            pos.y += amount;
            obj.transform.localPosition = pos;
        }

        public static void MoveZ(GameObject obj, float amount)
        {
            if (obj == null || amount == 0)
            {
                return;
            }
            Vector3 pos = obj.transform.localPosition;
            pos.z += amount;
            obj.transform.localPosition = pos;
        }

        /// <summary>
        /// Adds a value to the current x scale of an object
        /// </summary>
        public static void ScaleX(GameObject obj, float amount)
        {
            if (obj == null || amount == 0)
            {
                return;
            }

            Vector3 scale = obj.transform.localScale;
            scale.x += amount;
            obj.transform.localScale = scale;
        }

        /// <summary>
        /// Sets the x scale number of an object
        /// </summary>
        public static void SetScaleX(GameObject obj, float scaleX)
        {
            if (obj == null)
            {
                return;
            }

            Vector3 scale = obj.transform.localScale;
            scale.x = scaleX;
            obj.transform.localScale = scale;
        }

        /// <summary>
        /// Adds a value to the current y scale of an object
        /// </summary>
        public static void ScaleY(GameObject obj, float amount)
        {
            if (obj == null || amount == 0)
            {
                return;
            }

            Vector3 scale = obj.transform.localScale;
            scale.y += amount;
            obj.transform.localScale = scale;
        }

        /// <summary>
        /// Sets the y scale number of an object
        /// </summary>
        public static void SetScaleY(GameObject obj, float scaleY)
        {
            if (obj == null)
            {
                return;
            }

            Vector3 scale = obj.transform.localScale;
            scale.y = scaleY;
            obj.transform.localScale = scale;
        }

        /// <summary>
        /// Adds a value to the current z scale of an object
        /// </summary>
        public static void ScaleZ(GameObject obj, float amount)
        {
            if (obj == null)
            {
                return;
            }

            Vector3 scale = obj.transform.localScale;
            scale.z += amount;
            obj.transform.localScale = scale;
        }

        /// <summary>
        /// Sets the z scale number of an object
        /// </summary>
        public static void SetScaleZ(GameObject obj, float scaleZ)
        {
            if (obj == null)
            {
                return;
            }

            Vector3 scale = obj.transform.localScale;
            scale.z = scaleZ;
            obj.transform.localScale = scale;
        }

        /// <summary>
        /// Set a GameObject to screen space position.
        /// </summary>
        public static void SetResponsivePositioning(GameObject obj, Vector3 position, Camera camera)
        {
            var rect = obj.GetComponent<RectTransform>();
            // Anchors both corners at the viewport point of the world position, then clears the
            // offset so the element sits exactly there. The object must have a RectTransform.
            rect.anchorMin = rect.anchorMax = (Vector2)camera.WorldToViewportPoint(position);
            rect.localPosition = Vector2.zero;
            rect.anchoredPosition = Vector2.zero;
        }

        /// <summary>
        /// Returns the height (on the local y axis) of where the bottom of the object is if it has the pivot on the center.
        /// This position doesn't take into account the rotation of the object or its scale relation in the hierarchy (parents', etc.).
        /// </summary>
        public static float GetBottom(GameObject obj)
        {
            if (obj == null)
            {
                return 0;
            }
            // Treats the local y scale as the height, which fits only a unit-sized mesh.
            return obj.transform.localPosition.y - obj.transform.localScale.y / 2;
        }

        /// <summary>
        /// Multiplies local scales up the parent chain; rotations are ignored, so this is not the
        /// same as lossyScale when a parent is rotated.
        /// </summary>
        public static Vector3 WorldScale(GameObject obj)
        {
            var result = obj.transform.localScale;
            var parent = obj.transform.parent;
            while (parent != null)
            {
                result = Vector3.Scale(result, parent.transform.localScale);
                parent = parent.transform.parent;
            }
            return result;
        }

        /// <summary>
        /// Gets the world position from a screen position and compensating for the rotation of the camera
        /// </summary>
        public static Vector3 ScreenToWorldPosition(Vector3 screenPosition, Camera camera)
        {
            Vector3 worldPosition = camera.ScreenToWorldPoint(screenPosition);
            // A fixed factor per degree of camera Euler angle is added to each axis of the result.
            const float byAngle = -0.1713726f;
            Vector3 angle = camera.transform.rotation.eulerAngles;
            Vector3 error = new Vector3(angle.x * byAngle, angle.y * byAngle, angle.z * byAngle);
            return worldPosition + error;
        }

        /// <summary>
        /// Gets all GameObjects belonging to a specified layer
        /// </summary>
        public static GameObject[] GetObjectsInLayer(string layer)
        {
            int layerIndex = LayerMask.NameToLayer(layer);
            var objectsInLayers = new System.Collections.Generic.List<GameObject>();

            // An unknown layer name gives -1, and the result is then an empty array.
            if (layerIndex >= 0)
            {
                // FindObjectsOfType returns only active objects, so inactive ones in the layer are
                // skipped.
                GameObject[] objects = Object.FindObjectsOfType<GameObject>();
                for (int i = 0; i < objects.Length; i++)
                {
                    if (objects[i].layer == layerIndex)
                    {
                        objectsInLayers.Add(objects[i]);
                    }
                }
            }
            return objectsInLayers.ToArray();
        }

        public static void DestroyLayer(string layer)
        {
            GameObject[] objects = GetObjectsInLayer(layer);
            foreach (GameObject obj in objects)
            {
                // Destroy is deferred to the end of the frame; children are destroyed along with
                // their parent.
                Object.Destroy(obj);
            }
        }
    }

    /// <summary>
    /// The extension forms of ObjectManager, e.g. gameObject.SetY(2). Kept apart so that the plain
    /// calls through `using static Fennevo.ObjectManager` still find ObjectManager's own methods.
    /// </summary>
    public static class ObjectManagerExtensions
    {
        public static void SetY(this GameObject obj, float y) => ObjectManager.SetY(obj, y);

        public static void MoveY(this GameObject obj, float amount) => ObjectManager.MoveY(obj, amount);
    }
}
