/*
 * Takes a base value from the subclass and raises it when the screen is narrower than a reference
 * width-to-height ratio. Setup runs once, on OnEnable or on the first read of ResponsiveValue,
 * whichever comes first. It then calls OnInitialized so the subclass can write the result back.
 */
using Sirenix.OdinInspector;
using UnityEngine;

namespace Fennevo.Responsive
{
    public abstract class ResponsiveBehaviour : MonoBehaviour
    {
        [Tooltip("Whether the value should adjust accordingly to the screen ratio. This is particularly useful when targeting mobile devices, where iPhone X has a pretty strong ratio")]
        [ToggleLeft]
        [FoldoutGroup("Responsive Mode")]
        public bool enableResponsiveMode = true;
        [Tooltip("The screen ratio that the camera was configured to. Anything BELOW this value will make the camera adjust itself.")]
        [ShowIf("enableResponsiveMode", true)]
        [FoldoutGroup("Responsive Mode")]
        public float referenceRatio = .5625f;
        [LabelText("Adjust Factor")]
        [Tooltip("The orthographic size change applied if the screen ratio difference from the reference ratio was 1.")]
        [ShowIf("enableResponsiveMode", true)]
        [FoldoutGroup("Responsive Mode")]
        public float responsiveModeAdjustFactor = 29;

        protected bool hasInitialized;
        protected float unresponsiveValue;
        private float responsiveValue;

        public float ResponsiveValue
        {
            get
            {
                if (!hasInitialized)
                {
                    Initialize();
                }

                return responsiveValue;
            }
        }

        public float ScreenRatio
        {
            get
            {
                // Multiplying by 1f forces float division, so 1080 over 1920 gives 0.5625 rather
                // than 0.
                return 1f * Screen.width / Screen.height;
            }
        }

        protected void OnEnable()
        {
            if (!hasInitialized)
            {
                Initialize();
            }
        }

        private void Initialize()
        {
            unresponsiveValue = GetValueForResponsive();
            responsiveValue = unresponsiveValue;

            if (enableResponsiveMode && ScreenRatio < referenceRatio)
            {
                // With reference 0.5625 and factor 29, a 1125x2436 screen (ratio about 0.462) adds
                // (0.5625 - 0.462) * 29 ≈ 2.92 to the base value.
                responsiveValue = responsiveValue + (referenceRatio - ScreenRatio) * responsiveModeAdjustFactor;
            }

            // The flag is set before OnInitialized because subclasses read ResponsiveValue there;
            // otherwise that read would call Initialize again.
            hasInitialized = true;

            OnInitialized();
        }

        protected abstract float GetValueForResponsive();
        protected abstract void OnInitialized();
    }
}
