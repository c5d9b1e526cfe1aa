/*
 * Maps the playDate, refuseDate, continueDate and exitDate requests and their replies to and from
 * key–value dictionaries. Every request carries only charMemberId. Every reply carries a status
 * bool and a dateState int. ResPlayDate and ResContinueDate add dateRemainTime, and ResPlayDate
 * also carries a list of SocketActionCommand objects. GetName, PackValue and UnpackValue follow
 * the same pattern as the other message classes, with matching key strings on both sides.
 */
namespace VIPNetworkAPI
{
    using System.Collections.Generic;
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// デートが実装された状態へ遷移する
    /// </summary>
    public class PlayDate : APIObject
    {
        public const string Name = "playDate";
        
        /// <summary>
        /// The only field of this request, packed and read under "charMemberId".
        /// </summary>
        public int charMemberId;

        public PlayDate()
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
    /// デートが実装された状態へ遷移する
    /// </summary>
    public class ResPlayDate : APIObject
    {
        public const string Name = "resPlayDate";

        /// <summary>
        /// Read with UnpackBool and false on a new object, so an unread reply reports false.
        /// </summary>
        public bool status;
        /// <summary>
        /// A plain int. The named values in DateState run from 1 to 5, so a newly built reply,
        /// whose dateState is 0, matches none of them until UnpackValue sets it.
        /// </summary>
        public int dateState;
        /// <summary>
        /// An int under "dateRemainTime". The unit is not fixed by this class.
        /// </summary>
        public int dateRemainTime;
        /// <summary>
        /// Starts as an empty list, so packing a fresh object yields an empty list under "actions"
        /// rather than throwing on null.
        /// </summary>
        public List<SocketActionCommand> actions = new List<SocketActionCommand>();

        public ResPlayDate()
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
            dict.Add("dateRemainTime", dateRemainTime);
            // ConvertAll calls PackValue on each action and returns a new list of dictionaries in
            // the same order. An empty list packs as an empty list, and a null entry makes the
            // lambda throw NullReferenceException.
            dict.Add("actions", actions.ConvertAll(new System.Converter<SocketActionCommand, System.Collections.Generic.Dictionary<string, object>>((SocketActionCommand n) => { return n.PackValue(); })));
            return dict;
        }

        public void UnpackValue(System.Collections.Generic.Dictionary<string, object> dict)
        {
            status = U.UnpackBool(dict, "status");
            dateState = U.UnpackInt(dict, "dateState");
            dateRemainTime = U.UnpackInt(dict, "dateRemainTime");
            // The whole list is replaced by the one built from the "actions" entry; existing items
            // are not merged.
            actions = U.UnpackObjectArray<SocketActionCommand>(dict, "actions");
        }

    }

    /// <summary>
    /// デートの申請を拒否して申請中断
    /// </summary>
    public class RefuseDate : APIObject
    {
        public const string Name = "refuseDate";

        /// <summary>
        /// Same single-field shape and key as PlayDate; only Name differs.
        /// </summary>
        public int charMemberId;

        public RefuseDate()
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
    /// デートの申請を拒否して申請中断
    /// </summary>
    public class ResRefuseDate : APIObject
    {
        public const string Name = "resRefuseDate";

        /// <summary>
        /// Unlike ResPlayDate, this reply has no dateRemainTime and no actions.
        /// </summary>
        public bool status;
        public int dateState;

        public ResRefuseDate()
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
    /// デートの連続申請をする
    /// </summary>
    public class ContinueDate : APIObject
    {
        public const string Name = "continueDate";

        /// <summary>
        /// Same single-field shape and key as PlayDate.
        /// </summary>
        public int charMemberId;
        public ContinueDate()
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
    /// デートの連続申請をする
    /// </summary>
    public class ResContinueDate : APIObject
    {
        public const string Name = "resContinueDate";

        public bool status;
        public int dateState;
        /// <summary>
        /// Has dateRemainTime like ResPlayDate, but no actions list.
        /// </summary>
        public int dateRemainTime;
        public ResContinueDate()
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
            dict.Add("dateRemainTime", dateRemainTime);
            return dict;
        }

        public void UnpackValue(System.Collections.Generic.Dictionary<string, object> dict)
        {
            status = U.UnpackBool(dict, "status");
            dateState = U.UnpackInt(dict, "dateState");
            dateRemainTime = U.UnpackInt(dict, "dateRemainTime");
        }
    }   
    
    /// <summary>
    /// デートを退出する
    /// </summary>
    public class ExitDate : APIObject
    {
        public const string Name = "exitDate";

        /// <summary>
        /// Same single-field shape and key as PlayDate.
        /// </summary>
        public int charMemberId;
        public ExitDate()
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
    /// デートの退出をする
    /// </summary>
    public class ResExitDate : APIObject
    {
        public const string Name = "resExitDate";
        
        /// <summary>
        /// Same two fields and keys as ResRefuseDate.
        /// </summary>
        public bool status;
        public int dateState;
        public ResExitDate()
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
