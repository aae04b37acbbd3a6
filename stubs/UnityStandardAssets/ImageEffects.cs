// Stand-in for UnityStandardAssets.ImageEffects (blur, bloom, vignette with chromatic aberration): plain components that keep their settings; nothing is drawn.
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
	public class BlurOptimized : MonoBehaviour
	{
		public float blurSize = 3.0f;
	}

	public class BloomOptimized : MonoBehaviour
	{
		public float threshold = 0.25f;
		public float intensity = 0.75f;
		public float blurSize = 1.0f;
		public int blurIterations = 1;
	}

	public class VignetteAndChromaticAberration : MonoBehaviour
	{
		public float chromaticAberration = 0.2f;
	}
}
