/*
 * Drives the main menu scene. On Start it sets the version label, turns off bloom, lowers the
 * music, syncs the sound toggles with saved settings and fills in the scores. The first time only,
 * it also hides some content and shows the main menu tip. StartGame waits for the fade-in to
 * finish, fades out the piece selector items, closes the menu and starts the game after
 * gameStartDelay. Close restores music volume and stops the score particles, and Instance is set
 * in Awake so static calls work before Start.
 */
using System;
using UnityEngine;
using MEC;
using UnityEngine.UI;
using UnityEngine.Analytics;
using UnityEngine.SceneManagement;
using Sirenix.OdinInspector;

namespace DropnUp
{
	public class MainMenu : Menu
	{
		public static MainMenu Instance;

		[FoldoutGroup("Theme")]
		[Tooltip("The number of seconds between each background transition step"), Range(0.034f, 1f)]
		public float backgroundSpeed = 0.034f;

		[FoldoutGroup("Game")]
		[Tooltip("The time to wait to start the game"), LabelText("Start Delay")]
		public float gameStartDelay = 0.1f;

		[FoldoutGroup("Sound")]
		[Range(0, 3), Tooltip("The volume change to apply to the music while on main menu")]
		public float volumeFactor = 0.8f;

		[FoldoutGroup("Tip")]
		[LabelText("Content To Hide"), Tooltip("he content to hide when showing the main menu tip."), Required, SceneObjectsOnly]
		public GameObject[] tipContentToHide;
		[FoldoutGroup("Tip"), LabelText("Title"), Tooltip("The translation term ID for the main menu tip title.")]
		public string tipTitle = "Title/Tip";
		[FoldoutGroup("Tip"), LabelText("Description"), Tooltip("The translation term ID for the main menu tip description.")]
		public string tipDescription = "Tip/Main Menu";
		[FoldoutGroup("Tip"), LabelText("Position"), Tooltip("The Y local position to show the main menu tip.")]
		public float tipPosition = -238.5f;

		[FoldoutGroup("References"), Required]
		public Toggle musicToggle;
		[FoldoutGroup("References"), Required]
		public Toggle sfxToggle;
		[FoldoutGroup("References"), Required]
		public PieceSelector pieceSelector;
		[FoldoutGroup("References"), Required]
		public Text versionUI;

		[FoldoutGroup("References/Score"), Required]
		public GameObject scoreGroup;
		[FoldoutGroup("References/Score"), Required]
		public Text lastScore;
		[FoldoutGroup("References/Score"), Required]
		public ParticleSystem lastScoreParticles;
		[FoldoutGroup("References/Score"), Required]
		public Text bestScore;
		[FoldoutGroup("References/Score"), Required]
		public ParticleSystem bestScoreParticles;

		/// <summary>
		/// Set before assigning a toggle's isOn; the next ToggleMusic or ToggleSFX call consumes it
		/// and returns without acting.
		/// </summary>
		private bool ignoreNextToogle = false;

		public override string MenuName { get { return "Main Menu"; } }

		void Awake()
		{
			Instance = this;
		}

		void Start()
		{
			Initialize("Camera - After");
			
			if(versionUI != null)
				versionUI.text = System.Version ?? "";

			CameraManager.Instance.bloom.enabled = false;
			Music.Instance.VolumeFactor = volumeFactor;
			ignoreNextToogle = !Player.Instance.data.music;
			musicToggle.isOn = !Player.Instance.data.music;
			musicToggle.enabled = true;
			ignoreNextToogle = !Fennevo.Audio.SFX.Instance.data.enabled;
			sfxToggle.isOn = !Fennevo.Audio.SFX.Instance.data.enabled;
			sfxToggle.enabled = true;
			UpdateScoreUI();

			// First run only: hides tipContentToHide, shows the translated tip and adds it to the
			// player's seen tips so it is not shown again.
			if(!GameTip.HasShownTip(GameTip.Tip.MainMenu))
			{
				foreach(GameObject obj in tipContentToHide)
					obj.SetActive(false);
				GameTip.Show(I2.Loc.LocalizationManager.GetTranslation(tipTitle), I2.Loc.LocalizationManager.GetTranslation(tipDescription), GameTip.ShowMode.Beat, tipPosition);
                Player.Instance.data.tipsSeen.Add(GameTip.Tip.MainMenu);
			}

			Reveal(animateOnReveal, 1f);
			if(GameTip.HasShownTip(GameTip.Tip.MainMenu))
				DynamicGradient.TransitionBackground(backgroundSpeed, 2.5f, ()=> this == null);
		}

		public void StartGame()
		{
			if(GameTip.Instance != null)
				GameTip.Instance.Hide();

			// While the menu is still fading in, this retries every 0.15 s until alpha reaches 1,
			// so the game never starts mid-reveal.
			if(fadeInOutCanvas.alpha < 1)
			{
				Timing.CallDelayed(0.15f, ()=> StartGame());
				return;
			}
            
			foreach(PieceSelectorItem item in pieceSelector.items)
				item.FadeOut();
			Close();
			Timing.CallDelayed(gameStartDelay, Game.Instance.StartGame, gameObject);
		}

		public static void Show()
		{
			SceneManager.LoadSceneAsync("Main Menu", LoadSceneMode.Additive);
			Music.Restart(0.1f);
		}

		public void Reveal(bool forceAnimation = false, float duration = 0.35f)
		{
			base.Reveal(forceAnimation, duration);
			// Touch input on the piece selector is re-enabled on every reveal; items are
			// reactivated and faded in only for animated reveals.
			pieceSelector.touchArea.enabled = true;
			if(forceAnimation || animateOnReveal)
			{
				foreach(PieceSelectorItem item in pieceSelector.items)
				{
					item.gameObject.SetActive(true);
					item.FadeIn(duration);
				}
			}
		}

		public static void Close()
		{
			if(Instance == null)
				return;
			Instance.pieceSelector.touchArea.enabled = false;
			// Restores the music volume that Start lowered to volumeFactor.
			Music.Instance.VolumeFactor = 1f;
			Instance.lastScoreParticles.Pause();
			Instance.bestScoreParticles.Pause();
			// Pausing stops emission and Clear removes particles already on screen.
			Instance.lastScoreParticles.Clear();
			Instance.bestScoreParticles.Clear();
			Instance.Close(true);
		}

		public void ToggleMusic()
		{
			if(ignoreNextToogle)
			{
				ignoreNextToogle = false;
				return;
			}
			Player.Instance.ToggleMusic();
		}

		public void ToggleSFX()
		{
			if(ignoreNextToogle)
			{
				ignoreNextToogle = false;
				return;
			}
			Fennevo.Audio.SFX.Instance.Toggle();
		}

		public static void UpdateScoreUI()
		{
			if(Instance == null)
				return;
			Score score = Player.Instance.data.score;
			// Special means the last game matched a non-zero best, for example last 120 and best
			// 120.
			bool special = score.last == score.best && score.best != 0;
			Instance.lastScore.text = score.last + "";
			Instance.bestScore.text = score.best + "";

			// Disable animator controllers:
			Animator[] animators = Instance.scoreGroup.GetComponentsInChildren<Animator>();
			foreach(Animator anim in animators)
				anim.enabled = special;

			// Particles also need the last score to exceed minSpecialScore.
			if(special && score.last > GamePieceSettings.Instance.minSpecialScore)
			{
				Instance.lastScoreParticles.Play();
				Instance.bestScoreParticles.Play();
			}
		}
	}
}
