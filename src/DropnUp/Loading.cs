/*
 * Picks the device language for localization, then loads the target scene and makes it the active
 * scene once loading completes.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using Sirenix.OdinInspector;

namespace DropnUp
{
	public class Loading : MonoBehaviour
	{
		[Tooltip("The scene to load.")]
		public string targetScene = "System";

		[FoldoutGroup("Editor")]
		public float __editorDuration = 3f;

		void Start()
		{
			string deviceLanguage = I2.Loc.LocalizationManager.GetLanguageCode(Application.systemLanguage.ToString());
			if(deviceLanguage != null && deviceLanguage.Length >= 2)
			{
				deviceLanguage = deviceLanguage.Substring(0, 2);
				// English and Portuguese leave the current language as is; any other two-letter
				// code is applied only if a matching language exists.
				if(!deviceLanguage.Equals("en") && !deviceLanguage.Equals("pt") && I2.Loc.LocalizationManager.HasLanguage(I2.Loc.LocalizationManager.GetLanguageFromCode(deviceLanguage), true))
					I2.Loc.LocalizationManager.CurrentLanguageCode = deviceLanguage;
			}
			LoadTargetScene();
		}

		void LoadTargetScene()
		{
			SceneManager.LoadSceneAsync(targetScene).completed += delegate(AsyncOperation async){
				SceneManager.SetActiveScene(SceneManager.GetSceneByName(targetScene));
			};
		}
	}
}
