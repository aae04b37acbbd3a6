// Stand-in for VoxelBusters' sharing: the share sheet prints what would be shared and closes.
using System;

namespace VoxelBusters.NativePlugins
{
	public class Sharing
	{
		public delegate void SharingCompletion(eShareResult result);

		internal Sharing()
		{
		}

		public void ShowView(ShareSheet sheet, SharingCompletion onCompletion)
		{
			string image = sheet.imageWidth > 0 ? $" (image {sheet.imageWidth}x{sheet.imageHeight})" : string.Empty;
			Console.WriteLine($"[Sharing] share {sheet.Text?.Replace("\n", "\\n")}{image}");
			onCompletion?.Invoke(eShareResult.CLOSED);
		}
	}

	public class ShareSheet
	{
		internal int imageWidth;
		internal int imageHeight;

		public string Text { get; set; }
		public string URL { get; set; }
		public eShareOptions[] ExcludedShareOptions { get; set; }

		/// <summary>
		/// Keeps only the image's size, so the texture may be destroyed right after.
		/// </summary>
		public void AttachImage(UnityEngine.Texture2D texture)
		{
			imageWidth = texture != null ? texture.width : 0;
			imageHeight = texture != null ? texture.height : 0;
		}
	}

	public enum eShareResult
	{
		CLOSED
	}

	/// <summary>
	/// The game names no option; it passes one default entry.
	/// </summary>
	public enum eShareOptions
	{
	}
}
