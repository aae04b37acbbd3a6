/*
 * Applies the responsive adjustment to a camera's orthographic size. The size set in the scene is
 * the base, and the enlarged size is written back on setup. Two public methods switch between the
 * adjusted size and the base size.
 */
using Sirenix.OdinInspector;
using UnityEngine;

namespace Fennevo.Responsive
{
    [RequireComponent(typeof(Camera))]
    public class ResponsiveCamera : ResponsiveBehaviour
    {
        [Required]
        [FoldoutGroup("References")]
        public Camera targetCam;

        protected float OrthographicSize
        {
            get
            {
                return ResponsiveValue;
            }
        }

        public float ResponsiveFactor
        {
            get
            {
                // Ratio of adjusted to base size: a base of 10 grown to 12.92 gives 1.292.
                return ResponsiveValue / unresponsiveValue;
            }
        }

        protected override float GetValueForResponsive()
        {
            return targetCam.orthographicSize;
        }

        protected override void OnInitialized()
        {
            targetCam.orthographicSize = OrthographicSize;
        }

        public void ApplyResponsiveSize()
        {
            targetCam.orthographicSize = ResponsiveValue;
        }

        public void ApplyNormalSize()
        {
            targetCam.orthographicSize = unresponsiveValue;
        }
    }
}
