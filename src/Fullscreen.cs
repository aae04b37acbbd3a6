/*
 * Scales and centres this object so that it exactly covers the target camera's view at its current
 * distance, plus an optional offset, while keeping its own z scale and z position. Refresh runs at
 * Start, also in edit mode, and can be called again after the camera or screen changes.
 */
using Sirenix.OdinInspector;
using UnityEngine;

[ExecuteInEditMode]
public class Fullscreen : MonoBehaviour {
  [Required]
  public Camera TargetCamera;
  /// <summary>
  /// Added to the computed world width and height, so positive values make the object overshoot the
  /// view edges.
  /// </summary>
  public Vector2 offset;

  private void Start() {
    Refresh();
  }

  /// <summary>
  /// The size is measured with the camera unrotated, but the centre is taken after the rotation is
  /// restored. The resulting scale equals world size only for a mesh one unit wide under an
  /// unscaled parent.
  /// </summary>
  public void Refresh() {
    // The normal function doesn't consider rotation so we have to reset
    Vector3 rotation = TargetCamera.transform.rotation.eulerAngles;
    TargetCamera.transform.rotation = Quaternion.Euler(Vector3.zero);
    // Get distance of this object to the camera
    float distance = Vector3.Distance(transform.position, TargetCamera.transform.position);
    // Get the screens extent in world coords at the objects distance to
    // the camera
    Vector3 leftBottom = TargetCamera.ViewportToWorldPoint(new Vector3(0.0f, 0.0f, distance));
    // The straight-line distance is used as view depth, which matches exactly only when the object
    // lies on the camera's forward axis.
    Vector3 rightTop = TargetCamera.ViewportToWorldPoint(new Vector3(1.0f, 1.0f, distance));
    // Restore rotation
    TargetCamera.transform.rotation = Quaternion.Euler(rotation);
    // Calc resulting scale for the object
    Vector3 newScale = rightTop - leftBottom;
    // and add offsets
    newScale += new Vector3(offset.x, offset.y, 0);
    // Restore z because we only want to scale x/y
    newScale.z = transform.localScale.z;
    // Get center
    Vector3 pos = TargetCamera.ViewportToWorldPoint(new Vector3(0.5f, 0.5f, distance));
    // Restore z because we don't want to change the z position
    pos.z = transform.position.z;
    // Apply scale
    transform.localScale = newScale;
    // Apply pos
    transform.position = pos;
  }
}
