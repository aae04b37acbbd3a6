/*
 * Toggles the sky star particles. It destroys particle systems tagged SkyParticles under the main
 * camera, or re-adds them through the theme, starting from the stars-shown state.
 */
using UnityEngine;
using Fennevo;
using Sirenix.OdinInspector;

namespace DropnUp
{
    public class SystemUI : MonoBehaviour
    {

        bool hasStars = true;

        public void ToggleStars()
        {
            if (hasStars)
            {

                foreach (var particleSystem in System.MainCamera.GetComponentsInChildren<ParticleSystem>())
                {
                    if (particleSystem.CompareTag("SkyParticles"))
                    {
                        Destroy(particleSystem.gameObject);
                    }
                }
            }
            else
            {
                // Passing null leaves the choice of sky particles to the theme.
                Theme.instance.ApplySkyParticles(null);
            }

            hasStars = !hasStars;
        }
    }
}
