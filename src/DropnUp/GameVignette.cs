/*
 * Shows a full-screen vignette once the board has descended far enough, and fades it out when the
 * game ends. OnEnable hides the image and subscribes to piece landings and game completion, and
 * each landing compares Board.instance.LinesDescended with showAfterLinesDescended.
 */
using UnityEngine;
using UnityEngine.UI;
using Fennevo;
using Sirenix.OdinInspector;

namespace DropnUp
{
    public class GameVignette : MonoBehaviour
    {
        [Tooltip("The amount of lines descended to start showing the vignette.")]
        public int showAfterLinesDescended = 2;

        [Required]
        public RawImage vignette;

        void OnEnable()
        {
            vignette.enabled = false;
            EventManager.Instance.OnPieceLanded += OnPieceLanded;
            EventManager.Instance.OnGameCompleted += OnGameCompleted;
        }

        void OnDisable()
        {
            EventManager.Instance.OnPieceLanded -= OnPieceLanded;
            EventManager.Instance.OnGameCompleted -= OnGameCompleted;
        }

        void OnPieceLanded(GamePiece piece, int[] lines)
        {
            if (Board.instance != null && Board.instance.LinesDescended >= showAfterLinesDescended)
            {
                Show();
                // Unsubscribing after the first Show keeps later landings from restarting the
                // fade-in; the handler is only subscribed again by the next OnEnable.
                EventManager.Instance.OnPieceLanded -= OnPieceLanded;
            }
        }

        void OnGameCompleted(int score, int lineReached, float gameDuration)
        {
            Hide();
        }

        public void Show()
        {
            vignette.enabled = true;
            InAnimator.Instance.FadeIn(vignette.gameObject, 1, 1.0f);
        }

        public void Hide()
        {
            // The image is disabled only in the fade-out callback, so it stays visible for the
            // whole 0.35 second fade.
            InAnimator.Instance.FadeOut(vignette.gameObject, 0.35f, () => vignette.enabled = false);
        }
    }
}
