// Piece and background profiles (ScriptableObjects under Resources "Pieces/" and "Backgrounds/").
using DropnUp;
using Fennevo.Audio;
using UnityEngine;

namespace Host
{
	public static partial class Assets
	{
		/// <summary>The pieces in Theme's order (the main menu carousel's order): "Standard", then one per achievement.</summary>
		public static PieceProfile[] Pieces;

		public static BackgroundProfile Morning, Day, Night;

		static void RegisterProfiles()
		{
			Morning = Background("Morning", false, new Color(0.98f, 0.78f, 0.62f), new Color(0.99f, 0.93f, 0.72f), 1f);
			Day = Background("Day", true, default, default, 1f);
			Night = Background("Night", false, new Color(0.05f, 0.07f, 0.2f), new Color(0.2f, 0.12f, 0.3f), 0.8f);
			Night.hasSpecialSkyParticles = true;
			Night.skyParticles = SkyParticlesPrefab("Night Stars");

			// An achievement named X unlocks the piece X; the colours only tell the pieces apart.
			Pieces = new[]
			{
				Piece("Standard", new Color(0.95f, 0.95f, 0.95f)),
				Piece("Warming Up", new Color(1f, 0.55f, 0.25f)),
				Piece("Architect", new Color(0.3f, 0.6f, 1f)),
				Piece("Enlightened", new Color(1f, 0.9f, 0.4f), bloom: true, backgrounds: Night),
				Piece("Persistent", new Color(0.4f, 0.85f, 0.45f)),
				Piece("Top Scorer", new Color(1f, 0.8f, 0.1f), bloom: true),
				Piece("Time Wizard", new Color(0.6f, 0.35f, 0.95f)),
				Piece("Fast & Furious", new Color(0.95f, 0.15f, 0.2f), bloom: true),
				Piece("Survivor", new Color(0.45f, 0.55f, 0.35f)),
				Piece("Skyscraper Enthusiast", new Color(0.5f, 0.75f, 0.85f)),
				Piece("Master", new Color(0.15f, 0.15f, 0.2f), bloom: true),
			};
		}

		static BackgroundProfile Background(string name, bool dynamic, Color top, Color bottom, float intensity)
		{
			var profile = ScriptableObject.CreateInstance<BackgroundProfile>();
			profile.name = name;
			profile.dynamicGradient = dynamic;
			profile.topColor = top;
			profile.bottomColor = bottom;
			profile.intensity = intensity;
			Resources.Register("Backgrounds/" + name, profile);
			return profile;
		}

		static PieceProfile Piece(string name, Color color, bool bloom = false, params BackgroundProfile[] backgrounds)
		{
			var profile = ScriptableObject.CreateInstance<PieceProfile>();
			profile.name = name;
			profile.backgrounds = backgrounds;
			profile.enableAllBackgrounds = backgrounds.Length == 0;
			profile.enableBloom = bloom;
			profile.skyParticles = SkyParticlesPrefab(name + " Sky Particles");
			profile.music = new Sound(Make.Clip(name + " Music", 120f), null, 0.8f, 1f);
			profile.musicPitchChangePerLine = 0.01f;
			// A palette of three shades, the piece's own colour first.
			profile.materials = new[]
			{
				PieceMaterial(name, color),
				PieceMaterial(name + " 2", Color.Lerp(color, Color.white, 0.25f)),
				PieceMaterial(name + " 3", Color.Lerp(color, Color.black, 0.2f)),
			};
			profile.meshes = new[] { Make.Mesh(name + " x1"), Make.Mesh(name + " x2"), Make.Mesh(name + " x3") };
			profile.specialMaterial = PieceMaterial(name + " Special", new Color(1f, 0.85f, 0.3f));
			profile.collision = new Sound(Make.Clip(name + " Collision", 0.3f), null, 0.6f, 1f);
			profile.collisionSensitivity = 1f;
			profile.collisionPitchChangeWithSize = -0.1f;
			Resources.Register("Pieces/" + name, profile);
			return profile;
		}

		/// <summary>A piece material: the "Game Piece" shader (with its transparent variant) and the colours the menus read.</summary>
		static Material PieceMaterial(string name, Color color)
		{
			var material = Make.Material(name, color);
			material.shader = Shader.Find("Game Piece");
			material.SetColor("_Albedo", color);
			material.SetColor("_Emission", color * 0.2f);
			return material;
		}

		/// <summary>Sky particles that Theme puts under the main camera (tag "SkyParticles").</summary>
		static GameObject SkyParticlesPrefab(string name)
		{
			return PlayerLoop.BuildAsset(() =>
			{
				var go = new GameObject(name);
				go.tag = "SkyParticles";
				go.layer = LayerMask.NameToLayer("Sky Particles");
				go.transform.localPosition = new Vector3(0, 0, 20);
				go.Add<ParticleSystem>(p =>
				{
					var main = p.main;
					main.loop = true;
				});
				// Left out where the particles' shader doesn't run (OpenGL ES 2).
				go.Add<Fennevo.Graphics.LimitedDeviceTypeSupport>(l => l.unsupportedDevices = new[] { UnityEngine.Rendering.GraphicsDeviceType.OpenGLES2 });
				return go;
			});
		}
	}
}
