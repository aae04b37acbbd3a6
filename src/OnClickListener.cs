/*
 * Turns mouse presses on this object's collider into onClick calls, with a cooldown after each
 * release. The cooldown can be kept per button or shared across all instances through a static
 * timestamp. A press fires at once, and the release stamps the time. While a press is held, Update
 * may rotate and shrink the object. Otherwise it raycasts new touches from MainCamera and forwards
 * them as presses to whatever they hit.
 */
using Fennevo;
using MEC;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.Events;

public class OnClickListener : BaseBehaviour {
  [FoldoutGroup("Button")]
  [Tooltip("If set, the component will also verify clicks raycasting the touch. (This is not required in most cases)")]
  public bool verifyTouch = true;
  [FoldoutGroup("Button")]
  [Tooltip("The minimum interval of time to handle clicks. After receiving one, will ignore the subsequent ones received during this amount of time.")]
  public float minClickInterval = 0.3f;
  [FoldoutGroup("Button")]
  [Tooltip("Whether to use the click interval in a global or individual basis. The global means that it won't matter which button has been clicked, all clicks will be ignored during that time.")]
  public bool useGlobalClickInterval = true;
  [FoldoutGroup("Button")]
  [Tooltip("If true, the button won't do anything unless the method PerformClick() is called")]
  public bool clicksHandledExternally = false;
  [FoldoutGroup("Button")]
  public bool enableAnimation = false;
  [FoldoutGroup("Button")]
  [ShowIf("enableAnimation")]
  [Tooltip("The stronger it is, the more the cube will rotate on falling")]
  public float clickForce = 0.3f;
  [FoldoutGroup("Button")]
  [LabelText("Fall Shrink")]
  [ShowIf("enableAnimation")]
  [Tooltip("The higher it is, the more the cube will shrink on falling")]
  public float shrink = 0.02f;

  public UnityEvent onClick;

  [HideInInspector]
  public bool isClicking = false;
  float lastClickEndTime = 0;
  /// <summary>
  /// Static, so one release on any listener starts the shared cooldown for all of them.
  /// </summary>
  static float lastClickEndGlobalTime = 0;
  bool AllowClicks {
    get {
      // With an interval of 0.3 and a release at t=2.0, presses are ignored until t passes 2.3.
      return Time.time - lastClickEndTime > minClickInterval;
    }
  }
  bool AllowClicksGlobally {
    get {
      return Time.time - lastClickEndGlobalTime > minClickInterval;
    }
  }

  protected void OnMouseDown() {
    if (clicksHandledExternally) return;
    // The global check uses this instance's own interval, so listeners with different intervals
    // wait different times after the same release.
    if (isClicking || !AllowClicks || (useGlobalClickInterval && !AllowClicksGlobally)) return;
    isClicking = true;
    PerformClick();
  }

  protected void OnMouseUp() {
    isClicking = false;
    lastClickEndGlobalTime = lastClickEndTime = Time.time;
  }

  private void OnDestroy() {
    if (isClicking) {
      // Stamps the release time so that a press left open when the object is destroyed still
      // starts the cooldown.
      OnMouseUp();
    }
  }

  private void Update() {
    if (isClicking) {
      // Shrinking stops once x scale reaches 0.1, which keeps the scale from going negative.
      if (enableAnimation && transform.localScale.x > 0.1f) {
        transform.Rotate(new Vector3(clickForce * Time.deltaTime, 0, 0));
        float shrink = this.shrink * Time.deltaTime;
        transform.localScale -= new Vector3(shrink, shrink, shrink);
      }
    } else if (verifyTouch) {
      RaycastHit hit = new RaycastHit();
      for (int i = 0; i < Input.touchCount; i++) {
        if (Input.GetTouch(i).phase.Equals(TouchPhase.Began)) {
          if (Physics.Raycast(DropnUp.System.MainCamera.ScreenPointToRay(Input.GetTouch(i).position), out hit)) {
            // Several listeners may forward the same touch to the same object, so isClicking and
            // the cooldown keep the target from firing twice.
            hit.transform.gameObject.SendMessage("OnMouseDown");
          }
        }
      }
    }
  }

  public void PerformClick() {
    if (onClick != null) {
      onClick.Invoke();
    }
  }
}
