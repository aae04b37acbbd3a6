/*
 * Picks a starting screen resolution and, on the first game start of each session, measures
 * whether the device reaches the target frame rate, storing the result as the player's optimal
 * resolution. Start derives a base size from the device size and startDownscale, and applies any
 * optimal size already saved. The first OnGameStarted waits four seconds for an average, then
 * keeps the base, waits longer, removes anti-aliasing or benchmarks at once, depending on how far
 * the average misses the target. Every Apply and every wait resets the shared frame counter first,
 * so each average covers only the new setting.
 */
using MEC;
using UnityEngine;
using UnityEngine.UI;

namespace DropnUp
{
    public sealed class OptimalResolution : MonoBehaviour
    {
        public static OptimalResolution Instance;
        
        /// <summary>
        /// This is the largest fraction of a dimension that may be removed. At 0.25, at least 75%
        /// of each dimension is kept.
        /// </summary>
        [Range(0, 1)]
        [Tooltip("The maximum resolution allowed to downscale.")]
        public float maxDownscale = 0.25f;

        [Tooltip("The target number of frames-per-second that every device is expected to run the game.")]
        [Range(24, 120)]
        public int targetFps = 28;

        [Tooltip("The downscale percentage to apply to the screen resolution right from the beginning of the game.")]
        [Range(0, 1)]
        public float startDownscale = 0;

        /// <summary>
        /// Each missing frame per second removes this many pixels from the height in portrait or
        /// from the width in landscape. At 20, being 6 frames off removes 120 pixels.
        /// </summary>
        [Tooltip("The speculative amount of pixels to downscale in order to achieve an additional frame-per-second.")]
        public int pixelsPerFrame = 20;

        [Sirenix.OdinInspector.FoldoutGroup("Debug")]
        public Text originalResolutionUI;
        
        [Sirenix.OdinInspector.FoldoutGroup("Debug")]
        public Text optimalResolutionUI;
        
        /// <summary>
        /// Start sets this once, and PerformBenchmark both downscales from it and clamps against
        /// it. For example, 1080x1920 with startDownscale 0.1 gives 972x1728, and the casts drop
        /// any fraction.
        /// </summary>
        private Dimension2DInt baseResolution;
        
        private void Awake()
        {
            Instance = this;
        }

        private void OnEnable()
        {
            EventManager.Instance.OnGameStarted += OnGameStarted;
        }

        private void OnDisable()
        {
            EventManager.Instance.OnGameStarted -= OnGameStarted;
        }

        private void Start()
        {
            baseResolution = new Dimension2DInt(
                (int)(DeviceResolution.Width * (1 - startDownscale)),
                (int)(DeviceResolution.Height * (1 - startDownscale)));

            // A saved optimal size takes priority over startDownscale. With neither, the screen
            // keeps its current size.
            if (Player.Instance.data.HasOptimalResolution)
            {
                // Already has an optimal resolution, use that.
                Apply(Player.Instance.data.optimalResolution);
            }
            else if (startDownscale > 0)
            {
                // Has no optimal resolution but a start downscale above 0%.
                Apply(baseResolution);
            }
            
            UpdateDebugUI();
        }

        private void OnGameStarted()
        {
            Initialize();
            // Because this handler removes itself after the first call, the measurement runs only
            // for the first game of the session. The later removal in OnDisable is then a no-op.
            EventManager.Instance.OnGameStarted -= OnGameStarted;
        }
        
        private void Initialize()
        {
            ResetFPS();
            
            // When an optimal size is already saved, no measurement runs at all.
            if (!Player.Instance.data.HasOptimalResolution)
            {
                Timing.CallDelayed(4, () =>
                {
                    var framesOff = targetFps - ViewportManager.Instance.fpsCounter.Average;
                    if (framesOff <= 0)
                    {
                        // Amazing performance, keep default resolution.
                        Player.Instance.data.optimalResolution = baseResolution;
                        return;
                    }

                    // Within two frames of the target, the counter is reset and the device is
                    // measured over a longer eight-second window before benchmarking.
                    if (framesOff <= 2)
                    {
                        // Best case scenario, close enough to the target frame rate, wait a bit until complex methods start.
                        ResetFPS();
                        Timing.CallDelayed(8, PerformBenchmark);
                        return;
                    }

                    // When the device is more than two frames off and anti-aliasing is on, the
                    // component is destroyed, the choice is recorded in player data, and the
                    // device is measured again for four seconds.
                    if (CameraManager.Instance.HasAntiAliasing)
                    {
                        // Remove anti-aliasing as a last resource.
                        Destroy(CameraManager.Instance.antiAliasing);
                        Player.Instance.data.hasAntiAliasing = false;
                        ResetFPS();
                        Timing.CallDelayed(4, PerformBenchmark);
                        return;
                    }
                    
                    // Immediately start the benchmark.
                    PerformBenchmark();
                });
            }
        }

        public void PerformBenchmark()
        {
            // Calculate how many frames are we off from the target FPS.
            var framesOff = targetFps - ViewportManager.Instance.fpsCounter.Average;
            
            // Example with a portrait base of 1080x1920, target 28 and average 20. It is 8 frames
            // off, which gives 160 pixels, so height is max(1760, 1440) = 1760 and width is 1760 *
            // 1080 / 1920 = 990. When the target was met, the base is stored as optimal but not
            // applied.
            if (framesOff > 0)
            {
                // Calculate how many pixels based on how many frames we are off.
                var downscaled = framesOff * pixelsPerFrame;
                
                if (ViewportManager.Instance.IsPortrait)
                {
                    // Calculate new height to achieve target FPS
                    var newHeight = Mathf.Max(baseResolution.height - downscaled,
                        (int)(baseResolution.height * (1 - maxDownscale)));
                
                    // Second, calculate width to keep aspect ratio.
                    var newWidth = newHeight * baseResolution.width / baseResolution.height;

                    Player.Instance.data.optimalResolution = new Dimension2DInt(newWidth, newHeight);
                }
                else
                {
                    // Calculate new width to achieve target FPS
                    var newWidth = Mathf.Max(baseResolution.width - downscaled,
                        (int)(baseResolution.width * (1 - maxDownscale)));
                
                    // Second, calculate height to keep aspect ratio.
                    var newHeight = newWidth * baseResolution.height / baseResolution.width;

                    Player.Instance.data.optimalResolution = new Dimension2DInt(newWidth, newHeight);
                }
                
                Apply(Player.Instance.data.optimalResolution);
                return;
            }

            // No benchmark performed, set optimal to base.
            Player.Instance.data.optimalResolution = baseResolution;
        }

        /// <summary>
        /// Resets the frame counter so that later averages reflect only the new resolution.
        /// </summary>
        public void Apply(Dimension2DInt resolution)
        {
            Screen.SetResolution(resolution.width, resolution.height, true);
            ResetFPS();
            UpdateDebugUI();
        }

        private void ResetFPS()
        {
            ViewportManager.Instance.fpsCounter.Reset();
        }

        public string DisplayOptimalResolution()
        {
            return string.Format("{0}x{1}", Player.Instance.data.optimalResolution.width,
                Player.Instance.data.optimalResolution.height);
        }

        public void UpdateDebugUI()
        {
            // The labels update only in development builds, and either one may be left unassigned.
            if (!Debug.isDebugBuild) return;
            
            if (originalResolutionUI != null)
            {
                originalResolutionUI.text = string.Format("{0}x{1}", DeviceResolution.Width, DeviceResolution.Height);
            }
            
            if (optimalResolutionUI != null)
            {
                optimalResolutionUI.text = string.Format("{0}x{1}", Screen.width, Screen.height);
            }
        }
    }
}
