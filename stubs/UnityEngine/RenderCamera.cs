// Stand-in for UnityEngine.Camera: keeps its settings and does the real projection maths of perspective and orthographic cameras.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Camera : Behaviour
	{
		private static readonly List<Camera> s_Cameras = new List<Camera>();

		public bool orthographic { get; set; }
		public float orthographicSize { get; set; } = 5f;
		public float fieldOfView { get; set; } = 60f;
		public float nearClipPlane { get; set; } = 0.3f;
		public int cullingMask { get; set; } = -1;
		// The camera draws to the whole screen.
		public int pixelWidth => Screen.width;
		public int pixelHeight => Screen.height;
		public float aspect => Screen.height > 0 ? (float)Screen.width / Screen.height : 1f;

		/// <summary>The first enabled camera tagged "MainCamera", as Unity finds it.</summary>
		public static Camera main
		{
			get
			{
				foreach (var camera in s_Cameras)
				{
					if (camera.IsActive && camera.gameObject.CompareTag("MainCamera"))
					{
						return camera;
					}
				}
				return null;
			}
		}

		public static int allCamerasCount
		{
			get
			{
				int count = 0;
				foreach (var camera in s_Cameras)
				{
					if (camera.IsActive)
					{
						count++;
					}
				}
				return count;
			}
		}

		public static int GetAllCameras(Camera[] cameras)
		{
			int count = 0;
			foreach (var camera in s_Cameras)
			{
				if (count >= cameras.Length)
				{
					break;
				}
				if (camera.IsActive)
				{
					cameras[count++] = camera;
				}
			}
			return count;
		}

		private bool IsActive => this && enabled && gameObject.activeInHierarchy;

		internal override void Internal_OnAdded()
		{
			s_Cameras.Add(this);
		}

		internal override void Internal_OnDestroyed()
		{
			s_Cameras.Remove(this);
		}

		internal override void Internal_OnCloned(Component original)
		{
			RenderCommon.CopyEngineFields(original, this);
		}

		#region Projection

		// Half the height of the view at the given distance in front of the camera.
		private float HalfHeightAt(float depth) => orthographic ? orthographicSize : Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad) * depth;

		private Vector3 ToCamera(Vector3 world) => Quaternion.Inverse(transform.rotation) * (world - transform.position);

		private Vector3 FromCamera(Vector3 local) => transform.position + transform.rotation * local;

		public Vector3 WorldToViewportPoint(Vector3 position)
		{
			Vector3 local = ToCamera(position);
			float halfHeight = HalfHeightAt(local.z);
			float halfWidth = halfHeight * aspect;
			return new Vector3(0.5f + local.x / halfWidth * 0.5f, 0.5f + local.y / halfHeight * 0.5f, local.z);
		}

		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 viewport = WorldToViewportPoint(position);
			return new Vector3(viewport.x * Screen.width, viewport.y * Screen.height, viewport.z);
		}

		public Vector3 ViewportToWorldPoint(Vector3 position)
		{
			float halfHeight = HalfHeightAt(position.z);
			float halfWidth = halfHeight * aspect;
			return FromCamera(new Vector3((position.x - 0.5f) * 2f * halfWidth, (position.y - 0.5f) * 2f * halfHeight, position.z));
		}

		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			return ViewportToWorldPoint(new Vector3(position.x / Screen.width, position.y / Screen.height, position.z));
		}

		public Ray ScreenPointToRay(Vector3 position)
		{
			Vector3 origin = ScreenToWorldPoint(new Vector3(position.x, position.y, nearClipPlane));
			Vector3 direction = orthographic ? transform.rotation * Vector3.forward : origin - transform.position;
			return new Ray(origin, direction.normalized);
		}

		#endregion
	}
}
