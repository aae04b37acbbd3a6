// Stand-in for UnityEngine.Canvas, CanvasGroup, RectTransform and the text enums: canvases keep their settings and scale, rect transforms do the anchor and size maths.
using UnityEngine.UI;

namespace UnityEngine
{
	public enum RenderMode
	{
		ScreenSpaceOverlay,
		ScreenSpaceCamera,
		WorldSpace
	}

	public enum TextAnchor
	{
		UpperLeft,
		UpperCenter,
		UpperRight,
		MiddleLeft,
		MiddleCenter,
		MiddleRight,
		LowerLeft,
		LowerCenter,
		LowerRight
	}

	public enum TextAlignment
	{
		Left,
		Center,
		Right
	}

	public sealed class Canvas : Behaviour
	{
		private float m_ScaleFactor = 1f;

		public RenderMode renderMode { get; set; }
		public Camera worldCamera { get; set; }

		internal bool isRootCanvas => ParentCanvas == null;

		private Canvas ParentCanvas => transform.parent != null ? InParents(transform.parent) : null;

		/// <summary>The nearest canvas on this transform or one of its parents.</summary>
		internal static Canvas InParents(Transform transform)
		{
			for (; transform != null; transform = transform.parent)
			{
				var canvas = transform.GetComponent<Canvas>();
				if (canvas != null)
				{
					return canvas;
				}
			}
			return null;
		}

		/// <summary>
		/// A screen-space root canvas takes its scale from its CanvasScaler, as the scaler would set it each frame;
		/// a nested canvas takes its root's.
		/// </summary>
		public float scaleFactor
		{
			get
			{
				var parent = ParentCanvas;
				if (parent != null)
				{
					return parent.scaleFactor;
				}
				var scaler = GetComponent<CanvasScaler>();
				if (renderMode != RenderMode.WorldSpace && scaler != null && scaler.enabled)
				{
					return scaler.ScaleFactorFor(Screen.width, Screen.height);
				}
				return m_ScaleFactor;
			}
			set => m_ScaleFactor = value;
		}

		internal override void Internal_OnCloned(Component original)
		{
			RenderCommon.CopyEngineFields(original, this);
		}
	}

	public sealed class CanvasGroup : Behaviour
	{
		private float m_Alpha = 1f;

		public float alpha
		{
			get => m_Alpha;
			set => m_Alpha = Mathf.Clamp01(value);
		}

		public bool interactable { get; set; } = true;

		internal override void Internal_OnCloned(Component original)
		{
			RenderCommon.CopyEngineFields(original, this);
		}
	}

	public sealed class RectTransform : Transform
	{
		private Vector2 m_AnchorMin = new Vector2(0.5f, 0.5f);
		private Vector2 m_AnchorMax = new Vector2(0.5f, 0.5f);
		private Vector2 m_Pivot = new Vector2(0.5f, 0.5f);
		private Vector2 m_SizeDelta = new Vector2(100f, 100f);

		public Vector2 sizeDelta
		{
			get => m_SizeDelta;
			set => m_SizeDelta = value;
		}

		// Anchors and pivot move the rectangle, keeping the anchored position, as in Unity.
		public Vector2 anchorMin
		{
			get => m_AnchorMin;
			set
			{
				var position = anchoredPosition;
				m_AnchorMin = value;
				anchoredPosition = position;
			}
		}

		public Vector2 anchorMax
		{
			get => m_AnchorMax;
			set
			{
				var position = anchoredPosition;
				m_AnchorMax = value;
				anchoredPosition = position;
			}
		}

		public Vector2 pivot
		{
			get => m_Pivot;
			set
			{
				var position = anchoredPosition;
				m_Pivot = value;
				anchoredPosition = position;
			}
		}

		/// <summary>The pivot's position from the anchors' reference point, in the parent's units.</summary>
		public Vector2 anchoredPosition
		{
			get
			{
				Vector3 local = localPosition;
				return new Vector2(local.x, local.y) - AnchorReference;
			}
			set
			{
				Vector2 reference = AnchorReference;
				localPosition = new Vector3(reference.x + value.x, reference.y + value.y, localPosition.z);
			}
		}

		/// <summary>The rectangle around the pivot, in local units; its size follows the parent's where the anchors are apart.</summary>
		public Rect rect
		{
			get
			{
				Vector2 size = Size;
				return new Rect(-m_Pivot.x * size.x, -m_Pivot.y * size.y, size.x, size.y);
			}
		}

		private Vector2 Size
		{
			get
			{
				var canvas = GetComponent<Canvas>();
				if (canvas != null && canvas.isRootCanvas && canvas.renderMode != RenderMode.WorldSpace)
				{
					// A screen-space root canvas covers the screen.
					float scale = canvas.scaleFactor > 0f ? canvas.scaleFactor : 1f;
					return new Vector2(Screen.width / scale, Screen.height / scale);
				}
				Rect parentRect = ParentRect;
				return new Vector2(parentRect.width * (m_AnchorMax.x - m_AnchorMin.x) + m_SizeDelta.x, parentRect.height * (m_AnchorMax.y - m_AnchorMin.y) + m_SizeDelta.y);
			}
		}

		private Rect ParentRect => parent is RectTransform parentRect ? parentRect.rect : new Rect(0f, 0f, 0f, 0f);

		// The point between the anchors, placed by the pivot, in the parent's local space.
		private Vector2 AnchorReference
		{
			get
			{
				Rect parentRect = ParentRect;
				float x = Mathf.Lerp(m_AnchorMin.x, m_AnchorMax.x, m_Pivot.x);
				float y = Mathf.Lerp(m_AnchorMin.y, m_AnchorMax.y, m_Pivot.y);
				return new Vector2(parentRect.x + parentRect.width * x, parentRect.y + parentRect.height * y);
			}
		}

		internal override void Internal_OnCloned(Component original)
		{
			base.Internal_OnCloned(original);
			RenderCommon.CopyEngineFields(original, this);
		}
	}
}

namespace UnityEngine.EventSystems
{
	public class UIBehaviour : MonoBehaviour
	{
	}
}
