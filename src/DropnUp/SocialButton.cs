/*
 * Base class for buttons that need a signed-in game-services user. On mouse-up it plays the click
 * sound, signs the user in if needed, and then calls the subclass's PerformClick.
 */
using Fennevo.Audio;
using UnityEngine;
using VoxelBusters.NativePlugins;

namespace DropnUp 
{
    public abstract class SocialButton : MonoBehaviour
    {
        private bool isAuthenticating;

        protected abstract void PerformClick();

        private void OnMouseUp()
        {
            SFX.OnButtonClick();
            
            if (isAuthenticating || !NPBinding.GameServices.IsAvailable())
                return;
            
            if (NPBinding.GameServices.LocalUser.IsAuthenticated)
                PerformClick();
            else
            {
                // This flag makes further taps return while sign-in is pending. The callback
                // clears it whether or not sign-in succeeded.
                isAuthenticating = true;
                NPBinding.GameServices.LocalUser.Authenticate((success, error) =>
                {
                    isAuthenticating = false;
                    if (success)
                        PerformClick();
                });
            }
        }
    }
}
