/*
 * Moves this object up or down by an offset tied to the banner ad, so it stays clear of the
 * banner. When the camera's responsive factor is below 1.22, OnEnable subscribes to the ad showing
 * and closed events and starts a slow-update loop. Banner events only set the bannerChanged flag,
 * and the loop applies TargetOffset on its next tick. ApplyOffset always moves by the difference
 * from appliedOffset, so repeated calls never add up. OnDisable moves the object back by applying
 * a zero offset.
 */
using UnityEngine;
using System.Collections.Generic;
using MEC;
using GoogleMobileAds.Api;
using System;
using Sirenix.OdinInspector;

namespace DropnUp
{
	public class AboveBannerAd : MonoBehaviour
	{

		[Sirenix.OdinInspector.ValidateInput ("__Validate_isUIElement", "$__error_isUIElement", InfoMessageType.Error)]
		public bool isUIElement;
		public bool useLocalPosition;

		[LabelText ("    Scaling")]
		[InlineButton("__Calculate_canvasScaling", "Auto")]
		[Tooltip("The scaling applied to the world units")]
		public float canvasScaling = 1f;

		[ToggleLeft]
		[LabelText ("Fixed Offset")]
		public bool useFixedOffset = true;

		[ShowIf("useFixedOffset", true)]
		[LabelText ("    Offset")]
		public float fixedOffset = 100f;

		[UnityEngine.Tooltip("The amount of offset to apply whether the banner is visible. For instance, if ratio is set to 0.5, only half of the banner height will be applied as offset.")]
		[HideIf("useFixedOffset", true)]
		[Range(-2f, 2f)]
		public float offsetRatio = 1f;

		[HideInInspector]
		public float appliedOffset;

		[UnityEngine.Tooltip("Set this to true whenever the animation transforms the position as well")]
		public bool disableAnimations = false;

		bool bannerChanged;

		public bool HasOffsetFromCamera
		{
			// Above this 1.22 threshold the component does nothing on enable or disable.
			get { return CameraManager.Instance.ResponsiveFactor >= 1.22f; }
		}

		public float TargetOffset
		{
			get
			{
				// Without a fixed offset, UI or local-position objects use the banner's pixel
				// height and others its world height at this z, scaled by offsetRatio and divided
				// by canvasScaling for non-UI objects. For example, 150 pixels at ratio 0.5 on a
				// UI element gives 75. With a fixed offset, the value applies only while the
				// banner has a positive pixel height.
				if (!useFixedOffset)
					return (isUIElement || useLocalPosition ? AdsManager.Instance.BannerPixelHeight : AdsManager.Instance.BannerWorldHeight(transform.position.z)) * offsetRatio / (isUIElement ? 1f : canvasScaling);
				else
					if (AdsManager.Instance.BannerPixelHeight > 0)
						return fixedOffset;
					else
						return 0;
			}
		}

		#region MonoBehavior functions

		void OnEnable()
		{
			// OnDisable repeats this check, so it skips the same work that is skipped here.
			if (HasOffsetFromCamera)
			{
				return;
			}

			// Setting the flag first makes the loop apply the current offset on its first tick,
			// even if no banner event arrives.
			bannerChanged = true;
			// The loop also ends once the component is disabled, because it checks enabled on
			// every tick.
			Timing.RunCoroutine(_SlowUpdate().CancelWith(gameObject), Segment.SlowUpdate);

			EventManager.Instance.OnAdShowing += OnAdChanged;
			EventManager.Instance.OnAdClosed += OnAdChanged;
		}

		void OnDisable()
		{
			if (HasOffsetFromCamera)
			{
				return;
			}

			// A zero offset undoes whatever shift was applied, returning the object to its
			// unshifted position.
			ApplyOffset(0);

			EventManager.Instance.OnAdShowing -= OnAdChanged;
			EventManager.Instance.OnAdClosed -= OnAdChanged;
		}

		#endregion

		#region Coroutines

		IEnumerator<float> _SlowUpdate()
		{
			while (enabled)
			{
				if (bannerChanged)
				{
					ApplyOffset(TargetOffset);

					bannerChanged = false;
				}

				yield return 0;
			}
		}

		#endregion

		#region Event Handlers

		void OnAdChanged(AdType adType)
		{
			if (adType.Equals(AdType.Banner))
			{
				OnBannerChanged();
			}
		}

		void OnBannerChanged()
		{
			bannerChanged = true;
		}

		#endregion

		public void ApplyOffset (float offset)
		{
			if (disableAnimations)
			{
				var animator = GetComponent<Animator>();

				if (animator != null)
				{
					// The animator runs only while no offset is applied, so its position keys
					// cannot fight the shift.
					animator.enabled = offset == 0;
				}
			}

			if (useLocalPosition)
			{
				Fennevo.ObjectManager.MoveY(gameObject, offset - appliedOffset);
			}
			else
			{
				Vector3 pos = transform.position;
				pos.y += offset - appliedOffset;
				transform.position = pos;
			}

			// Recording the applied value lets the next call move only by the difference.
			appliedOffset = offset;
		}

	}
}
