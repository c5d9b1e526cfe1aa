/*
 * Builds the objects for sending a chat message, a stamp or a present to another member, the reply
 * to each send, the messages and stamps received from another member, and the reply sent back for
 * each received one. Every class follows one pattern: GetName returns its Name constant, PackValue
 * builds a new dictionary from the public fields, and UnpackValue overwrites those fields from a
 * dictionary using the same key strings. Because both methods spell the keys separately, a field
 * only round-trips while the two spellings stay identical. Send objects carry token, postKey and
 * mode. Replies and received objects carry a long messageId and a date.
 */
namespace VIPNetworkAPI
{
    using System.Collections.Generic;
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// メッセージ送信
    /// </summary>
    public class SocketMessage : APIObject
    {
        /// <summary>
        /// GetName returns this value unchanged. Every class in these files has its own distinct
        /// Name string.
        /// </summary>
        public const string Name = "message";

        /// <summary>
        /// SocketResMessage packs a field under the same "token" key, so the value can be set on
        /// the reply to match this send.
        /// </summary>
        public int token;
        /// <summary>
        /// Starts as an empty string rather than null, so PackValue writes "" for a send whose
        /// postKey was never set; body below works the same way.
        /// </summary>
        public string postKey = string.Empty;
        public int fromMemberId;
        public int toMemberId;
        public int mode;
        public string body = string.Empty;

        public SocketMessage()
        {
        }

        public string GetName()
        {
            return Name;
        }

        public System.Collections.Generic.Dictionary<string, object> PackValue()
        {
            // A fresh dictionary is built on every call. Its values are ints and strings, so
            // editing the returned dictionary leaves this object's fields as they were.
            var dict = new System.Collections.Generic.Dictionary<string, object>();
            // Dictionary.Add throws ArgumentException on a repeated key, so each of the six keys
            // may be added only once. Any new field needs a key not already used here.
            dict.Add("token", token);
            dict.Add("postKey", postKey);
            dict.Add("fromMemberId", fromMemberId);
            dict.Add("toMemberId", toMemberId);
            dict.Add("mode", mode);
            dict.Add("body", body);
            return dict;
        }

        public void UnpackValue(System.Collections.Generic.Dictionary<string, object> dict)
        {
            // Each field is replaced from the entry whose key matches the one PackValue wrote. A
            // key renamed on only one side no longer pairs the two methods.
            token = U.UnpackInt(dict, "token");
            postKey = U.UnpackString(dict, "postKey");
            fromMemberId = U.UnpackInt(dict, "fromMemberId");
            toMemberId = U.UnpackInt(dict, "toMemberId");
            mode = U.UnpackInt(dict, "mode");
            body = U.UnpackString(dict, "body");
        }

    }

    public class SocketResMessage : APIObject
    {
        
        public const string Name = "resMessage";

        public int token;
        /// <summary>
        /// messageId is a long, unlike the int member ids, and UnpackValue reads it with the long
        /// variant rather than UnpackInt.
        /// </summary>
        public long messageId;
        /// <summary>
        /// Holds Const.DefaultTime until UnpackValue replaces it, so a newly constructed reply
        /// still has a date to pack.
        /// </summary>
        public DateTime date = Const.DefaultTime;
        /// <summary>
        /// Created up front because PackValue calls lov.PackValue() directly. If lov is ever null
        /// when packing, that call throws NullReferenceException.
        /// </summary>
        public Lov lov = new Lov();

        public SocketResMessage()
        {
        }

        public string GetName()
        {
            return Name;
        }

        public System.Collections.Generic.Dictionary<string, object> PackValue()
        {
            var dict = new System.Collections.Generic.Dictionary<string, object>();
            dict.Add("token", token);
            dict.Add("messageId", messageId);  
            // The date leaves as the string from VIPNetworkHelper.ToString, not as a DateTime, and
            // comes back through UnpackDateTime. The packed dictionary therefore holds text under
            // "date".
            dict.Add("date", VIPNetworkHelper.ToString(date));
            // The nested Lov is packed into its own dictionary, so "lov" maps to a dictionary
            // nested inside this one.
            dict.Add("lov", lov.PackValue());
            return dict;
        }

        public void UnpackValue(System.Collections.Generic.Dictionary<string, object> dict)
        {
            token = U.UnpackInt(dict, "token");
            messageId = U.UnpackLong(dict, "messageId");
            date = U.UnpackDateTime(dict, "date");
            // lov is replaced by the object read from the "lov" entry, not filled in place.
            lov = U.UnpackObject<Lov>(dict, "lov");
        }

    }

    /// <summary>
    /// スタンプ送信
    /// </summary>
    public class SocketStamp : APIObject
    {
        public const string Name = "stamp";

        public int token;
        public string postKey = string.Empty;
        public int fromMemberId;
        public int toMemberId;
        public int mode;
        /// <summary>
        /// Same layout and keys as SocketMessage, except that the int stampId takes the place of
        /// the body string.
        /// </summary>
        public int stampId;

        public SocketStamp()
        {
        }

        public string GetName()
        {
            return Name;
        }

        public System.Collections.Generic.Dictionary<string, object> PackValue()
        {
            var dict = new System.Collections.Generic.Dictionary<string, object>();
            dict.Add("token", token);
            dict.Add("postKey", postKey);
            dict.Add("fromMemberId", fromMemberId);
            dict.Add("toMemberId", toMemberId);
            dict.Add("mode", mode);
            dict.Add("stampId", stampId);
            return dict;
        }

        public void UnpackValue(System.Collections.Generic.Dictionary<string, object> dict)
        {
            token = U.UnpackInt(dict, "token");
            postKey = U.UnpackString(dict, "postKey");
            fromMemberId = U.UnpackInt(dict, "fromMemberId");
            toMemberId = U.UnpackInt(dict, "toMemberId");
            mode = U.UnpackInt(dict, "mode");
            stampId = U.UnpackInt(dict, "stampId");
        }

    }

    public class SocketResStamp : APIObject
    {
        
        /// <summary>
        /// Carries the same four fields under the same keys as SocketResMessage; only the Name
        /// differs.
        /// </summary>
        public const string Name = "resStamp";

        public int token;
        public long messageId;
        public DateTime date = Const.DefaultTime;
        public Lov lov = new Lov();

        public SocketResStamp()
        {
        }

        public string GetName()
        {
            return Name;
        }

        public System.Collections.Generic.Dictionary<string, object> PackValue()
        {
            var dict = new System.Collections.Generic.Dictionary<string, object>();
            dict.Add("token", token);
            dict.Add("messageId", messageId);  
            dict.Add("date", VIPNetworkHelper.ToString(date));
            dict.Add("lov", lov.PackValue());
            return dict;
        }

        public void UnpackValue(System.Collections.Generic.Dictionary<string, object> dict)
        {
            token = U.UnpackInt(dict, "token");
            messageId = U.UnpackLong(dict, "messageId");
            date = U.UnpackDateTime(dict, "date");
            lov = U.UnpackObject<Lov>(dict, "lov");
        }
    }

    /// <summary>
    /// プレゼント送信
    /// </summary>
    public class SocketPresent : APIObject
    {
        public const string Name = "present";

        public int token;
        public string postKey = string.Empty;
        public int fromMemberId;
        public int toMemberId;
        public int mode;
        /// <summary>
        /// Same layout as SocketStamp, with presentItemId in place of stampId.
        /// </summary>
        public int presentItemId;

        public SocketPresent()
        {
        }

        public string GetName()
        {
            return Name;
        }

        public System.Collections.Generic.Dictionary<string, object> PackValue()
        {
            var dict = new System.Collections.Generic.Dictionary<string, object>();
            dict.Add("token", token);
            dict.Add("postKey", postKey);
            dict.Add("fromMemberId", fromMemberId);
            dict.Add("toMemberId", toMemberId);
            dict.Add("mode", mode);
            dict.Add("presentItemId", presentItemId);
            return dict;
        }

        public void UnpackValue(System.Collections.Generic.Dictionary<string, object> dict)
        {
            token = U.UnpackInt(dict, "token");
            postKey = U.UnpackString(dict, "postKey");
            fromMemberId = U.UnpackInt(dict, "fromMemberId");
            toMemberId = U.UnpackInt(dict, "toMemberId");
            mode = U.UnpackInt(dict, "mode");
            presentItemId = U.UnpackInt(dict, "presentItemId");
        }

    }

    /// <summary>
    /// プレゼント送信
    /// </summary>
    public class SocketResPresent : APIObject
    {
        public const string Name = "resPresent";

        public int token;
        public long messageId;
        public DateTime date = Const.DefaultTime;
        /// <summary>
        /// An ItemStock takes the place of the Lov found in the other two replies. It is created up
        /// front for the same reason: PackValue calls its PackValue.
        /// </summary>
        public ItemStock itemStock = new ItemStock();

        public SocketResPresent()
        {
        }

        public string GetName()
        {
            return Name;
        }

        public System.Collections.Generic.Dictionary<string, object> PackValue()
        {
            var dict = new System.Collections.Generic.Dictionary<string, object>();
            dict.Add("token", token);
            dict.Add("messageId", messageId);  
            dict.Add("date", VIPNetworkHelper.ToString(date));
            // Packed as a nested dictionary under "itemStock".
            dict.Add("itemStock", itemStock.PackValue());
            return dict;
        }

        public void UnpackValue(System.Collections.Generic.Dictionary<string, object> dict)
        {
            token = U.UnpackInt(dict, "token");
            messageId = U.UnpackLong(dict, "messageId");
            date = U.UnpackDateTime(dict, "date");
            // Replaced by the object read from the "itemStock" entry.
            itemStock = U.UnpackObject<ItemStock>(dict, "itemStock");
        }
    }

    /// <summary>
    /// メッセージReceived
    /// </summary>
    public class SocketMessageTo : APIObject
    {
        public const string Name = "messageTo";

        /// <summary>
        /// Compared with SocketMessage, token and postKey are dropped and messageId and date are
        /// added; fromMemberId, toMemberId, mode and body keep their keys.
        /// </summary>
        public long messageId;
        public DateTime date = Const.DefaultTime;
        public int fromMemberId;
        public int toMemberId;
        public int mode;
        public string body = string.Empty;

        public SocketMessageTo()
        {
        }

        public string GetName()
        {
            return Name;
        }

        public System.Collections.Generic.Dictionary<string, object> PackValue()
        {
            var dict = new System.Collections.Generic.Dictionary<string, object>();
            dict.Add("messageId", messageId);
            // Written as text through VIPNetworkHelper.ToString, like the reply dates above.
            dict.Add("date", VIPNetworkHelper.ToString(date));
            dict.Add("fromMemberId", fromMemberId);
            dict.Add("toMemberId", toMemberId);
            dict.Add("mode", mode);
            dict.Add("body", body);
            return dict;
        }

        public void UnpackValue(System.Collections.Generic.Dictionary<string, object> dict)
        {
            messageId = U.UnpackLong(dict, "messageId");
            date = U.UnpackDateTime(dict, "date");
            fromMemberId = U.UnpackInt(dict, "fromMemberId");
            toMemberId = U.UnpackInt(dict, "toMemberId");
            mode = U.UnpackInt(dict, "mode");
            body = U.UnpackString(dict, "body");
        }

    }

    /// <summary>
    /// メッセージ受信返答
    /// </summary>
    public class SocketResMessageTo : APIObject
    {

        public const string Name = "resMessageTo";

        /// <summary>
        /// Uses a single memberId instead of the from/to pair, plus the messageId of the received
        /// item and a postKey.
        /// </summary>
        public long messageId;
        public string postKey = string.Empty;
        public int memberId;

        public SocketResMessageTo()
        {
        }

        public string GetName()
        {
            return Name;
        }

        public System.Collections.Generic.Dictionary<string, object> PackValue()
        {
            var dict = new System.Collections.Generic.Dictionary<string, object>();
            dict.Add("messageId", messageId);
            dict.Add("postKey", postKey);
            dict.Add("memberId", memberId);
            return dict;
        }

        public void UnpackValue(System.Collections.Generic.Dictionary<string, object> dict)
        {
            messageId = U.UnpackLong(dict, "messageId");
            postKey = U.UnpackString(dict, "postKey");
            memberId = U.UnpackInt(dict, "memberId");
        }

    }

    /// <summary>
    /// スタンプReceived
    /// </summary>
    public class SocketStampTo : APIObject
    {
        public const string Name = "stampTo";

        /// <summary>
        /// Mirrors SocketMessageTo with stampId in place of body.
        /// </summary>
        public long messageId;
        public DateTime date = Const.DefaultTime;
        public int fromMemberId;
        public int toMemberId;
        public int mode;
        public int stampId;

        public SocketStampTo()
        {
        }

        public string GetName()
        {
            return Name;
        }

        public System.Collections.Generic.Dictionary<string, object> PackValue()
        {
            var dict = new System.Collections.Generic.Dictionary<string, object>();
            dict.Add("messageId", messageId);
            dict.Add("date", VIPNetworkHelper.ToString(date));
            dict.Add("fromMemberId", fromMemberId);
            dict.Add("toMemberId", toMemberId);
            dict.Add("mode", mode);
            dict.Add("stampId", stampId);
            return dict;
        }

        public void UnpackValue(System.Collections.Generic.Dictionary<string, object> dict)
        {
            messageId = U.UnpackLong(dict, "messageId");
            date = U.UnpackDateTime(dict, "date");
            fromMemberId = U.UnpackInt(dict, "fromMemberId");
            toMemberId = U.UnpackInt(dict, "toMemberId");
            mode = U.UnpackInt(dict, "mode");
            stampId = U.UnpackInt(dict, "stampId");
        }

    }

    /// <summary>
    /// スタンプ受信返答
    /// </summary>
    public class SocketResStampTo : APIObject
    {

        public const string Name = "resStampTo";

        /// <summary>
        /// Same three fields and keys as SocketResMessageTo; only the Name differs.
        /// </summary>
        public long messageId;
        public string postKey = string.Empty;
        public int memberId;

        public SocketResStampTo()
        {
        }

        public string GetName()
        {
            return Name;
        }

        public System.Collections.Generic.Dictionary<string, object> PackValue()
        {
            var dict = new System.Collections.Generic.Dictionary<string, object>();
            dict.Add("messageId", messageId);
            dict.Add("postKey", postKey);
            dict.Add("memberId", memberId);
            return dict;
        }

        public void UnpackValue(System.Collections.Generic.Dictionary<string, object> dict)
        {
            messageId = U.UnpackLong(dict, "messageId");
            postKey = U.UnpackString(dict, "postKey");
            memberId = U.UnpackInt(dict, "memberId");
        }

    }

}
