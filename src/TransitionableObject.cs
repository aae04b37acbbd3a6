/*
 * Drives a fade shader on one MeshRenderer through a MaterialPropertyBlock, so objects that share
 * a material can fade independently. Start copies the renderer's current block, and Opacity and
 * the fade methods write into it. A fade sets a mode (1 for in, 2 for out), a start time and a
 * duration, and leaves the animation to the shader. A delayed MEC call then sets the mode back to
 * 0.
 */
using Fennevo;
using MEC;
using Sirenix.OdinInspector;
using UnityEngine;

public class TransitionableObject : MonoBehaviour {

  [FoldoutGroup("References")][Required]
  public MeshRenderer Renderer;

  private MaterialPropertyBlock materialProps;

  private CoroutineHandle __transitionHandle;

  protected void Start() {
    // Must run before Opacity or a fade is used, because those write into this block.
    InitializeMaterialProperties();
  }

  private void InitializeMaterialProperties() {
    materialProps = new MaterialPropertyBlock();
    Renderer.GetPropertyBlock(materialProps);
  }

  public float Opacity {
    get {
      // The block holds what the setter wrote; until then the shared material's value shows.
      return materialProps.HasFloat(ID_OPACITY) ? materialProps.GetFloat(ID_OPACITY) : Renderer.sharedMaterial.GetFloat(ID_OPACITY);
    }
    set {
      materialProps.SetFloat(ID_OPACITY, value);
      Renderer.SetPropertyBlock(materialProps);
    }
  }

  public void FadeIn(float duration = 0.35f) {
    Transition(1, duration);
  }

  public void FadeOut(float duration = 0.35f) {
    Transition(2, duration);
  }

  private void Transition(int mode, float duration = 0.35f) {
    // Killing the earlier delayed reset keeps it from clearing the mode of a newer fade that
    // started before it ran.
    Timing.KillCoroutines(__transitionHandle);
    materialProps.SetFloat(ID_TRANSITION, mode);
    // The shader receives the start time and duration rather than per-frame values, so no
    // coroutine updates the fade while it runs.
    materialProps.SetFloat(ID_TRANSITION_TIME, Time.timeSinceLevelLoad);
    materialProps.SetFloat(ID_TRANSITION_DURATION, duration);
    Renderer.SetPropertyBlock(materialProps);
    __transitionHandle = Timing.CallDelayed(duration, () => {
      materialProps.SetFloat(ID_TRANSITION, 0);
      Renderer.SetPropertyBlock(materialProps);
    });
  }

  private static readonly int ID_OPACITY = Shader.PropertyToID("_Opacity");
  private static readonly int ID_TRANSITION = Shader.PropertyToID("_Transition");
  private static readonly int ID_TRANSITION_TIME = Shader.PropertyToID("_TransitionTime");
  private static readonly int ID_TRANSITION_DURATION = Shader.PropertyToID("_TransitionDuration");
}
