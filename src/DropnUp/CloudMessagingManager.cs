using UnityEngine;

namespace DropnUp {
    /// <summary>
    /// Hands the data of the cloud message that opened the app to OnLaunchWithNotification.
    /// </summary>
    [AddComponentMenu("Engagement/Cloud Messaging")]
    public sealed class CloudMessagingManager : PushNotificationsManager {
        void Start()
        {
            Firebase.Messaging.FirebaseMessaging.MessageReceived += (sender, e) =>
            {
                if (e.Message.NotificationOpened)
                    OnLaunchWithNotification(e.Message.Data);
            };
        }
    }
}
