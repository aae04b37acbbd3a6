/*
 * Declares a sealed PushNotificationsManager component, added through the Engagement component
 * menu, whose inspector shows the info-box text placed on the type.
 */
using Sirenix.OdinInspector;
using UnityEngine;

namespace DropnUp {
    [AddComponentMenu("Engagement/Local Notifications")]
    [TypeInfoBox("Manages the push notifications created locally.\n\nFor development builds, the time is speeded up 1440 times, meaning a notification that is scheduled for 24h will show in 1min instead.")]
    public sealed class LocalNotificationsManager : PushNotificationsManager {
        void Start()
        {
        }

        private void OnEnable()
        {
        }

        private void OnDisable()
        {
        }
    }
}
