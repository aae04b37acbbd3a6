using UnityEngine;

namespace DropnUp {
    /// <summary>
    /// Adds nothing to its base class. Start is empty.
    /// </summary>
    [AddComponentMenu("Engagement/Cloud Messaging")]
    public sealed class CloudMessagingManager : PushNotificationsManager {
        void Start()
        {
        }
    }
}
