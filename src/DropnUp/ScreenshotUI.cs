/*
 * Rearranges the finished game for a square screenshot while this component is enabled and puts it
 * back when the component is disabled. OnEnable records the board and title heights, hides the 3D
 * viewer and ad banner, and fills in the score. It also boosts the highscore particles, stops
 * rain, moves the board and title to viewport-derived heights, and may shrink the board and its
 * pieces' particles. OnDisable undoes each step with the recorded values or inverse factors.
 * CaptureScreenshot waits a delay and then asks the viewport for a square capture.
 */
using System;
using Fennevo;
using MEC;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.UI;

namespace DropnUp
{
    public class ScreenshotUI : MonoBehaviour
    {
        [FoldoutGroup("References")]
        [Required]
        public Text scoreLabel;
        [FoldoutGroup("References")]
        [Required]
        public Text score;
        [FoldoutGroup("References")]
        [Required]
        public RectTransform title;

        [FoldoutGroup("Layout")]
        [Tooltip("The board offset from the screenshot's bottom, in world units.")]
        [SuffixLabel("World Units")]
        public float boardOffset = 0.2f;
        [FoldoutGroup("Layout")]
        [Tooltip("The title offset from the screenshot's bottom, in canvas units.")]
        [SuffixLabel("Canvas Units")]
        public float titleOffset = 0.05f;
        [FoldoutGroup("Layout")]
        [Tooltip("The scale to apply to the board, relative to its scale in the game over menu")]
        public float boardScaleRatio = 0.5127657f;

        [FoldoutGroup("Layout")]
        public Vector3 pieceParticlesPosition = new Vector3(0, 0, -0.2f);

        [FoldoutGroup("Layout")]
        [Range(0f, 3f)]
        public float highscoreParticlesMultiplier = 2f;

        /// <summary>
        /// Set only when OnEnable scaled the board, so OnDisable reverses the scale just in that
        /// case.
        /// </summary>
        private bool hasResizedBoard;

        private float boardOriginalY;
        private float titleOriginalY;

        /// <summary>
        /// Remembers that rain was stopped here, so OnDisable restarts it only then.
        /// </summary>
        private bool wasPlayingRain;

        public ViewportManager Viewport => ViewportManager.Instance;
        /// <summary>
        /// World y of the viewport point at x 0.5 and y (1 - Ratio) × ResponsiveRatio, at the
        /// board's depth, plus boardOffset.
        /// </summary>
        public float BoardTargetY => Viewport.ViewportPoint(0.5f, (1f - Viewport.Ratio) * Viewport.ResponsiveRatio, Board.instance.transform.position.z).y + boardOffset;
        /// <summary>
        /// Same kind of viewport point, converted to canvas units by canvasScalingFactor before
        /// titleOffset is added.
        /// </summary>
        public float TitleTargetY => Viewport.ViewportPoint(.5f, 1f - Viewport.Ratio, -Viewport.ViewportZ(0f)).y * Viewport.canvasScalingFactor + titleOffset;

        private void OnEnable()
        {
            // Captured before MoveBoard and MoveTitle run, so OnDisable can return to these
            // heights.
            boardOriginalY = Board.instance.transform.position.y;
            titleOriginalY = title.anchoredPosition.y;

            Board3DViewer.Instance.SetEnabled(false);
            AdsManager.Instance.HideBanner();

            scoreLabel.text = I2.Loc.LocalizationManager.GetTranslation(Board.instance.isNewHighscore ? "Title/Highscore" : "Stats/Score");
            score.text = $"{Board.instance.Score}";

            ApplyParticles(HighscoreParticles.Instance.particles, highscoreParticlesMultiplier);

            if(Rain.Instance.IsPlaying)
            {
                Rain.Instance.StopImmediate();
                wasPlayingRain = true;
            }

            MoveBoard(BoardTargetY);
            MoveTitle(TitleTargetY);

            hasResizedBoard = false;
            // The board shrinks when the viewer's scale factor is below 1 or play reached past the
            // static lines.
            if(Board3DViewer.Instance.ScaleFactor < 1 || Board.instance.LineReached > Board.instance.staticLines)
            {
                ScaleBoard(new Vector3(boardScaleRatio, boardScaleRatio, boardScaleRatio));
                ApplyPieceParticles(new Vector3(boardScaleRatio, boardScaleRatio, boardScaleRatio), pieceParticlesPosition);
                hasResizedBoard = true;
            }
        }

        private void OnDisable()
        {
            MoveBoard(boardOriginalY);
            if(hasResizedBoard)
            {
                // Multiplying by the reciprocal undoes the shrink: 0.5127657 and then about 1.95
                // gives back the original scale.
                ScaleBoard(new Vector3(1 / boardScaleRatio, 1 / boardScaleRatio, 1 / boardScaleRatio));
                ApplyPieceParticles(new Vector3(1 / boardScaleRatio, 1 / boardScaleRatio, 1 / boardScaleRatio), Vector3.zero);
            }

            ApplyParticles(HighscoreParticles.Instance.particles, 1 / highscoreParticlesMultiplier);

            if(wasPlayingRain) Rain.Instance.Play(true);
            wasPlayingRain = false;

            Board3DViewer.Instance.SetEnabled(true);
            MoveTitle(titleOriginalY);
            AdsManager.Instance.ShowBanner();
        }

        /// <summary>
        /// MEC waits delay seconds, then the viewport takes the square capture and passes the
        /// texture to the callback.
        /// </summary>
        public void CaptureScreenshot(Action<Texture2D> onScreenshotCaptured, float delay) => Timing.CallDelayed(delay, () => Viewport.CaptureSquareScreenshot(onScreenshotCaptured));

        private void MoveTitle(float targetY)
        {
            // anchoredPosition returns a copy, so the copy is changed and written back.
            var pos = title.anchoredPosition;
            pos.y = targetY;
            title.anchoredPosition = pos;
        }

        private void MoveBoard(float targetY)
        {
            var pos = Board.instance.gameObject.transform.position;
            float previousY = pos.y;
            pos.y = targetY;
            Board.instance.gameObject.transform.position = pos;

            // Baseline and distanceDescended shift by the same delta as the board, e.g. moving
            // from y 2 to 5 adds 3 to Baseline.y and subtracts 3 from distanceDescended.
            Board.instance.Baseline.y += pos.y - previousY;
            Board.instance.distanceDescended -= pos.y - previousY;
        }

        private void ScaleBoard(Vector3 scaleFactor) => Board.instance.gameObject.transform.localScale = Vector3.Scale(Board.instance.gameObject.transform.localScale, scaleFactor);

        private void ApplyPieceParticles(Vector3 scaleFactor, Vector3 position)
        {
            var pieces = Board.instance.Pieces.transform.GetComponentsInChildren<GamePiece>();
            foreach(var p in pieces)
            {
                // Only pieces whose particles are playing are adjusted, both when shrinking and
                // when restoring.
                if(p.particles == null || !p.particles.isPlaying) continue;

                var shape = p.particles.shape;
                shape.position = position;

                var main = p.particles.main;
                // Only the y factor is used, and maxParticles is rounded, e.g. 20 × 0.5127657
                // becomes 10.
                main.startSizeMultiplier *= scaleFactor.y;
                main.maxParticles = Mathf.RoundToInt(main.maxParticles * scaleFactor.y);

                var emission = p.particles.emission;
                emission.rateOverTimeMultiplier *= scaleFactor.y;

                // Clearing and then emitting maxParticles refills the system at its new size at
                // once instead of waiting for emission.
                p.particles.Clear();
                p.particles.Emit(main.maxParticles);
            }
        }

        private void ApplyParticles(ParticleSystem particles, float multiplier)
        {
            // A stopped system is left unchanged.
            if(!particles.isPlaying) return;

            var main = particles.main;
            // The cast truncates; with the default multiplier 2, 75 becomes 150 and the restore at
            // 0.5 gives 75.
            main.maxParticles = (int) (main.maxParticles * multiplier);

            var emission = particles.emission;
            emission.rateOverTimeMultiplier *= multiplier;

            particles.Clear();
            particles.Emit(main.maxParticles);
        }
    }
}
