/*
 * On each left click, spawns a bullet Rigidbody at this object and pushes it toward the point
 * under the mouse, ten units in front of the main camera.
 */
using UnityEngine;

namespace TFHC_ForceShield_Shader_Sample {
	public class ForceShieldShootBall : MonoBehaviour {
	
		public Rigidbody bullet;
		public Transform origshoot;
		public float speed = 1000f;
		private float distance = 10.0f; // Distance from the camera

		void Update () {
			if (Input.GetButtonDown("Fire1")) { // Left mouse button

				// The z value is the depth in front of the camera at which ScreenToWorldPoint
				// places the aim point.
				Vector3 shootaim = new Vector3(Input.mousePosition.x, Input.mousePosition.y, distance);
				shootaim = Camera.main.ScreenToWorldPoint(shootaim);
				Rigidbody instance = Instantiate(bullet, transform.position, Quaternion.identity);

				instance.transform.LookAt(shootaim);

				// A single AddForce along the bullet's facing launches it, so its starting speed
				// depends on both speed and the bullet's mass.
				instance.AddForce(instance.transform.forward*speed);

			}

		}
	}
}
