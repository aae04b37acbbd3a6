// Stand-in for Firebase Cloud Messaging: hands the data of a message (one that opened the app, from the host) to the subscribers; a message that comes before any subscriber waits for the first.
using System;
using System.Collections.Generic;

namespace Firebase.Messaging
{
	public sealed class FirebaseMessage
	{
		public IDictionary<string, string> Data { get; internal set; }
		public bool NotificationOpened { get; internal set; }
	}

	public sealed class MessageReceivedEventArgs : EventArgs
	{
		public FirebaseMessage Message { get; internal set; }
	}

	public static class FirebaseMessaging
	{
		static event EventHandler<MessageReceivedEventArgs> received;
		static readonly List<FirebaseMessage> pending = new List<FirebaseMessage>();

		public static event EventHandler<MessageReceivedEventArgs> MessageReceived
		{
			add
			{
				received += value;
				var waiting = pending.ToArray();
				pending.Clear();
				foreach (var message in waiting)
				{
					value(null, new MessageReceivedEventArgs { Message = message });
				}
			}
			remove { received -= value; }
		}

		/// <summary>Stand-in only (the host's notify command): the app is opened from a notification carrying this data.</summary>
		public static void StandIn_Open(IDictionary<string, string> data)
		{
			var message = new FirebaseMessage { Data = data, NotificationOpened = true };
			if (received == null)
			{
				pending.Add(message);
			}
			else
			{
				received(null, new MessageReceivedEventArgs { Message = message });
			}
		}
	}
}
