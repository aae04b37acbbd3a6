// The prefabs that the game's code instantiates: the game piece, the grid cell, the shockwave,
// the pre-built towers and the tutorial tower. The scene builders hand them to the inspector fields.
using DropnUp;
using UnityEngine;

namespace Host
{
	public static partial class Assets
	{
		// Board geometry shared with the Game scene: 8 cells over a ground 8 wide, 0.05 apart
		// (Board.cellSize = (8 - 7 * 0.05) / 8), and the piece centre of line 1 (GamePieceSettings.landingY).
		public const float BoardWidth = 8f, CellMargin = 0.05f, CellSize = (BoardWidth - 7 * CellMargin) / 8, LandingY = 1.12f;
		public const float LineHeight = CellSize + CellMargin;

		public static GameObject PiecePrefab, CellPrefab, ShockwavePrefab, TutorialTower;
		public static GameObject[] Towers;

		static void RegisterPrefabs()
		{
			ShockwavePrefab = PlayerLoop.BuildAsset(() =>
			{
				var go = new GameObject("Shockwave");
				go.layer = LayerMask.NameToLayer("GameplayFX");
				go.Add<MeshFilter>(f => f.mesh = Make.Mesh("Shockwave"));
				go.Add<MeshRenderer>(r => r.sharedMaterial = Make.Material("Shockwave"));
				go.transform.localScale = new Vector3(1, 0.1f, 0.05f);
				return go;
			});
			PiecePrefab = PlayerLoop.BuildAsset(() => Piece("Game Piece", 1, Vector3.zero, false));
			CellPrefab = PlayerLoop.BuildAsset(() =>
			{
				var go = new GameObject("Cell");
				go.Add<MeshFilter>(f => f.mesh = Make.Mesh("Cell"));
				var material = Make.Material("Grid Cell", new Color(1, 1, 1, 0.15f));
				material.SetFloat("_FadeStart", 0.5f);
				material.SetFloat("_FadeEnd", 0.725f);
				go.Add<MeshRenderer>(r => r.sharedMaterial = material);
				return go;
			});

			// Towers of three lines (Board.StartGame starts at line 3), no line full, so none pays a
			// bonus; the first line stands fixed, the others settle loose.
			Towers = new[]
			{
				PlayerLoop.BuildAsset(() => Tower("Tower 1", false, (1, 0, 3), (1, 5, 2), (2, 1, 3), (2, 5, 1), (3, 2, 1))),
				PlayerLoop.BuildAsset(() => Tower("Tower 2", false, (1, 0, 2), (1, 3, 3), (2, 3, 2), (2, 0, 1), (3, 3, 1))),
				PlayerLoop.BuildAsset(() => Tower("Tower 3", false, (1, 1, 3), (1, 5, 3), (2, 2, 2), (2, 5, 2), (3, 2, 2))),
			};
			// The tutorial's tower: line 1 open at column 3 (step 1 fills it with a single block),
			// line 2 open at columns 2-3 (step 2 fills it with a double), and a ledge on line 3 set
			// in 0.7 of a column from the left edge: a single dropped at the launcher's leftmost
			// stop has its centre past the ledge, so it tips off the board (step 3).
			TutorialTower = PlayerLoop.BuildAsset(() => Tower("Tutorial Tower", true,
				(1, 0, 3), (1, 4, 3), (1, 7, 1), (2, 0, 2), (2, 4, 3), (2, 7, 1), (3, 0.7f, 1)));
		}

		/// <summary>The x of a piece's centre that covers the given columns of the board.</summary>
		public static float ColumnX(float column, int size) => -BoardWidth / 2 + column * LineHeight + (size * LineHeight - CellMargin) / 2;

		public static float LineY(int line) => LandingY + (line - 1) * LineHeight;

		static GameObject Tower(string name, bool isStatic, params (int line, float column, int size)[] pieces)
		{
			var tower = new GameObject(name);
			foreach (var (line, column, size) in pieces)
			{
				// A little above its line, so the pieces settle onto each other rather than overlap.
				var position = new Vector3(ColumnX(column, size), LineY(line) + 0.02f * line, 0);
				var piece = Piece("Piece", size, position, isStatic || line == 1);
				piece.transform.SetParent(tower.transform, false);
			}
			return tower;
		}

		/// <summary>A game piece: what GamePiece, RewindTracker and the launcher read.</summary>
		static GameObject Piece(string name, int size, Vector3 position, bool isStatic)
		{
			var go = new GameObject(name);
			// A hair wider, so TowerPreBuilder's (int)(width / height) is the size, not one less.
			float width = size * LineHeight - CellMargin + 0.0001f;
			go.transform.localPosition = position;
			go.transform.localScale = new Vector3(width, CellSize, CellSize);
			go.Add<MeshFilter>(f => f.mesh = Make.Mesh("Piece x" + size));
			var renderer = go.Add<MeshRenderer>(r => r.sharedMaterial = Make.Material("Piece"));
			// Pre-built pieces keep the margin that PieceLauncher gives launched ones.
			var collider = go.Add<BoxCollider>(c => c.size = new Vector3(1 + CellMargin / width, 1 + CellMargin / CellSize, 1 + CellMargin / CellSize));
			var body = go.Add<Rigidbody>();
			var particles = go.Add<ParticleSystem>(p =>
			{
				var main = p.main;
				main.playOnAwake = false;
				main.loop = true;
			});
			var emitter = go.Add<ShockwaveEmitter>(e => e.shockwave = ShockwavePrefab);
			go.Add<AudioSource>(a => a.playOnAwake = false);
			var piece = go.Add<GamePiece>(p =>
			{
				p.isPreBuiltStatic = isStatic;
				p.shockwaveEmitter = emitter;
				p.Renderer = renderer;
				p.Collider = collider;
				p.Rigidbody = body;
				p.particles = particles;
			});
			piece.rewindTracker = go.Add<RewindTracker>(t => t.piece = piece);
			return go;
		}
	}
}
