/*
 * Publishes one scene-wide instance, set in Awake, through which other components read the
 * responsive canvas's adjusted match value. The last instance to wake replaces Instance.
 */
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.UI;

namespace Fennevo.Responsive
{
    public class ResponsiveManager : MonoBehaviour
    {
        public static ResponsiveManager Instance;

        [FoldoutGroup("References"), Required]
        public ResponsiveCanvas responsiveCanvas;
        [FoldoutGroup("References"), Required]
        public CanvasScaler canvasScaler;

        public float ResponsiveRatio
        {
            get
            {
                return responsiveCanvas.ResponsiveValue;
            }
        }

        private void Awake()
        {
            Instance = this;
        }
    }
}
