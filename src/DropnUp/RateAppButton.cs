using Fennevo.Audio;
using UnityEngine;

namespace DropnUp 
{
    /// <summary>
    /// Opens the store listing of this app by its bundle identifier.
    /// </summary>
    public class RateAppButton : MonoBehaviour
    {
        private void OnMouseUp()
        {
            SFX.OnButtonClick();
            OpenRatePage();
        }

        public void OpenRatePage()
        {
            Application.OpenURL("market://details?id=" + Application.identifier);
        }

    }
}
