// Stand-in for UnityEngine.Shader, Material and MaterialPropertyBlock: property values kept by id in dictionaries.
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class Shader : Object
	{
		private static readonly Dictionary<string, int> s_PropertyIds = new Dictionary<string, int>();
		private static readonly Dictionary<string, Shader> s_Shaders = new Dictionary<string, Shader>();
		private static readonly Dictionary<int, Color> s_GlobalColors = new Dictionary<int, Color>();

		private Shader(string name)
		{
			this.name = name;
		}

		public static int PropertyToID(string name)
		{
			if (!s_PropertyIds.TryGetValue(name, out int id))
			{
				id = s_PropertyIds.Count + 1;
				s_PropertyIds[name] = id;
			}
			return id;
		}

		/// <summary>Every shader that is named is part of the build here, so each name gives its one shader.</summary>
		public static Shader Find(string name)
		{
			if (name == null)
			{
				return null;
			}
			if (!s_Shaders.TryGetValue(name, out var shader) || !shader)
			{
				shader = new Shader(name);
				s_Shaders[name] = shader;
			}
			return shader;
		}

		public static void SetGlobalColor(string name, Color value) => s_GlobalColors[PropertyToID(name)] = value;
	}

	/// <summary>Property values by id, shared by Material and MaterialPropertyBlock.</summary>
	internal sealed class ShaderProperties
	{
		public readonly Dictionary<int, float> floats = new Dictionary<int, float>();
		public readonly Dictionary<int, Color> colors = new Dictionary<int, Color>();
		public readonly Dictionary<int, Vector4> vectors = new Dictionary<int, Vector4>();
		public readonly Dictionary<int, Texture> textures = new Dictionary<int, Texture>();

		public bool Has(int id) => floats.ContainsKey(id) || colors.ContainsKey(id) || vectors.ContainsKey(id) || textures.ContainsKey(id);

		public void Clear()
		{
			floats.Clear();
			colors.Clear();
			vectors.Clear();
			textures.Clear();
		}

		public void CopyTo(ShaderProperties other)
		{
			other.Clear();
			foreach (var pair in floats) other.floats[pair.Key] = pair.Value;
			foreach (var pair in colors) other.colors[pair.Key] = pair.Value;
			foreach (var pair in vectors) other.vectors[pair.Key] = pair.Value;
			foreach (var pair in textures) other.textures[pair.Key] = pair.Value;
		}

		public float GetFloat(int id) => floats.TryGetValue(id, out var value) ? value : 0f;
		public Color GetColor(int id) => colors.TryGetValue(id, out var value) ? value : new Color(0f, 0f, 0f, 0f);
		public Texture GetTexture(int id) => textures.TryGetValue(id, out var value) ? value : null;
	}

	public class Material : Object
	{
		private static readonly int ID_COLOR = Shader.PropertyToID("_Color");
		private static readonly int ID_MAIN_TEX = Shader.PropertyToID("_MainTex");

		internal readonly ShaderProperties properties = new ShaderProperties();
		private readonly HashSet<string> m_Keywords = new HashSet<string>();
		// The renderer for which Renderer.material made this copy.
		internal Renderer owner;

		public Shader shader { get; set; }
		public int renderQueue { get; set; } = 2000;
		public bool enableInstancing { get; set; }

		public Material(Shader shader)
		{
			this.shader = shader;
			name = "";
		}

		public Material(Material source)
		{
			shader = source.shader;
			name = source.name;
			renderQueue = source.renderQueue;
			enableInstancing = source.enableInstancing;
			source.properties.CopyTo(properties);
			m_Keywords.UnionWith(source.m_Keywords);
		}

		public Color color
		{
			get => GetColor(ID_COLOR);
			set => SetColor(ID_COLOR, value);
		}

		public Texture mainTexture
		{
			get => properties.GetTexture(ID_MAIN_TEX);
			set => SetTexture(ID_MAIN_TEX, value);
		}

		public void EnableKeyword(string keyword) => m_Keywords.Add(keyword);

		/// <summary>A property exists once the material has a value for it (given when the asset was built, or set since).</summary>
		public bool HasProperty(int nameID) => properties.Has(nameID);

		public void SetFloat(int nameID, float value) => properties.floats[nameID] = value;
		public void SetFloat(string name, float value) => SetFloat(Shader.PropertyToID(name), value);
		public float GetFloat(int nameID) => properties.GetFloat(nameID);

		public void SetColor(int nameID, Color value) => properties.colors[nameID] = value;
		public void SetColor(string name, Color value) => SetColor(Shader.PropertyToID(name), value);
		public Color GetColor(int nameID) => properties.GetColor(nameID);

		public void SetVector(int nameID, Vector4 value) => properties.vectors[nameID] = value;
		public void SetVector(string name, Vector4 value) => SetVector(Shader.PropertyToID(name), value);

		public void SetTexture(int nameID, Texture value) => properties.textures[nameID] = value;
		public void SetTexture(string name, Texture value) => SetTexture(Shader.PropertyToID(name), value);
	}

	public sealed class MaterialPropertyBlock
	{
		internal readonly ShaderProperties properties = new ShaderProperties();

		public void SetFloat(int nameID, float value) => properties.floats[nameID] = value;
		public float GetFloat(int nameID) => properties.GetFloat(nameID);
		public bool HasFloat(int nameID) => properties.floats.ContainsKey(nameID);
		public void SetColor(string name, Color value) => properties.colors[Shader.PropertyToID(name)] = value;
		public void SetVector(int nameID, Vector4 value) => properties.vectors[nameID] = value;
		public void SetTexture(int nameID, Texture value) => properties.textures[nameID] = value;
	}
}
