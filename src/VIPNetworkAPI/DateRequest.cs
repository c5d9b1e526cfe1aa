/*
 * Maps the requestDate and cancelRequestDate requests and their replies to and from dictionaries,
 * using the same Name, PackValue and UnpackValue pattern as the other message classes. Each reply
 * carries a status bool and a dateState int, and neither carries dateRemainTime.
 */
namespace VIPNetworkAPI
{
    using System.Collections.Generic;
    using System.Collections.Generic;

    /// <summary>
    /// デートの申請をする
    /// </summary>
    public class RequestDate : APIObject
    {
        public const string Name = "requestDate";
        
        /// <summary>
        /// Packed under "charMemberId", the same key the other date requests use.
        /// </summary>
        public int charMemberId;
        /// <summary>
        /// The only string this request sends. It defaults to empty, so an unset background is
        /// packed as "".
        /// </summary>
        public string background = string.Empty;

        public RequestDate()
        {
        }

        public string GetName()
        {
            return Name;
        }

        public System.Collections.Generic.Dictionary<string, object> PackValue()
        {
            var dict = new System.Collections.Generic.Dictionary<string, object>();
            dict.Add("charMemberId", charMemberId);
            dict.Add("background", background);
            return dict;
        }

        public void UnpackValue(System.Collections.Generic.Dictionary<string, object> dict)
        {
            charMemberId = U.UnpackInt(dict, "charMemberId");
            background = U.UnpackString(dict, "background");
        }

    }

    /// <summary>
    /// デートの申請をする
    /// </summary>
    public class ResRequestDate : APIObject
    {
        public const string Name = "resRequestDate";

        /// <summary>
        /// False on a new object until UnpackValue reads "status".
        /// </summary>
        public bool status;
        /// <summary>
        /// An int that can be compared with the DateState constants. A value of 0 matches none of
        /// them.
        /// </summary>
        public int dateState;

        public ResRequestDate()
        {
        }

        public string GetName()
        {
            return Name;
        }

        public System.Collections.Generic.Dictionary<string, object> PackValue()
        {
            var dict = new System.Collections.Generic.Dictionary<string, object>();
            dict.Add("status", status);
            dict.Add("dateState", dateState);
            return dict;
        }

        public void UnpackValue(System.Collections.Generic.Dictionary<string, object> dict)
        {
            status = U.UnpackBool(dict, "status");
            dateState = U.UnpackInt(dict, "dateState");
        }

    }

    /// <summary>
    /// デートの申請を取り消す
    /// </summary>
    public class CancelRequestDate : APIObject
    {
        public const string Name = "cancelRequestDate";
        
        /// <summary>
        /// Same single field and key as RequestDate, but without the background string.
        /// </summary>
        public int charMemberId;

        public CancelRequestDate()
        {
        }

        public string GetName()
        {
            return Name;
        }

        public System.Collections.Generic.Dictionary<string, object> PackValue()
        {
            var dict = new System.Collections.Generic.Dictionary<string, object>();
            dict.Add("charMemberId", charMemberId);
            return dict;
        }

        public void UnpackValue(System.Collections.Generic.Dictionary<string, object> dict)
        {
            charMemberId = U.UnpackInt(dict, "charMemberId");
        }

    }

    /// <summary>
    /// デートの申請を取り消す
    /// </summary>
    public class ResCancelRequestDate : APIObject
    {
        public const string Name = "resCancelRequestDate";

        public bool status;
        /// <summary>
        /// Same two fields and keys as ResRequestDate.
        /// </summary>
        public int dateState;

        public ResCancelRequestDate()
        {
        }

        public string GetName()
        {
            return Name;
        }

        public System.Collections.Generic.Dictionary<string, object> PackValue()
        {
            var dict = new System.Collections.Generic.Dictionary<string, object>();
            dict.Add("status", status);
            dict.Add("dateState", dateState);
            return dict;
        }

        public void UnpackValue(System.Collections.Generic.Dictionary<string, object> dict)
        {
            status = U.UnpackBool(dict, "status");
            dateState = U.UnpackInt(dict, "dateState");
        }

    }

}
