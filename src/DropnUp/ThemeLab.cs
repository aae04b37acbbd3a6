/*
 * Test tool for theme work. It advances the dynamic gradient every frame, puts one material on
 * every renderer under pieces on demand, and keeps this object's reflection probes in step with a
 * toggle.
 */
using UnityEngine;
using Fennevo;
using Sirenix.OdinInspector;

namespace DropnUp
{
    public class ThemeLab : MonoBehaviour
    {

        [Range (0, 5)]
        public float backgroundSpeed = 1f;

        [InlineButton("ApplyMaterial", "Apply")]
        public Material material;

        public bool enableReflectionProbes;
        private bool reflectionProbesEnabled;

        [FoldoutGroup("References")]
        [Required]
        public GameObject pieces;

        float currentSkyHue = 0f;

        void Update ()
        {
            if (backgroundSpeed > 0)
            {
                // Steps once per frame, not per second: speed 1 advances 0.001 each frame, so the
                // pace depends on frame rate.
                DynamicGradient.Change(0.001f * backgroundSpeed);
            }


            // The probes update only when the toggle differs from the last applied state.
            if (enableReflectionProbes != reflectionProbesEnabled)
            {
                UpdateReflectionProbes();
            }
        }

        public void ApplyMaterial()
        {
            foreach (var renderer in pieces.GetComponentsInChildren<Renderer>())
            {
                renderer.material = material;
            }

        }

        public void UpdateReflectionProbes()
        {
            foreach (var reflectionProbe in GetComponents<ReflectionProbe>())
            {
                reflectionProbe.enabled = enableReflectionProbes;
            }

            // Recording the applied state stops Update from repeating the work each frame.
            reflectionProbesEnabled = enableReflectionProbes;
        }
    }
}
