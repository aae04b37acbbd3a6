using Sirenix.OdinInspector;
using UnityEngine;

namespace DropnUp {

    /// <summary>
    /// The indicator shown on screen of the next piece to spawn
    /// </summary>
    public class NextPieceIndicator : MonoBehaviour {
        /// <summary>
        /// The possible sprites that correspond to the different sizes of the next piece. First element corresponds to 
        /// size of 1
        /// </summary>
        public Sprite[] sprites = new Sprite[3];

        [FoldoutGroup("References")]
        [Required]
        public SpriteRenderer Renderer;

        /// <summary>
        /// The size the indicator is currently displaying
        /// </summary>
        [HideInInspector]
        public int displayingSize;

        private void Start() {
            if (!GamePieceSettings.Instance.showNextPieceIndicator) {
                // Only the renderer is turned off, so Display still tracks the size while hiding
                // it.
                Renderer.enabled = false;
            }
        }

        /// <summary>
        /// Shows the properly corresponding sprite for the given size
        /// </summary>
        /// <param name="pieceSize">The next piece size</param>
        public void Display(int pieceSize) {
            displayingSize = pieceSize;
            if (Renderer) {
                // Any size of zero or less clears the sprite, and a size larger than the array
                // throws.
                Renderer.sprite = pieceSize > 0 ? sprites[pieceSize - 1] : null;
            }
        }
    }
}
