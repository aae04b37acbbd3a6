/*
 * Caps a RectTransform's width at a share of the screen width, converted to canvas units, on start
 * and whenever Fit is called; ExecuteInEditMode makes Start run in the editor as well.
 */
using Sirenix.OdinInspector;
using UnityEngine;

namespace Fennevo
{
    [ExecuteInEditMode]
    public class MaxScreenWidth : MonoBehaviour
    {
        [FoldoutGroup("References")]
        [Required]
        public RectTransform rectTransform;
        [FoldoutGroup("References")]
        [Tooltip("The canvas that the element belongs. Is used to get the reference size")]
        [Required]
        public Canvas canvas;
        [Tooltip("The percentage of the screen to allow as maximum width of the view")]
        [Range(0, 1)]
        public float maxScreenWidth = 0.85f;

        void Start()
        {
            Fit();
        }

        public void Fit()
        {
            var sizeDelta = rectTransform.sizeDelta;
            // Only narrows the element. Example: a 1080-pixel screen, 0.85 and scale factor 2
            // allow 459, and a wider element is cut to that.
            sizeDelta.x = Mathf.Min(sizeDelta.x, MaxWidth);
            rectTransform.sizeDelta = sizeDelta;
        }

        /// <summary>
        /// Gets the maximum width allowed in the element
        /// </summary>
        public float MaxWidth => Screen.width * maxScreenWidth / canvas.scaleFactor;
    }
}
