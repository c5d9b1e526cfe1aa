/*
 * Reads the running Android app's package details through JNI. GetPackageInfo walks from Unity's
 * current activity to its application context and package manager, and each public method fetches
 * PackageInfo anew for one field.
 */
using UnityEngine;

public static class PackageInfo
{
    static AndroidJavaObject GetPackageInfo()
    {
        var cls = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        var context = cls.GetStatic<AndroidJavaObject>("currentActivity").Call<AndroidJavaObject>("getApplicationContext");
        var manager = context.Call<AndroidJavaObject>("getPackageManager");
        var info = manager.Call<AndroidJavaObject>("getPackageInfo", context.Call<string>("getPackageName"), 0);
        return info;
    }

    public static string GetDisplayVersion()
    {
        return GetPackageInfo().Get<string>("versionName");
    }

    public static string GetBuildVersion()
    {
        // versionCode is a Java int and is returned as its decimal string.
        return GetPackageInfo().Get<int>("versionCode").ToString();
    }

    public static string GetBundleIdentifier()
    {
        return GetPackageInfo().Get<string>("packageName");
    }
}
