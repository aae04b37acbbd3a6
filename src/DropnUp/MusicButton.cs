/*
 * Shows a music on/off sprite on a child SpriteRenderer. A tap toggles music through Player and
 * then redraws the icon from Player's saved music flag.
 */
using I2.Loc;
using Fennevo;
using Sirenix.OdinInspector;
using UnityEngine;

namespace DropnUp
{
    public class MusicButton : MonoBehaviour
    {
        [Title("Sprites", horizontalLine: true), LabelText("Music ON")] public Sprite musicOnSprite;
        [LabelText("Music OFF")] public Sprite musicOffSprite;

        private SpriteRenderer icon;

        #region Callbacks
        void Start()
        {
            // The renderer is looked up once in Start, so UpdateIcon depends on Start having run.
            icon = GetComponentInChildren<SpriteRenderer>();
            UpdateIcon();
        }
        #endregion

        #region Interface

        public void OnTap()
        {
            Player.Instance.ToggleMusic();
            UpdateIcon();
        }

        public void UpdateIcon()
        {
            icon.sprite = Player.Instance.data.music ? musicOnSprite : musicOffSprite;
        }
        #endregion
    }
}
