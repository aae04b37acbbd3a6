/*
 * Runs the game-over screen as its own additive scene. Start clears gameplay effects, swaps or
 * ducks the music, and chooses one of three score displays: the warm-up goal, the plain best
 * score, or an animated highscore reveal. Both buttons go through ReloadGame, which unloads the
 * Game scene and then loads it again. Update waits for that load to finish, then closes the menu
 * and either starts a round or shows the main menu.
 */
using System;
using System.Collections.Generic;
using Fennevo;
using Fennevo.Audio;
using Sirenix.OdinInspector;

using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Screens = UnityEngine.Analytics.ScreenName;

using MEC;

namespace DropnUp {
	public class GameOverMenu : Menu {

		/// <summary>
		/// Assigned in Start; the static Close and the button callbacks reach the menu through it.
		/// </summary>
		public static GameOverMenu Instance;

		[FoldoutGroup("Title")]
		[Required, LabelText("Default")]
		public GameObject defaultTitle;

		[FoldoutGroup("Title")]
		[Required, LabelText("Highscore")]
		public GameObject highscoreTitle;

		[FoldoutGroup("Score")]
		[Required]
		public Text score;

		[FoldoutGroup("Score")]
		[Required]
		public Animator scoreAnimator;

		[FoldoutGroup("VFX")]
		public bool playParticlesOnHighscore = true;

		[FoldoutGroup("Score")]
		[Required]
		public ParticleSystem scoreParticles;

		[FoldoutGroup("Score")]
		[Required]
		public Text bestScore;

		[FoldoutGroup("Score")]
		[LabelText("Progressively Animate Only When Best")]
		public bool progressivelyAnimateScoreOnlyWhenBest = true;
		
		[FoldoutGroup("Score")]
		[Required]
		public Text bestScoreLabel;

		[FoldoutGroup("Score")]
		[Required]
		public ParticleSystem bestScoreParticles;

		[FoldoutGroup("Score")]
		[Required]
		public ScoreProgressiveApplyAnimation scoreProgressiveApplyAnimation;

		[FoldoutGroup("References")]
		[Required]
		public MeshRenderer newGameButton;

		[FoldoutGroup("References")]
		[Required]
		public GameObject newGameButtonIcon;

		/// <summary>
		/// The menu's info group, faded out and back in by RemoveAdsUI while it covers the menu.
		/// </summary>
		[FoldoutGroup("References")]
		[Required]
		public CanvasGroup infoCanvas;

		[ToggleLeft]
		public bool instantlyRemoveButtons = false;

		[Required]
		public GameObject buttonsGroup;

		AudioSource musicSource;

		public override string MenuName => "Game Over Menu";


		void Start(){
			Initialize("Camera - After");
			Instance = this;

			// The Game scene's 3D viewer waits, disabled, for this screen: its fit reads Instance.
			if (Board3DViewer.IsAvailable)
				Board3DViewer.Instance.SetEnabled(true);

			ObjectManager.DestroyLayer("GameplayFX");

			if (Player.Instance.data.music){
				// PLAY MUSIC
				if (playDedicatedMusic){
					// Pauses the theme music and starts the game-over clip looping 0.6 s later;
					// with dedicated music off, the theme keeps playing at volumeFactor instead.
					Music.Pause(0.3f);
					Timing.CallDelayed(0.6f, delegate {
						Instance.musicSource = SFX.Play(gameOverMusic, duration: -1);
					});
				}else
					Music.Instance.VolumeFactor = volumeFactor;
			}


			// animate the highscore if new highscore has been achieved
			bool playHighscoreAnimation = Board.instance.isNewHighscore 
				&& Player.Instance.data.score.best > Board.instance.previousHighscore 
				&& Player.Instance.data.gamesPlayed > 1;

			// The warm-up goal is shown while that achievement is incomplete or the best score is
			// below its goal; with a goal of 50 and a best of 30, the score is shown against 50
			// under a Goal label, even after a new highscore.
			bool warmingUpEnabled = !Player.Instance.data.achievements.warmingUp.isCompleted
									|| Player.Instance.data.score.best < Player.Instance.data.achievements.warmingUp.goal;

			if (warmingUpEnabled){

				var goal = Player.Instance.data.achievements.warmingUp;

				score.text = string.Format("{0}", Board.instance.Score);
				bestScore.text = string.Format("{0}", goal.goal);
				bestScoreLabel.text = I2.Loc.ScriptLocalization.Achievement_Title.Goal;
				
			}else if (!playHighscoreAnimation && progressivelyAnimateScoreOnlyWhenBest){

				// With no highscore animation, best shows the larger of the round score and the
				// stored best.
				score.text = string.Format("{0}", Board.instance.Score);
				bestScore.text = string.Format("{0}", Mathf.Max(Board.instance.Score, Player.Instance.data.score.best));

			}else{

				Debug.Log($"Score {Board.instance.previousHighscore} beaten to {Board.instance.Score}!");

				// The best field starts at the previous highscore, and the round score is handed
				// to the progressive animation.
				bestScore.text = string.Format("{0}", Board.instance.previousHighscore);

				Debug.Log("Showing animation on game over");
				// The callback runs after the animation fades out, possibly after the menu has
				// closed, so it checks IsShowing before writing the new best and switching on the
				// highscore look.
				scoreProgressiveApplyAnimation.StartAnimation(Board.instance.Score, ()=> {
					// called when animation is done and faded out
					Debug.Log($"Highscore animation ended. Still showing game over menu <{IsShowing}> with null checks <{bestScore!=null},{Board.instance!=null}>");

					// do not call if already not showing
					if (!IsShowing) return;

					bestScore.text  = $"{Board.instance.Score}";
					SetHighscoreVFX(true);
				});
			}


			// Runs right after the animation starts, so the default title shows and the score
			// animator stays off until the callback switches them.
			SetHighscoreVFX(false);

			Reveal(false, 0.35f);
		}

		void Update(){
			// check if we can close the menu when the game scene is ready to show
			if (restartingGame || leavingGame){
				// select the game scene when open
				var game = SceneManager.GetSceneByName("Game");
				// restartingGame or leavingGame stays set until GetSceneByName reports the
				// reloaded Game scene as loaded; only then does the menu close.
				if (game.isLoaded){
					restartingGame = false;
					SceneManager.SetActiveScene(game);
					Time.timeScale = 1;
					Close();

					// restart here
					if (!leavingGame)
						Game.Instance.StartGame();
					else {
						MainMenu.Show();
						leavingGame = false;
					}
				}
			}
		}
		
		public static void Show(){
			// Loads additively, so the scenes already open stay loaded under the menu.
			SceneManager.LoadSceneAsync("Game Over Menu", LoadSceneMode.Additive);
		}

		/// <summary>
		/// Declared with new, so the button fade happens only when Hide is called through a
		/// GameOverMenu reference; the fade lasts zero seconds when animations are off.
		/// </summary>
		public new void Hide (bool allowAnimations = true){
			base.Hide(allowAnimations);
			InAnimator.Instance.FadeOut(newGameButton, allowAnimations ? 0.35f : 0);
		}

		public static void Close(){
			var inst = Instance;
			// Returns early when no game-over menu has started.
			if (inst == null) return;

			if (inst.instantlyRemoveButtons){
				DestroyImmediate(inst.buttonsGroup);
			}

			// With dedicated music, stops the game-over clip and brings the theme music back.
			if (Instance.playDedicatedMusic){
				if (Instance.musicSource!=null)
					Instance.musicSource.Stop();
				Music.Instance.source.UnPause();
				Music.Restart(1f);
			}else
				Music.Instance.VolumeFactor = 1f;

			// Pauses and clears both score particle systems, so nothing keeps playing while the
			// menu closes.
			Instance.scoreParticles.Pause();
			Instance.scoreParticles.Clear();
			Instance.bestScoreParticles.Pause();
			Instance.bestScoreParticles.Clear();

			inst.Close(true);
		}

		[FoldoutGroup("SFX"), ToggleLeft]
		public bool playDedicatedMusic = true;

		[FoldoutGroup("SFX")]
		[HideIf("playDedicatedMusic", true)]
		[Range(0f, 3f)]
		[Tooltip("The volume change to apply to the theme music while on game over")]
		public float volumeFactor = 0.5f;

		[FoldoutGroup("SFX")]
		[ShowIf("playDedicatedMusic", true)]
		[LabelText("Music")]
		[Tooltip("The clip to play during game over menu. If none, will keep playing the theme music.")]
		public Sound gameOverMusic;

		[HideInInspector]
		public bool restartingGame = false;

		[HideInInspector]
		public bool leavingGame = false;

		public void StartNewGame(){
			SFX.OnButtonClick();

			// invite for ad on start
			Action<bool> onClosed = (bool showedAd) => {
				Instance.ReloadGame();
				Instance.restartingGame = true;
			};

			AdsManager.Instance.
				OnGameOverLeave(onClosed);
		}

		public void GoToMainMenu(){
			SFX.OnButtonClick();
			AnalyticsEvent.ScreenVisit(Screens.MainMenu, 
				new Dictionary<string, object>{{"from_screen", "GameOver"}});

			ReloadGame();

			// Makes Update open the main menu instead of starting a round.
			leavingGame = true;
		}

		void ReloadGame(){
			DynamicGradient.SetIntensity(Theme.Background.intensity, 0);
			if (Theme.Background.dynamicGradient)
				DynamicGradient.Instance.GenerateNewGradient();
			Theme.instance.UpdateTimeOfDay();


			// System becomes the active scene before Game unloads, so objects created in the
			// meantime go into System.
			SceneManager.SetActiveScene(SceneManager.GetSceneByName("System"));
			SceneManager.UnloadSceneAsync("Game")
				.completed += (AsyncOperation _) => {

				Hide();
				Board3DViewer.Instance.SetEnabled(false);

				// After the unload, waits 0.1 s before calling Game.LoadScene, which also replaces
				// the stored loader that Game.Start reuses.
				Timing.CallDelayed(0.1f, delegate {
					Game.LoadScene();
				});

			};
		}

		public GameObject CurrentTitle {
			get {
				if (!highscoreTitle.activeInHierarchy)
					return defaultTitle;
				else return highscoreTitle;
			}
		}

		public void ShowHighscoreTitle(){
			highscoreTitle.SetActive(true);
			defaultTitle.SetActive(false);
		}

		public void ShowDefaultTitle(){
			defaultTitle.SetActive(true);
			highscoreTitle.SetActive(false);
		}

		public void SetHighscoreVFX(bool enabled){
			if (enabled){

				ShowHighscoreTitle();

				// The score must be strictly greater than minSpecialScore; with 100, a score of
				// exactly 100 plays no particles.
				if (playParticlesOnHighscore && Board.instance.Score > GamePieceSettings.Instance.minSpecialScore){
					HighscoreParticles.Instance.Play(true);
					scoreParticles.Play();
					bestScoreParticles.Play();
				}

			}else{
				ShowDefaultTitle();
			}

			// Turning the VFX off switches the title and the animator but leaves any playing
			// particles running.
			scoreAnimator.enabled = enabled;
		}
	}
}
