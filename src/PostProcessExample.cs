/*
 * Runs a full-screen effect that draws the camera's rendered image through PostProcessMat each
 * frame; without a material the component disables itself.
 */
using UnityEngine;

[ExecuteInEditMode]
public class PostProcessExample : MonoBehaviour
{
    public Material PostProcessMat;

    void Awake()
    {
        if (PostProcessMat == null)
        {
            enabled = false;
            return;
        }

        PostProcessMat.mainTexture = PostProcessMat.mainTexture;
    }

    void OnRenderImage(RenderTexture src, RenderTexture dest)
    {
        //Pass src render target to the shader
        Graphics.Blit(src, dest, PostProcessMat);
    }
}
