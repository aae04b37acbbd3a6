using System;
using System.Collections.Generic;
using UnityEngine;
using Sirenix.OdinInspector;
using Fennevo.Audio;
using MEC;

#if UNITY_EDITOR
using UnityEditor;
#endif

namespace DropnUp
{
	/// <summary>
	/// Belongs to the background object. Manages the entire background and the piece that is spawned.
	/// </summary>
	public class Theme : MonoBehaviour
	{
		public static Theme instance;

		public event Action OnPieceChanged = () => { };
		public event Action OnBackgroundChanged = () => { };

		#region Background/Piece Configuration

		[Tooltip("Automatically select background according to time of day")]
		[LabelText("Auto-Select Background")]
		public bool autoSelectBackground = true;

		[Tooltip("The amount of lightness of the ambient to start considering day instead of night")]
		[Range(0f, 1f)] [SuffixLabel("Lightness")]
		[LabelText("Day/Night Threshold")]
		public float dayNightThreshold = 0.3f;

		#endregion

		#region Paths Configuration

		[FolderPath][SuffixLabel("Assets/Resources/")]
		[FoldoutGroup("Paths")]
		public string backgroundsFolder = "Backgrounds";

		[FolderPath][SuffixLabel("Assets/Resources/")]
		[FoldoutGroup("Paths")]
		public string piecesFolder = "Pieces";

		#endregion

		#region Available Pieces

		[AssetsOnly]
		[Tooltip("The pieces that the players will be able to choose. (This order determines the order in the main menu selector)")]
		public List<PieceProfile> availablePieces = new List<PieceProfile>();

		#endregion

		#region References

		[FoldoutGroup("References")]
		[Tooltip("The game piece prefab object")]
		[AssetsOnly][Required]
		public GamePiece gamePiece;

		#endregion

		#region Backgrounds

		[FoldoutGroup("Backgrounds")][LabelText("Morning")]
		public BackgroundProfile morningProfile;

		[FoldoutGroup("Backgrounds")][LabelText("Day")]
		public BackgroundProfile dayProfile;

		[FoldoutGroup("Backgrounds")][LabelText("Night")]
		public BackgroundProfile nightProfile;

		[HideInInspector]
		public string playerSelectedBackgroundTimeOfDay;

		#endregion

		#region Time of Day

		[FoldoutGroup("Time of Day")]
		[Tooltip("The time of day that morning starts.")]
		[Range(0, 24), SuffixLabel("Hours")]
		public int morning = 6;

		[FoldoutGroup("Time of Day")]
		[Tooltip("The time of day that morning starts.")]
		[Range(0, 24), SuffixLabel("Hours")]
		public int day = 13;

		[FoldoutGroup("Time of Day")]
		[Tooltip("The time of day that night starts.")]
		[Range(0, 24), SuffixLabel("Hours")]
		public int night = 21;

		#endregion

		#region Selection

		[InfoBox("Set these properties before executing play mode to make them be the ones applied", InfoMessageType.Info)]
		[FoldoutGroup("Editor")][AssetList]
		public BackgroundProfile currentBackground;

		[FoldoutGroup("Editor")][AssetList]
		public PieceProfile currentPiece;

		[FoldoutGroup("Editor")][SerializeField]
		[InlineButton("_ApplyMaterial", "Apply")]
		[InlineEditor(InlineEditorModes.FullEditor)]
		private Material _currentMaterial;

		public static BackgroundProfile Background
		{
			get => instance.currentBackground;
			set => instance.currentBackground = value;
		}
		public static PieceProfile Piece
		{
			get => instance.currentPiece;
			set => instance.currentPiece = value;
		}
		#endregion

		#region Core

		void Awake()
		{
			if (instance == null)
			{
				instance = this;
			}
			else if (instance != this)
			{
				Destroy(gameObject);
			}
		}

		void Start()
		{
			SelectBackground();
			SelectPiece();

			ApplyBackground(Piece.enableAllBackgrounds ? null : Piece.backgrounds[0]);

			ApplyPiece();
		}

		#endregion

		#region Time of Day

		public void UpdateTimeOfDay()
		{
			if (!autoSelectBackground ||
			(Player.Instance.data.selectedBackground != null &&
			playerSelectedBackgroundTimeOfDay != null &&
			playerSelectedBackgroundTimeOfDay.Equals(TimeOfDayBackground.name) ||
			!Piece.EnablesBackground(TimeOfDayBackground.name)))
				return;

			Player.Instance.data.selectedBackground = null;
			playerSelectedBackgroundTimeOfDay = null;

			SelectBackground(TimeOfDayBackground);
			ApplyBackground();
		}

		#endregion

		#region Select

		public void SelectBackground(string name = null)
		{
			string nameToSelect = name ?? Player.Instance.data.selectedBackground;

			//If the player hasn't completed the tutorial yet, then we enforce a "Day" time of day background.
			if (!Player.Instance.data.hasCompletedTutorial)
				nameToSelect = "Day";

			if (nameToSelect != null && nameToSelect.Length > 0)
			{
				currentBackground = GetBackground(nameToSelect);
				playerSelectedBackgroundTimeOfDay = TimeOfDayBackground.name;
			}
			else
			{
				if (autoSelectBackground)
				{
					currentBackground = TimeOfDayBackground;
					return;
				}

				int rand = UnityEngine.Random.Range(0, Player.Instance.data.obtainedBackgrounds.Count);
				currentBackground = GetBackground(Player.Instance.data.obtainedBackgrounds[rand]);
			}
		}
		public void SelectBackground(BackgroundProfile background)
		{
			currentBackground = background;
		}

		public void SelectPiece(string name = null)
		{
			string nameToSelect = name ?? Player.Instance.data.selectedPiece;
			if (nameToSelect != null)
			{
				currentPiece = GetPiece(nameToSelect);
			}
			else
			{
				int rand = UnityEngine.Random.Range(0, Player.Instance.data.obtainedPieces.Count);
				currentPiece = GetPiece(Player.Instance.data.obtainedPieces[rand]);
			}
		}
		public void SelectPiece(PieceProfile piece)
		{
			currentPiece = piece;
		}

		#endregion

		#region Apply

		public void ApplyBackground(BackgroundProfile background=null)
		{
			background = background ?? currentBackground;
			DynamicGradient.Apply(background);

			if(background.hasSpecialSkyParticles)
			{
				ApplySkyParticles(background.skyParticles);
			}

			OnBackgroundChanged();
		}

		public void ApplyPiece()
		{
			gamePiece.Renderer.material = currentPiece.materials[0];

			if (!Background.hasSpecialSkyParticles)
			{
				ApplySkyParticles();
			}

			OnPieceChanged();
		}

		public void ApplySkyParticles(GameObject particles=null)
		{
			particles = particles ?? currentPiece.skyParticles;
			var particlesSystems = System.MainCamera.GetComponentsInChildren<ParticleSystem>();

			foreach (var parSys in particlesSystems)
			{
				if (parSys.CompareTag("SkyParticles"))
				{
					if (parSys.name.Equals(particles.name))
					{
						return;
					}
					
					Destroy(parSys.gameObject);
				}
			}

			var newParticles = Instantiate(particles, System.MainCamera.transform);
			newParticles.name = particles.name;
		}

		#endregion

		#region Asset Management

		public BackgroundProfile GetBackground(string name)
		{
			if (name.Equals("Morning"))
			{
				return morningProfile;
			}
			else if (name.Equals("Day"))
			{
				return dayProfile;
			}
			else if (name.Equals("Night"))
			{
				return nightProfile;
			}
			else
			{
				return LoadBackground(name);
			}
		}
		public PieceProfile GetPiece(string name)
		{
			foreach (var piece in availablePieces)
			{
				if (piece.name.Equals(name))
				{
					return piece;
				}
			}
			return LoadPiece(name);
		}

		public BackgroundProfile LoadBackground(string name)
		{
			return Resources.Load(backgroundsFolder + "/" + name, typeof(BackgroundProfile)) as BackgroundProfile;
		}
		public PieceProfile LoadPiece(string name)
		{
			return Resources.Load(piecesFolder + "/" + name, typeof(PieceProfile)) as PieceProfile;
		}

		#endregion

		#region Properties

		public static bool IsMorning => Background.Equals(instance.morningProfile);
		public static bool IsDay => Background.Equals(instance.dayProfile);
		public static bool IsNight => Background.Equals(instance.nightProfile);
		public BackgroundProfile TimeOfDayBackground
		{
			get
			{
				int now = global::System.DateTime.Now.Hour;
				if (now >= morning)
				{
					if (now >= day)
					{
						if (now >= night)
						{
							return nightProfile;
						}
						return dayProfile;
					}
					return morningProfile;
				}
				return nightProfile;
			}
		}

		#endregion

		#region Editor Only
		
		private void _ApplyMaterial()
		{
			var pieces = FindObjectsOfType<GamePiece>();
			foreach (var piece in pieces)
			{
				piece.gameObject.GetComponent<MeshRenderer>().material = _currentMaterial;
			}
		}

		#endregion
	}
}
