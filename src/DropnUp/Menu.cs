/*
 * Base for menus that each live in a scene named by MenuName. Initialize points every canvas at a
 * camera. Reveal and Hide turn the buttons, toggles and instantly hidden objects on or off and
 * fade the canvas group and the listed renderers. Close hides the menu and then, after
 * unloadDelay, unloads its scene. Reveal keeps its fade-in coroutine handles so Hide can stop them
 * first, and the isClosing flag lets a game pause cut a pending close short by unloading at once.
 */
using System.Collections.Generic;
using MEC;
using Sirenix.OdinInspector;
using Fennevo;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace DropnUp
{
    public abstract class Menu : MonoBehaviour
    {
        /// <summary>
        /// Used as the scene name; Unload does nothing unless a loaded scene has this name.
        /// </summary>
        public abstract string MenuName {get;}

        [Required]
        public Canvas[] canvas;

        /// <summary>
        /// Inspector check that passes when the delay is at least 0.425 s or hide animation is off;
        /// Hide's own fades last 0.35 s.
        /// </summary>
        [ValidateInput("_PreventNoDelayOnHideAnimation", "Unload delay can't be lower than 0.425 sec if animation on hide is enabled", InfoMessageType.Error)]
        public float unloadDelay = 3f;

        public bool animateOnReveal = true;
        public bool animateOnHide = true;

        [Tooltip("The list of objects that have a transparent material to support fade in/out transitions")]
        public List<Renderer> fadeInOutObjects = new List<Renderer>();

        [Tooltip("The canvas to fade in/out when showing/closing the menu")]
        [Required]
        [LabelText("Fade In/Out Canvas")]
        public CanvasGroup fadeInOutCanvas;

        [Tooltip("The list of object to let instantly hide when closing the menu")]
        public List<GameObject> instantlyHideObjects = new List<GameObject>();

        public List<Button> buttons = new List<Button>();
        public List<Toggle> toggles = new List<Toggle>();

        /// <summary>
        /// Cleared before each animated Reveal adds to it, so CancelReveal stops only the latest
        /// reveal's fades.
        /// </summary>
        private List<CoroutineHandle> fadeInHandles = new List<CoroutineHandle>();

        private CoroutineHandle closeHandle;
        /// <summary>
        /// True from Close until the delayed unload runs or a pause forces the unload.
        /// </summary>
        private bool isClosing;

        public bool IsShowing {get; protected set;}

        private bool _PreventNoDelayOnHideAnimation(float unloadDelay) => unloadDelay >= 0.425f || !animateOnHide;

        /// <summary>
        /// Subscribing here and unsubscribing in OnDisable keeps a disabled menu from reacting to
        /// pauses.
        /// </summary>
        protected void OnEnable()
        {
            EventManager.Instance.OnGamePaused += OnGamePaused;
        }

        protected void OnDisable()
        {
            EventManager.Instance.OnGamePaused -= OnGamePaused;
        }

        /// <summary>
        /// A pause during a pending close kills the delayed call and unloads right away; with
        /// nothing closing, a pause does nothing.
        /// </summary>
        private void OnGamePaused()
        {
            if(isClosing)
            {
                isClosing = false;
                Timing.KillCoroutines(closeHandle);
                Unload();
            }
        }

        /// <summary>
        /// A null name uses System.MainCamera; any other name is resolved through
        /// CameraManager.FindCamera, and every canvas gets the resulting camera.
        /// </summary>
        public void Initialize(string targetCameraName = null)
        {
            IsShowing = true;

            var camera = targetCameraName switch {
                null => System.MainCamera,
                var cameraName => CameraManager.FindCamera(cameraName)
            };

            foreach(var c in canvas)
                c.worldCamera = camera;
        }

        public void Reveal(bool forceAnimation = false, float duration = 0.35f)
        {
            IsShowing = true;
            fadeInOutCanvas.interactable = true;

            // Gives back what Hide turned off, so a menu revealed again is usable.
            foreach(var b in buttons)
                if(b != null) b.enabled = true;
            foreach(var t in toggles)
                if(t != null) t.enabled = true;
            foreach(var o in instantlyHideObjects)
                if(o != null) o.SetActive(true);

            // forceAnimation fades in even when animateOnReveal is off; without either, the canvas
            // alpha is left as it is.
            if(forceAnimation || animateOnReveal)
            {
                fadeInHandles.Clear();
                fadeInHandles.Add(InAnimator.Instance.FadeIn(fadeInOutCanvas, duration));
                foreach(var o in fadeInOutObjects)
                {
                    if(o == null) continue;

                    // MeshRenderers go through the renderer overload; every other Renderer is
                    // faded through its GameObject.
                    switch(o)
                    {
                        case MeshRenderer:
                            fadeInHandles.Add(InAnimator.Instance.FadeIn(o as MeshRenderer, duration));
                            break;
                        default:
                            fadeInHandles.Add(InAnimator.Instance.FadeIn(o.gameObject, duration));
                            break;
                    }
                }
            }
        }

        public void CancelReveal()
        {
            for(int i = 0; i < fadeInHandles.Count; i++)
                Timing.KillCoroutines(fadeInHandles[i]);
        }

        public void Hide(bool allowAnimations = true)
        {
            IsShowing = false;
            // Stops any fade-in still running from Reveal before the fade-out starts.
            CancelReveal();

            foreach(var b in buttons)
                if(b != null) b.enabled = false;
            foreach(var t in toggles)
                if(t != null) t.enabled = false;

            foreach(var o in instantlyHideObjects)
                if(o != null) o.SetActive(false);

            // Without animation the alpha drops to 0 at once, which is the value Close's delayed
            // check looks for.
            if(animateOnHide && allowAnimations)
            {
                InAnimator.Instance.FadeOut(fadeInOutCanvas, 0.35f);
                fadeInOutCanvas.interactable = false;

                foreach(var o in fadeInOutObjects)
                {
                    if(o == null || o.gameObject == null) continue;

                    switch(o)
                    {
                        case MeshRenderer:
                            InAnimator.Instance.FadeOut(o as MeshRenderer, 0.35f);
                            break;
                        default:
                            InAnimator.Instance.FadeOut(o.gameObject, 0.35f);
                            break;
                    }
                }
            }
            else fadeInOutCanvas.alpha = 0;
        }

        public void Close(bool animate = true)
        {
            Hide(animate);
            isClosing = true;
            // After unloadDelay (3 s by default) the scene unloads only if the canvas alpha is
            // still 0, so a menu whose alpha was raised again before then stays loaded.
            closeHandle = Timing.CallDelayed(unloadDelay, () =>
            {
                isClosing = false;
                if(fadeInOutCanvas != null && fadeInOutCanvas.alpha == 0) Unload();
            }, gameObject);
        }

        /// <summary>
        /// Checking IsValid first skips the unload when no loaded scene has this name, for example
        /// on a second call after the scene is gone.
        /// </summary>
        private void Unload()
        {
            if(SceneManager.GetSceneByName(MenuName).IsValid())
                SceneManager.UnloadSceneAsync(MenuName);
        }
    }
}
