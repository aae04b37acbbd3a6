// Stand-in for UnityEngine.Mathf, Random (seedable), Rect, Bounds and Ray: float maths as Unity does it.
using System;
using System.Globalization;

namespace UnityEngine
{
	public static class Mathf
	{
		private const float PI = (float)Math.PI;
		public const float Deg2Rad = PI / 180f;
		public const float Rad2Deg = 180f / PI;

		public static float Abs(float f) => Math.Abs(f);
		public static int Abs(int value) => Math.Abs(value);

		public static float Min(float a, float b) => a < b ? a : b;
		public static int Min(int a, int b) => a < b ? a : b;
		public static float Max(float a, float b) => a > b ? a : b;
		public static int Max(int a, int b) => a > b ? a : b;

		public static float Clamp(float value, float min, float max) => value < min ? min : value > max ? max : value;
		public static int Clamp(int value, int min, int max) => value < min ? min : value > max ? max : value;
		public static float Clamp01(float value) => value < 0f ? 0f : value > 1f ? 1f : value;

		/// <summary>From a (t = 0) to b (t = 1), t clamped to 0..1.</summary>
		public static float Lerp(float a, float b, float t) => a + (b - a) * Clamp01(t);

		/// <summary>t wrapped into 0..length: Repeat(370, 360) is 10 and Repeat(-30, 360) is 330.</summary>
		public static float Repeat(float t, float length) => Clamp(t - (float)Math.Floor(t / length) * length, 0f, length);

		// Halves round to the even number, as Unity's (Math.Round) do.
		public static float Round(float f) => (float)Math.Round(f);
		public static int RoundToInt(float f) => (int)Math.Round(f);
		public static float Floor(float f) => (float)Math.Floor(f);
		public static int FloorToInt(float f) => (int)Math.Floor(f);
		public static int CeilToInt(float f) => (int)Math.Ceiling(f);

		public static float Sqrt(float f) => (float)Math.Sqrt(f);
		public static float Pow(float f, float p) => (float)Math.Pow(f, p);
		public static float Log(float f, float p) => (float)Math.Log(f, p);
		public static float Log10(float f) => (float)Math.Log10(f);
		public static float Tan(float f) => (float)Math.Tan(f);
		public static float Atan2(float y, float x) => (float)Math.Atan2(y, x);
	}

	/// <summary>Unity's random numbers, from one System.Random that the host seeds with InitState.</summary>
	public static class Random
	{
		// Seeded the same way each run until the host calls InitState.
		private static System.Random s_Random = new System.Random(0);

		public static void InitState(int seed)
		{
			s_Random = new System.Random(seed);
		}

		/// <summary>A float from min to max, both included.</summary>
		public static float Range(float min, float max)
		{
			// 2^24 + 1 steps so that both ends can come out.
			float t = s_Random.Next(16777217) / 16777216f;
			return min + (max - min) * t;
		}

		/// <summary>An int from min (included) to max (left out); min when they are equal; from max + 1 to min when max is smaller.</summary>
		public static int Range(int min, int max)
		{
			if (min < max)
			{
				return s_Random.Next(min, max);
			}
			if (min == max)
			{
				return min;
			}
			return max + 1 + s_Random.Next(min - max);
		}
	}

	[Serializable]
	public struct Rect
	{
		public float x;
		public float y;
		public float width;
		public float height;

		public Rect(float x, float y, float width, float height)
		{
			this.x = x;
			this.y = y;
			this.width = width;
			this.height = height;
		}

		public float xMin => x;
		public float yMin => y;
		public float xMax => x + width;
		public float yMax => y + height;

		public override string ToString() => string.Format(CultureInfo.InvariantCulture, "(x:{0:F2}, y:{1:F2}, width:{2:F2}, height:{3:F2})", x, y, width, height);
	}

	/// <summary>An axis-aligned box.</summary>
	[Serializable]
	public struct Bounds
	{
		private Vector3 m_Center;
		private Vector3 m_Extents;

		public Bounds(Vector3 center, Vector3 size)
		{
			m_Center = center;
			m_Extents = size * 0.5f;
		}

		public Vector3 center
		{
			get => m_Center;
			set => m_Center = value;
		}

		public Vector3 size
		{
			get => m_Extents * 2f;
			set => m_Extents = value * 0.5f;
		}

		/// <summary>Half the size.</summary>
		public Vector3 extents
		{
			get => m_Extents;
			set => m_Extents = value;
		}

		public Vector3 min => m_Center - m_Extents;
		public Vector3 max => m_Center + m_Extents;

		public bool IntersectRay(Ray ray) => IntersectRay(ray, out _);

		/// <summary>
		/// Whether the ray meets the box; distance is along the ray to where it enters the box
		/// (negative when the ray starts inside it, 0 when it misses).
		/// </summary>
		public bool IntersectRay(Ray ray, out float distance)
		{
			Vector3 origin = ray.origin;
			Vector3 direction = ray.direction;
			Vector3 lo = min;
			Vector3 hi = max;
			float near = float.NegativeInfinity;
			float far = float.PositiveInfinity;
			for (int axis = 0; axis < 3; axis++)
			{
				float o = axis == 0 ? origin.x : axis == 1 ? origin.y : origin.z;
				float d = axis == 0 ? direction.x : axis == 1 ? direction.y : direction.z;
				float l = axis == 0 ? lo.x : axis == 1 ? lo.y : lo.z;
				float h = axis == 0 ? hi.x : axis == 1 ? hi.y : hi.z;
				if (Math.Abs(d) < 1e-12f)
				{
					// Parallel to this pair of faces: it must already lie between them.
					if (o < l || o > h)
					{
						distance = 0f;
						return false;
					}
					continue;
				}
				float t1 = (l - o) / d;
				float t2 = (h - o) / d;
				if (t1 > t2)
				{
					(t1, t2) = (t2, t1);
				}
				near = Math.Max(near, t1);
				far = Math.Min(far, t2);
			}
			if (far < near || far < 0f)
			{
				distance = 0f;
				return false;
			}
			distance = near;
			return true;
		}

		public override string ToString() => string.Format(CultureInfo.InvariantCulture, "Center: {0}, Extents: {1}", m_Center, m_Extents);
	}

	/// <summary>A half-line from origin along a direction of length 1.</summary>
	public struct Ray
	{
		private Vector3 m_Origin;
		private Vector3 m_Direction;

		public Ray(Vector3 origin, Vector3 direction)
		{
			m_Origin = origin;
			m_Direction = direction.normalized;
		}

		public Vector3 origin
		{
			get => m_Origin;
			set => m_Origin = value;
		}

		public Vector3 direction
		{
			get => m_Direction;
			set => m_Direction = value.normalized;
		}

		public Vector3 GetPoint(float distance) => m_Origin + m_Direction * distance;

		public override string ToString() => string.Format(CultureInfo.InvariantCulture, "Origin: {0}, Dir: {1}", m_Origin, m_Direction);
	}
}
