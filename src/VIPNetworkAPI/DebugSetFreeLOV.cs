/*
 * Maps the debugSetFreeLOV request, which carries one int freeLov, and its reply, which carries
 * one status bool, to and from dictionaries using the same Name, PackValue and UnpackValue pattern
 * as the other message classes.
 */
namespace VIPNetworkAPI
{
    using System.Collections.Generic;
    using System.Collections.Generic;

    /// <summary>
    /// 無償LOVを再設定します 
    /// </summary>
    public class DebugSetFreeLOV : APIObject
    {
        public const string Name = "debugSetFreeLOV";

        /// <summary>
        /// Packed and read under "freeLov". The class applies no range check, so any int, including
        /// a negative one, is sent as set.
        /// </summary>
        public int freeLov;

        public DebugSetFreeLOV()
        {
        }

        public string GetName()
        {
            return Name;
        }

        public System.Collections.Generic.Dictionary<string, object> PackValue()
        {
            var dict = new System.Collections.Generic.Dictionary<string, object>();
            dict.Add("freeLov", freeLov);
            return dict;
        }

        public void UnpackValue(System.Collections.Generic.Dictionary<string, object> dict)
        {
            freeLov = U.UnpackInt(dict, "freeLov");
        }

    }


    public class ResDebugSetFreeLOV : APIObject
    {
        public const string Name = "resDebugSetFreeLOV";

        /// <summary>
        /// False on a new object until UnpackValue reads "status".
        /// </summary>
        public bool status;

        public ResDebugSetFreeLOV()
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
