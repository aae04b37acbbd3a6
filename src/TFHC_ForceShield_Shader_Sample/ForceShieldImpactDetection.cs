/*
 * Drives a shield shader's hit ripple: each collision writes the local-space hit point and
 * restarts a countdown in the material, and Update runs that countdown down to zero.
 */
using UnityEngine;

namespace TFHC_ForceShield_Shader_Sample {
	public class ForceShieldImpactDetection : MonoBehaviour {

		float hitTime = 0.0f;
		Material mat;

		// Use this for initialization
		void Start () {
			mat = GetComponent<Renderer>().material;
		}
		
		// Update is called once per frame
		void Update () {
			if (hitTime>0.0f){
				// Counts in milliseconds: starting from 500, it reaches 0 after half a second and
				// is clamped there, and after that Update stops writing to the material.
				hitTime-=Time.deltaTime*1000.0f;
				if (hitTime<0.0f) hitTime=0.0f;
				mat.SetFloat ("_HitTime", hitTime);
			}
		}

		void OnCollisionEnter(Collision collision) {
			foreach (ContactPoint contact in collision.contacts) {
				// With several contacts, each one overwrites _HitPosition, so only the last
				// contact point remains.
				mat.SetVector ("_HitPosition", transform.InverseTransformPoint (contact.point));
				hitTime=500.0f;
				mat.SetFloat ("_HitTime", hitTime);
			}
		}
	}
}
