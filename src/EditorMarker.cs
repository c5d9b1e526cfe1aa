/*
 * MonoBehaviour flag whose notFontReplacer field defaults to false and can be set per object.
 */
using UnityEngine;

public class EditorMarker : MonoBehaviour {
    public bool notFontReplacer = false;
}
