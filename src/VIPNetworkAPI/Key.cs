/*
 * Defines the top-level dictionary keys as string constants; All lists all eleven in declaration
 * order.
 */
using System.Collections.Generic;

namespace VIPNetworkAPI
{
	public static class Key
	{
		public const string Lov = "lov";

		public const string ItemList = "itemList";

		public const string Profile = "profile";

		public const string GiftCount = "giftCount";

		public const string NewestGiftId = "newestGiftId";

		public const string UnreadNewsCount = "unreadNewsCount";

		public const string NewestNewsId = "newestNewsId";

		public const string Closeness = "closeness";

		public const string Variables = "variables";

		public const string TalkList = "talkList";

		public const string UnreadContactCount = "unreadContactCount";

		/// <summary>
		/// Holds the same strings as the constants above, so a key added in one place must also be
		/// added in the other to keep them in step.
		/// </summary>
		public static readonly List<string> All = new List<string>
		{
			"lov", "itemList", "profile", "giftCount", "newestGiftId", "unreadNewsCount", "newestNewsId", "closeness", "variables", "talkList",
			"unreadContactCount"
		};
	}
}
