/*
 * Lowers the screen resolution after each completed game when the average frame rate missed the
 * target. It uses the target, step size and floor set on the required OptimalResolution component.
 * Each recalculation starts from the current screen size, so the resolution only steps down or
 * stays where it is, and at the floor shadows can be switched off instead. The chosen size is
 * applied at once and remembered, so later games with a good frame rate keep it rather than going
 * back to the saved optimal or device size.
 */
using Sirenix.OdinInspector;
using UnityEngine;

namespace DropnUp
{
    [TypeInfoBox("Adjusts the game resolution on every game completion.")]
    [RequireComponent(typeof(OptimalResolution))]
    public sealed class DynamicResolution : MonoBehaviour
    {
        public static DynamicResolution Instance;

        [Tooltip("Whether to completely disable shadows if still missing frames at minimum resolution.")]
        public bool disableShadowsAtMinResolution = true;
        
        /// <summary>
        /// Only Apply writes this, so HasDynamicResolution is false until the first completed game
        /// has applied a size.
        /// </summary>
        private Dimension2DInt appliedResolution;

        public bool HasDynamicResolution
        {
            get { return appliedResolution.width > 0; }
        }

        public bool HasOptimalResolution
        {
            get { return Player.Instance.data.HasOptimalResolution; }
        }

        /// <summary>
        /// This tests the width whatever the orientation. With a device 1080 pixels wide and
        /// maxDownscale 0.25, any screen width of 810 or less counts as the floor.
        /// </summary>
        public bool isAtMinResolution
        {
            get
            {
                return Screen.width <= DeviceResolution.Width * (1 - OptimalResolution.Instance.maxDownscale);
            }
        }

        private void Awake()
        {
            Instance = this;
        }

        private void OnEnable()
        {
            // EventManager.Instance must already be assigned when this runs.
            EventManager.Instance.OnGameCompleted += OnGameCompleted;
        }

        private void OnDisable()
        {
            EventManager.Instance.OnGameCompleted -= OnGameCompleted;
        }

        private void OnGameCompleted(int score, int lineReached, float gameDuration)
        {
            Apply(CalculateDynamicResolution());
        }

        public Dimension2DInt CalculateDynamicResolution()
        {
            // Calculate how many frames are we off from the target FPS.
            var framesOff = OptimalResolution.Instance.targetFps - ViewportManager.Instance.fpsCounter.Average;
            
            // Example for a portrait 1080x1920 device at full size, with target 28 and average 22.
            // It is 6 frames off, and 6 times 20 gives 120 pixels. Height becomes max(1800, 1440)
            // = 1800, and width becomes 1800 * 1080 / 1920 = 1012 after integer division.
            if (framesOff > 0)
            {
                // Bad performance, lower resolution.
                if (isAtMinResolution)
                {
                    // Already at minimum resolution, lower other quality settings.
                    if (disableShadowsAtMinResolution)
                        QualitySettings.shadows = ShadowQuality.Disable;
                    
                    // As we're already at maximum downscale, keep resolution the same.
                    return new Dimension2DInt(Screen.width, Screen.height);
                }
                else
                {
                    // Calculate how many pixels to downscale based on how many frames we are off.
                    var downscalePixels = Mathf.RoundToInt(framesOff * OptimalResolution.Instance.pixelsPerFrame);

                    // Apply downscale based on camera viewport type.
                    if (ViewportManager.Instance.IsPortrait)
                    {
                        // Calculate minimum height based on maximum permitted downscale percentage.
                        var minHeight =
                            Mathf.RoundToInt(DeviceResolution.Height * (1 - OptimalResolution.Instance.maxDownscale));
                        
                        // Calculate new height to achieve target FPS
                        var newHeight = Mathf.Max(Screen.height - downscalePixels, minHeight);

                        // Second, calculate width to keep aspect ratio.
                        var newWidth = newHeight * DeviceResolution.Width / DeviceResolution.Height;
                        // Width comes from the device aspect ratio, not from the current screen's,
                        // so each step recomputes it from the same ratio. Multiplying before
                        // dividing keeps as much precision as integers allow.
                        return new Dimension2DInt(newWidth, newHeight);
                    }
                    else
                    {
                        // Calculate minimum width based on maximum permitted downscale percentage.
                        var minWidth =
                            Mathf.RoundToInt(DeviceResolution.Width * (1 - OptimalResolution.Instance.maxDownscale));
                        
                        // Calculate new width to achieve target FPS
                        var newWidth = Mathf.Max(Screen.width - downscalePixels, minWidth);

                        // Second, calculate height to keep aspect ratio.
                        var newHeight = newWidth * DeviceResolution.Height / DeviceResolution.Width;
                        // Landscape mirrors portrait. A 1920x1080 device at full width that must
                        // drop 120 pixels gets 1800 wide and 1800 * 1080 / 1920 = 1012 high.
                        return new Dimension2DInt(newWidth, newHeight);
                    }
                }
            }
            else
            {
                // Good performance, keep previously applied dynamic resolution.
                
                if (HasDynamicResolution)
                {
                    // Has previously applied dynamic resolution, keep that.
                    return appliedResolution;
                }

                // This is reached only when the frame rate met the target and no game has applied
                // a size yet, so the saved optimal size is reused.
                if (HasOptimalResolution)
                {
                    // No dynamic resolution available, but there is an optimal resolution.
                    return Player.Instance.data.optimalResolution;
                }
            }
            
            // Unable to adjust resolution, fall back to the device resolution.
            return new Dimension2DInt(DeviceResolution.Width, DeviceResolution.Height);
        }

        /// <summary>
        /// Even a fallback to the device size is stored here, so afterwards HasDynamicResolution
        /// reports true.
        /// </summary>
        private void Apply(Dimension2DInt resolution)
        {
            Screen.SetResolution(resolution.width, resolution.height, true);
            OptimalResolution.Instance.UpdateDebugUI();
            appliedResolution = resolution;
        }
    }
}
