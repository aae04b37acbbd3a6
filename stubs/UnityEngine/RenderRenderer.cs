// Stand-in for UnityEngine.Renderer, MeshRenderer, SpriteRenderer, MeshFilter and Mesh: they keep their materials, property blocks and meshes; nothing is drawn.
namespace UnityEngine
{
	public class Renderer : Component
	{
		private Material m_SharedMaterial;
		private MaterialPropertyBlock m_PropertyBlock = new MaterialPropertyBlock();

		public bool enabled { get; set; } = true;

		public Material sharedMaterial
		{
			get => m_SharedMaterial;
			set => m_SharedMaterial = value;
		}

		/// <summary>As in Unity, reading gives this renderer its own copy of the shared material the first time.</summary>
		public Material material
		{
			get
			{
				if (m_SharedMaterial && m_SharedMaterial.owner != this)
				{
					var instance = new Material(m_SharedMaterial);
					instance.name = m_SharedMaterial.name + " (Instance)";
					instance.owner = this;
					m_SharedMaterial = instance;
				}
				return m_SharedMaterial;
			}
			set => m_SharedMaterial = value;
		}

		public void SetPropertyBlock(MaterialPropertyBlock properties)
		{
			if (properties == null)
			{
				m_PropertyBlock.properties.Clear();
				return;
			}
			properties.properties.CopyTo(m_PropertyBlock.properties);
		}

		public void GetPropertyBlock(MaterialPropertyBlock dest)
		{
			m_PropertyBlock.properties.CopyTo(dest.properties);
		}

		internal override void Internal_OnCloned(Component original)
		{
			// The copy shares the original's materials, as in Unity, and has its own property block.
			RenderCommon.CopyEngineFields(original, this);
			m_PropertyBlock = new MaterialPropertyBlock();
			((Renderer)original).m_PropertyBlock.properties.CopyTo(m_PropertyBlock.properties);
		}
	}

	public class MeshRenderer : Renderer
	{
	}

	public sealed class SpriteRenderer : Renderer
	{
		public Sprite sprite { get; set; }
		public Color color { get; set; } = Color.white;
	}

	public sealed class MeshFilter : Component
	{
		public Mesh mesh { get; set; }

		internal override void Internal_OnCloned(Component original)
		{
			RenderCommon.CopyEngineFields(original, this);
		}
	}

	public sealed class Mesh : Object
	{
	}
}
