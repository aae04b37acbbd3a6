/*
 * Applies the same adjustment to a CanvasScaler's width-or-height match value. The scene value is
 * the base, and the adjusted value is written back once on setup.
 */
using Fennevo.Responsive;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.UI;

namespace Fennevo.Responsive
{
    [RequireComponent(typeof(CanvasScaler))]
    public class ResponsiveCanvas : ResponsiveBehaviour
    {
        [FoldoutGroup("References"), Required]
        public CanvasScaler targetCanvas;

        protected override float GetValueForResponsive()
        {
            return targetCanvas.matchWidthOrHeight;
        }

        protected float MatchWidthOrHeight
        {
            get
            {
                return ResponsiveValue;
            }
        }

        /// <summary>
        /// Reading MatchWidthOrHeight here does not start setup again, because the base class marks
        /// itself initialized before this call.
        /// </summary>
        protected override void OnInitialized()
        {
            targetCanvas.matchWidthOrHeight = MatchWidthOrHeight;
        }
    }
}
