/*
 * Spins the object every frame at rotateVector degrees per second around each axis, using its own
 * axes or the world axes as rotateSpace selects.
 */
using UnityEngine;

namespace EpicToonFX
{
    public class ETFXRotation : MonoBehaviour
    {
        public enum spaceEnum
        {
            Local,
            World,
        }
        public spaceEnum rotateSpace;
        [Header("Rotate axises by degrees per second")]
        public Vector3 rotateVector = Vector3.zero;
        void Start()
        {
        }

        // Update is called once per frame
        void Update()
        {
            if (rotateSpace == spaceEnum.Local)
            {
                // Scaling by Time.deltaTime makes the rate frame-rate independent; for example,
                // (0, 90, 0) gives a quarter turn about Y each second.
                transform.Rotate(rotateVector * Time.deltaTime);
            }
            if (rotateSpace == spaceEnum.World)
            {
                transform.Rotate(rotateVector * Time.deltaTime, Space.World);
            }
        }
    }
}
