/*
 * Static colour tools for Text, Image, RawImage and Renderer objects. GetColor and SetColor look
 * up the first supported component and read or write its colour. SetRGB, SetTransparency and
 * Invert read the current colour, change part of it and write it back. CalculateColor and
 * GetComplementaryHue work in HSV to build shifted or complementary colours. Both lookups return
 * early on a null object and throw UnityException when no supported component is found.
 */
using System.ComponentModel.Design;
using MEC;
using UnityEngine;
using UnityEngine.UI;

namespace Fennevo
{
    public class Coloring
    {
        #region Basic control
        /// <summary>
        /// Components are checked in a fixed order and the first match wins, so an object with both
        /// Text and Image reports its Text colour. A null object gives white.
        /// </summary>
        public static UnityEngine.Color GetColor(GameObject target)
        {
            if (target == null)
            {
                return Color.white;
            }
            Text text = target.GetComponent<Text>();
            if (text != null)
            {
                return text.color;
            }
            Image image = target.GetComponent<Image>();
            if (image != null)
            {
                return image.color;
            }
            RawImage rawImage = target.GetComponent<RawImage>();
            if (rawImage != null)
            {
                return rawImage.color;
            }
            Renderer renderer = target.GetComponent<Renderer>();
            if (renderer != null)
            {
                return renderer.material.color;
            }
            throw new UnityException("Unsupported object for coloring: " + target.name);
        }

        /// <summary>
        /// Returns the colour it was given, so calls can be chained. A null target returns that
        /// colour without applying it anywhere.
        /// </summary>
        public static UnityEngine.Color SetColor(GameObject target, UnityEngine.Color color)
        {
            if (target == null)
            {
                return color;
            }
            Text text = target.GetComponent<Text>();
            if (text != null)
            {
                text.color = color;
                return color;
            }
            Image image = target.GetComponent<Image>();
            if (image != null)
            {
                image.color = color;
                return color;
            }
            RawImage rawImage = target.GetComponent<RawImage>();
            if (rawImage != null)
            {
                rawImage.color = color;
                return color;
            }
            Renderer renderer = target.GetComponent<Renderer>();
            if (renderer != null)
            {
                renderer.material.color = color;
                return color;
            }
            SpriteRenderer spriteRenderer = target.GetComponent<SpriteRenderer>();
            if (spriteRenderer != null)
            {
                spriteRenderer.color = color;
                return color;
            }
            throw new UnityException("Unsupported object type for coloring: " + target.name);
        }

        public static UnityEngine.Color SetColor(GameObject target, float hue, float saturation, float brightness)
        {
            // HSVToRGB expects all three values in the 0–1 range.
            UnityEngine.Color color = UnityEngine.Color.HSVToRGB(hue, saturation, brightness);
            return SetColor(target, color);
        }

        /// <summary>
        /// Combines CalculateColor with SetColor, so a null target still returns the calculated
        /// colour.
        /// </summary>
        public static UnityEngine.Color ApplyColor(GameObject target, UnityEngine.Color baseColor, bool complementary, float hueChange, float saturationChange, float brightnessChange)
        {
            UnityEngine.Color color = CalculateColor(baseColor, complementary, hueChange, saturationChange, brightnessChange);
            return SetColor(target, color);
        }

        public static UnityEngine.Color CalculateColor(UnityEngine.Color baseColor, bool complementary, float hueChange, float saturationChange, float brightnessChange)
        {
            UnityEngine.Color.RGBToHSV(baseColor, out float hue, out float saturation, out float brightness);
            // When complementary is set, the hue from GetComplementaryHue replaces the base
            // colour's own hue.
            float newHue = complementary ? GetComplementaryHue(baseColor) : hue;
            // A zero hueChange leaves the hue as it is; otherwise the change is added and the sum
            // wrapped into 0–1 by Mathf.Repeat.
            if (hueChange != 0)
            {
                newHue = Mathf.Repeat(newHue + hueChange, 1f);
            }
            // A positive change moves the value toward 1 by that fraction of the remaining gap and
            // a negative one toward 0 by that fraction of the value: saturation 0.4 with a change
            // of 0.5 gives 0.4 + 0.6 × 0.5 = 0.7, and with a change of −0.5 gives 0.2.
            saturation += (saturationChange < 0 ? saturation : 1f - saturation) * saturationChange;
            brightness += (brightnessChange < 0 ? brightness : 1f - brightness) * brightnessChange;
            // A change of exactly 1 sets the value to 1 and a change of exactly −1 sets it to 0,
            // overriding the scaled result above.
            saturation = saturationChange == 1f ? 1f : saturationChange == -1f ? 0f : saturation;
            brightness = brightnessChange == 1f ? 1f : brightnessChange == -1f ? 0f : brightness;
            return UnityEngine.Color.HSVToRGB(newHue, saturation, brightness);
        }

        public static float GetComplementaryHue(UnityEngine.Color color)
        {
            UnityEngine.Color.RGBToHSV(color, out float hue, out float saturation, out float brightness);
            // The hue is turned into degrees and offset by an amount that depends on its band:
            // under 60° add 90, under 180° add 280, under 240° add 220, under 280° add 280,
            // otherwise add 220. Pure red (0°) becomes 90° and returns 0.25; cyan (180°) becomes
            // 400°, wraps to 40° and returns about 0.111.
            hue = hue < 0.16666667f ? hue * 360 + 90 :
                hue < 0.5f ? hue * 360 + 280 :
                hue < 0.66666667f ? hue * 360 + 220 :
                hue < 0.7777778f ? hue * 360 + 280 :
                hue * 360 + 220;
            return NormalizeHue(hue);
        }

        /// <summary>
        /// Alpha is kept from the current colour and only r, g and b are replaced.
        /// </summary>
        public static UnityEngine.Color SetRGB(GameObject target, float r, float g, float b)
        {
            UnityEngine.Color color = GetColor(target);
            color.r = r;
            color.g = g;
            color.b = b;
            return SetColor(target, color);
        }

        /// <summary>
        /// Only alpha changes; r, g and b are kept.
        /// </summary>
        public static UnityEngine.Color SetTransparency(GameObject target, float amount)
        {
            UnityEngine.Color color = GetColor(target);
            color.a = amount;
            return SetColor(target, color);
        }

        public static UnityEngine.Color Invert(GameObject target)
        {
            UnityEngine.Color color = GetColor(target);
            // Subtracting from white flips every channel, including alpha, so alpha is copied
            // back. (0.2, 0.5, 1, 0.8) becomes (0.8, 0.5, 0, 0.8).
            UnityEngine.Color invert = Color.white - color;
            invert.a = color.a;
            return SetColor(target, invert);
        }

        /// <summary>
        /// Turns degrees in any range into the 0–1 range: 400 becomes 40° and returns about 0.111,
        /// and −30 becomes 330° and returns about 0.917.
        /// </summary>
        public static float NormalizeHue(float hue)
        {
            hue = Mathf.Repeat(hue, 360f);
            return hue / 360f;
        }

        public static float Luminance(UnityEngine.Color color)
        {
            // A weighted mean with red counted twice, green three times and blue once, out of 6;
            // pure red gives about 0.333 and pure green 0.5.
            return (color.r + color.r + color.b + color.g + color.g + color.g) / 6;
        }

        /// <summary>
        /// Hue, Saturation and Value each return one component of RGBToHSV, all in the 0–1 range.
        /// </summary>
        public static float Hue(UnityEngine.Color color)
        {
            UnityEngine.Color.RGBToHSV(color, out float hue, out float saturation, out float brightness);
            return hue;
        }

        public static float Saturation(UnityEngine.Color color)
        {
            UnityEngine.Color.RGBToHSV(color, out float hue, out float saturation, out float brightness);
            return saturation;
        }

        public static float Value(UnityEngine.Color color)
        {
            UnityEngine.Color.RGBToHSV(color, out float hue, out float saturation, out float brightness);
            return brightness;
        }

        #endregion
    }

    /// <summary>
    /// The extension forms of Coloring, e.g. color.Hue().
    /// </summary>
    public static class ColoringExtensions
    {
        public static float Hue(this UnityEngine.Color color) => Coloring.Hue(color);

        public static float Saturation(this UnityEngine.Color color) => Coloring.Saturation(color);

        public static float Value(this UnityEngine.Color color) => Coloring.Value(color);
    }
}
