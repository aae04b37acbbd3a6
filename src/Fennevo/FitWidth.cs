using UnityEngine;

namespace Fennevo
{
    /// <summary>
    /// Runs in edit mode as well, but only on Start; call Fit again after the reference element
    /// changes size.
    /// </summary>
    [ExecuteInEditMode]
    public class FitWidth : MonoBehaviour
    {
        [Sirenix.OdinInspector.Required]
        public RectTransform elementToFit;
        public float padding;
        float width;

        void Start()
        {
            Fit();
        }

        public void Fit()
        {
            var sizeDelta = GetComponent<RectTransform>().sizeDelta;
            // Example: a reference 800 wide with padding 40 makes this element 760 wide.
            width = TargetWidth;

            sizeDelta.x = width;
            GetComponent<RectTransform>().sizeDelta = sizeDelta;
        }

        /// <summary>
        /// Gets the width of the reference element result of the padding applied onto it
        /// </summary>
        public float TargetWidth =>elementToFit.rect.width - padding;

    }
}
