/*
 * Describes scheduled notifications as serializable data and handles the app being opened from
 * one. PushNotification holds when a notification fires, whether it is a challenge or a reward,
 * what to do on open and what to grant; its two constructors always use a custom minute delay.
 * PushNotificationsManager's subclasses pass the opened notification's string key/value data to
 * OnLaunchWithNotification. That method may start a game with a theme and translated intro
 * messages, then grant any rewinds the data carries.
 */
using System;
using System.Collections.Generic;
using I2.Loc;
using Fennevo.Audio;
using Fennevo.Utils;
using Sirenix.OdinInspector;
using UnityEngine;

namespace DropnUp
{
    /// <summary>
    /// Represents a notification that will be sent to the user.
    /// </summary>
    [Serializable]
    public struct PushNotification
    {
        /// <summary>
        /// Each value is a delay in minutes, read by TimeFromNow; for example TwoDays is 2 * 1440 =
        /// 2880 and OneWeek is 7 * 1440 = 10080. Custom is only a marker and never used as a delay
        /// itself.
        /// </summary>
        public enum NotificationTime
        {
            OneHour = 60,
            OneDay = 24 * 60,
            TwoDays = 2 * OneDay,
            ThreeDays = 3 * OneDay,
            OneWeek = 7 * OneDay,
            TwoWeeks = 2 * OneWeek,
            OneMonth = 4 * OneWeek,
            TwoMonths = 2 * OneMonth,
            ThreeMonths = 3 * OneMonth,
            SixMonths = 2 * ThreeMonths,
            OneYear = 2 * SixMonths,
            Custom = 999999
        }

        public enum Type
        {
            /// <summary>
            /// A notification containing a challenge asking the user to play the game.
            /// </summary>
            Challenge,
            /// <summary>
            /// A notification that tries to attract the user back to the game by providing a free item.
            /// </summary>
            Reward
        }

        public enum Action
        {
            Play,
            None
        }

        public enum RewardItem
        {
            Rewind,
            None
        }

        // The time at which the push notification will be sent to the user
        [Space]
        public NotificationTime time;
        /// <summary>
        /// Only read when time is Custom; any other preset ignores it.
        /// </summary>
        [ShowIf("time", NotificationTime.Custom)]
        [LabelText(" "), Tooltip("The time to show the notification, represented in minutes since the time it is scheduled.")]
        public int customTime;
        // The type of the push notification
        public Type type;
        // The action to execute once the push notification is sent to the user
        public Action action;
        // The theme to load up when the push notification is sent to the user. Set to null for the current selected theme.
        public string theme;
        // The messages that will will be randomly chosen as the title and content of the push notification 
        [ShowIf("type", Type.Challenge)]
        public string[] messages;
        // The reward that the user will receive in order to try to attract them back to the game.
        [ShowIf("type", Type.Reward)]
        [Tooltip("The item being rewarded to the user.")]
        public RewardItem rewardItem;
        [ShowIf("type", Type.Reward)]
        [Tooltip("How much will be given to the user. For example, if the reward is 5 rewinds, the value is 5.")]
        public float rewardValue;

        /// <summary>
        /// Triggers at the time calculated from DateTime.Now
        /// </summary>
        public DateTime TimeFromNow
        {
            get
            {
				// Uses local time, so the result follows the device's clock and time zone.
				DateTime now = DateTime.Now;
				// A preset's minute count is added directly. With Custom, customTime is added
				// instead, so a customTime of 90 gives now plus 1.5 hours.
				return now.AddMinutes(time.Equals(NotificationTime.Custom) ? customTime : (int)time);
            }
        }

        /// <summary>
        /// True if the type is a challenge notification.
        /// </summary>
        public bool IsChallenge
        {
            get
            {
                return type.Equals(Type.Challenge);
            }
        }


        /// <summary>
        /// True if the type is a reward notification.
        /// </summary>
        public bool IsReward
        {
            get
            {
                return type.Equals(Type.Reward);
            }
        }

        /// <summary>
        /// Constructs a push notification that will remind/challenge the user to acheive a goal.
        /// </summary>
        /// <param name="messages"> The messages that will be sent to the user. </param>
        /// <param name="theme"> The theme to load when the user checks the notification. Use null for the current selected theme. </param>
        /// <param name="time"> The time to show the notification, represented in minutes. </param>
        public PushNotification(string[] messages, int time, string theme = null)
        {
            // Both constructors force Custom so the time argument in customTime is what
            // TimeFromNow uses.
            this.time = NotificationTime.Custom;
            this.customTime = time;
            this.type = Type.Challenge;
            this.action = Action.Play;
            this.theme = theme;
            this.messages = messages;
            // A struct constructor must assign every field, so reward fields that do not apply are
            // set to None and 0.
            rewardItem = RewardItem.None;
            rewardValue = 0;
        }

        /// <summary>
        /// Constructs a push notification that will reward the user when opened.
        /// </summary>
        /// <param name="action"> The action to execute. </param>
        /// <param name="theme"> The theme to load when the user checks the notification. Use null for the current selected theme. </param>
        /// <param name="item"> The reward the user will receive. </param>
        /// <param name="value"> How much will be given to the user. For example, if the reward is 5 rewinds, the value is 5.</param>
        /// <param name="time"> The time to show the notification, represented in minutes. </param>
        public PushNotification(Action action, RewardItem item, float value, int time, string theme = null)
        {
            this.time = NotificationTime.Custom;
            this.customTime = time;
            this.type = Type.Reward;
            this.action = action;
            this.theme = theme;
            rewardItem = item;
            rewardValue = value;
            // Reward notifications carry no messages, so intro messages for them can only come
            // from the launch data.
            messages = null;
        }

        
    }

    public abstract class PushNotificationsManager : MonoBehaviour
    {
        [Tooltip("Whether to play a reward sound whenever a reward is obtained through a notification.")]
        public bool playSoundOnReward = true;

        /// <summary>
        /// Called whenever the user presses a notification. 
        /// </summary>
        /// <param name="data"> The data of the notification. </param>
        protected void OnLaunchWithNotification(IDictionary<string, string> data)
        {
            // Without a "type" key nothing happens, not even a reward.
            if (!data.TryGetValue("type", out string type))
                return;

            // A missing "action" key leaves action null, which skips starting a game and grants
            // any reward at once.
            data.TryGetValue("action", out string  action);

            // Handles the type of message. Rewards, etc
            Action HandleMessageTypes = () =>
            {
                // Keys and values are matched case-sensitively in lowercase, so "Reward" or
                // "Rewind" grant nothing. The grant also needs a live RewindPowerup instance and
                // both "item" and "value" keys.
                if (type.Equals("reward") && RewindPowerup.Instance != null && data.TryGetValue("item", out string item)
                    && data.TryGetValue("value", out string val) && item.Equals("rewind"))
                {
                    // The value arrives as a string even though rewardValue is a float, so it is
                    // turned into a whole count here.
                    RewindPowerup.Instance.Rewinds += val.ToInt();
                    if (playSoundOnReward)
                    {
                        SFX.Play(SFX.Global.ExtraLifeReceived);
                    }
                }
            };

            if (action != null)
            {
                switch (action)
                {
                    case "play":             
                        data.TryGetValue("theme", out string theme);

                        // Falls back first to the player's selected piece, then to "Standard". A
                        // theme key in the data always wins over the player's choice.
                        theme = theme ?? Player.Instance.data.selectedPiece ?? "Standard";

                        data.TryGetValue("messages", out string generalMessages);
                        // Splits on commas and spaces, dropping empty pieces, so "a, b" gives
                        // ["a", "b"]. Message keys therefore cannot contain spaces.
                        string[] messages = generalMessages?.Split(new string[] { ",", " " },
                            StringSplitOptions.RemoveEmptyEntries);
                        
                        List<GameIntro.Message> introMessages = new List<GameIntro.Message>();
                        // A missing "messages" key leaves messages null, and the loop adds
                        // nothing, so the game starts with no intro messages.
                        for (int i = 0; messages != null && i < messages.Length; i++)
                        {
                            // Each key is translated before display. The last message gets 35 and
                            // every earlier one 21, so three keys give 21, 21, 35.
                            introMessages.Add(new GameIntro.Message(LocalizationManager.GetTranslation(messages[i]), 
                                i +1 == messages.Length ? 35 : 21, 2f));
                        }
                        
                        Game.Start(Theme.instance.GetPiece(theme), () =>
                        {
                            // The reward is granted in the callback handed to Game.Start rather
                            // than right away.
                            HandleMessageTypes();
                        }, introMessages.ToArray());
                        break;
                    default:
                        // Any action other than "play" grants the reward at once, without starting
                        // a game.
                        HandleMessageTypes();
                        break;
                }
            }
            else
            {
                HandleMessageTypes();
            }
        }
    }
}
