/*
 * Base component that gives scene objects shortcuts for removing themselves or their children,
 * finding their screen position, and moving or scaling themselves. The movement and scale methods
 * pass this component's gameObject to ObjectManager and add no logic of their own. The delayed
 * removal is scheduled with More Effective Coroutines.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Fennevo
{
    public class BaseBehaviour : MonoBehaviour
    {
        #region Self-defined Methods
        /// <summary>
        /// Unity's Destroy takes effect only at the end of the frame, so childCount and the child
        /// indices stay fixed while this loop runs and every child is reached.
        /// </summary>
        public void DestroyChildren()
        {
            for (int i = 0; i < transform.childCount; i++)
            {
                Destroy(transform.GetChild(i).gameObject);
            }
        }

        /// <summary>
        /// A null target means the object that carries this component destroys itself after the
        /// delay.
        /// </summary>
        public void DestroyAfter(float seconds, GameObject target = null)
        {
            if (target == null)
            {
                target = gameObject;
            }
            // This component's gameObject, not the target, is passed to CallDelayed as the object
            // the delayed call is linked to.
            MEC.Timing.CallDelayed(seconds, () => {
                Destroy(target);
            }, gameObject);
        }

        public Vector3 PositionInScreen(Camera camera)
        {
            // The camera must not be null; the result is in pixels, with z holding the depth in
            // front of the camera.
            return camera.WorldToScreenPoint(transform.position);
        }
        #endregion

        #region Object manage
        public float GetBottom()
        {
            return ObjectManager.GetBottom(gameObject);
        }

        public void MoveX(float amount)
        {
            ObjectManager.MoveX(gameObject, amount);
        }

        public void MoveY(float amount)
        {
            ObjectManager.MoveY(gameObject, amount);
        }

        public void MoveZ(float amount)
        {
            ObjectManager.MoveZ(gameObject, amount);
        }

        public void SetX(float x)
        {
            ObjectManager.SetX(gameObject, x);
        }

        public void SetY(float y)
        {
            ObjectManager.SetY(gameObject, y);
        }

        public void SetZ(float z)
        {
            ObjectManager.SetZ(gameObject, z);
        }

        public void SetWorldX(float x)
        {
            ObjectManager.SetWorldX(gameObject, x);
        }

        public void SetWorldY(float y)
        {
            ObjectManager.SetWorldY(gameObject, y);
        }

        public void SetWorldZ(float z)
        {
            ObjectManager.SetWorldZ(gameObject, z);
        }

        public void ScaleX(float amount)
        {
            ObjectManager.ScaleX(gameObject, amount);
        }

        public void SetScaleX(float scaleX)
        {
            ObjectManager.SetScaleX(gameObject, scaleX);
        }

        public void ScaleY(float amount)
        {
            ObjectManager.ScaleY(gameObject, amount);
        }

        public void SetScaleY(float scaleY)
        {
            ObjectManager.SetScaleY(gameObject, scaleY);
        }
        #endregion
    }
}
