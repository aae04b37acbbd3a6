/*
 * Turns a one-finger pan into a camera orbit around a fixed centre, and the orbit keeps going and
 * slows down after the finger lifts. While dragging, the gesture handler rotates directly. On
 * release it stores a scaled velocity, which FixedUpdate feeds into the same UpdateOrbit each step
 * and decays by OrbitInertia. Vertical tilt also zooms the orthographic camera in, and the
 * original size is put back when the component is disabled. Chosen objects are hidden or faded for
 * as long as a drag lasts.
 */
using DigitalRubyShared;
using Fennevo;
using UnityEngine;
using Sirenix.OdinInspector;

namespace DropnUp
{
	public class TouchOrbit : MonoBehaviour
	{
		[Tooltip("The transform to orbit around.")]
		public Transform OrbitTarget;

		[Tooltip("The object to orbit around OrbitTarget.")]
		public Transform Orbiter;

		[Tooltip("The speed (degrees per second) at which to orbit using x delta pan gesture values. Negative or positive values will cause orbit in the opposite direction.")]
		[Range(-100.0f, 100.0f)]
		public float OrbitXSpeed = -30.0f;

		[Tooltip("The speed (degrees per second) at which to orbit using y delta pan gesture values. Negative or positive values will cause orbit in the opposite direction.")]
		[Range(-100.0f, 100.0f)]
		public float OrbitYSpeed = -30.0f;

		[Tooltip("The maximum degrees to orbit on the x axis from the starting x rotation. 0 for no limit. Set OrbitXSpeed to 0 to disable x orbit.")]
		[Range(0.0f, 90.0f)]
		public float OrbitXMaxDegrees = 0.0f;

		[Tooltip("The maximum degrees to orbit on the y axis from the starting y rotation. 0 for no limit. Set OrbitYSpeed to 0 to disable y orbit.")]
		[Range(0.0f, 360.0f)]
		public float OrbitYMaxDegrees = 0.0f;

		[Tooltip("How much the velocity of the orbit will cause additional orbit after the gesture stops. 1 for no inertia (orbits forever) or 0 for immediate stop.")]
		[Range(0.0f, 1.0f)]
		public float OrbitInertia = 0.925f;

		public enum ShowHideMode
		{
			EnableDisable, FadeInOut
		};

		[Tooltip("Defines the show/hide mode for the `objectsToHideWhileTouching`. If true, will enable/disable them, otherwise will fade in/out")]
		[EnumToggleButtons]
		public ShowHideMode showHideObjectsMode;

		public GameObject[] objectsToHideWhileTouching = new GameObject[0];

		#region Camera

		[FoldoutGroup("Camera")][LabelText("Zoom Per Degree")]
		[Tooltip("Indicates how a degree of vertical rotation affects the camera's orthographic size")]
		public float cameraZoomPerDegree = 0.033f;

		#endregion

		protected bool touchEnabled;

		private float originalCameraSize;
		protected float lastGestureTime;

		private PanGestureRecognizer panGesture;
		private float xDegrees;
		private float yDegrees;

		/// <summary>
		/// Velocity carried over after release: x drives rotation about world up, and y tilts about
		/// the orbiter's right axis.
		/// </summary>
		private Vector2 panVelocity;

		/// <summary>
		/// Captured once from OrbitTarget at Start, so later moves of the target don't shift the
		/// orbit.
		/// </summary>
		public Vector3 orbitCenter;
		private Vector3 lastOrbitPosition;

		protected void Start()
		{
			touchEnabled = true;
			panGesture = new PanGestureRecognizer();
			panGesture.MaximumNumberOfTouchesToTrack = 1;
			panGesture.StateUpdated += PanGesture_Updated;
			FingersScript.Instance.AddGesture(panGesture);
			orbitCenter = OrbitTarget.position;
			originalCameraSize = System.MainCamera.orthographicSize;
		}

		protected void FixedUpdate()
		{
			UpdateOrbit(panVelocity.x, panVelocity.y);
			// Geometric decay: at 0.925 the speed falls to about a tenth after 30 steps, and at 1
			// it never falls.
			panVelocity *= OrbitInertia;
		}

		protected void OnDisable()
		{
			System.MainCamera.orthographicSize = originalCameraSize;
		}

		protected void UpdateOrbit(float xVelocity, float yVelocity)
		{
			if (!enabled || !touchEnabled)
			{
				return;
			}

			// Vertical motion tilts the camera, and the clamp trims the last step so the running
			// total lands exactly on the limit; for example, with a max of 30 at 25 degrees, a
			// step of 10 becomes 5.
			if (OrbitXSpeed != 0.0f)
			{
				float rotX = yVelocity * OrbitXSpeed * Time.deltaTime;
				if (OrbitXMaxDegrees > 0.0f)
				{
					float totalX = xDegrees + rotX;
					if (totalX > OrbitXMaxDegrees)
					{
						rotX = OrbitXMaxDegrees - xDegrees;
					}
					else if (totalX < -OrbitXMaxDegrees)
					{
						rotX = -OrbitXMaxDegrees - xDegrees;
					}
				}
				xDegrees += rotX;
				// Zoom depends on total tilt in either direction: 30 degrees at 0.033 shrinks the
				// size by 0.99.
				System.MainCamera.orthographicSize = originalCameraSize - cameraZoomPerDegree * Mathf.Abs(xDegrees);
				Orbiter.RotateAround(orbitCenter, Orbiter.right, rotX);
			}
			if (OrbitYSpeed != 0.0f)
			{
				float rotY = xVelocity * OrbitYSpeed * Time.deltaTime;
				if (OrbitYMaxDegrees > 0.0f)
				{
					float totalY = yDegrees + rotY;
					if (totalY > OrbitYMaxDegrees)
					{
						rotY = OrbitYMaxDegrees - yDegrees;
					}
					else if (totalY < -OrbitYMaxDegrees)
					{
						rotY = -OrbitYMaxDegrees - yDegrees;
					}
				}
				yDegrees += rotY;
				Orbiter.RotateAround(orbitCenter, Vector3.up, rotY);
			}
		}

		private void PanGesture_Updated(GestureRecognizer gesture)
		{
			if (!enabled)
			{
				return;
			}

			lastGestureTime = Time.time;
			// While dragging, raw per-update deltas rotate the orbiter directly, and no velocity
			// is stored until release.
			if (gesture.State == GestureRecognizerState.Executing)
			{
				UpdateOrbit(gesture.DeltaX, gesture.DeltaY);
			}
			else if (gesture.State == GestureRecognizerState.Ended)
			{
				if (OrbitInertia > 0.0f)
				{
					// Gesture velocity is scaled by 0.01 before FixedUpdate passes it to
					// UpdateOrbit each physics step.
					panVelocity = new Vector2(gesture.VelocityX * 0.01f, gesture.VelocityY * 0.01f);
					if (OrbitXSpeed == 0.0f)
					{
						panVelocity.y = 0.0f;
					}
					if (OrbitYSpeed == 0.0f)
					{
						panVelocity.x = 0.0f;
					}
				}
				SetHiddenObjectsVisibility(true);
			}
			else if (gesture.State == GestureRecognizerState.Began)
			{
				// Clearing the carried velocity on touch-down stops leftover inertia from fighting
				// the new drag.
				panVelocity = Vector2.zero;
				SetHiddenObjectsVisibility(false);
			}
		}
		private void SetHiddenObjectsVisibility(bool visible)
		{
			foreach (GameObject go in objectsToHideWhileTouching)
			{
				if (go != null)
				{
					if (showHideObjectsMode == ShowHideMode.EnableDisable)
					{
						go.gameObject.SetActive(visible);
					}
					else
					{
						// In fade mode, objects with a MeshRenderer fade through it and others
						// fade as whole GameObjects, while null entries are skipped.
						var renderer = go.GetComponent<MeshRenderer>();
						if (visible)
						{
							if(renderer)
								InAnimator.Instance.FadeIn(renderer);
							else
								InAnimator.Instance.FadeIn(go);
						}
						else
						{
							if (renderer)
								InAnimator.Instance.FadeOut(renderer);
							else
								InAnimator.Instance.FadeOut(go);
						}
					}
				}
			}
		}
	}
}
