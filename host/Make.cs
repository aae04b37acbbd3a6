// Helpers that the scene builders use in place of Unity's editor: objects, components with their
// inspector values, UI elements and blank placeholder art.
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Host
{
	public static class Make
	{
		/// <summary>A scene root, inactive while the builder fills it; Activate wakes it as a loaded scene does.</summary>
		public static GameObject Root(string name)
		{
			var go = new GameObject(name);
			go.SetActive(false);
			return go;
		}

		public static GameObject Object(string name, Component parent, bool active = true)
		{
			return Object(name, parent?.gameObject, active);
		}

		public static GameObject Object(string name, GameObject parent, bool active = true)
		{
			return Place(new GameObject(name), parent, active);
		}

		/// <summary>A child with a RectTransform, for UI.</summary>
		public static GameObject UI(string name, Component parent, bool active = true)
		{
			return UI(name, parent?.gameObject, active);
		}

		public static GameObject UI(string name, GameObject parent, bool active = true)
		{
			return Place(new GameObject(name, typeof(RectTransform)), parent, active);
		}

		/// <summary>Puts a new object under its parent, on the parent's layer, before anything wakes.</summary>
		static GameObject Place(GameObject go, GameObject parent, bool active)
		{
			if (!active)
			{
				go.SetActive(false);
			}
			if (parent != null)
			{
				go.transform.SetParent(parent.transform, false);
				go.layer = parent.layer;
			}
			return go;
		}

		/// <summary>Adds a component and sets its inspector values before it wakes.</summary>
		public static T Add<T>(this GameObject go, Action<T> set = null) where T : Component
		{
			var component = go.GetComponent<T>() ?? go.AddComponent<T>();
			set?.Invoke(component);
			return component;
		}

		/// <summary>A new child that holds one component of the type.</summary>
		public static T Child<T>(this GameObject parent, string name, Action<T> set = null) where T : Component
		{
			var ui = typeof(Graphic).IsAssignableFrom(typeof(T)) || typeof(Selectable).IsAssignableFrom(typeof(T))
				|| typeof(Canvas) == typeof(T) || typeof(CanvasGroup) == typeof(T) || parent.transform is RectTransform;
			return (ui ? UI(name, parent) : Object(name, parent)).Add(set);
		}

		public static Canvas Canvas(GameObject parent, string name, Camera camera = null)
		{
			var canvas = UI(name, parent).Add<Canvas>(c =>
			{
				c.renderMode = camera != null ? RenderMode.ScreenSpaceCamera : RenderMode.ScreenSpaceOverlay;
				c.worldCamera = camera;
			});
			canvas.gameObject.Add<CanvasScaler>(s =>
			{
				s.uiScaleMode = CanvasScaler.ScaleMode.ScaleWithScreenSize;
				s.referenceResolution = new Vector2(1080, 1920);
				s.matchWidthOrHeight = 0.5f;
			});
			return canvas;
		}

		public static Text Text(GameObject parent, string name, string text = "")
		{
			return parent.Child<Text>(name, t => t.text = text);
		}

		public static Button Button(GameObject parent, string name, UnityAction onClick = null)
		{
			var button = parent.Child<Button>(name);
			UI("Image", button).Add<Image>();
			if (onClick != null)
			{
				button.onClick.AddListener(onClick);
			}
			return button;
		}

		public static Toggle Toggle(GameObject parent, string name, UnityAction<bool> onChange = null)
		{
			var toggle = parent.Child<Toggle>(name);
			if (onChange != null)
			{
				toggle.onValueChanged.AddListener(onChange);
			}
			return toggle;
		}

		public static CanvasGroup Group(GameObject parent, string name, float alpha = 1f)
		{
			return parent.Child<CanvasGroup>(name, g => g.alpha = alpha);
		}

		/// <summary>A plain material with the properties that the game's fades and themes read.</summary>
		public static Material Material(string name, Color color)
		{
			var material = new Material(Shader.Find("Standard")) { name = name };
			material.color = color;
			material.SetColor("_Color", color);
			material.SetFloat("_Opacity", 1f);
			return material;
		}

		public static Material Material(string name) => Material(name, Color.white);

		/// <summary>Blank placeholder art.</summary>
		public static Sprite Sprite(string name)
		{
			var sprite = UnityEngine.Sprite.Create(new Texture2D(4, 4), new Rect(0, 0, 4, 4), new Vector2(0.5f, 0.5f));
			sprite.name = name;
			return sprite;
		}

		public static AudioClip Clip(string name, float length = 1f)
		{
			return AudioClip.Create(name, (int)(44100 * length), 1, 44100, false);
		}

		public static Mesh Mesh(string name)
		{
			return new Mesh { name = name };
		}
	}
}
