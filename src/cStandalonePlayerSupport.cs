/*
 * Finds the folder of script files beside the build or project by joining a relative path, chosen
 * per platform, to Application.dataPath and making it absolute. Any other platform throws.
 */
using System.IO;
using UnityEngine;

public static class cStandalonePlayerSupport
{
    public const string ScriptExt = ".vipscript";
    public static string GetScriptDataDirectory()
    {
        string relative;
        switch (Application.platform)
        {
            case RuntimePlatform.OSXEditor: relative = "../script/"; break;
            // The macOS player's data path sits inside the app bundle, so one more level up is
            // needed.
            case RuntimePlatform.OSXPlayer: relative = "../../script/"; break;
            case RuntimePlatform.WindowsPlayer: relative = "../script/"; break;
            case RuntimePlatform.WindowsEditor: relative = "../script/"; break;
            default: throw new System.Exception("unsupport platform: " + Application.platform);
        }

        return Path.GetFullPath(Path.Combine(Application.dataPath, relative));
    }
}
