/*
 * Runs the in-game HUD overlay. It builds one heart image per life from a template and keeps their
 * sprites in step with the board's remaining lives. It also spawns short-lived floating gameplay
 * messages and shows a highscore banner. Instance is set in Start and cleared by Close; while it
 * is null, the static Hide, Close, ClearGameplayMessages and ShowTextAt do nothing, and Show loads
 * the scene instead. Pausing goes through PauseGame, which hides this menu and opens the pause
 * menu only if the board agrees to pause; it can be triggered by the Options button, by losing
 * focus, or by the app being paused.
 */
using System;
using System.Collections.Generic;
using MEC;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using Sirenix.OdinInspector;
using UnityEngine.Analytics;

namespace DropnUp
{
	[RequireComponent(typeof(CanvasGroup))]
	public class InGameMenu : Menu
	{
		/// <summary>
		/// Initialized with an empty delegate so raising it never needs a null check, even with no
		/// subscribers.
		/// </summary>
		public static event Action onShow = delegate{};
		public static event Action onHide = delegate{};

		/// <summary>
		/// Set in Start and cleared by Close, so it is null before the scene starts and after
		/// closing; the static members check it before use.
		/// </summary>
		public static InGameMenu Instance;

		[FoldoutGroup("Lives")]
		public Image heart;
		[FoldoutGroup("Lives")]
		public float heartsMargin = 0.075f;
		[FoldoutGroup("Lives")]
		public Sprite FilledHeart;
		[FoldoutGroup("Lives")]
		public Sprite EmptyHeart;
		[FoldoutGroup("Lives")]
		public Sprite ExtraHeart;

		/// <summary>
		/// One clone per life, index 0 leftmost; sized from Board.instance.lives in Start, and
		/// UpdateHearts indexes it with that same count.
		/// </summary>
		private Image[] hearts;

		[FoldoutGroup("Gameplay Messages")]
		[LabelText("Template"), Required]
		public Text gameplayMessageTemplate;
		[FoldoutGroup("Gameplay Messages")]
		[LabelText("Shadow"), Required]
		public RawImage gameplayMessageShadow;
		[FoldoutGroup("Gameplay Messages")]
		[LabelText("Fade out Start"), Range(0, 1), Tooltip("In which moment the Gameplay Messages should start to fade out, from [0..1] of their appear duration.")]
		public float textFadeOutStartProgress = 0.75f;
		[FoldoutGroup("Gameplay Messages")]
		[LabelText("Min Interval"), Tooltip("The minimum amount of seconds to wait between showing messages"), Range(0, 1)]
		public float textMinInterval = 0.1f;
		/// <summary>
		/// Time.time when the last message started, used to keep messages at least textMinInterval
		/// apart.
		/// </summary>
		private float lastTextTime = 0f;

		[FoldoutGroup("Highscore Message")]
		[LabelText("Text"), Required]
		public GameObject highscoreMessageText;
		[FoldoutGroup("Highscore Message")]
		[LabelText("Duration"), Range(0, 7)]
		public float highscoreMessageDuration = 4f;
		[Tooltip("The offset Y relative to the gameplay messages position.")]
		public float highscoreMessageOffsetY = -.59f;

		public override string MenuName {
			get {
				return "In-Game Menu";
			}
		}

		void Start()
		{
			Initialize("Camera - After");
            
			Instance = this;
			ClearGameplayMessages();

			// Create lives:
			int lives = Board.instance.lives;
			// The template is enabled while cloning so every clone starts enabled, then disabled
			// again once all clones exist.
			heart.enabled = true;
			hearts = new Image[lives];
			for(int i = 0; i < lives; i++)
			{
				hearts[i] = Instantiate(heart, heart.transform.position, Quaternion.identity, heart.transform.parent);
            	hearts[i].name = "Heart " + (i + 1);
				RectTransform rt = hearts[i].GetComponent<RectTransform>().transform as RectTransform;
				Vector3 position = rt.position;
				// Example: X scale 1 and margin 0.075 put the third heart (i = 2) 2.15 units right
				// of the template.
				position.x += (heart.transform.localScale.x + heartsMargin) * i;
            	rt.position = position;
			}
			heart.enabled = false;
			UpdateHearts();

			// Begin:
			Reveal(true, 1f);
		}

		void Update()
		{
			// Only acts while the board is running, so the button does nothing on a stopped board.
			if(Input.GetButtonDown("Options") && Board.instance.isRunning)
				PauseGame();
		}

		protected void OnEnable()
		{
			base.OnEnable();
			EventManager.Instance.OnGameStarted += OnGameStarted;
			EventManager.Instance.OnGamePaused += OnGamePaused;
			EventManager.Instance.OnRankedUp += OnRankedUp;
		}

		protected void OnDisable()
		{
			base.OnDisable();
			EventManager.Instance.OnGameStarted -= OnGameStarted;
			EventManager.Instance.OnGamePaused -= OnGamePaused;
			EventManager.Instance.OnRankedUp -= OnRankedUp;
		}

		void OnApplicationPause(bool paused)
		{
			// Backgrounding the app pauses the game through the same path as the Options button.
			if(paused)
				PauseGame();
		}

		void OnApplicationFocus(bool hasFocus)
		{
			if(!hasFocus)
				PauseGame();
		}

		void OnGameStarted()
		{
			UpdateHearts();
		}

		void OnGamePaused()
		{
			ClearGameplayMessages();
		}

		public void OnGameStopped()
		{
		}

		public void PauseGame()
		{
			// When Board.Pause returns false, nothing else happens: no click sound, and the menus
			// stay as they are.
			if(!Board.instance.Pause())
				return;
			Fennevo.Audio.SFX.OnButtonClick();
			OnGameStopped();
			// Hide only zeroes the alpha and keeps Instance, unlike Close, so this menu can be
			// revealed again later.
			Hide();
			PauseMenu.Show();
		}

		public void OnLivesChanged(int current, int previous)
		{
			UpdateHearts();
		}

		/// <summary>
		/// Places the banner at the board's centred message point shifted by
		/// highscoreMessageOffsetY, and hides it after highscoreMessageDuration seconds. The
		/// delayed callback rechecks for null because the object may be destroyed by then.
		/// </summary>
		public void OnHighscoreBeaten()
		{
			if(highscoreMessageText == null)
				return;
			highscoreMessageText.SetActive(true);
			Vector3 position = Board.instance.CenteredMessagePosition;
			position.y += highscoreMessageOffsetY;
			highscoreMessageText.transform.position = position;
			Timing.CallDelayed(highscoreMessageDuration, ()=>{
				if(highscoreMessageText != null)
					highscoreMessageText.SetActive(false);
			});
		}

		void OnRankedUp(Rank rank)
		{
			// A rank-up hides the banner at once, even if its hide timer is still pending.
			if(highscoreMessageText != null)
				highscoreMessageText.SetActive(false);
		}

		/// <summary>
		/// Hearts with index below RemainingLives are filled and the rest empty; for example, lives
		/// 3 and RemainingLives 2 give filled, filled, empty. On an extra life with an ExtraHeart
		/// sprite set, filled hearts use ExtraHeart and empty ones are disabled. Each heart's
		/// Animator gets the matching "filled" bool.
		/// </summary>
		public void UpdateHearts()
		{
			bool extra = ExtraHeart != null && Board.instance.isExtraLife;
			for(int i = 0; i < Board.instance.lives; i++)
			{
				if(Board.instance.RemainingLives > i)
				{
					hearts[i].enabled = true;
					hearts[i].sprite = extra ? ExtraHeart : FilledHeart;
					hearts[i].GetComponent<Animator>().SetBool("filled", true);
				}
				else
				{
					hearts[i].sprite = EmptyHeart;
					hearts[i].GetComponent<Animator>().SetBool("filled", false);
					hearts[i].enabled = !extra;
				}
			}
		}

		/// <summary>
		/// Destroys every object carrying the template's tag except the template itself, keeping
		/// inactive ones when activeOnly is true, then hides the shadow. Does nothing while
		/// Instance or the template is null.
		/// </summary>
		public static void ClearGameplayMessages(bool activeOnly = false)
		{
			if(Instance == null || Instance.gameplayMessageTemplate == null)
				return;
			GameObject[] messages = GameObject.FindGameObjectsWithTag(Instance.gameplayMessageTemplate.tag);
			foreach(GameObject message in messages)
			{
				if(message.Equals(Instance.gameplayMessageTemplate))
					continue;
				if(activeOnly && !message.activeInHierarchy)
					continue;
				Destroy(message);
			}
			if(Instance.gameplayMessageShadow != null)
				Instance.gameplayMessageShadow.gameObject.SetActive(false);
		}

		/// <summary>
		/// Starts the animation coroutine on the current instance; with no instance, the message is
		/// dropped.
		/// </summary>
		public static void ShowTextAt(string text, Vector3 position, int fontSize, bool shadow, float duration = 1f, float moveSpeed = 13.5f, float targetScale = 0.5f)
		{
			if(Instance != null)
				Timing.RunCoroutine(Instance._ShowTextAt(text, position, fontSize, shadow, duration, moveSpeed, targetScale));
		}

		/// <summary>
		/// Spaces messages by textMinInterval, then clones the template under its parent at the
		/// given position. Each frame it scales the clone toward targetScale, moves it up by
		/// moveSpeed units per second, and fades it past textFadeOutStartProgress. The clone is
		/// destroyed when progress passes 1 or when the board pauses.
		/// </summary>
		IEnumerator<float> _ShowTextAt(string text, Vector3 position, int fontSize, bool shadow, float duration, float moveSpeed, float targetScale)
		{
			if(this.gameplayMessageTemplate == null)
				yield break;
			shadow = false;
			float timeSinceLastText = Time.time - lastTextTime;
			// Example: with interval 0.1 and the last message 0.04 s ago, this one waits 0.06 s.
			if(timeSinceLastText < textMinInterval)
			{
				yield return Timing.WaitForSeconds(textMinInterval - timeSinceLastText);
				// The menu can be destroyed during the wait, so the coroutine stops instead of
				// touching it.
				if(this == null)
					yield break;
			}
			lastTextTime = Time.time;
			position.z = -3;
			GameObject _text = Instantiate(this.gameplayMessageTemplate.gameObject, this.gameplayMessageTemplate.transform.parent);
			_text.SetActive(true);
			Fennevo.ObjectManager.SetResponsivePositioning(_text, position, System.MainCamera);
			Text textComponent = _text.GetComponent<Text>();
			textComponent.text = text;
			textComponent.fontSize = fontSize;
			Color textColor = textComponent.color;
			float startingAlpha = textColor.a;
			Vector2 startScale = new Vector2(_text.transform.localScale.x, _text.transform.localScale.y);
			// targetScale is relative to the clone's starting X scale: 0.5 ends at half size.
			targetScale *= startScale.x;
			Color shadowColor = gameplayMessageShadow.color;
			float shadowAlpha = gameplayMessageShadow.color.a;
			if(shadow)
			{
				gameplayMessageShadow.gameObject.SetActive(true);
			}
			Vector3 animationPos = _text.transform.localPosition;
			float progress = 0;
			// Exits early as soon as the board pauses; OnGamePaused also clears the messages.
			while(progress <= 1 && !Board.instance.isPaused)
			{
				// Advances by the fraction of duration elapsed: duration 1 and a 0.02 s frame add
				// 0.02.
				progress += Timing.DeltaTime / duration;
				_text.transform.localScale = new Vector3(Mathf.Lerp(startScale.x, targetScale, progress), Mathf.Lerp(startScale.y, targetScale, progress), 0f);
				if(moveSpeed != 0)
				{
					animationPos.y += moveSpeed*Timing.DeltaTime;
					_text.transform.localPosition = animationPos;
				}
				if(progress >= textFadeOutStartProgress)
				{
					// Remaps progress from [fadeStart, 1] to [0, 1]: with fadeStart 0.75 and
					// progress 0.875, the factor is 0.125 * 4 = 0.5, so alpha is halfway to zero.
					textColor.a = Mathf.Lerp(startingAlpha, 0, (progress - textFadeOutStartProgress) * (1f / (1f - textFadeOutStartProgress)));
					textComponent.color = textColor;
					if(shadow)
					{
						shadowColor.a = Mathf.Lerp(shadowAlpha, 0, (progress - textFadeOutStartProgress) * (1f / (1f - textFadeOutStartProgress)));
						gameplayMessageShadow.color = shadowColor;
					}
				}
				yield return 0;
				// ClearGameplayMessages can destroy the tagged clone between frames, so the loop
				// exits without using it.
				if(this == null || _text == null)
					yield break;
			}
			Destroy(_text);
			if(shadow)
			{
				gameplayMessageShadow.gameObject.SetActive(false);
				shadowColor.a = shadowAlpha;
				gameplayMessageShadow.color = shadowColor;
			}
		}

		public void Reveal(bool forceAnimation = false, float duration = 0.35f)
		{
			onShow();
			base.Reveal(forceAnimation, duration);
		}

		/// <summary>
		/// Reuses a live instance; otherwise it loads the scene additively, and that scene's Start
		/// reveals it.
		/// </summary>
		public static void Show()
		{
			if(Instance != null)
			{
				Instance.Reveal(false, 0.35f);
				return;
			}
			SceneManager.LoadSceneAsync("In-Game Menu", LoadSceneMode.Additive);
		}

		public static void Close()
		{
			if(Instance == null)
				return;
			// onHide is raised only while the menu is visible, so a menu already hidden by Hide
			// does not report a second hide.
			if(Instance.fadeInOutCanvas.alpha > 0)
				onHide();
			Instance.Close(true);
			// Later static calls do nothing until the scene starts again.
			Instance = null;
		}

		public static void Hide(bool allowAnimations = true)
		{
			if(Instance == null)
				return;
			onHide();
			Instance.CancelReveal();
			// Hidden instantly by zeroing alpha; Instance stays set so Show can reveal it again.
			Instance.fadeInOutCanvas.alpha = 0;
		}
	}
}
