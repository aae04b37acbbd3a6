/*
 * Static helpers read Firebase Remote Config values by key. The typed getters take each value's
 * string form and convert it with StringParser.
 */
using Firebase.RemoteConfig;
using Fennevo.Utils;
using UnityEngine;
using Sirenix.OdinInspector;

namespace DropnUp
{
    [AddComponentMenu("Firebase/Remote Config")]
    [TypeInfoBox("Work-in-Progress! Not done yet!\n\nLinks fields with the Firebase Remote Config parameters.")]
    public class RemoteConfig : MonoBehaviour
    {
        public static ConfigValue Get(string parameterKey)
        {
            return FirebaseRemoteConfig.GetValue(parameterKey);
        }
        
        public static int GetInt(string parameterKey)
        {
            return StringParser.ToInt(FirebaseRemoteConfig.GetValue(parameterKey).StringValue);
        }

        public static float GetFloat(string parameterKey)
        {
            return StringParser.ToFloat(FirebaseRemoteConfig.GetValue(parameterKey).StringValue);
        }

        public static bool GetBool(string parameterKey)
        {
            return StringParser.ToBool(FirebaseRemoteConfig.GetValue(parameterKey).StringValue);
        }

        /// <summary>
        /// This is true only when the active value came from a fetched server config, not from the
        /// registered defaults or a static value.
        /// </summary>
        public bool RemoteKeyExists(string key)
        {
            return FirebaseRemoteConfig.GetValue(key).Source.Equals(ValueSource.RemoteValue);
        }
    }
}
