/*
 * Declares a notification payload with a title and body, and a static event that hands such
 * payloads to its subscribers.
 */
using UnityEngine;
using static ObvaTro.EventEx;

namespace Firebase
{
	public class Messaging
	{
		public class FirebaseNotification
		{
			public string Title;
			public string Body;
		}
	}
}

namespace ObvaTro
{
	public class FirebaseMessaging : MonoBehaviour
	{
		public static Type<Firebase.Messaging.FirebaseNotification> onMessageReceived = new Type<Firebase.Messaging.FirebaseNotification>();
	}
}
