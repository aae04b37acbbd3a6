/*
 * Recolors this object from the ambient gradient colour at a chosen height. OnEnable captures the
 * object's current colour as its base and applies the tint. It then re-applies the tint whenever
 * the gradient changes. The ambient colour gets hue, saturation and optional brightness changes
 * before it is mixed with the base colour by interpolation or addition. OnDisable stops listening
 * and restores the base colour.
 */
using UnityEngine;
using Fennevo;
using Sirenix.OdinInspector;

namespace DropnUp
{
	/// <summary>
	/// This script applies its color tint based on the ambient color matching its height.
	/// This is commonly used to set coherence between the sky and ground.
	/// </summary>
	public class AmbientTint : MonoBehaviour
	{
        public enum MixMode { Interpolate, Additive }

        [Tooltip("The height to retrieve the ambient color")]
        [Range(0, 1)]
		public float height = 0.5f;
		
		[Tooltip("The amount of ambient color to apply to the object, in percentage")]
		[Range(0, 1)]
		public float mix = 1f;
		[Tooltip("How the ambient color should mix with the base color")]
		[EnumToggleButtons]
		public MixMode mixMode;
		
		public bool complementary;

		[Tooltip("Whether the base object's color alpha should be kept. If so, the ambient color may not match.")]
		public bool keepAlpha;

		[Tooltip("The minimum amount of lightness in the ambient to apply brightness change")]
		[Range(0, 1)]
		public float minLightness = 0.3f;

		[Range(-1, 1)]
		public float hueChange;
		[Range(-1, 1)]
		public float saturationChange;
		[Range(-1, 1)]
		public float brightnessChange;

		Color baseColor;
		Color appliedColor;

		/// <summary>
		/// Gets a value indicating whether this instance is ready.
		/// </summary>
		/// <value><c>true</c> if this instance is ready; otherwise, <c>false</c>.</value>
		public bool IsReady { get; private set; }

		// Use this for initialization
		void OnEnable ()
		{
			Initialize();

			Apply();

            DynamicGradient.Instance.onChange += Apply;

        }

		void OnDisable()
		{
			DynamicGradient.Instance.onChange -= Apply;

			Reset();
		}

		[ContextMenu ("Apply")]
		[Button("Apply", ButtonSizes.Medium)]
		public void Apply ()
		{
			// Apply does nothing until Initialize has captured the base colour, for example when
			// the inspector button is pressed while the component is disabled.
			if (!IsReady)
				return;

			if (mix == 0)
			{
				Coloring.SetColor(gameObject, baseColor);
				return;
			}
			
			Color targetColor = DynamicGradient.AmbientColor(height);
			// The brightness change applies only to light enough ambients: with minLightness 0.3,
			// a luminance of 0.2 gets no brightness change.
			targetColor = Coloring.CalculateColor(targetColor, complementary, hueChange, saturationChange, Coloring.Luminance(targetColor) >= minLightness? brightnessChange: 0);
            
			float h, s, v;

            switch (mixMode)
            {
                case MixMode.Additive:
                    // Adds the base scaled by (1 - mix) on top of the full target. Mix 1 gives the
                    // target alone, and mix 0.5 adds half the base, so channels can exceed 1
                    // before conversion.
                    Color.RGBToHSV(targetColor + (baseColor * (1 - mix)), out h, out s, out v);
                    break;

                default:
                    Color.RGBToHSV(Color.Lerp(baseColor, targetColor, mix), out h, out s, out v);
                    break;
            }

            // Color.HSVToRGB returns full alpha, so the base alpha has to be copied back here when
            // it should be kept.
            if (keepAlpha)
			{
				Color mixed = Color.HSVToRGB(h, s, v);
				mixed.a = baseColor.a;
				
				Coloring.SetColor(gameObject, mixed);
			}
			else
			{
				Coloring.SetColor(gameObject, Color.HSVToRGB(h, s, v));
			}
		}

		void Initialize()
		{
			// The base colour is read again on each enable, after Reset has restored it.
			baseColor = Coloring.GetColor(gameObject);
			
			IsReady = true;
		}

		[ContextMenu ("Reset")]
		public void Reset()
		{
			// Clearing IsReady first stops gradient changes from tinting the object again after
			// the restore.
			IsReady = false;

			Coloring.SetColor(gameObject, baseColor);
		}
	}
}
