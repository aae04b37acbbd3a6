// Stand-in for UnityEngine.Texture, Texture2D, RenderTexture, Sprite and Graphics: sizes and pixels are kept; nothing is drawn, so the screen reads back black.
namespace UnityEngine
{
	public class Texture : Object
	{
		public int width { get; protected set; }
		public int height { get; protected set; }
	}

	public sealed class Texture2D : Texture
	{
		private readonly Color[] m_Pixels;

		public Texture2D(int width, int height)
		{
			this.width = width;
			this.height = height;
			m_Pixels = new Color[width * height];
		}

		/// <summary>Reads a block of the screen into the texture; nothing is drawn here, so it reads opaque black.</summary>
		public void ReadPixels(Rect source, int destX, int destY)
		{
			for (int y = 0; y < (int)source.height; y++)
			{
				for (int x = 0; x < (int)source.width; x++)
				{
					int tx = destX + x;
					int ty = destY + y;
					if (tx >= 0 && ty >= 0 && tx < width && ty < height)
					{
						m_Pixels[ty * width + tx] = Color.black;
					}
				}
			}
		}

		public void Apply()
		{
		}
	}

	public sealed class RenderTexture : Texture
	{
	}

	public sealed class Sprite : Object
	{
		public Texture2D texture { get; private set; }
		public Rect rect { get; private set; }

		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
		{
			return new Sprite { texture = texture, rect = rect, name = texture != null ? texture.name : "" };
		}
	}

	public static class Graphics
	{
		/// <summary>Nothing is drawn, so a blit leaves the destination as it is.</summary>
		public static void Blit(Texture source, RenderTexture dest, Material mat)
		{
		}
	}
}

namespace UnityEngine.Sprites
{
	public static class DataUtility
	{
		/// <summary>The sprite's rectangle in its texture's UV space (x min, y min, x max, y max); the sprites here have no borders.</summary>
		public static Vector4 GetInnerUV(Sprite sprite)
		{
			if (sprite == null || sprite.texture == null || sprite.texture.width == 0 || sprite.texture.height == 0)
			{
				return new Vector4(0f, 0f, 1f, 1f);
			}
			float w = sprite.texture.width;
			float h = sprite.texture.height;
			return new Vector4(sprite.rect.xMin / w, sprite.rect.yMin / h, sprite.rect.xMax / w, sprite.rect.yMax / h);
		}
	}
}
