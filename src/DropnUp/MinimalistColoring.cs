/*
 * Colours a mesh whose shader takes one colour per face property. SetColor writes the base colour
 * to _Color_F and _Color_B. It derives the side, top and bottom shades by brightness shifts,
 * choosing the light or dark shift set by the base colour's luminance. With ambient colouring on,
 * Start samples DynamicGradient at a height and adjusts that colour by the hue, saturation and
 * brightness settings. It passes the result to SetColor; ApplyColor does the same for a given base
 * colour.
 */
using System;
using UnityEngine;
using Sirenix.OdinInspector;

namespace DropnUp {
    public class MinimalistColoring : MonoBehaviour {
        //
        // Variables
        //

        [Serializable]
        public struct BrightnessChange {
            /// <summary>
            /// Each value is passed to CalculateColor as a brightness change for that face group.
            /// </summary>
            [Range(-1, 1)]
            public float top, sides, bottom;
            public BrightnessChange (float _top, float _sides, float _bottom) {
                top = _top;
                sides = _sides;
                bottom = _bottom;
            }
        }
        [FoldoutGroup("Brightness Change", 0)]
        [LabelText("Light Ambient")]
        public BrightnessChange lightBrightnessChange = new BrightnessChange(-0.1f, -0.1f, -0.2f);

        [FoldoutGroup("Brightness Change", 0)]
        [LabelText("Dark Ambient")]
        public BrightnessChange darkBrightnessChange = new BrightnessChange(1f, 1f, 1f);

        [FoldoutGroup("Ambient Coloring", 0)]
        [ShowIf("ambientColoring", true)]
        [Tooltip("The height to retrieve the ambient color")]
        [Range(0f, 1f)]
        public float height = 0.5f;

        [FoldoutGroup("Ambient Coloring", 0)]
        [ShowIf("ambientColoring", true)]
        [Tooltip("The minimum amount of lightness in the ambient to apply brightness change")]
        [Range(0f, 1f)]
        public float minLightness = 0.3f;

        [FoldoutGroup("Ambient Coloring", 0)]
        [ShowIf("ambientColoring", true)]
        [Tooltip("The maximum amount of lightness in the ambient to apply brightness change")]
        [Range(0f, 1f)]
        public float maxLightness = 1f;

        [FoldoutGroup("Ambient Coloring", 0)]
        [LabelText("Enabled")]
        [ToggleLeft]
        public bool ambientColoring;

        [FoldoutGroup("Ambient Coloring", 0)]
        [ShowIf("ambientColoring", true)]
        public bool complementary;
        [FoldoutGroup("Ambient Coloring", 0)]
        [ShowIf("ambientColoring", true)]
        [Range(-1f, 1f)]
        public float hueChange;

        [FoldoutGroup("Ambient Coloring", 0)]
        [ShowIf("ambientColoring", true)]
        [Range(-1f, 1f)]
        public float saturationChange;

        [FoldoutGroup("Ambient Coloring", 0)]
        [ShowIf("ambientColoring", true)]
        [Range(-1f, 1f)]
        public float brightnessChange;


        // Id's of the shader face color properties
        private static readonly int ID_COLOR_F = Shader.PropertyToID ("_Color_F");
        private static readonly int ID_COLOR_B = Shader.PropertyToID ("_Color_B");
        private static readonly int ID_COLOR_L = Shader.PropertyToID ("_Color_L");
        private static readonly int ID_COLOR_R = Shader.PropertyToID ("_Color_R");
        private static readonly int ID_COLOR_T = Shader.PropertyToID ("_Color_T");
        private static readonly int ID_COLOR_D = Shader.PropertyToID ("_Color_D");

        /// <summary>
        /// Hides the inherited renderer member and is filled in Start or by SetColor.
        /// </summary>
        private new Renderer renderer;


        //
        // Methods
        //

        private void Start () {
            renderer = GetComponent<Renderer> ();
            ApplyAmbientColoring ();
        }

        [ContextMenu ("Refresh")]
        public void ApplyAmbientColoring () {
            // With ambient colouring off the mesh keeps its material colours until SetColor or
            // ApplyColor runs.
            if (!ambientColoring) {
                return;
            }

            Color ambient = DynamicGradient.AmbientColor (height);

            float lightness = Fennevo.Coloring.Luminance (ambient);
            Color color = Fennevo.Coloring.CalculateColor (
                ambient,
                complementary,
                hueChange,
                saturationChange,
                lightness >= minLightness && lightness <= maxLightness ? brightnessChange : 0f
            );

            Color.RGBToHSV (color, out float hue, out float saturation, out float value);
            SetColor (Color.HSVToRGB (hue, saturation, value));
        }

        public Color GetColor () {
            // renderer.material gives this object its own material copy, so reads and writes do
            // not touch other meshes.
            return renderer.material.GetColor (ID_COLOR_F);
        }

        public Color GetSideColor () {
            return renderer.material.GetColor (ID_COLOR_L);
        }

        public void SetColor (Color color) {
            // Before Start (the editor's Refresh, or a copy not yet started) the renderer is not
            // fetched yet.
            if (renderer == null) {
                renderer = GetComponent<Renderer> ();
            }

            // The threshold is fixed at 0.3, independent of the ambient bounds above.
            BrightnessChange change = Fennevo.Coloring.Luminance (color) > .3f ? lightBrightnessChange : darkBrightnessChange;

            renderer.material.SetColor (ID_COLOR_F, color);
            renderer.material.SetColor (ID_COLOR_B, color);

            // Left and right share one shade.
            Color side = Fennevo.Coloring.CalculateColor (color, false, 0f, 0f, change.sides);
            renderer.material.SetColor (ID_COLOR_L, side);
            renderer.material.SetColor (ID_COLOR_R, side);

            // The shade is reused when shifts match; with the light defaults (-0.1, -0.1, -0.2)
            // top reuses the side, and bottom is computed on its own.
            Color top = change.top == change.sides ? side : Fennevo.Coloring.CalculateColor (color, false, 0f, 0f, change.top);
            renderer.material.SetColor (ID_COLOR_T, top);

            // With the dark defaults (1, 1, 1) all three groups share one computed colour.
            Color bottom = change.bottom == change.top ? top :
                change.bottom == change.sides ? side :
                Fennevo.Coloring.CalculateColor (color, false, 0f, 0f, change.bottom);
            renderer.material.SetColor (ID_COLOR_D, bottom);
        }

        /// <summary>
        /// The parameters override the component's ambient settings for this call only.
        /// </summary>
        public void ApplyColor(Color baseColor, bool complementary, float hueChange, float saturationChange, float brightnessChange) {
            Color color = Fennevo.Coloring.CalculateColor(baseColor, complementary, hueChange, saturationChange, brightnessChange);
            SetColor(color);
        }
    }
}
