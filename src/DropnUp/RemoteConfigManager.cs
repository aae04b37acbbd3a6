/*
 * Registers the default parameter values with Firebase Remote Config at startup, then fetches the
 * server values and activates them once the fetch task completes. The same fetch and activation
 * runs again after every completed game. Defaults are set before the first fetch, so getters
 * return them until server values are activated.
 */
using Firebase.RemoteConfig;
using UnityEngine;
using Fennevo.Utils;

namespace DropnUp
{
    [ExecuteInEditMode]
    [AddComponentMenu("Firebase/Remote Config/Manager")]
    public class RemoteConfigManager : MonoBehaviour
    {
        public RemoteConfigParams defaultConfig;
        
        private void Start()
        {
            //      *** REMOTE CONFIG SYNC ***
            // Sync with remote config. If not available, keep defaults set below.
            FirebaseRemoteConfig.SetDefaults(defaultConfig.ToDictionary());
            SyncRemoteConfig();
        }

        private void OnEnable()
        {
            // With ExecuteInEditMode, or before EventManager's Awake, Instance can be unset here.
            // The Unity object truth test then skips subscribing.
            if (EventManager.Instance)
            {
                EventManager.Instance.OnGameCompleted += OnGameCompleted;
            }
        }

        private void OnDisable()
        {
            if (EventManager.Instance)
            {
                EventManager.Instance.OnGameCompleted -= OnGameCompleted;
            }
        }

        private void OnGameCompleted(int score, int lineReached, float gameDuration)
        {
            // Sync remote config at the end of the game.
            SyncRemoteConfig();
        }
        
        public void SyncRemoteConfig()
        {
            FirebaseRemoteConfig.FetchAsync().ContinueWith(task =>
            {
                // ContinueWith runs after any outcome of the fetch. IsSynched reports whether the
                // last fetch succeeded.
                FirebaseRemoteConfig.ActivateFetched();
            });
        }
        
        public bool IsSynched()
        {
            return FirebaseRemoteConfig.Info.LastFetchStatus.Equals(LastFetchStatus.Success);
        }
    }
}
