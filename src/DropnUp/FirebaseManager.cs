/*
 * In debug builds only, asks Firebase at startup to check and fix its dependencies asynchronously,
 * and reads the resulting status in the continuation.
 */
using UnityEngine;
using UnityEngine.UI;
using Firebase;

namespace DropnUp
{
    [ExecuteInEditMode]
    [AddComponentMenu("Firebase/Manager")]
    public class FirebaseManager : MonoBehaviour
    {
        void Start()
        {
            if (Debug.isDebugBuild)
            {
                // If we are in debug mode, check for dependencies.
                FirebaseApp.CheckAndFixDependenciesAsync().ContinueWith(task =>
                {
                    var dependencyStatus = task.Result;
                });
            }
        }
    }
}
