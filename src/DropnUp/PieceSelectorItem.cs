using Fennevo;
using Fennevo.Audio;
using Fennevo.UI;
using I2.Loc;
using MEC;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Analytics;

namespace DropnUp
{
    /// <summary>
    /// A carousel entry for one piece profile, showing its preview, locked or selected icon and
    /// achievement texts, and starting the game when a focused owned piece is clicked.
    /// </summary>
    public sealed class PieceSelectorItem : CarouselItem
    {
        [FoldoutGroup("Appearance (Selected)"), LabelText("Unfocused Opacity")]
        [Range(0f, 1f)]
        public float unfocusedOpacity = .33f;

        [FoldoutGroup("References"), Required]
        public PieceSelector selector;  // The item manager
        [FoldoutGroup("References"), Required]
        public Text title;              // The title UI
        [FoldoutGroup("References"), Required]
        public Text progress;           // The progress UI
        [FoldoutGroup("References"), Required]
        public Text description;        // The description UI
        [FoldoutGroup("References"), Required]
        public Image checkmark;         // The checkmark UI

        [FoldoutGroup("Appearance (Selected)"), Required, LabelText("Icon")]
        public SpriteRenderer selectedIcon;         // The icon when selected
        [FoldoutGroup("Appearance (Selected)"), LabelText("Fade Icon"), Tooltip("If set, will fade-out the selected icon when the item gets away from center")]
        public bool fadeSelectedIcon;               // Weather or not the selected icon should fade away when the item moves

        [FoldoutGroup("Appearance (Locked)"), Required, LabelText("Icon")]
        public SpriteRenderer lockedIcon;           // The icon when locked
        [FoldoutGroup("Appearance (Locked)"), Range(0, 1), LabelText("Opacity")]
        public float lockedOpacity = .33f;          // The opacity for locked pieces
        [FoldoutGroup("Appearance (Locked)"), LabelText("Scale Z")]
        public float lockedScaleZ = 24.6f;          // The locked Z scale for locked pieces
        [FoldoutGroup("Appearance (Locked)")]
        public bool hideAppearanceWhenLocked = false;   // Should the entire appearance be hidden until the piece is unlocked?
        [FoldoutGroup("Appearance (Locked)"), LabelText("Albedo"), ShowIf("hideAppearanceWhenLocked")]
        public Color lockedAlbedo = new Color(0.33f, .33f, .33f, 1);    // The albedo of the material when locked
        
        [FoldoutGroup("SFX"), Range(0, 3), LabelText("Trigger Distance"), Tooltip("The distance, in world units, to play the selection SFX")]
        public float sfxTriggerDistance = 1;        // The distance in world units to play the SFX

        private GameObject[] subsequentPieces;      // The rest of layers
        private Vector3[] subsequentPiecesPositions;// The positions of every layer
        private bool isStartingGame;                // Is the game begin started?
        private float baseOpacity;                  // The "base" opacity
        private MaterialPropertyBlock materialProps;// The item material properties
        private CoroutineHandle __transitionHandle; // Transition handle
        private static readonly int ID_ALBEDO = Shader.PropertyToID("_Albedo");
        private static readonly int ID_EMISSION = Shader.PropertyToID("_Emission");
        private static readonly int ID_SCALE = Shader.PropertyToID("_PieceScale");
        private static readonly int ID_OPACITY = Shader.PropertyToID("_Opacity");
        private static readonly int ID_TRANSITION = Shader.PropertyToID("_Transition");
        private static readonly int ID_TRANSITION_TIME = Shader.PropertyToID("_TransitionTime");
        private static readonly int ID_TRANSITION_DURATION = Shader.PropertyToID("_TransitionDuration");

        public PieceProfile PieceProfile => selector.Pieces[index];  // The piece profile
        

        #region Unity Lifecycle
 
        
        /// <summary>
        /// The property block must exist before Start, because the Opacity setter and the layer
        /// setup both write through it.
        /// </summary>
        private void Awake()
        {
            InitializeMaterialProperties();
        }

        private void Start()
        {
            base.Start();

            // Each item gets its own material copy, so opacity and locked albedo set on one item
            // never leak to the others.
            var itemMaterial = CreateItemMaterial(selector.Pieces[index].PreviewMaterial);

            // Initialize UI
            if (!PlayerOwnsPiece)
            {
                ObjectManager.SetScaleZ(gameObject, lockedScaleZ);
                ShowLockedIcon();
            }
            else
                ShowSelectedIcon();
            MainMenu.Instance.fadeInOutObjects.Add(selectedIcon);
            MainMenu.Instance.fadeInOutObjects.Add(lockedIcon);

            // Set material
            Renderer.material = itemMaterial;
            // Read after the material is assigned and before the locked opacity is applied, so it
            // holds the material's own opacity that Update lerps away from.
            baseOpacity = Opacity;

            // Instantiate more pieces in case this one has multiple layers
            int layersCount = selector.Pieces[index].materials.Length;
            // A single-layer piece needs no extra objects; subsequentPieces then stays null, and
            // every later use checks for that.
            if (layersCount > 1)
            {
                subsequentPieces = new GameObject[layersCount - 1];
                subsequentPiecesPositions = new Vector3[layersCount - 1];
                Vector3 newPos = transform.localPosition;
                for (int i = 1; i < layersCount; i++)
                {
                    // Instantiate more pieces and set material
                    var subsequentPiece = Instantiate(selector.subsequentPieceTemplate, selector.transform);
                    // Offsets accumulate, so layer i sits i offsets from this item; for example,
                    // with an offset of (0, 0.5, 0) the third layer is 1 unit above.
                    newPos += selector.subsequentPiecesOffset;
                    subsequentPiecesPositions[i - 1] = newPos;
                    subsequentPiece.transform.localPosition = newPos;
                    itemMaterial = CreateItemMaterial(selector.Pieces[index].materials[i]);
                    if (!PlayerOwnsPiece) ObjectManager.SetScaleZ(subsequentPiece, lockedScaleZ);

                    // Set material
                    var subsequentPieceMeshRenderer = subsequentPiece.GetComponent<MeshRenderer>();
                    subsequentPieceMeshRenderer.material = itemMaterial;
                    // The layers share this item's property block, so the piece scale set in Awake
                    // applies to them too.
                    subsequentPieceMeshRenderer.SetPropertyBlock(materialProps);

                    subsequentPieces[i - 1] = subsequentPiece;
                }
            }

            // If not first item as it is "Classic", initialize texts
            if (index > 0)
            {
                // Items after the first are looked up by this GameObject's name, so each item's
                // name must match an achievement name.
                var achievement = Player.Instance.data.achievements.Get(name);
                // "& " is removed from the achievement name to form the localization key, so a key
                // never contains that sequence.
                title.text = LocalizationManager.GetTranslation("Achievement/Title/" + achievement.name.Replace("& ", string.Empty));
                if (PlayerOwnsPiece)
                {
                    progress.gameObject.SetActive(false);
                    checkmark.gameObject.SetActive(true);
                }
                else
                {
                    progress.gameObject.SetActive(true);
                    checkmark.gameObject.SetActive(false);
                    progress.text = achievement.DisplayStats;
                }
                description.text = LocalizationManager.GetTranslation("Achievement/Description/" + achievement.name.Replace("& ", string.Empty));
            }
            else
            {
                title.gameObject.SetActive(false);
                progress.gameObject.SetActive(false);
                description.gameObject.SetActive(false);
                checkmark.gameObject.SetActive(false);
            }

            // If the player does not own this piece, set the locked opacity
            if (!PlayerOwnsPiece)
                Opacity = lockedOpacity;
        }

        private void Update()
        {
            // Skips all work while the item is still or while the touch area is disabled; lastX
            // must be read before base.Update, which is expected to refresh it.
            if (lastX == transform.position.x || !selector.touchArea.enabled) return; // Do not update if not moving
            var lastLocation = lastX;

            base.Update();

            // Owned pieces fade toward unfocusedOpacity with distance from center; locked pieces
            // keep lockedOpacity.
            if (PlayerOwnsPiece && unfocusedOpacity != 1)
                Opacity = Mathf.Lerp(baseOpacity, unfocusedOpacity, centerDistance / transitionDistance);

            // Set text opacity
            float textOpacity = Mathf.Lerp(baseOpacity, 0, centerDistance / transitionDistance * 1.5f);
            title.color = new Color(1, 1, 1, textOpacity);
            progress.color = title.color;
            description.color = title.color;
            checkmark.color = title.color;
            if (fadeSelectedIcon && selectedIcon.gameObject.activeInHierarchy)
            {
                Color iconColor = selectedIcon.color;
                iconColor.a = textOpacity;
                selectedIcon.color = iconColor;
            }

            // Update subsequent pieces' scale and position
            if (subsequentPieces != null && !Game.Instance.started && !isStartingGame)
            {
                // Euler Y comes back in 0 to 360, so angles above 180 are shifted to negative
                // values, giving a signed tilt that pushes each layer further the higher it sits.
                float addX = transform.rotation.eulerAngles.y;
                if (addX > 180)
                    addX -= 360;
                for (int i = 0; i < subsequentPieces.Length; i++)
                {
                    subsequentPieces[i].transform.localScale = transform.localScale;
                    subsequentPieces[i].transform.localPosition = new Vector3(
                        subsequentPiecesPositions[i].x + (addX * 0.3666667f * (i + 1)),
                        subsequentPiecesPositions[i].y,
                        subsequentPiecesPositions[i].z + (addX * 0.0482667f * (i + 1)));
                }
            }

            // Play the select SFX if needed
            if ((lastLocation < -sfxTriggerDistance && transform.position.x >= -sfxTriggerDistance) ||
                (transform.position.x <= sfxTriggerDistance && lastLocation > sfxTriggerDistance))
                selector.OnItemSelected(index);
        }

        #endregion

        #region Material

        // Creates the item material
        private Material CreateItemMaterial(Material material)
        {
            // Instantiate it so every item has its own material
            material = Instantiate(material);


            // Change shader to the transparent one
            if (material.renderQueue < 3000)
            {
                // 3000 is the start of Unity's transparent queue; opaque materials are moved there
                // together with the matching transparent shader variant.
                material.renderQueue = 3000;
                // Shader.Find returns null when no "Game Piece/Transparent" variant exists, which
                // the next check turns into an exception.
                material.shader = Shader.Find(material.shader.name.Replace("Game Piece", "Game Piece/Transparent"));
            }

            // Throw exception if the transparent shader variant doesn't exist
            if (material.shader == null)
                throw new UnityException("The material \"" + material.name + "\" does not support transparency");

            // Set locked albedo
            if (!PlayerOwnsPiece && hideAppearanceWhenLocked)
            {
                // Only locked pieces with a hidden appearance need _Albedo; the emission is zeroed
                // so the piece shows only the flat locked color.
                if (!material.HasProperty(ID_ALBEDO))
                    throw new UnityException("The material \"" + material.name + "\" does not support a locked appearance");
                material.SetColor(ID_ALBEDO, lockedAlbedo);
                material.SetColor(ID_EMISSION, Color.black);
            }


            return material;
        }

        // Initializes the material properties
        private void InitializeMaterialProperties()
        {
            materialProps = new MaterialPropertyBlock();
            Renderer.GetPropertyBlock(materialProps);
            // The block is shared by this item and its layers, so this scale applies to all of
            // them.
            materialProps.SetVector(ID_SCALE, new Vector2(2.5f, 2.5f));
            Renderer.SetPropertyBlock(materialProps);
        }

        // The opacity of the piece
        public float Opacity
        {
            // Read from the material, not the block, so it returns the material's value rather
            // than one set through the property block.
            get { return Renderer.material.GetFloat(ID_OPACITY); }
            set
            {
                materialProps.SetFloat(ID_OPACITY, value);
                Renderer.SetPropertyBlock(materialProps);
                // Once the game has started, or is about to start, the layers are no longer
                // updated here.
                if (subsequentPieces != null && !Game.Instance.started && !isStartingGame)
                {
                    for (int i = 0; i < subsequentPieces.Length; i++)
                    {
                        subsequentPieces[i].GetComponent<Renderer>().SetPropertyBlock(materialProps);
                    }
                }
            }
        }

        #endregion

        #region Transition
        
        // Fades the piece into a shine effect in the given duration
        public void FadeIn(float duration = .35f)
        {
            Transition(1, duration);
        }

        // Fades the piece into its original state in the given duration
        public void FadeOut(float duration = .35f)
        {
            Transition(2, duration);
        }

        // Transitions the piece into a mode
        private void Transition(int mode, float duration = .35f)
        {
            // A new transition cancels the pending reset from the previous one, so an earlier
            // timer never clears a newer mode.
            Timing.KillCoroutines(__transitionHandle);
            materialProps.SetFloat(ID_TRANSITION, mode);
            // The shader is given a start time and duration to animate from; mode 1 is a fade-in,
            // mode 2 a fade-out.
            materialProps.SetFloat(ID_TRANSITION_TIME, Time.timeSinceLevelLoad);
            materialProps.SetFloat(ID_TRANSITION_DURATION, duration);
            Renderer.SetPropertyBlock(materialProps);
            __transitionHandle = Timing.CallDelayed(duration, () =>
            {
                materialProps.SetFloat(ID_TRANSITION, 0);
                Renderer.SetPropertyBlock(materialProps);
            });
        }
        #endregion

        #region Notifications

        // Shows the locked icon
        public void ShowLockedIcon()
        {
            lockedIcon.gameObject.SetActive(true);
            selectedIcon.gameObject.SetActive(false);
        }

        // Shows the selected icon
        public void ShowSelectedIcon()
        {
            selectedIcon.gameObject.SetActive(true);
            lockedIcon.gameObject.SetActive(false);
        }
        #endregion

        public override void PerformClick()
        {
            if (!selector.touchArea.enabled)
                return;
            
            base.PerformClick();
            // Once a game is starting, later clicks are ignored, so the game is started only once.
            if (Game.Instance.started || isStartingGame) return; // Do not click if not in the main piece selector

            if (carousel.focusedItem == index) // You can only select it if it is focused
            {
                if (PlayerOwnsPiece) // Only select it if you have access to it
                {
                    isStartingGame = true;

                    // Apply background if needed
                    if (!Theme.Piece.EnablesCurrentBackground)
                    {
                        Player.Instance.SelectBackground(Theme.Piece.backgrounds[0]);
                    }

                    // Start game
                    SFX.OnButtonClick();
                    MainMenu.Instance.StartGame();
                }
                else
                {
                    // Speeds the animator up twentyfold for 0.417 s, then restores it, for a quick
                    // rejection shake.
                    animator.speed *= 20f;
                    Timing.CallDelayed(0.417f, () => animator.speed /= 20f);
                    SFX.OnInvalidClick();
                    // In development builds a locked piece can still be selected and played.
                    if (Debug.isDebugBuild)
                    {
                        isStartingGame = true;
                        var profile = PieceProfile;

                        // Apply background if needed
                        if (!profile.EnablesCurrentBackground)
                        {
                            Player.Instance.SelectBackground(profile.backgrounds[0]);
                            // Ordered before SelectPiece and ApplyPiece, as in the shown sequence.
                            Theme.instance.ApplyBackground(null);
                        }

                        CameraManager.Instance.bloom.enabled = profile.enableBloom;
                        Player.Instance.SelectPiece(index);
                        Theme.instance.ApplyPiece();
                        SFX.OnButtonClick();
                        MainMenu.Instance.StartGame();
                    }
                }
            }
            else
            {
                // Else, select it
                selector.OnItemSelected(index);
            }
        }

        // Returns true if the player owns this piece
        private bool PlayerOwnsPiece => Player.Instance.data.HasPiece(PieceProfile.name);
    }
}
