using Fennevo.Responsive;
using MEC;
using Sirenix.OdinInspector;
using System.Collections.Generic;
using UnityEngine;

namespace DropnUp {

    /// <summary>
    /// Handles everything related to the camera.
    /// </summary>
    [RequireComponent(typeof(Camera))]
    public class CameraManager : ResponsiveCamera {

        #region Fields - Components

        /// <summary>
        /// A static reference to this <see cref="CameraManager"/> singleton's instance.
        /// </summary>
        public static CameraManager Instance;

        #endregion

        #region Fields - Inspector

        [FoldoutGroup("References")]
        [Required, Tooltip("The canvas to take values as reference, such as the scale factor.")]
        public Canvas referenceCanvas;
        [FoldoutGroup("References")]
        [Required, LabelText("Anti-Aliasing")]
        public FXAA antiAliasing;

        [FoldoutGroup("Blur")]
        [Required]
        public UnityStandardAssets.ImageEffects.BlurOptimized blur;
        [FoldoutGroup("Blur")]
        [Range(0f, 10f), LabelText("Unscaled Amount"), Tooltip("The blur amount at the canvas scale 1x.")]
        public float blurUnscaledAmount = 1.29f;
        [FoldoutGroup("Blur")]
        [Range(0f, 3f), LabelText("Transition Duration")]
        public float blurTransitionDuration = 1f;
        
        [FoldoutGroup("Bloom")]
        [Required]
        public UnityStandardAssets.ImageEffects.BloomOptimized bloom;
        [FoldoutGroup("Bloom")]
        [Range(0f, 5.5f), LabelText("Blur Unscaled Amount"), Tooltip("The bloom blur amount at the canvas scale 1x.")]
        public float bloomBlurUnscaledAmount = 1.29f;

        [FoldoutGroup("Chromatic Aberration")]
        [Required]
        public UnityStandardAssets.ImageEffects.VignetteAndChromaticAberration chromaticAberration;
        
        #endregion

        #region Fields

        /// <summary>
        /// The original camera position.
        /// </summary>
        private Vector3 originalPosition;

        /// <summary>
        /// The original camera rotation.
        /// </summary>
        private Quaternion originalRotation;

        /// <summary>
        /// The default value that the <see cref="blur"/> image effect's blur size has.
        /// </summary>
        private float defaultBlur;

        /// <summary>
        /// The running blur fade, stopped when a later request comes.
        /// </summary>
        private CoroutineHandle blurHandle;

        /// <summary>
        /// The default value that the <see cref="bloom"/> image effect's blur size has.
        /// </summary>
        private float defaultBloomBlur;

        #endregion

        #region Properties

        /// <summary>
        /// Whether the camera is in portrait.
        /// </summary>
        public bool IsPortrait {
            get {
                // Portrait only when height strictly exceeds width, so a square viewport counts as
                // landscape.
                return targetCam.pixelHeight > targetCam.pixelWidth;
            }
        }

        /// <summary>
        /// Whether this camera uses anti-aliasing.
        /// </summary>
        public bool HasAntiAliasing {
            get {
                // The null check comes first because Start may destroy the component, and a
                // destroyed Unity object compares as null here.
                return antiAliasing && antiAliasing.enabled;
            }
        }

        #endregion

        #region Methods

        private void Awake() {
            // Only the camera tagged MainCamera becomes the shared instance, so other cameras
            // using this class never replace it.
            if (targetCam.tag.Equals("MainCamera")) {
                Instance = this;
            }
            // The pose is captured in Awake, before anything moves the camera, so every later
            // reset returns to the scene's starting pose.
            originalPosition = targetCam.transform.position;
            originalRotation = targetCam.transform.rotation;
        }

        private void Start() {
            // Anti-aliasing is removed outright rather than disabled, so HasAntiAliasing reads
            // false for the rest of the scene.
            if (!Player.Instance.data.hasAntiAliasing) {
                Destroy(antiAliasing);
            }

            // The blur is scaled by the canvas scale factor so it looks the same at any
            // resolution, e.g. 1.29 at scale 2 gives 2.58.
            defaultBlur = blurUnscaledAmount * referenceCanvas.scaleFactor;
            blur.blurSize = defaultBlur;

            defaultBloomBlur = bloomBlurUnscaledAmount * referenceCanvas.scaleFactor;
            bloom.blurSize = defaultBloomBlur;
        }

        /// <summary>
        /// Resets the camera orthographic size, position, and rotation back to their default state.
        /// </summary>
        /// <param name="smoothOrthographicSize"> Whether to smoothly transition orthographic size back to original state. </param>
        /// <param name="smoothPosition"> Whether to smoothly transition position back to original state. </param>
        /// <param name="smoothRotation"> Whether to smoothly transition rotation back to original state. </param>
        public void ResetCamera(bool smoothOrthographicSize = false, bool smoothPosition = false, bool smoothRotation = false) {
            // The camera may already be gone during teardown, so there is nothing to reset.
            if (targetCam == null) {
                return;
            }

            if (smoothOrthographicSize || smoothPosition || smoothRotation) {
                // Parts that are not smoothed snap back at once, and only the chosen parts are
                // handed to the coroutine.
                if (!smoothOrthographicSize) {
                    targetCam.orthographicSize = OrthographicSize;
                }
                if (!smoothPosition) {
                    targetCam.transform.position = originalPosition;
                }
                if (!smoothRotation) {
                    targetCam.transform.rotation = originalRotation;
                }
                // This is not cancelled with the game object, so it keeps running even if this
                // object is destroyed.
                Timing.RunCoroutine(_SmoothlyResetCamera(smoothOrthographicSize, smoothPosition, smoothRotation));
            } else {
                targetCam.orthographicSize = OrthographicSize;
                targetCam.transform.position = originalPosition;
                targetCam.transform.rotation = originalRotation;
            }
        }

        /// <summary>
        /// A coroutine implementation for smoothly resetting the camera's orthographic size, position, and rotation.
        /// </summary>
        private IEnumerator<float> _SmoothlyResetCamera(bool orthographicSize, bool position, bool rotation, float duration = 0.5f) {

            // Avoid unnecessary execution.
            if (!(orthographicSize || position || rotation)) {
                // With nothing to animate, this falls back to an instant reset.
                ResetCamera();
                yield break;
            }

            // Get original values.
            var startOrthographicSize = targetCam.orthographicSize;
            var startPosition = targetCam.transform.position;
            var startRotation = targetCam.transform.rotation;

            // Smoothly reset.
            float elapsed = 0f;
            float factor = 0f;
            while (elapsed < duration) {
                // The factor runs from 0 up to just below 1; the closing ResetCamera sets the
                // exact final values.
                factor = elapsed / duration;
                if (orthographicSize) {
                    targetCam.orthographicSize = Mathf.Lerp(startOrthographicSize, OrthographicSize, factor);
                }
                if (position) {
                    targetCam.transform.position = Vector3.Lerp(startPosition, originalPosition, factor);
                }
                if (rotation) {
                    targetCam.transform.rotation = Quaternion.Lerp(startRotation, originalRotation, factor);
                }
                yield return 0f;
                // Time is added after the yield, so the first frame always applies factor 0 and
                // shows the starting pose.
                elapsed += Timing.DeltaTime;
            }

            // Validate reset.
            ResetCamera();
        }

        /// <summary>
        /// Finds the camera with the specified name.
        /// </summary>
        public static Camera FindCamera(string name) {
            // The array is sized to the current camera count, so every camera returned is
            // non-null.
            var cams = new Camera[Camera.allCamerasCount];
            Camera.GetAllCameras(cams);
            foreach (var cam in cams) {
                if (cam.name.Equals(name)) {
                    return cam;
                }
            }
            // Throws rather than returning null, so callers must pass the name of a camera that
            // exists.
            throw new UnityException("Couldn't find camera with name \"" + name + "\"");
        }

        /// <summary>
        /// Toggles the <see cref="blur"/> image effect.
        /// </summary>
        /// <param name="enabled"> Whether the blur is enabled. </param>
        public void SetBlur(bool enabled, bool transition = true) {
            if (blur == null) {
                return;
            }
            // A fade still running would undo this request when it ends.
            Timing.KillCoroutines(blurHandle);
            // A zero duration would divide by zero in the lerp, so it switches instantly instead.
            if (transition && !blurTransitionDuration.Equals(0f)) {
                // CancelWith stops the fade if this object is destroyed.
                blurHandle = Timing.RunCoroutine(_SetBlur(enabled, transition).CancelWith(gameObject));
            } else {
                blur.blurSize = (enabled) ? defaultBlur : 0f;
                blur.enabled = enabled;
            }
        }

        /// <summary>
        /// The coroutine-implementation to smoothly set the blur.
        /// </summary>
        private IEnumerator<float> _SetBlur(bool enabled, bool transition) {
            // Stops early if the blur is already fully in the requested state; an enabled blur left
            // part-way by a stopped fade fades in again.
            if (blur.enabled == enabled && (!enabled || blur.blurSize.Equals(defaultBlur))) {
                yield break;
            }

            if (!transition) {
                blur.blurSize = (enabled) ? defaultBlur : 0f;
                blur.enabled = enabled;
                yield break;
            }

            if (enabled) {
                // The effect is switched on before fading in and off only after fading out, so the
                // fade stays visible.
                blur.enabled = true;
                for (float elapsedTime = 0f; elapsedTime < blurTransitionDuration; elapsedTime += Timing.DeltaTime) {
                    blur.blurSize = Mathf.Lerp(0f, defaultBlur, elapsedTime / blurTransitionDuration);
                    yield return 0f;
                }
                blur.blurSize = defaultBlur;
            } else {
                for (float elapsedTime = 0f; elapsedTime < blurTransitionDuration; elapsedTime += Timing.DeltaTime) {
                    blur.blurSize = Mathf.Lerp(defaultBlur, 0f, elapsedTime / blurTransitionDuration);
                    yield return 0f;
                }
                blur.blurSize = 0f;
                blur.enabled = false;
            }
        }

        /// <summary>
        /// Sets the chromatic aberration's amount.
        /// </summary>
        /// <param name="transitionDuration">
        /// The duration of the smooth transition from the current amount to the amount specified.
        /// Input 0 to avoid smooth transition.
        /// </param>
        public void SetChromaticAberration(float amount, float transitionDuration = 0f) {
            // Exact float equality is used, so only an identical amount skips the work.
            if (chromaticAberration == null || amount.Equals(chromaticAberration.chromaticAberration)) {
                return;
            }
            if (transitionDuration.Equals(0f)) {
                // The effect is disabled at zero so it does no rendering work while it has no
                // visible effect.
                chromaticAberration.enabled = !amount.Equals(0f);
                chromaticAberration.chromaticAberration = amount;
            } else {
                Timing.RunCoroutine(_SetChromaticAberration(amount, transitionDuration).CancelWith(gameObject));
            }
        }

        /// <summary>
        /// The coroutine implementation for the chromatic aberration sets.
        /// </summary>
        private IEnumerator<float> _SetChromaticAberration(float amount, float transitionDuration) {
            if (chromaticAberration.chromaticAberration.Equals(amount)) {
                yield break;
            }

            // Enabled for the whole transition so a fade-out toward 0 is still shown, then
            // disabled at the end if it reaches 0.
            chromaticAberration.enabled = true;
            var startAmount = chromaticAberration.chromaticAberration;
            for (float elapsedTime = 0f; elapsedTime < transitionDuration; elapsedTime += Timing.DeltaTime) {
                chromaticAberration.chromaticAberration = Mathf.Lerp(startAmount, amount, elapsedTime / transitionDuration);
                yield return 0f;
            }
            chromaticAberration.chromaticAberration = amount;
            chromaticAberration.enabled = !amount.Equals(0f);
        }

        #endregion
    }

}
