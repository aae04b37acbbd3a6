using System;

namespace Fennevo.Data
{
	/// <summary>
	/// One size given in the two contexts it is read in: canvas units and world units.
	/// </summary>
	[Serializable]
	public struct MultiContextSize
	{
		public float canvas;
		public float world;
	}
}
