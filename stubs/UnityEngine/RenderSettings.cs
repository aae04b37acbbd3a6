// Stand-in for UnityEngine.RenderSettings, QualitySettings, SystemInfo, ReflectionProbe and UnityEngine.Rendering: settings are kept; the device is a fixed mid-range phone.
using UnityEngine.Rendering;

namespace UnityEngine
{
	public sealed class RenderSettings : Object
	{
		public static Material skybox { get; set; }
		public static Color ambientSkyColor { get; set; } = new Color(0.212f, 0.227f, 0.259f, 1f);
		public static Color ambientEquatorColor { get; set; } = new Color(0.114f, 0.125f, 0.133f, 1f);
		public static Color ambientGroundColor { get; set; } = new Color(0.047f, 0.043f, 0.035f, 1f);
	}

	public enum ShadowQuality
	{
		Disable,
		HardOnly,
		All
	}

	public sealed class QualitySettings : Object
	{
		public static ShadowQuality shadows { get; set; } = ShadowQuality.All;
	}

	public sealed class SystemInfo
	{
		public static GraphicsDeviceType graphicsDeviceType => GraphicsDeviceType.OpenGLES3;
	}

	public sealed class ReflectionProbe : Behaviour
	{
	}
}

namespace UnityEngine.Rendering
{
	public enum GraphicsDeviceType
	{
		Direct3D11 = 2,
		Null = 4,
		OpenGLES2 = 8,
		OpenGLES3 = 11,
		Metal = 16,
		OpenGLCore = 17,
		Direct3D12 = 18,
		Vulkan = 21
	}
}
