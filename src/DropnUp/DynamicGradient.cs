/*
 * Drives the sky gradient by keeping a top and bottom colour, a position vector and an intensity.
 * Apply writes them to the skybox material and a global ambient colour, then raises onChange.
 * Colours come from a random or kept hue combined with the saturation, brightness and
 * hue-difference values, from a BackgroundProfile's fixed colours, or from HSV shifts applied by
 * Change. Other code may also set topColor and bottomColor and call Apply itself. The static
 * Instance is the only one kept, and of the static members only AmbientColor, TransitionBackground
 * and StopTransition check that it exists.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Fennevo;
using MEC;
using Sirenix.OdinInspector;

using static Fennevo.Maths;

namespace DropnUp
{
    public class DynamicGradient : MonoBehaviour
    {
        // This implements the more advanced dynamic background for the game.

        public static DynamicGradient   Instance;

        #region - Dynamic Parameters

        /// <summary>
        /// Random hues are multiples of this many degrees: with 5, GenerateColors picks
        /// RandomWithin(0, 72) and multiplies the result by 5.
        /// </summary>
        [FoldoutGroup ("Hue")]
        [Tooltip ("The difference between each possible randomized hue")]
        [LabelText ("Step")]
        public int                    hueStep                  = 5;

        [FoldoutGroup ("Hue")]
        [Range (0f, 360f)]
        [Tooltip ("The hue value to start the sessions.")]
        public float                startingHue              = 228f;
        [FoldoutGroup ("Hue")]
        [Range (0f, 360f)]
        [LabelText ("    Tutorial")]
        [Tooltip ("The hue value to start the tutorial.")]
        public float                tutorialStartingHue      = 238f;


        /// <summary>
        /// Read only in Start; ApplyStatic clears it and ApplyDynamic sets it.
        /// </summary>
        private bool                generateColors          = true;

        /// <summary>
        /// This value and the four saturation and brightness values feed GenerateColors, and
        /// ApplyDynamic overwrites all of them from a profile.
        /// </summary>
        private int                 hueDifference           = -20;

        private float                saturationTop           = .15f;
        private float                saturationBottom        = .35f;

        private float                brightnessTop           = .85f;
        private float                brightnessBottom        = .85f;

        [HideInInspector]
        public Color                topColor;
        [HideInInspector]
        public Color                bottomColor;

        /// <summary>
        /// Holds (bottom, top, 0, 0) from the last applied profile and stays zero until one is
        /// applied. Apply sends it to the shader, and AmbientColor maps heights through it.
        /// </summary>
        private Vector4                position;


        #endregion

        #region - Shader Properties


        /// <summary>
        /// Names of the skybox shader properties that Apply and SetIntensity write.
        /// </summary>
        [FoldoutGroup ("Shader Properties")]
        [LabelText ("Top Color")]
        public string                topColorProperty        = "_StartColor";
        [FoldoutGroup ("Shader Properties")]
        [LabelText ("Bottom Color")]
        public string                bottomColorProperty        = "_EndColor";
        [FoldoutGroup ("Shader Properties")]
        [LabelText ("Position")]
        public string                positionProperty        = "_Position";
        [FoldoutGroup ("Shader Properties")]
        [LabelText ("Intensity")]
        public string                intensityProperty        = "_Intensity";

        #endregion

        // On Change Event
        public            event Action             onChange                = ()=>{};


        #region Properties Getters

        /// <summary>
        /// In degrees; the tutorial hue is used until the player has completed the tutorial.
        /// </summary>
        public float                StartingHue                
        {
            get
            {
                return Player.Instance.data.hasCompletedTutorial ? startingHue : tutorialStartingHue;
            }
        }
        /// <summary>
        /// Read back from the current colour through a Fennevo extension. Callers here treat it as
        /// a fraction of the hue circle, and GenerateColors multiplies it by 360.
        /// </summary>
        public float                HueTop
        {
            get
            {
                return topColor.Hue();
            }
        }
        public float                SaturationTop
        {
            get
            {
                return topColor.Saturation();
            }
        }
        public float                ValueTop
        {
            get
            {
                return topColor.Value();
            }
        }
        public float                HueBottom
        {
            get
            {
                return bottomColor.Hue();
            }
        }
        public float                SaturationBottom
        {
            get
            {
                return bottomColor.Saturation();
            }
        }
        public float                ValueBottom
        {
            get
            {
                return bottomColor.Value();
            }
        }
        /// <summary>
        /// Changed only by Apply(BackgroundProfile) and SetIntensity.
        /// </summary>
        public float                intensity
        {
            get;
            private set;
        } = 1f;
        #endregion

        #region Initialization

        private Material            skybox;

        /// <summary>
        /// A second instance destroys its whole GameObject, not just this component.
        /// </summary>
        private void Awake ()
        {
            if (!Instance)
                Instance = this;
            else if (Instance != this)
                Destroy(gameObject);
        }

        private void Start ()
        {
            // Kept so Update can put it back if RenderSettings.skybox is cleared, and so Apply and
            // SetIntensity always write to the same material.
            skybox = RenderSettings.skybox;

            if (generateColors)
                GenerateColors(false);

            // Set bg colors
            topColor = Color.HSVToRGB(StartingHue/360, saturationTop, brightnessTop);
            // The bottom hue wraps with Mathf.Repeat: a starting hue of 228 with hueDifference -20
            // gives 208, and a top of 10 gives 350 rather than -10.
            bottomColor = Color.HSVToRGB(Mathf.Repeat(StartingHue+hueDifference, 360)/360, saturationBottom, brightnessBottom);

            Apply();
        }

        private void Update ()
        {
            if (RenderSettings.skybox == null)
                RenderSettings.skybox = skybox;
        }

        #endregion


        // Apply colors to the skybox, so that background would look appropriate.
        public void Apply ()
        {
            skybox.SetColor(topColorProperty, topColor);
            skybox.SetColor(bottomColorProperty, bottomColor);
            skybox.SetVector(positionProperty, position);
            skybox.SetFloat(intensityProperty, intensity);

            RenderSettings.skybox = skybox;
            // The ambient colour is the midpoint of both colours scaled by intensity. For example,
            // a black bottom and white top at intensity 2 give 1 per channel.
            Shader.SetGlobalColor("AmbientColor", Color.Lerp(bottomColor * intensity, topColor * intensity, .5f));

            // Fires after every full Apply, but not after the shader-only writes in SetIntensity.
            onChange();
        }
        // Apply other settings from a [BackgroundProfile].
        public static void Apply (BackgroundProfile p)
        {
            // Position and intensity are set first so that the Apply at the end of either branch
            // sends them too.
            DynamicGradient d = Instance;
            d.position  = new Vector4(p.positionBottom, p.positionTop, 0, 0);
            d.intensity = p.intensity;

            if (p.dynamicGradient)
                ApplyDynamic(p);
            else
                ApplyStatic(p);
        }
        private static void ApplyStatic (BackgroundProfile p)
        {
            DynamicGradient d = Instance;
            d.generateColors = false;

            d.topColor = p.topColor;
            d.bottomColor = p.bottomColor;

            d.Apply();
        }
        private static void ApplyDynamic (BackgroundProfile p)
        {
            DynamicGradient d = Instance;
            // Keeps the current top hue, because GenerateColors(true) reuses it. Switching
            // profiles therefore changes saturation, brightness and hue spread but not the sky's
            // hue.
            d.generateColors = true;


            d.hueDifference = p.hueDifference;

            d.saturationTop = p.saturationTop;
            d.saturationBottom = p.saturationBottom;

            d.brightnessTop = p.brightnessTop;
            d.brightnessBottom = p.brightnessBottom;


            d.GenerateColors(true);
            d.Apply();
        }

        // Adds changes (If the two color are their defaults, this changes the entire gradient at once)
        public static void Change (float hueChange, float saturationChange = 0f, float brightnessChange = 0f)
        {
            // Both colours get the same shifts on the 0 to 1 HSV scale, with each component passed
            // through Loop over a 0 to 1 range. A hueChange of 1/360 is one degree.
            DynamicGradient d = Instance;
            Color.RGBToHSV(d.topColor, out float h, out float s, out float b);
            d.topColor   = Color.HSVToRGB(
                                Loop(h, hueChange, 0f, 1f),
                                Loop(s, saturationChange, 0f, 1f),
                                Loop(b, brightnessChange, 0f, 1f)
                            );

            Color.RGBToHSV(d.bottomColor, out h, out s, out b);
            d.bottomColor   = Color.HSVToRGB(
                                Loop(h, hueChange, 0f, 1f),
                                Loop(s, saturationChange, 0f, 1f),
                                Loop(b, brightnessChange, 0f, 1f)
                            );

            d.Apply();
        }
        public static void ChangeIntensity (float intensityChange, float transitionDuration = 0f)
        {
            SetIntensity(Instance.intensity+intensityChange, transitionDuration);
        }
        public static void SetIntensity (float intensity, float transitionDuration = 0f)
        {
            // The guard looks at the current intensity, not the target. From 3.5, a call to 5
            // still goes through, but once intensity is 4 or more every later call is ignored. A
            // target equal to the current value also returns.
            if (Instance.intensity >= 4 || intensity == Instance.intensity)
                return;

            // An immediate change sets only the field and the shader float; the ambient colour and
            // onChange wait for the next Apply.
            if (transitionDuration == 0)
            {
                Instance.intensity = intensity;
                Instance.skybox.SetFloat(Instance.intensityProperty, intensity);
                return;
            }

            float            timeElapsed     = 0f;

            // During the transition the field keeps its old value, so each frame lerps from it by
            // elapsed time: going from 1 to 2 over 0.5 seconds sends 1.5 at 0.25 seconds. The
            // completion call sets the target with zero duration, which commits the field.
            Timing.CallContinuously (
                transitionDuration,
                ()=>{
                    Instance.skybox.SetFloat(Instance.intensityProperty, Mathf.Lerp(Instance.intensity, intensity, timeElapsed/transitionDuration));
                    timeElapsed                 += Timing.DeltaTime;
                },
                ()=>{
                    SetIntensity(intensity);
                }
            );
        }

        // Generates a new random color.
        protected void GenerateColors (bool keepHue)
        {
            // keepHue truncates the current top hue to whole degrees; otherwise the hue is a
            // random multiple of hueStep. Only the colours change, and Apply is left to the
            // caller.
            int            hue;

            if (keepHue)
                hue = (int)(HueTop*360);
            else
                hue = RandomWithin(0, 360/hueStep)*hueStep;

            topColor    = Color.HSVToRGB(hue/360f, saturationTop, brightnessTop);
            bottomColor = Color.HSVToRGB(Mathf.Repeat(hue+hueDifference, 360)/360, saturationBottom, brightnessBottom);
        }
        public void GenerateNewGradient ()
        {
            GenerateColors(false);

            Apply();
        }

        /// <summary>
        /// Height is mapped through the position range before blending: with position (0.2, 1),
        /// height 0.5 gives 0.6 of the way from the bottom to the top colour. Returns white when no
        /// instance exists.
        /// </summary>
        public static Color AmbientColor (float height)
        {
            DynamicGradient g = Instance;

            if (!g)
                return Color.white;

            float h = Mathf.Lerp(g.position.x, g.position.y, height);

            return  Color.Lerp(g.bottomColor, g.topColor, h) * g.intensity;
        }

        #region Background Transitioning over Time

        /// <summary>
        /// Handle of the running hue transition, killed before a new one starts and by
        /// StopTransition.
        /// </summary>
        CoroutineHandle                backgroundTransitioner;

        // Transitions the background layer by layer through a method call and coroutine
        public static void TransitionBackground (float speed = .034f, float startDelay = 0f, Func<bool> stopCondition = null)
        {
            if (!Instance)
                return;

            // Only one transition runs: a running one is stopped before the new one starts.
            Timing.KillCoroutines(Instance.backgroundTransitioner);
            Instance.backgroundTransitioner = Timing.RunCoroutine(_TransitionBackground(speed, startDelay, stopCondition));
        }
        private static IEnumerator<float> _TransitionBackground (float speed, float startDelay, Func<bool> stopCondition)
        {
            // The window where the hue moves faster is fixed relative to the starting hue on the 0
            // to 1 scale: a starting hue of 228 gives about 0.073 to 0.473.
            float                greenHuesStart    = Mathf.Repeat(0.44f + Instance.StartingHue/360, 1);
            float                greenHuesEnd    = Mathf.Repeat(0.84f + Instance.StartingHue/360, 1);

            float                currentSkyHue     = Instance.HueTop;

            // Tracks whether the last step saw a static background, which decides what the next
            // dynamic step passes to Change.
            bool                wasSkyStatic     = !Theme.instance.currentBackground.dynamicGradient;

            // A null condition never stops, so the loop runs until the coroutine is killed.
            stopCondition = stopCondition ?? (()=>{ return false; });

            yield return Timing.WaitForSeconds(startDelay);

            while (!stopCondition())
            {
                // Steps of 0.00834 and 0.00278 are about 3 and 1 degrees.
                float        offset            = IsBetween(currentSkyHue, greenHuesStart, greenHuesEnd) ? 0.00834f : 0.00278f;

                currentSkyHue       = Mathf.Repeat(currentSkyHue + offset, 1);

                if (Theme.instance.currentBackground.dynamicGradient)
                {
                    // After a static stretch, the tracked hue itself is passed as the change; on
                    // consecutive dynamic steps only the step offset is passed.
                    Change(
                        wasSkyStatic ? currentSkyHue : offset,
                        0f,
                        0f
                    );

                    wasSkyStatic    = false;
                }
                else
                {
                    // While the background is static no colour is written, but the tracked hue
                    // keeps advancing.
                    wasSkyStatic    = true;
                }
                
                // speed is the wait in seconds between steps; the default 0.034 gives about 29
                // steps per second.
                yield return Timing.WaitForSeconds(speed);
            }
        }
        public static void StopTransition()
        {
            if (!Instance)
                return;

            Timing.KillCoroutines(Instance.backgroundTransitioner);
        }
        #endregion
    }
}
