/*
 * Destroys its GameObject lifetime seconds after Start, which is five seconds by default.
 */
using UnityEngine;

namespace TFHC_ForceShield_Shader_Sample {
	public class ForceShieldDestroyBall : MonoBehaviour {
		public float lifetime = 5.0f;

		void Start () {
			// destroy this object after lifetime
			Destroy(gameObject, lifetime);
		}
	}
}
