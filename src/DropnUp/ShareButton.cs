/*
 * Shares a screenshot of the game through the native share sheet. Share hides the game-over UI,
 * shows the screenshot UI and asks it for a capture. The capture callback builds the message from
 * the localized text, hashtag and url, attaches the image and opens the sheet. A null capture goes
 * straight back to game over. When the sheet closes, OnShareFinished logs analytics, plays the
 * success particles and sound, and returns to game over. GoToGameOver swaps the two UIs back and
 * disables the 3D board viewer until a delayed check re-enables it.
 */
using Fennevo.Audio;
using MEC;
using Sirenix.OdinInspector;
using UnityEngine;
using VoxelBusters.NativePlugins;
using VoxelBusters.NativePlugins.Internal;
using UnityEngine.Analytics;
using Localization = I2.Loc.ScriptLocalization;

namespace DropnUp 
{
    public class ShareButton : MonoBehaviour
    {
        // Content
        [FoldoutGroup("Content")]
        public string hashtag = "#dropnup";
        [FoldoutGroup("Content")]
        public string url = "https://game.example/play/";

        // On Success
        [FoldoutGroup("On Success"), LabelText("Sound")]
        public SFX.Global successSound;

        [FoldoutGroup("On Success"), LabelText("    Duration"), MinValue(0)]
        public float successParticlesDuration = 3;
        [FoldoutGroup("On Success"), LabelText("Particles"), Required, AssetsOnly, Tooltip("Must be a Prefab with a ParticleSystem with `PlayOnAwake` enabled.")]
        public GameObject successParticles;
        

        // References
        [FoldoutGroup("References"), Required]
        public CanvasGroup gameOverUI;          // The game over UI
        [FoldoutGroup("References"), Required]
        public ScreenshotUI screenshotUI;       // The screenshot UI
        
        // Share
        public void Share()
        {
            // The button is untappable while the board viewer is transitioning
            if (Board3DViewer.Instance.transitioning)
                return;
            
            SFX.OnButtonClick();
            
            gameOverUI.gameObject.SetActive(false);
            screenshotUI.gameObject.SetActive(true);

            // Take screenshot
            screenshotUI.CaptureScreenshot((screenshot) =>
            {
                if (screenshot != null)
                {
                    var sheet = new ShareSheet();
                    // A one-element array is assigned, so its single entry is the enum's default,
                    // zero-valued member.
                    sheet.ExcludedShareOptions = new eShareOptions[1];
                    sheet.Text = Localization.Message.Share;

                    // A null hashtag or url skips its part. An empty string still adds its
                    // separator, for example a trailing space or two blank lines.
                    if (hashtag != null)
                        sheet.Text += " " + hashtag;
                
                    if (url != null)
                    {
                        sheet.Text += "\n\n" + url;
                        sheet.URL = url;
                    }

                    sheet.AttachImage(screenshot);
                    Destroy(screenshot);
                    
                    NPBinding.UI.SetPopoverPointAtLastTouchPosition();
                    NPBinding.Sharing.ShowView(sheet, OnShareFinished);
                }
                else
                {
                    GoToGameOver();
                }
            }, .65f);
        }
        
        /// <summary>
        /// The result is not inspected, so analytics, the success effects and the return to game
        /// over run for every outcome the sheet reports.
        /// </summary>
        private void OnShareFinished(eShareResult result)
        {
            DropnUpAnalytics.OnGameShared();
            
            OnSuccess();

            GoToGameOver();
        }

        // Process the success animation
        public void OnSuccess()
        {
            // The particle prefab plays on its own when spawned. The copy is destroyed after
            // successParticlesDuration seconds, and the null check covers a copy that is already
            // gone.
            var particles = Instantiate(successParticles);
            Timing.CallDelayed(successParticlesDuration, () =>
            {
                if (particles != null)
                    Destroy(particles);
            });
            SFX.Play(successSound);
        }

        // Goes to the game over screen
        private void GoToGameOver()
        {
            screenshotUI.gameObject.SetActive(false);
            gameOverUI.gameObject.SetActive(true);
            Board3DViewer.Instance.SetEnabled(false);
            // The viewer is re-enabled after two seconds only if it still exists and the
            // screenshot UI is destroyed or inactive. A Share started within that window therefore
            // keeps the viewer disabled.
            Timing.CallDelayed(2, () =>
            {
                if (Board3DViewer.Instance != null && (screenshotUI == null || !screenshotUI.gameObject.activeInHierarchy)) 
                    Board3DViewer.Instance.SetEnabled(true);
            });
        }
    }
}
