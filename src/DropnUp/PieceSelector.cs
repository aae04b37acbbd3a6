/*
 * Carousel of the theme's available pieces that keeps the player's selected piece and the scene's
 * look in step with the focused item. Start refocuses the saved piece and starts music. Once the
 * carousel has stopped on a new item, Update applies that piece's sky particles, background, bloom
 * and music. Owned pieces are selected and applied, while locked ones are only previewed.
 * currentItemTheme remembers the last item handled, so each stop is processed once.
 */
using System.Collections.Generic;
using Fennevo;
using Fennevo.Audio;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace DropnUp
{
    public sealed class PieceSelector : Fennevo.UI.CarouselView
    {
        [Tooltip("Whether to start playing the musics of locked themes on focus.")]
        public bool previewLockedMusics;

        [FoldoutGroup("Subsequent Pieces")]
        [LabelText("Template")]
        [Required, AssetsOnly]
        public GameObject subsequentPieceTemplate;

        [FoldoutGroup("Subsequent Pieces")]
        [LabelText("Offset")]
        [Tooltip("The position difference of each subsequent piece of the theme")]
        public Vector3 subsequentPiecesOffset = new Vector3(0, -7.8f, 29f);

        private bool initialized;
        /// <summary>
        /// Indexed in parallel with items, so it needs at least items.Length entries.
        /// </summary>
        public List<PieceProfile> Pieces => Theme.instance.availablePieces;
        private int currentItemTheme;
        private bool isSpecialBackground;
        private int lastSelectedIndex;
        /// <summary>
        /// Music volume captured in Start; restored for owned pieces and scaled down for locked
        /// ones.
        /// </summary>
        private float defaultVolumeFactor;

        private void Start()
        {
            base.Start();

            // Load previous selection
            for(int i = 0; i < items.Length; i++)
            {
                if(Pieces[i].name == Player.Instance.data.selectedPiece)
                    FocusItem(i, false, true);
            }

            if(!Music.IsPlaying) Music.Play(0.3f, 0);
            defaultVolumeFactor = Music.Instance.VolumeFactor;
            initialized = true;
        }

        private void Update()
        {
            // Nothing runs, not even the carousel's own Update, until Start has restored the
            // selection.
            if(!initialized) return;

            base.Update();

            // Update displayed items and select piece
            if(currentItemTheme != focusedItem && speed == 0)
            {
                var profile = Theme.instance.availablePieces[focusedItem];

                // Load sky particles while the current background has no special sky particles
                if(!Theme.Background.hasSpecialSkyParticles)
                    Theme.instance.ApplySkyParticles(profile.skyParticles);

                if(Player.Instance.data.HasPiece(profile.name))
                {
                    // Preview background if selected piece's background can't be applied to the active theme
                    if(!profile.EnablesCurrentBackground)
                    {
                        Theme.instance.ApplyBackground(profile.backgrounds[0]);
                        isSpecialBackground = true;
                    }

                    CameraManager.Instance.bloom.enabled = profile.enableBloom;

                    Music.Instance.VolumeFactor = defaultVolumeFactor;

                    // Update data and piece
                    Player.Instance.SelectPiece(focusedItem);
                    Theme.instance.ApplyPiece();
                }
                else // Preview other themes' music if locked
                {
                    CameraManager.Instance.bloom.enabled = false;
                    // Without music previews, a locked piece just dims the current music, e.g. a
                    // default factor of 1 becomes 0.2.
                    if(previewLockedMusics) Music.Instance.SetMusic(profile.music);
                    else Music.Instance.VolumeFactor = defaultVolumeFactor * 0.2f;
                }

                // Restore original theme's background if changed for subsequent pieces
                if(isSpecialBackground && profile.enableAllBackgrounds)
                {
                    // Only a focused profile with enableAllBackgrounds clears a preview
                    // background; other profiles leave it in place.
                    Theme.instance.ApplyBackground(null);
                    isSpecialBackground = false;
                }

                // Store currently focused item
                currentItemTheme = focusedItem;
            }
        }

        private void OnEnable()
        {
            // Bloom is weakened while this view is enabled and put back by the matching divide,
            // e.g. 1.0 becomes 0.73 and then 1.0 again.
            CameraManager.Instance.bloom.intensity *= 0.73f;
        }

        private void OnDisable()
        {
            CameraManager.Instance.bloom.intensity /= 0.73f;
        }

        public void FocusItem(int index, bool animate = true, bool force = false)
        {
            // Refocusing the current item does nothing unless forced. Unlike Update, this selects
            // the piece in player data whether or not the player owns it.
            if(index == focusedItem && !force) return;

            base.FocusItem(index, animate, force);
            Player.Instance.SelectPiece(index);
        }

        internal void OnItemSelected(int index)
        {
            // The sound plays only when the index changes; lastSelectedIndex starts at 0, so a
            // first selection of index 0 is silent.
            if(lastSelectedIndex != index)
            {
                SFX.OnItemSelected();
                lastSelectedIndex = index;
            }
        }

        /// <summary>
        /// Fades every item in, the way MainMenu reveals them.
        /// </summary>
        public void FadeIn()
        {
            // Each item is cast to PieceSelectorItem and activated before its fade starts.
            foreach(PieceSelectorItem item in items)
            {
                item.gameObject.SetActive(true);
                item.FadeIn();
            }
        }

        /// <summary>
        /// Fades every item out, the way MainMenu does when a game starts.
        /// </summary>
        public void FadeOut()
        {
            foreach(PieceSelectorItem item in items)
                item.FadeOut();
        }
    }
}
