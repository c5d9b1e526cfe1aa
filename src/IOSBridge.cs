/*
 * Declares native iOS functions linked into the app binary through the __Internal library, so C#
 * can read bundle values by key and read or write string and integer values in the keychain by
 * key.
 */
using System.Runtime.InteropServices;
/// <summary>
/// ネイティブ（iOS）側との通信
/// </summary>
public static class IOSBridge {
    /// <summary>
    /// ネイティブ側に指定したキーの値を取得する
    /// </summary>
    /// <param name="key">キー</param>
    /// <returns>キーの値</returns>
    [DllImport ("__Internal", EntryPoint = "GetStringBundleInfo")]
    public static extern string GetStringBundleInfo ( string key );

    [DllImport ("__Internal", EntryPoint = "GetIntBundleInfo")]
    public static extern int GetIntBundleInfo ( string key );

    /// <summary>
    /// Each keychain setter is paired with a getter for the same key and type.
    /// </summary>
    [DllImport ("__Internal", EntryPoint = "SetStringKeyChain")]
    public static extern void SetStringKeyChain ( string key, string value );

    [DllImport ("__Internal", EntryPoint = "GetStringKeyChain")]
    public static extern string GetStringKeyChain ( string key );

    [DllImport ("__Internal", EntryPoint = "SetIntegerKeyChain")]
    public static extern void SetIntegerKeyChain ( string key, int value );
    
    [DllImport ("__Internal", EntryPoint = "GetIntegerKeyChain")]
    public static extern int GetIntegerKeyChain ( string key );
}
