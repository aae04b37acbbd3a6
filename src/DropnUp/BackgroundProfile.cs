/*
 * Stores one background's look as an asset made from the Theme/Background menu.
 * DynamicGradient.Apply(BackgroundProfile) reads its position and intensity. It then either copies
 * the fixed colours or, with dynamicGradient on, builds new colours from the hue difference,
 * saturation and brightness values while keeping the current top hue.
 */
using UnityEngine;

using Sirenix.OdinInspector;

namespace DropnUp
{
    [CreateAssetMenu(fileName = "Background", menuName = "Theme/Background", order = 2)]
    public class BackgroundProfile : ScriptableObject
    {
        // The following are required by the external gradient class.

        [ToggleLeft]
        [LabelText("Special Particles")]
        public bool                    hasSpecialSkyParticles;
        [AssetsOnly]
        [ShowIf ("hasSpecialSkyParticles")]
        public GameObject            skyParticles;

        /// <summary>
        /// Selects the path in DynamicGradient.Apply. When on, colours are generated from the hue,
        /// saturation and brightness values below; when off, topColor and bottomColor are used as
        /// they are.
        /// </summary>
        [ToggleLeft, LabelText("Dynamic")]
        public bool             dynamicGradient;
        [HideIf ("dynamicGradient")]
        public Color            topColor;
        [HideIf ("dynamicGradient")]
        public Color            bottomColor;


    #region Dynamic Parameters


        /// <summary>
        /// Top and bottom are packed into the shader's position vector as (bottom, top).
        /// DynamicGradient.AmbientColor maps a height through them; for example, bottom 0.2 and top
        /// 1 turn height 0.5 into 0.6.
        /// </summary>
        [FoldoutGroup ("Position")]
        [LabelText ("Top")]
        [Range (0f, 1f)]
        public float            positionTop             = 1f;
        [FoldoutGroup ("Position")]
        [LabelText ("Bottom")]
        [Range (0f, 1f)]
        public float            positionBottom;

        /// <summary>
        /// Copied straight to the gradient, where it scales the ambient colour and is sent to the
        /// shader.
        /// </summary>
        [Range (0f, 4f)]
        public float            intensity               = 1f;


        /// <summary>
        /// HSV saturation from 0 to 1 for the generated top and bottom colours; the brightness
        /// values below work the same way.
        /// </summary>
        [FoldoutGroup ("Saturation")]
        [LabelText ("Top")]
        [Range (0f, 1f), ShowIf ("dynamicGradient")]
        public float            saturationTop           = .36f;
        [FoldoutGroup ("Saturation")]
        [LabelText ("Bottom")]
        [Range (0f, 1f), ShowIf ("dynamicGradient")]
        public float            saturationBottom        = .28f;


        [FoldoutGroup ("Brightness")]
        [LabelText ("Top")]
        [Range (0f, 1f), ShowIf ("dynamicGradient")]
        public float            brightnessTop           = .85f;
        [FoldoutGroup ("Brightness")]
        [LabelText ("Bottom")]
        [Range (0f, 1f), ShowIf ("dynamicGradient")]
        public float            brightnessBottom        = .85f;


        /// <summary>
        /// Degrees added to the top hue to get the bottom hue, wrapped into 0 to 360: a top of 228
        /// with -90 gives 138.
        /// </summary>
        [FoldoutGroup ("Hue")]
        [LabelText ("Difference")]
        [Tooltip ("The hue difference from top to bottom")]
        [Range (-360, 360), ShowIf ("dynamicGradient")]
        public int                hueDifference           = -90;


        [HideInInspector]
        public bool                postProcessing;

        // - Change in Parameters Per Line Reached

        [FoldoutGroup ("Changes Per Line Reached")]
        [LabelText ("Intensity")]
        public float            intensityChangePerLineReached;
        [FoldoutGroup ("Changes Per Line Reached")]
        [LabelText ("Hue")]
        [Range (-1f, 1f)]
        public float            hueChangePerLineReached = .023f;
        #endregion
    }
}
