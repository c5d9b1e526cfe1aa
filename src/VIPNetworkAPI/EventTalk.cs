/*
 * Maps the reply that describes the event talk scene to and from a dictionary. The reply holds
 * names for the background, character, bgm, scenario and still, a face number, a list of effect
 * strings, the date fields, and a list of EventTalkObject entries. Each EventTalkObject packs its
 * own filename, position, rotation, scale and priority, and the reply nests those packed
 * dictionaries in a list under "objects".
 */
namespace VIPNetworkAPI
{
    using System.Collections.Generic;
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// イベントトーク状態を取得する
    /// </summary>
    public class ResGetEventTalkState : APIObject
    {
        public const string Name = "resGetEventTalkState";
        
        public string background = string.Empty;
        public string character = string.Empty;
        public int face;
        public string bgm = string.Empty;
        /// <summary>
        /// PackValue stores this same List&lt;string&gt; instance, not a copy, so changing effects
        /// after packing also changes the packed dictionary.
        /// </summary>
        public List<string> effects = new List<string>();
        /// <summary>
        /// Starts empty so that ConvertAll in PackValue has a list to work on. A null entry would
        /// throw when packed.
        /// </summary>
        public List<EventTalkObject> objects = new List<EventTalkObject>();
        public string scenario = string.Empty;
        public string still = string.Empty;
        /// <summary>
        /// The same three date fields as in the date replies, packed under the same keys.
        /// </summary>
        public int dateState;
        public int dateInviteType;
        public int dateRemainTime;

        public ResGetEventTalkState()
        {
        }

        public string GetName()
        {
            return Name;
        }

        public System.Collections.Generic.Dictionary<string, object> PackValue()
        {
            var dict = new System.Collections.Generic.Dictionary<string, object>();
            dict.Add("background", background);
            dict.Add("character", character);
            dict.Add("face", face);
            dict.Add("bgm", bgm);
            dict.Add("effects", effects);
            // Converts each object to its dictionary in order, producing a new list. Unlike
            // effects, this list is not shared with the field.
            dict.Add("objects", objects.ConvertAll(new System.Converter<EventTalkObject, System.Collections.Generic.Dictionary<string, object>>((EventTalkObject n) => { return n.PackValue(); })));
            dict.Add("scenario", scenario);
            dict.Add("still", still);
            dict.Add("dateState", dateState);
            dict.Add("dateInviteType", dateInviteType);
            dict.Add("dateRemainTime", dateRemainTime);
            return dict;
        }

        public void UnpackValue(System.Collections.Generic.Dictionary<string, object> dict)
        {
            background = U.UnpackString(dict, "background");
            character = U.UnpackString(dict, "character");
            face = U.UnpackInt(dict, "face");
            bgm = U.UnpackString(dict, "bgm");
            // effects and objects are both replaced wholesale by the lists read from the
            // dictionary.
            effects = U.UnpackStringArray(dict, "effects");
            objects = U.UnpackObjectArray<EventTalkObject>(dict, "objects");
            scenario = U.UnpackString(dict, "scenario");
            still = U.UnpackString(dict, "still");
            dateState = U.UnpackInt(dict, "dateState");
            dateInviteType = U.UnpackInt(dict, "dateInviteType");
            dateRemainTime = U.UnpackInt(dict, "dateRemainTime");
        }

    }

    public class EventTalkObject : APIObject
    {

        /// <summary>
        /// Used as an element inside the "objects" list of the reply above.
        /// </summary>
        public const string Name = "EventTalkObject";
        public string filename = string.Empty;
        public int x;
        public int y;
        public int rotation;
        /// <summary>
        /// The only floating-point field in these files. It is read with UnpackFloat, and a new
        /// object starts at 0, not 1.
        /// </summary>
        public float scale;
        /// <summary>
        /// An int, packed and read under "priority". The class gives it no range.
        /// </summary>
        public int priority;

        public EventTalkObject()
        {
        }

        public string GetName()
        {
            return Name;
        }

        public System.Collections.Generic.Dictionary<string, object> PackValue()
        {
            var dict = new System.Collections.Generic.Dictionary<string, object>();
            dict.Add("filename", filename);
            dict.Add("x", x);
            dict.Add("y", y);
            dict.Add("rotation", rotation);
            dict.Add("scale", scale);
            dict.Add("priority", priority);
            return dict;
        }

        public void UnpackValue(System.Collections.Generic.Dictionary<string, object> dict)
        {
            filename = U.UnpackString(dict, "filename");
            x = U.UnpackInt(dict, "x");
            y = U.UnpackInt(dict, "y");
            rotation = U.UnpackInt(dict, "rotation");
            scale = U.UnpackFloat(dict, "scale");
            priority = U.UnpackInt(dict, "priority");
        }

    }

}
