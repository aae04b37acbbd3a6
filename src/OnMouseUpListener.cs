/*
 * Fires onClick on release, and only when the pointer moved less than clickThreshold on each axis
 * between press and release, so drags are ignored. OnMouseDown records the start point, and
 * OnMouseUp clears the flag and checks the distance. While no press is active, Update raycasts
 * touch begin and end events and forwards them to the objects they hit.
 */
using Fennevo;
using MEC;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.Events;

public class OnMouseUpListener : BaseBehaviour {
  [FoldoutGroup("Button")]
  [Tooltip("If set, the component will also verify clicks raycasting the touch. (This is not required in most cases)")]
  public bool verifyTouch = true;
  [FoldoutGroup("Button")]
  [Tooltip("The maximum X allowed to move since start to end of touch, to count as click instead of drag")]
  [SuffixLabel("Canvas Units")]
  public int clickThreshold = 40;
  public UnityEvent onClick;

  [HideInInspector]
  public bool clicked = false;
  private Vector3 startPosition;

  protected void OnMouseDown() {
    if (clicked) return;
    clicked = true;
    // The later check compares against this point, so a second press while one is active is
    // ignored and keeps the first position.
    startPosition = Input.mousePosition;
  }

  protected void OnMouseUp() {
    // A release forwarded without a press of its own (from another listener, or a second time)
    // is not a click.
    if (!clicked) return;
    clicked = false;
    if (
        Mathf.Abs(Input.mousePosition.x - startPosition.x) < clickThreshold
     && Mathf.Abs(Input.mousePosition.y - startPosition.y) < clickThreshold
    ) {
      PerformClick();
    }
  }

  public void PerformClick() {
    if (onClick != null) {
      onClick.Invoke();
    }
  }

  protected void Update() {
    if (!clicked && verifyTouch) {
      RaycastHit hit = new RaycastHit();
      for (int i = 0; i < Input.touchCount; i++) {
        if (Input.GetTouch(i).phase.Equals(TouchPhase.Began)) {
          if (Physics.Raycast(DropnUp.System.MainCamera.ScreenPointToRay(Input.GetTouch(i).position), out hit)) {
            hit.transform.gameObject.SendMessage("OnMouseDown");
          }
        } else if (Input.GetTouch(i).phase.Equals(TouchPhase.Ended)) {
          if (Physics.Raycast(DropnUp.System.MainCamera.ScreenPointToRay(Input.GetTouch(i).position), out hit)) {
            hit.transform.gameObject.SendMessage("OnMouseUp");
          }
        }
      }
    }
  }
}
