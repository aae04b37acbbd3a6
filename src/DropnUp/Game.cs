/*
 * Starts rounds in the additively loaded Game scene. The static Start loads that scene if needed,
 * then applies the chosen piece, background, bloom and intro messages and begins a round through
 * the scene's Game instance. StartGame resets the camera and the sound queue, waits one frame,
 * then shows the ground and raises the game-started event. The ground stays hidden until a round
 * starts.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using MEC;
using UnityEngine;
using UnityEngine.SceneManagement;

using Fennevo.Audio;
using UnityEngine.Analytics;

namespace DropnUp {
	public class Game : MonoBehaviour {

		public static Game Instance {get; private set;}

		[HideInInspector]
		public bool started;

		void Awake(){
			Instance = this;
		}

		void Start(){
			SceneManager.SetActiveScene(SceneManager.GetSceneByName("Game"));

			if (!started){
				Board.instance.ground.SetActive(false);
			}
		}

		public void StartGame(){
			StartGame(null);
		}

		public void StartGame(Action onGameStarted){
			// CancelWith ties the coroutine to this GameObject, so unloading the Game scene
			// partway through stops it.
			Timing.RunCoroutine(_StartGame(onGameStarted).CancelWith(gameObject));
		}

		IEnumerator<float> _StartGame(Action onGameStarted){
			CameraManager.Instance.ResetCamera(false);

			// cancel any sound in the queue
			SFX.Clear(false);

			// wait for end of frame
			yield return 0f;

			Board.instance.ground.SetActive(true);
			EventManager.Trigger_OnGameStarted();
			started = true;

			// invoke callback
			if (onGameStarted!=null)
				onGameStarted();
		}




		/// <summary>
		/// Holds the most recent Game scene load, so that calls made while it is still loading add
		/// their callbacks to that same operation instead of starting a second load.
		/// </summary>
		static AsyncOperation sceneLoader;
		public static void Start(PieceProfile piece, Action onGameStarted = null, params GameIntro.Message[] messages){
			// when game scene is loaded
			Action onSceneLoaded = () => {
				// make the game scene active
				SceneManager.SetActiveScene(SceneManager.GetSceneByName("Game"));
			
				// apply a random background
				if (!piece.EnablesCurrentBackground){
					Player.Instance.SelectBackground(piece.backgrounds[0]);
					Theme.instance.ApplyBackground();
				}

				CameraManager.Instance.bloom.enabled = piece.enableBloom;

				// apply piece
				Player.Instance.SelectPiece(piece);
				Theme.instance.ApplyPiece();

				Music.Restart();

				GameIntro.Instance.messages = messages;

				// start the game, then invoke callback
				Instance.StartGame(onGameStarted);
			};

			// Instance used in the callback belongs to the Game object of the newly loaded scene,
			// so the callback runs only once the scene is loaded.
			if (!SceneManager.GetSceneByName("Game").isLoaded){

				// check whether game scene is being loaded, and further stack callback on load
				(sceneLoader != null ? sceneLoader : LoadScene()).completed += 
					(AsyncOperation _) => onSceneLoaded();

			}else{
				// game scene is already loaded
				onSceneLoaded();
			}
		}

		public static AsyncOperation LoadScene(){
			return sceneLoader = SceneManager.LoadSceneAsync("Game", LoadSceneMode.Additive);
		}

	}
}
