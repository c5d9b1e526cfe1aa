/*
 * Maps the endOfScenario and endOfStill requests, each carrying charMemberId and a filename, and
 * their replies, each carrying a single status bool, to and from dictionaries. All four classes
 * follow the same GetName, PackValue and UnpackValue pattern as the other message classes.
 */
namespace VIPNetworkAPI
{
    using System.Collections.Generic;
    using System.Collections.Generic;

    public class EndOfScenario : APIObject
    {
        public const string Name = "endOfScenario";
        
        public int charMemberId;
        /// <summary>
        /// Defaults to empty, so an unset filename is packed as "". It is read back under the same
        /// "filename" key.
        /// </summary>
        public string filename = string.Empty;

        public EndOfScenario()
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
            dict.Add("filename", filename);
            return dict;
        }

        public void UnpackValue(System.Collections.Generic.Dictionary<string, object> dict)
        {
            charMemberId = U.UnpackInt(dict, "charMemberId");
            filename = U.UnpackString(dict, "filename");
        }

    }

    public class ResEndOfScenario : APIObject
    {

        public const string Name = "resEndOfScenario";
        /// <summary>
        /// False on a new object, so the reply reports false until UnpackValue reads "status".
        /// </summary>
        public bool status;

        public ResEndOfScenario()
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
            return dict;
        }

        public void UnpackValue(System.Collections.Generic.Dictionary<string, object> dict)
        {
            status = U.UnpackBool(dict, "status");
        }
    }


    public class EndOfStill : APIObject
    {
        public const string Name = "endOfStill";
        
        /// <summary>
        /// Same two fields and keys as EndOfScenario; only the Name differs.
        /// </summary>
        public int charMemberId;
        public string filename = string.Empty;

        public EndOfStill()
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
            dict.Add("filename", filename);
            return dict;
        }

        public void UnpackValue(System.Collections.Generic.Dictionary<string, object> dict)
        {
            charMemberId = U.UnpackInt(dict, "charMemberId");
            filename = U.UnpackString(dict, "filename");
        }

    }

    public class ResEndOfStill : APIObject
    {

        public const string Name = "resEndOfStill";
        /// <summary>
        /// Same single field and key as ResEndOfScenario; only the Name differs.
        /// </summary>
        public bool status;

        public ResEndOfStill()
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
            return dict;
        }

        public void UnpackValue(System.Collections.Generic.Dictionary<string, object> dict)
        {
            status = U.UnpackBool(dict, "status");
        }

    }

}
