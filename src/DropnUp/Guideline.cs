using UnityEngine;
using Fennevo;
using Sirenix.OdinInspector;

namespace DropnUp {
    /**
	 * The ground line which the pieces fall upon
	 */
    [RequireComponent(typeof(MeshRenderer))]
    public class Guideline : BaseBehaviour {
        
        #region Layout
        [FoldoutGroup("Layout")]
        [Tooltip("The guideline height difference in comparison to filling the entire board.")]
        public float heightAdjust = -.85f;
        #endregion

        private MeshRenderer Renderer;
        public static Guideline Instance { get; private set; }

        public float width { get; private set; }
        /// <summary>
        /// -1 means not yet set, and Initialize computes the height only once while it holds this
        /// value.
        /// </summary>
        public float height { get; private set; } = -1;

        public bool isInitialized { get; private set; }
        public GamePiece TargetPiece { get { return PieceLauncher.instance.currentPiece; } }

        private void Awake() {
            
            // Assigned without a check, so the last Guideline to wake replaces any earlier one.
            Instance = this;
        }

        void Start () {
            Renderer = GetComponent<MeshRenderer>();
            // Hidden until Show is called, and Show returns early if the renderer is already on.
            Renderer.enabled = false;
        }

        public void Initialize(float width, float height) {
            var pieceScale = TargetPiece.transform.localScale;
            this.width = width;

            // The height is fixed on the first call, and later calls change only width and
            // position.
            if (this.height == -1) {
                this.height = height + heightAdjust + pieceScale.y / 2f;
            }

            //Determine transform and set them
            var scale = new Vector3(this.width, this.height, pieceScale.z + .1f);
            transform.localScale = scale;

            var position = TargetPiece.transform.position;
            // Lines the bottom of the guideline up with the bottom of the piece, then lowers it by
            // 0.01 so the two do not overlap.
            position.y += (pieceScale.y - scale.y) / 2f - .01f;
            transform.position = position;
        }

        public void Show(float transitionDuration = 0) {
            if (Renderer.enabled)
                return;
            Renderer.enabled = true;

            //Effect
            if (transitionDuration != 0) {
                var scale = transform.localScale;
                // The X scale goes to zero before the animation so the guideline grows back out to
                // its saved scale.
                SetScaleX(0);
                InAnimator.Instance.Scale(gameObject, transitionDuration, scale);
            }
        }

        public void Hide(float transitionDuration = 0) {
            if (!Renderer.enabled)
                return;
            if(transitionDuration == 0) {
                Renderer.enabled = false;
                return;
            }

            //Effect
            var scale = transform.localScale;
            var shownX = scale.x;
            scale.x = 0;
            // Once the shrink ends, Hide runs again with no duration and turns the renderer off,
            // and the X scale goes back so a later Show grows it out to its width again.
            InAnimator.Instance.Scale(gameObject, transitionDuration, scale, new global::System.Action(() => { Hide(); SetScaleX(shownX); }));
        }

        /// <summary>
        /// Resizes the guideline maintaining its center
        /// </summary>
        /// <param name="changeX">The X delta to increase or decrease the guideline</param>
        /// <param name="changeY">The Y delta to increase or decrease the guideline</param>
        /// <param name="positionAdjustRatio">If Y is changed, the offset to move the guideline up or down. Should be 
        /// a value between 0 and -1 (for -1X to move 1Y up)</param>
        /// <param name="duration">If set, will lerp the transition gradulally through <paramref name="duration"/></param>
        public void Resize(float changeX, float changeY, float positionAdjustRatio, float duration = 0f) {
            //Transition effect
            if (duration > 0) {
                // Holds how much has been applied so far, so each frame applies only the new part
                // and the total at progress 1 equals the full change.
                var alreadyChanged = Vector2.zero;
                InAnimator.Instance.Transition(gameObject, duration, (progress) => {
                    Resize(changeX * progress - alreadyChanged.x, changeY * progress - alreadyChanged.y, 
                        positionAdjustRatio);
                    alreadyChanged.x += changeX * progress - alreadyChanged.x;
                    alreadyChanged.y += changeY * progress - alreadyChanged.y;
                });
            }
            //Change immediately
            else {
                if (changeX != 0) {
                    ScaleX(changeX);
                }
                if (changeY != 0) {
                    height += changeY;
                    SetScaleY(height);
                    // With a ratio of -0.5, growing by 2 moves the guideline down 1, which keeps
                    // the bottom edge in place.
                    MoveY(changeY * positionAdjustRatio);
                }
            }
        }
    }
}
