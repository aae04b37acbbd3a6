// Stand-in for UnityEngine.UI (Graphic, Text, Image, RawImage, Selectable, Button, Toggle, CanvasScaler): components keep their state; Toggle raises onValueChanged and Button holds onClick.
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class Graphic : UIBehaviour
	{
		private static Material s_DefaultMaterial;

		private Material m_Material;

		public Color color { get; set; } = Color.white;

		/// <summary>The graphic's own material, else the shared default UI material, as in Unity.</summary>
		public Material material
		{
			get
			{
				if (m_Material != null)
				{
					return m_Material;
				}
				if (s_DefaultMaterial == null)
				{
					s_DefaultMaterial = new Material(Shader.Find("UI/Default")) { name = "Default UI Material" };
				}
				return s_DefaultMaterial;
			}
			set => m_Material = value;
		}

		public RectTransform rectTransform => transform as RectTransform;

		/// <summary>The nearest canvas that holds this graphic.</summary>
		public Canvas canvas => Canvas.InParents(transform);

		internal override void Internal_OnCloned(Component original)
		{
			RenderCommon.CopyEngineFields(original, this);
		}
	}

	public class Text : Graphic
	{
		public string text { get; set; } = "";
		public int fontSize { get; set; } = 14;
		public TextAnchor alignment { get; set; } = TextAnchor.UpperLeft;
	}

	public class Image : Graphic
	{
		private float m_FillAmount = 1f;

		public Sprite sprite { get; set; }

		public float fillAmount
		{
			get => m_FillAmount;
			set => m_FillAmount = Mathf.Clamp01(value);
		}
	}

	public class RawImage : Graphic
	{
	}

	public class Selectable : UIBehaviour
	{
		public bool interactable { get; set; } = true;

		internal override void Internal_OnCloned(Component original)
		{
			RenderCommon.CopyEngineFields(original, this);
		}
	}

	public class Button : Selectable
	{
		public class ButtonClickedEvent : UnityEvent
		{
		}

		public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();

		internal override void Internal_OnCloned(Component original)
		{
			// Listeners added at run time are not copied, as in Unity.
			base.Internal_OnCloned(original);
			onClick = new ButtonClickedEvent();
		}
	}

	public class Toggle : Selectable
	{
		public class ToggleEvent : UnityEvent<bool>
		{
		}

		private bool m_IsOn;

		public ToggleEvent onValueChanged { get; set; } = new ToggleEvent();

		/// <summary>Setting a new value raises onValueChanged with it.</summary>
		public bool isOn
		{
			get => m_IsOn;
			set
			{
				if (m_IsOn == value)
				{
					return;
				}
				m_IsOn = value;
				onValueChanged.Invoke(value);
			}
		}

		internal override void Internal_OnCloned(Component original)
		{
			// Listeners added at run time are not copied, as in Unity.
			base.Internal_OnCloned(original);
			onValueChanged = new ToggleEvent();
		}
	}

	public class CanvasScaler : UIBehaviour
	{
		public enum ScaleMode
		{
			ConstantPixelSize,
			ScaleWithScreenSize
		}

		public ScaleMode uiScaleMode { get; set; } = ScaleMode.ConstantPixelSize;
		public Vector2 referenceResolution { get; set; } = new Vector2(800f, 600f);
		public float matchWidthOrHeight { get; set; }
		public float scaleFactor { get; set; } = 1f;

		/// <summary>The scale that the canvas gets on a screen of this size: matched between width and height in log space, as Unity does.</summary>
		internal float ScaleFactorFor(float screenWidth, float screenHeight)
		{
			if (uiScaleMode != ScaleMode.ScaleWithScreenSize || referenceResolution.x <= 0f || referenceResolution.y <= 0f)
			{
				return scaleFactor;
			}
			float logWidth = Mathf.Log(screenWidth / referenceResolution.x, 2f);
			float logHeight = Mathf.Log(screenHeight / referenceResolution.y, 2f);
			return Mathf.Pow(2f, Mathf.Lerp(logWidth, logHeight, matchWidthOrHeight));
		}

		internal override void Internal_OnCloned(Component original)
		{
			RenderCommon.CopyEngineFields(original, this);
		}
	}
}
