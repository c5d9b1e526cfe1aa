/*
 * A server error reply with a numeric code, a reason and a message, packed and unpacked under
 * matching keys. It also builds the text shown for the error, and checks whether a code belongs to
 * a fixed set of five.
 */
using System.Collections.Generic;

namespace VIPNetworkAPI
{
	public class Error : APIObject
	{
		public const string Name = "error";

		public int error;

		public string reason = string.Empty;

		public string message = string.Empty;

		public Error()
		{
		}

		public override string ToString()
		{
			return string.Format("Error: {0}, {1}, {2}", error, reason, message);
		}

		/// <summary>
		/// Prefers the server message over the caller's default. For example, an empty message, the
		/// default "Try again", code 310 and reason "x" give "Try again\n310: x" when
		/// Utils.IsAvailableDebug() is true.
		/// </summary>
		public string GetErrorMessage(string defaultMessage)
		{
			string text = defaultMessage;
			if (!string.IsNullOrEmpty(message))
			{
				text = message;
			}
			if (Utils.IsAvailableDebug())
			{
				text += string.Format("\n{0}: {1}", error, reason);
			}
			return text;
		}

		/// <summary>
		/// Returns true only for codes 100, 120, 310, 400 and 500; every other code, including 0,
		/// gives false.
		/// </summary>
		public static bool IsBackToTitle(int errorCode)
		{
			int num = errorCode;
			if (num == 100 || num == 120 || num == 310 || num == 400 || num == 500)
			{
				return true;
			}
			return false;
		}

		public string GetName()
		{
			return "error";
		}

		public Dictionary<string, object> PackValue()
		{
			Dictionary<string, object> dictionary = new Dictionary<string, object>();
			dictionary.Add("error", error);
			dictionary.Add("reason", reason);
			dictionary.Add("message", message);
			return dictionary;
		}

		/// <summary>
		/// Missing keys leave 0 and empty strings rather than failing.
		/// </summary>
		public void UnpackValue(Dictionary<string, object> dict)
		{
			error = U.UnpackInt(dict, "error");
			reason = U.UnpackString(dict, "reason");
			message = U.UnpackString(dict, "message");
		}
	}
}
