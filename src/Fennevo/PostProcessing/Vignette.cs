/*
 * Runs on the camera's rendered frame: it passes the frame through the vignette shader and copies
 * the result to the output. CheckResources uses the PostProcessingBase helpers to build the
 * material and reports whether the effect is supported. When it is not, the frame is copied
 * unchanged. With intensity 0 the shader pass is skipped and the source is copied directly.
 */
using UnityEngine;

namespace Fennevo.PostProcessing
{
    [ExecuteInEditMode]
    [RequireComponent(typeof(Camera))]
    [AddComponentMenu("Fennevo/Post Processing/Vignette")]
    public class Vignette : PostProcessingBase
    {
        private static readonly int ID_INTENSITY = Shader.PropertyToID("_Intensity");
        private static readonly int ID_VIGNETTE_TEX = Shader.PropertyToID("_VignetteTex");

        #region Serialized Fields
        [Range(0, 1)]
        public float intensity = .036f;

        [HideInInspector]
        public Shader vignetteShader;
        #endregion

        private Material vignetteMaterial;

        #region Methods
        public override bool CheckResources()
        {
            CheckSupport(false);
            vignetteMaterial = CheckShaderAndCreateMaterial(vignetteShader, vignetteMaterial);

            if (!isSupported) ReportAutoDisable();
            return isSupported;
        }

        // Called by camera to apply image effect
        private void OnRenderImage(RenderTexture source, RenderTexture destination)
        {
            if (!CheckResources())
            {
                // When unsupported, the source is still copied so the frame reaches the
                // destination unchanged.
                UnityEngine.Graphics.Blit(source, destination);
                return;
            }

            int rtW = source.width;
            int rtH = source.height;

            // Abs lets a negative intensity set from code still run the pass.
            bool doPass = Mathf.Abs(intensity) > 0;
            var tempRT = (RenderTexture)null;
            var vignetteTex = (RenderTexture)null;

            if (doPass)
            {
                tempRT = RenderTexture.GetTemporary(rtW, rtH, 0, source.format);
                // Maps intensity i to 1/(1-i) - 1. The default 0.036 gives about 0.037, 0.5 gives
                // 1, and values near 1 grow without bound.
                vignetteMaterial.SetFloat(ID_INTENSITY, 1f / (1f - intensity) - 1f); //Vignette disappears at 1
                vignetteMaterial.SetTexture(ID_VIGNETTE_TEX, vignetteTex);
                UnityEngine.Graphics.Blit(source, tempRT, vignetteMaterial, 0);
            }

            if (doPass)
                tempRT.wrapMode = TextureWrapMode.Clamp;
            else
                source.wrapMode = TextureWrapMode.Clamp;

            UnityEngine.Graphics.Blit(doPass ? tempRT : source, destination);

            RenderTexture.ReleaseTemporary(tempRT);
            RenderTexture.ReleaseTemporary(vignetteTex);
        }
        #endregion
    }
}
