/*
 * Maps six one-way date notifications to and from dictionaries: an authorisation request, a
 * rejection, a withdrawn authorisation, the end of a date, a cancelled continuation, and a
 * successful action. Each notification names the other member in fromMemberId, and only the action
 * notification also carries toMemberId. None of them has a paired reply class. A second block
 * declares DateState, a set of named int constants that the dateState fields in the other messages
 * can be compared against.
 */
namespace VIPNetworkAPI
{
    using System.Collections.Generic;
    using System.Collections.Generic;

    /// <summary>
    /// デートの承認要求
    /// </summary>
    public class SocketAuthorizePlayDate : APIObject
    {
        public const string Name = "authorizePlayDate";

        /// <summary>
        /// An int with no named constants in these files. It is read back with UnpackInt under
        /// "dateInviteType".
        /// </summary>
        public int dateInviteType;
        /// <summary>
        /// The member id of the other side, packed under "fromMemberId" in all six notifications.
        /// </summary>
        public int fromMemberId;

        public SocketAuthorizePlayDate()
        {
        }

        public string GetName()
        {
            return Name;
        }

        public System.Collections.Generic.Dictionary<string, object> PackValue()
        {
            var dict = new System.Collections.Generic.Dictionary<string, object>();
            dict.Add("dateInviteType", dateInviteType);
            dict.Add("fromMemberId", fromMemberId);
            return dict;
        }
            
        public void UnpackValue(System.Collections.Generic.Dictionary<string, object> dict)
        {
            dateInviteType = U.UnpackInt(dict, "dateInviteType");
            fromMemberId = U.UnpackInt(dict, "fromMemberId");
        }
    }


    /// <summary>
    /// デート申請拒否要求
    /// </summary>
    public class SocketRejectRequestDate : APIObject
    {
        public const string Name = "rejectRequestDate";

        /// <summary>
        /// This class and the next two carry only fromMemberId; they differ only in Name.
        /// </summary>
        public int fromMemberId;

        public SocketRejectRequestDate()
        {
        }

        public string GetName()
        {
            return Name;
        }

        public System.Collections.Generic.Dictionary<string, object> PackValue()
        {
            var dict = new System.Collections.Generic.Dictionary<string, object>();
            dict.Add("fromMemberId", fromMemberId);
            return dict;
        }
            
        public void UnpackValue(System.Collections.Generic.Dictionary<string, object> dict)
        {
            fromMemberId = U.UnpackInt(dict, "fromMemberId");
        }
    }

    /// <summary>
    /// デート申請承認取り下げ
    /// </summary>
    public class SocketCancelAuthorizePlayDate : APIObject
    {
        public const string Name = "cancelAuthorizePlayDate";

        public int fromMemberId;

        public SocketCancelAuthorizePlayDate()
        {
        }

        public string GetName()
        {
            return Name;
        }

        public System.Collections.Generic.Dictionary<string, object> PackValue()
        {
            var dict = new System.Collections.Generic.Dictionary<string, object>();
            dict.Add("fromMemberId", fromMemberId);
            return dict;
        }

        public void UnpackValue(System.Collections.Generic.Dictionary<string, object> dict)
        {
            fromMemberId = U.UnpackInt(dict, "fromMemberId");
        }

    }

    /// <summary>
    /// デートの終了
    /// </summary>
    public class SocketEndOfDate : APIObject
    {
        public const string Name = "endOfDate";

        /// <summary>
        /// False on a new object and read back with UnpackBool. It is the only field besides
        /// fromMemberId in this notification.
        /// </summary>
        public bool continuable;
        public int fromMemberId;

        public SocketEndOfDate()
        {
        }

        public string GetName()
        {
            return Name;
        }

        public System.Collections.Generic.Dictionary<string, object> PackValue()
        {
            var dict = new System.Collections.Generic.Dictionary<string, object>();
            dict.Add("continuable", continuable);
            dict.Add("fromMemberId", fromMemberId);
            return dict;
        }

        public void UnpackValue(System.Collections.Generic.Dictionary<string, object> dict)
        {
            continuable = U.UnpackBool(dict, "continuable");
            fromMemberId = U.UnpackInt(dict, "fromMemberId");
        }

    }

    /// <summary>
    /// 連続デートのキャンセル
    /// </summary>
    public class SocketCancelContinuableDate : APIObject
    {
        public const string Name = "cancelContinuableDate";

        public int fromMemberId;

        public SocketCancelContinuableDate()
        {
        }

        public string GetName()
        {
            return Name;
        }

        public System.Collections.Generic.Dictionary<string, object> PackValue()
        {
            var dict = new System.Collections.Generic.Dictionary<string, object>();
            dict.Add("fromMemberId", fromMemberId);
            return dict;
        }

        public void UnpackValue(System.Collections.Generic.Dictionary<string, object> dict)
        {
            fromMemberId = U.UnpackInt(dict, "fromMemberId");
        }

    }


    /// <summary>
    /// デート中のアクション成功時
    /// </summary>
    public class SocketSuccessfulDateAction : APIObject
    {
        public const string Name = "successfulDateAction";

        public int fromMemberId;
        public int toMemberId;
        /// <summary>
        /// Defaults to empty, so an unset action is packed as "". UnpackValue replaces it from the
        /// "action" entry.
        /// </summary>
        public string action = string.Empty;

        public SocketSuccessfulDateAction()
        {
        }

        public string GetName()
        {
            return Name;
        }

        public System.Collections.Generic.Dictionary<string, object> PackValue()
        {
            var dict = new System.Collections.Generic.Dictionary<string, object>();
            // Keys are added in a different order from the field declarations. UnpackValue reads
            // each entry by its key, so that order does not affect the result.
            dict.Add("action", action);
            dict.Add("fromMemberId", fromMemberId);
            dict.Add("toMemberId", toMemberId);
            return dict;
        }

        public void UnpackValue(System.Collections.Generic.Dictionary<string, object> dict)
        {
            action = U.UnpackString(dict, "action");
            fromMemberId = U.UnpackInt(dict, "fromMemberId");
            toMemberId = U.UnpackInt(dict, "toMemberId");
        }

    }

}

namespace VIPNetworkAPI {
	/// <summary>
	/// デートの状態を管理するクラス
	/// </summary>
	public static class DateState {
		/// <summary>
		/// The five states are numbered 1 to 5 with no 0, so an int dateState still at its default
		/// of 0 equals none of them. Because these are const fields, their values are compiled into
		/// the code that uses them, and changing one means rebuilding that code.
		/// </summary>
		public const int NoDate = 1; //デートしていない
		public const int Requested = 2;	//デートをリクエストしている
		public const int AskStart = 3; //デート開始（許可？）リクエストをもらっている
		public const int DateNow = 4; //デート中
		public const int AskContinue = 5; //デート継続リクエストをもらっている
	}
}
