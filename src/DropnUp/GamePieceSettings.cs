/*
 * A single MonoBehaviour holds tunable values for piece physics, scoring, placement checks and
 * piece state timing. Odin attributes group them into inspector foldouts and hide the overtime
 * fields unless hasTimeLimit is ticked. Other code reads the values through the static Instance,
 * which Awake sets. Five properties at the end are not stored here: each read queries RemoteConfig
 * by key, so they return whatever RemoteConfig holds at that moment. The first instance survives
 * scene loads, and any later copy destroys its own GameObject.
 */
using Sirenix.OdinInspector;
using UnityEngine;

namespace DropnUp {
    /**
	 * Global settings for the state of the game pieces
	 */
    [TypeInfoBox("Some parameters can only be toggled on the Remote Config")]
    public class GamePieceSettings : MonoBehaviour {

        /// <summary>
        /// Stays null until the first instance's Awake has run, so code that reads it before then,
        /// such as another Awake that runs earlier, gets null.
        /// </summary>
        public static GamePieceSettings Instance { get; private set; }

        #region General
        /// <summary>
        /// Sits in the same Physics foldout as the fields further down, even though it is declared
        /// inside the General region.
        /// </summary>
        [FoldoutGroup("Physics")]
        [Tooltip("The mass used in a 1x1 block, scaled proportionally to the other sizes.")]
        public float baseMass = 10;

        [FoldoutGroup("Game Rules")]
        [ToggleLeft]
        public bool hasTimeLimit;

        [FoldoutGroup("Game Rules")]
        [Tooltip("The maximum number of pieces allowed to consecutively spawn with the same size.")]
        public int maxConsecutivePieces = 5;

        /// <summary>
        /// ShowIf only hides this field in the inspector while hasTimeLimit is false; the stored
        /// value is kept as set.
        /// </summary>
        [FoldoutGroup("Game Rules")]
        [ShowIf("hasTimeLimit")]
        public float timeLimitChange = 0.021f;

        /// <summary>
        /// Range limits only the inspector slider; a value assigned from code is not clamped to
        /// 0.02–4.
        /// </summary>
        [FoldoutGroup("Game Rules")]
        [Tooltip("The interval of time to apply score penalty to the player for being in overtime")]
        [ShowIf("hasTimeLimit")]
        [Range(0.02f, 4f)]
        public float overtimePenaltyInterval = 1.5f;

        [FoldoutGroup("Game Rules")]
        [Tooltip("The amount of score points to remove each penalty")]
        [ShowIf("hasTimeLimit")]
        [MinValue(0)]
        public int overtimePenaltyStep = 1;

        /// <summary>
        /// MinValue is enforced only by the inspector, so a value set from code can still go below
        /// 1.
        /// </summary>
        [FoldoutGroup("Game Rules")]
        [MinValue(1)]
        public int scorePerBlock = 1;

        /// <summary>
        /// Nothing here ties this to scorePerBlock, so changing the per-block score leaves this
        /// bonus at its own value until it is edited too.
        /// </summary>
        [FoldoutGroup("Game Rules")]
        [Tooltip("The bonus score points for making a perfect line. Should be equal to the sum of the amount of pieces in the " +
            "line times their score value")]
        public int perfectLineBonus = 8;
        #endregion

        #region Filtering System

        [FoldoutGroup("Game Rules")]
        [Tooltip("Scores below this number won't have special features, such as fireworks on highest score")]
        public int minSpecialScore = 30;

        /// <summary>
        /// Marked ReadOnly nowhere, so the inspector edits it freely, unlike
        /// dynamicCollisionDuration below.
        /// </summary>
        [FoldoutGroup("Game Rules")]
        [Tooltip("If set, the first piece of extra life will have special features")]
        public bool specialFirstExtraLifePiece = true;

        [FoldoutGroup("Game Rules")]
        [Tooltip("The number of seconds after receiving an extra life that the players won't lose lives")]
        [Range(1f, 10f)]
        public float secondsImmuneAfterExtraLife = 3f;

        [FoldoutGroup("Game Rules")]
        public bool showNextPieceIndicator = true;

        #endregion

        #region State Management

        /// <summary>
        /// Has no initializer and is ReadOnly in the inspector, so it starts at 0 and any other
        /// value must be written by code at runtime.
        /// </summary>
        [FoldoutGroup("State Management")]
        [ReadOnly]
        [Tooltip("The amount of time the piece will set others loose on collision")]
        [Range(0f, 10f)]
        public float dynamicCollisionDuration;

        [FoldoutGroup("State Management")]
        [Tooltip("The minimum position change required to count the piece as moving")]
        [Range(0f, 1f)]
        public float minPositionChange = 0.1f;

        [FoldoutGroup("State Management")]
        [Tooltip("The minimum degree change required to count the piece as rotating")]
        [Range(0f, 3f)]
        public float minRotationChange = .5f;

        [FoldoutGroup("State Management")]
        [Tooltip("The interval in seconds to perform routine calculations, such as the current lines")]
        [Range(0.0167f, 4f)]
        public float routineCalculationInterval = 0.8f;

        /// <summary>
        /// Has the same range as routineCalculationInterval; with the defaults the piece is
        /// loosened for 0.1 s out of every 0.8 s cycle.
        /// </summary>
        [FoldoutGroup("State Management")]
        [Tooltip("The duration in seconds to loose the piece on each routine calculation, even if the piece was fixed. This prevents " +
            "the piece from staying fixed on air.")]
        [Range(0.0167f, 4f)]
        public float routineLooseDuration = 0.1f;

        /// <summary>
        /// Range on a float field gives a slider from 0 to 10; the default of 4 seconds is half of
        /// maxTimeLooseWhileRotated's 12-second limit scale of 30.
        /// </summary>
        [FoldoutGroup("State Management")]
        [Range(0, 10)]
        public float maxTimeLoose = 4;

        [FoldoutGroup("State Management")]
        [Range(0, 30f)]
        [Tooltip("The maximum time loose when the piece is not in a perfect rotation")]
        public float maxTimeLooseWhileRotated = 12f;

        [FoldoutGroup("State Management")]
        public bool resetTimeLooseEveryCollision = true;

        [FoldoutGroup("State Management")]
        [Tooltip("This prevents pieces from getting automatically fixed upon reaching the max time loose.")]
        public int minPiecesLoose = 5;

        [FoldoutGroup("State Management")]
        [Tooltip("The duration of the bounce after initial impact with plain ground")]
        public float initialBounceTime = 0.55f;

        #endregion

        #region Placement Detection

        /// <summary>
        /// Shown in the inspector under the shorter label "Rotation Tolerance", so searching the
        /// inspector for the field name won't find it.
        /// </summary>
        [FoldoutGroup("Placement Detection")]
        [Tooltip("The amount of degrees to still count as perfectly placed piece")]
        [LabelText("Rotation Tolerance")]
        [Range(0f, 90f)]
        public float perfectRotationTolerance = 15f;

        /// <summary>
        /// Measured in world units, as the suffix label shows, unlike landingY, which is labelled
        /// local.
        /// </summary>
        [FoldoutGroup("Placement Detection")]
        [Tooltip("The maximum X offset to allow a piece COLLIDER to be off-board to still count as perfectly within it")]
        [LabelText("Off-Board Tolerance")]
        [Range(0f, 3f)]
        [SuffixLabel("World Units", Overlay = false)]
        public float perfectWithinBoardTolerance = .5f;

        [FoldoutGroup("Placement Detection")]
        [Tooltip("The maximum Y positioning difference allowed from the line's Y")]
        [Range(0f, 1f)]
        public float yTolerance = 0.1f;

        [FoldoutGroup("Placement Detection")]
        [Tooltip("The maximum Z positioning difference allowed from the default board Z")]
        [Range(0f, 3f)]
        public float zTolerance = 0.25f;

        [FoldoutGroup("Placement Detection")]
        [Tooltip("The maximum downsizing factor allowed to still count as perfectly placed piece")]
        [Range(0f, 1f)]
        public float downsizeTolerance = 0.15f;

        [FoldoutGroup("Placement Detection")]
        [Tooltip("The Y coordinate that pieces will start to land")]
        [SuffixLabel("Local", Overlay = false)]
        public float landingY = 1.12f;

        #endregion

        #region Physics
        [FoldoutGroup("Physics")]
        [Range(0f, 1f)]
        public float collisionStrength = 0.05f;

        /// <summary>
        /// Indent nests it visually under collisionStrength in the foldout.
        /// </summary>
        [FoldoutGroup("Physics")]
        [Indent]
        [Range(0f, 300f)]
        public float maxCollisionImpulse = 150f;

        [FoldoutGroup("Physics")]
        [Range(0f, 5f)]
        public float firstCollisionBounce = 1f;

        /// <summary>
        /// Each axis scales the matching angular velocity axis separately; with the default, X and
        /// Z are halved and Y is kept.
        /// </summary>
        [Tooltip("The change to the angular velocity to apply upon bouncing.")]
        [FoldoutGroup("Physics")]
        [Indent]
        [LabelText("Angular Factor")]
        public Vector3 firstCollisionBounceAngularFactor = new Vector3(0.5f, 1f, 0.5f);

        [Tooltip("The impact that mass will have in the bounciness.")]
        [FoldoutGroup("Physics")]
        [Indent]
        [LabelText("Mass Factor")]
        [Range(0f, 3f)]
        public float firstCollisionBounceMassFactor = 0.33f;

        [Tooltip("Useful for setting the maximum volume on audio effects")]
        [FoldoutGroup("Physics")]
        public float maxCollisionVelocity = 20f;

        /// <summary>
        /// Required only raises an inspector warning when the slot is empty; at runtime the field
        /// can still be null.
        /// </summary>
        [FoldoutGroup("Physics")]
        [Required]
        [Tooltip("The physic material to apply to the pieces received on extra life.")]
        public PhysicMaterial extraLifePhysicMaterial;
        #endregion

        # region Materials
        /// <summary>
        /// Index 0 holds the texture for the smallest relative scale, index 1 for twice that, and
        /// so on.
        /// </summary>
        [FoldoutGroup("Materials")]
        [Tooltip("The list of lighting textures ordered by piece relative scale (x1, x2, x3)")]
        public Texture[] lightingTextures;

        /// <summary>
        /// True as soon as the array has one slot, even if that slot holds no texture.
        /// </summary>
        public bool HasLightingTextures { get { return lightingTextures.Length > 0; } }
        #endregion

        #region Editor Remote Config Emulators
        
        /// <summary>
        /// The chance of spawning a 1x2 piece in percentage
        /// </summary>
        public int doubleSizeSpawnChance { get { return RemoteConfig.GetInt("launcher_pieceChance_2x1"); } }
        /// <summary>
        /// The chance of spawning a 1x3 piece in percentage
        /// </summary>
        public int tripleSizeSpawnChance { get { return RemoteConfig.GetInt("launcher_pieceChance_3x1"); } }
        /// <summary>
        /// The amount of speed to add when pieces get delayed on the launcher
        /// </summary>
        public float speedChange { get { return RemoteConfig.GetFloat("launcher_speedChange"); } }
        /// <summary>
        /// The minimum score required to appear an extra life piece
        /// </summary>
        public int extraLifeMinScore { get { return RemoteConfig.GetInt("extraLife_minScore"); } }
        /// <summary>
        /// The distance added to the collider bounds size to check collision between pieces
        /// </summary>
        public float collisionMargin { get { return RemoteConfig.GetFloat("piece_collisionMargin"); } }

        
        #endregion

        private void Awake() {
            // The first instance to wake claims the slot.
            if (Instance == null) {
                // Keeps the whole GameObject, with every component on it, alive across scene
                // loads.
                DontDestroyOnLoad(gameObject);
                Instance = this;
            } else if (Instance != this) {
                // A copy placed in a scene loaded later removes its entire GameObject, so the
                // values from the first loaded instance win over that scene's inspector values.
                Destroy(gameObject);
            }
        }
    }
}
