/*
 * Sets the material's _Highlighted float to 1 while the mouse is over the object and back to 0
 * when it leaves.
 */
using UnityEngine;

namespace TFHC_Shader_Samples {
	public class highlightAnimated : MonoBehaviour {

		Material mat;
	
		void Start () {
			// Renderer.material gives this renderer its own material instance, so the highlight
			// changes only this object.
			mat = GetComponent<Renderer>().material;
		}
	
		void OnMouseEnter(){
			switchhighlighted(true);
		}

		void OnMouseExit(){
			switchhighlighted(false);
		}

		void switchhighlighted(bool highlighted){
			mat.SetFloat ("_Highlighted",highlighted?1.0f:0.0f);
		}
	}
}
