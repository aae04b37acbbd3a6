/*
 * Paints a fixed two-colour gradient onto this object's renderer material. When
 * environmentLighting is set, it also uses the same colours for the scene's sky and ground
 * ambient, with a white equator. One static instance is kept. Change shifts both colours in HSV
 * and reapplies them, and AmbientColor gives their midpoint.
 */
using MEC;
using UnityEngine;
using static Fennevo.Maths;

namespace DropnUp
{
    public class Gradient : MonoBehaviour
    {
        // This class implements the static gradient which is the game's default gradient.

        public static Gradient                instance;

        public Color                        topColor;
        public Color                        bottomColor;

        public bool                            environmentLighting     = true;

        private Renderer                    _renderer;

        /// <summary>
        /// Property IDs are looked up once and shared by every Apply.
        /// </summary>
        private static readonly int ID_TOP_COLOR = Shader.PropertyToID("_TopColor");
        private static readonly int ID_BOTTOM_COLOR = Shader.PropertyToID("_BottomColor");

        public static Color         AmbientColor
        {
            get
            {
                Gradient g = instance;
                // Channel-by-channel midpoint, alpha included: a top of (1, 0, 0) and a bottom of
                // (0, 0, 1) give (0.5, 0, 0.5).
                return new Color(Mathf.Lerp(g.bottomColor.r, g.topColor.r, 0.5f), Mathf.Lerp(g.bottomColor.g, g.topColor.g, 0.5f), Mathf.Lerp(g.bottomColor.b, g.topColor.b, 0.5f), Mathf.Lerp(g.bottomColor.a, g.topColor.a, 0.5f));
            }
        }

        private void Awake ()
        {
            // singleton
            if (!instance)                    
                instance = this;
            else if (instance != this)
                Destroy(gameObject);

            // Apply needs the renderer, so it is fetched before the first Apply.
            _renderer = GetComponent<Renderer>();

            Apply();
        }

        public void Apply ()
        {
            // Reading Renderer.material gives this renderer its own material instance, so the
            // colours do not change the shared asset.
            Material                _material        = _renderer.material;
                                    _material.SetColor(ID_TOP_COLOR, topColor);
                                    _material.SetColor(ID_BOTTOM_COLOR, bottomColor);

            if (environmentLighting)
            {
                RenderSettings.ambientSkyColor      = topColor;
                RenderSettings.ambientEquatorColor  = Color.white;
                RenderSettings.ambientGroundColor   = bottomColor;
            }
        }
        public static void Change (float hueChange, float saturationChange, float brightnessChange)
        {
            // Both colours get the same shifts on the 0 to 1 HSV scale through Loop; Apply then
            // pushes them to the material and, if enabled, to the ambient light.
            Color.RGBToHSV(instance.topColor, out float h, out float s, out float b);
            instance.topColor   = Color.HSVToRGB(
                                Loop(h, hueChange, 0f, 1f),
                                Loop(s, saturationChange, 0f, 1f),
                                Loop(b, brightnessChange, 0f, 1f)
                            );

            Color.RGBToHSV(instance.bottomColor, out h, out s, out b);
            instance.bottomColor   = Color.HSVToRGB(
                                Loop(h, hueChange, 0f, 1f),
                                Loop(s, saturationChange, 0f, 1f),
                                Loop(b, brightnessChange, 0f, 1f)
                            );

            instance.Apply();
        }
    }
}
