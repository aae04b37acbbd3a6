/*
 * Runs the pause overlay scene. On Start it lowers the music, syncs the sound toggles, shows the
 * current and best score, optionally blurs the camera and reveals itself. Restart and
 * go-to-main-menu both reload the Game scene and set a flag; Update finishes once Game reports
 * loaded. At that point it restores the time scale, closes this menu, restarts the music, and then
 * either starts a new game or opens the main menu after 0.3 s. While neither flag is set, Options
 * resumes play.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using MEC;
using UnityEngine.Analytics;
using UnityEngine.SceneManagement;
using Sirenix.OdinInspector;
using Fennevo;

namespace DropnUp
{
	public class PauseMenu : Menu
	{
		public static PauseMenu instance;

		[FoldoutGroup("SFX")]
		[Range(0, 3), Tooltip("The volume change to apply to the music while in pause")]
		public float volumeFactor = 0.33f;

		public bool blur = true;

		[FoldoutGroup("References"), Required]
		public Toggle musicToggle;
		[FoldoutGroup("References"), Required]
		public Toggle sfxToggle;

		[FoldoutGroup("Score")]
		public GameObject scoreGroup;
		[FoldoutGroup("Score")]
		public Text score;
		[FoldoutGroup("Score")]
		public Text bestScore;

		[Required]
		public GameObject buttonsGroup;

		/// <summary>
		/// Set right after ReloadGame; while either is true, Update polls for the loaded Game scene
		/// instead of reading input.
		/// </summary>
		private bool restartingGame = false;
		private bool leavingGame = false;
		private bool ignoreNextToogle = false;

		public override string MenuName { get { return "Pause Menu"; } }

		void Start()
		{
			Initialize("Camera - After");
            
			instance = this;
			int points = Board.instance.Score;

			Music.Instance.VolumeFactor = volumeFactor;
			ignoreNextToogle = !Player.Instance.data.music;
			musicToggle.isOn = !Player.Instance.data.music;
			musicToggle.enabled = true;
			ignoreNextToogle = !Fennevo.Audio.SFX.Instance.data.enabled;
			sfxToggle.isOn = !Fennevo.Audio.SFX.Instance.data.enabled;
			sfxToggle.enabled = true;

			score.text = points + "";
			// The best shown includes this run: 150 points against a saved best of 120 shows 150,
			// and that counts as special.
			bestScore.text = Mathf.Max(points, Player.Instance.data.score.best) + "";
			bool special = points >= Player.Instance.data.score.best;

			// Disable animator controllers:
			Animator[] animators = scoreGroup.GetComponentsInChildren<Animator>();
			foreach(Animator anim in animators)
				anim.enabled = special;

			if(blur)
				CameraManager.Instance.SetBlur(true, false);
			Reveal();
		}

		void Update()
		{
			if(restartingGame || leavingGame)
			{
				Scene gameScene = SceneManager.GetSceneByName("Game");
				if(gameScene.isLoaded)
				{
					restartingGame = false;
					SceneManager.SetActiveScene(gameScene);
					Time.timeScale = 1;
					Close();
					Music.Restart(1f);
					if(!leavingGame)
						Game.Instance.StartGame();
					else
					{
						Timing.CallDelayed(0.3f, MainMenu.Show);
						leavingGame = false;
					}
				}
			}
			else if(Input.GetButtonDown("Options"))
				ResumeGame();
		}

		public static void Show()
		{
			// Loads the scene only when no pause menu instance exists.
			if(instance == null)
				SceneManager.LoadSceneAsync("Pause Menu", LoadSceneMode.Additive);
		}

		public void Reveal(bool forceAnimation = false, float duration = 0.35f)
		{
			base.Reveal(forceAnimation, duration);
			Physics.SyncTransforms();
		}

		public new void Hide(bool allowAnimations = true)
		{
			// The base hide runs one frame later.
			System.RunOnNextFrame(()=> base.Hide(allowAnimations), null);
		}

		public static void Close()
		{
			if(instance == null)
				return;
			Music.Instance.VolumeFactor = 1f;
			if(instance.blur)
				CameraManager.Instance.SetBlur(false, true);
			instance.Close(true);
		}

		public void ResumeGame()
		{
			Fennevo.Audio.SFX.OnButtonClick();
			// Destroying the buttons at once stops any further presses while the board resumes.
			DestroyImmediate(buttonsGroup);
			Board.instance.Resume();
		}

		public void RestartGame()
		{
			Fennevo.Audio.SFX.OnButtonClick();
            // The ads manager runs first; the reload happens one frame after its callback, whether
            // or not an ad was shown.
            Action<bool> onClosed = delegate(bool showedAd)
            {
				System.RunOnNextFrame(()=>
					{
						EventManager.Trigger_OnGameRestarted();
						Hide();
						ReloadGame();
						restartingGame = true;
					}, null);
			};
			AdsManager.Instance.OnGameRestarting(onClosed);
		}

		public void GoToMainMenu()
		{
			Fennevo.Audio.SFX.OnButtonClick();
			Dictionary<string, object> data = new Dictionary<string, object>();
			data.Add("from_screen", ScreenName.Pause);
			AnalyticsEvent.ScreenVisit(ScreenName.MainMenu, data);
			ReloadGame();
			// Update opens the main menu once Game is loaded again.
			leavingGame = true;
		}

		public void ToggleMusic()
		{
			if(ignoreNextToogle)
			{
				ignoreNextToogle = false;
				return;
			}
			Fennevo.Audio.SFX.OnButtonClick();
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

		/// <summary>
		/// After the tutorial, resets the background intensity, regenerates the gradient if it is
		/// dynamic, and updates the time of day. It then closes the in-game menu and loads Game
		/// additively once its unload completes.
		/// </summary>
		void ReloadGame()
		{
			if(Player.Instance.data.hasCompletedTutorial)
			{
				DynamicGradient.SetIntensity(Theme.Background.intensity, 0f);
				if(Theme.Background.dynamicGradient)
					DynamicGradient.Instance.GenerateNewGradient();
				Theme.instance.UpdateTimeOfDay();
			}
			InGameMenu.Close();
			SceneManager.UnloadSceneAsync("Game").completed += delegate(AsyncOperation async){	
				SceneManager.LoadSceneAsync("Game", LoadSceneMode.Additive);
			};
		}
	}
}
