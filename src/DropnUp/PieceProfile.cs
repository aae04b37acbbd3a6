using System;
using UnityEngine;

using Fennevo.Audio;
using Sirenix.OdinInspector;

namespace DropnUp
{
	/// <summary>
	/// A theme asset holding the look and sound of a game piece, loaded by Theme from
	/// Resources "Pieces/&lt;name&gt;". Its name is also the name of the achievement that unlocks it.
	/// </summary>
	[CreateAssetMenu(fileName = "Piece", menuName = "Theme/Piece", order = 1)]
	public class PieceProfile : ScriptableObject
	{
		#region Backgrounds

		/// <summary>
		/// The backgrounds this piece can be played on. The first one is applied when the current
		/// background is not among them.
		/// </summary>
		[HideIf("enableAllBackgrounds")]
		public BackgroundProfile[] backgrounds = new BackgroundProfile[0];
		[ToggleLeft]
		public bool enableAllBackgrounds = true;

		[ToggleLeft, LabelText("Bloom")]
		public bool enableBloom;

		[AssetsOnly]
		[Tooltip("The sky particles shown while the background has no special sky particles of its own")]
		public GameObject skyParticles;

		#endregion

		#region Music

		[FoldoutGroup("Music")]
		public Sound music = new Sound();
		/// <summary>
		/// Added to the music's target pitch every time a new line is reached.
		/// </summary>
		[FoldoutGroup("Music")]
		[LabelText("Pitch Change Per Line")]
		public float musicPitchChangePerLine;

		#endregion

		#region Look

		/// <summary>
		/// The palette the launched pieces cycle through; the first one is the piece's own.
		/// </summary>
		[FoldoutGroup("Look")]
		public Material[] materials = new Material[0];
		/// <summary>
		/// The meshes of the pieces by their relative width, the first one being 1 block wide.
		/// </summary>
		[FoldoutGroup("Look")]
		public Mesh[] meshes = new Mesh[0];

		/// <summary>
		/// The material of the extra life pieces.
		/// </summary>
		[FoldoutGroup("Special")]
		public Material specialMaterial;
		[FoldoutGroup("Special")]
		[LabelText("Particles Per Block")]
		public int specialParticlesPerBlock = 10;

		[Tooltip("Whether every collision emits a shockwave, not only the first one of the launched piece")]
		[ToggleLeft]
		public bool alwaysEmitShockwaves;

		#endregion

		#region Collision Sound

		[FoldoutGroup("Collision")]
		public Sound collision = new Sound();
		/// <summary>
		/// Multiplies the collision speed before it is turned into the collision volume.
		/// </summary>
		[FoldoutGroup("Collision")]
		[LabelText("Sensitivity")]
		public float collisionSensitivity = 1f;
		/// <summary>
		/// The collision pitch change per block of width above one.
		/// </summary>
		[FoldoutGroup("Collision")]
		[LabelText("Pitch Change With Size")]
		public float collisionPitchChangeWithSize;

		#endregion

		#region Properties

		/// <summary>
		/// The material the menus show the piece with.
		/// </summary>
		public Material PreviewMaterial => materials[0];

		/// <summary>
		/// Whether the current background can stay while this piece is played.
		/// </summary>
		public bool EnablesCurrentBackground => EnablesBackground(Theme.Background.name);

		/// <summary>
		/// Backgrounds are matched by name.
		/// </summary>
		public bool EnablesBackground(string name)
		{
			return enableAllBackgrounds || Array.Exists(backgrounds, background => background.name.Equals(name));
		}

		#endregion
	}
}
