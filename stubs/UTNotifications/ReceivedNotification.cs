// Stand-in for UTNotifications' ReceivedNotification (written fresh from the plug-in's documented behaviour): the data of a received or clicked notification.
using System.Collections.Generic;

namespace UTNotifications
{
	public sealed class ReceivedNotification
	{
		public readonly string title;
		public readonly string text;
		public readonly int id;
		// The push's custom key/value data.
		public readonly IDictionary<string, string> userData;

		public ReceivedNotification(string title, string text, int id, IDictionary<string, string> userData)
		{
			this.title = title;
			this.text = text;
			this.id = id;
			this.userData = userData ?? new Dictionary<string, string>();
		}
	}
}
