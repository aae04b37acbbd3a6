using System;
using System.Collections;
using Fennevo.Analysis;
using Fennevo.Responsive;
using Sirenix.OdinInspector;
using UnityEngine;

namespace DropnUp
{
	/// <summary>
	/// Answers what the main camera shows: the world corners at a depth, viewport points, the
	/// screen ratio and the canvas units per world unit. Captures square screenshots.
	/// </summary>
	public class ViewportManager : MonoBehaviour
	{
		public static ViewportManager Instance;

		[FoldoutGroup("References"), Required]
		public FPSCounter fpsCounter;

		/// <summary>
		/// Canvas units per world unit, so that a world height times this gives the canvas height.
		/// </summary>
		[HideInInspector]
		public float canvasScalingFactor = 1f;

		public bool IsPortrait => CameraManager.Instance.IsPortrait;

		/// <summary>
		/// The height of the world that the main camera shows.
		/// </summary>
		public float WorldHeight => TopRight(0f).y - BottomLeft(0f).y;

		/// <summary>
		/// The share of the screen height that a square as wide as the screen takes, e.g. 0.5625
		/// on a 1080x1920 screen; 1 when the screen is wider than high.
		/// </summary>
		public float Ratio => Mathf.Min(1f, 1f * Screen.width / Screen.height);

		public float ResponsiveRatio => ResponsiveManager.Instance.ResponsiveRatio;

		private void Awake()
		{
			Instance = this;
		}

		private void Start()
		{
			// Canvas height in canvas units over the world height that the camera shows.
			canvasScalingFactor = Screen.height / CameraManager.Instance.referenceCanvas.scaleFactor / WorldHeight;
		}

		/// <summary>
		/// The camera depth of the world z, as screen and viewport points take it.
		/// </summary>
		public float ViewportZ(float z)
		{
			return System.MainCamera.WorldToScreenPoint(new Vector3(0, 0, z)).z;
		}

		/// <summary>
		/// The world point at the viewport point x, y (0 to 1) and the world z.
		/// </summary>
		public Vector3 ViewportPoint(float x, float y, float z)
		{
			return System.MainCamera.ViewportToWorldPoint(new Vector3(x, y, ViewportZ(z)));
		}

		public Vector3 BottomLeft(float z) => ViewportPoint(0f, 0f, z);

		public Vector3 TopRight(float z) => ViewportPoint(1f, 1f, z);

		/// <summary>
		/// Reads the square at the top of the screen, as wide as the screen, once the frame is
		/// drawn, and hands it on.
		/// </summary>
		public void CaptureSquareScreenshot(Action<Texture2D> onCaptured)
		{
			StartCoroutine(_CaptureSquareScreenshot(onCaptured));
		}

		private IEnumerator _CaptureSquareScreenshot(Action<Texture2D> onCaptured)
		{
			yield return new WaitForEndOfFrame();

			int size = Mathf.Min(Screen.width, Screen.height);
			var texture = new Texture2D(size, size);
			texture.ReadPixels(new Rect(0, Screen.height - size, size, size), 0, 0);
			texture.Apply();

			onCaptured?.Invoke(texture);
		}
	}
}
