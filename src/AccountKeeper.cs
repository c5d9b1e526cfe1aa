/*
 * Keeps a second copy of the account file in the app's internal storage on Android and can copy it
 * back. KeepAccount rewrites the copy only when hashes of the two files' contents differ.
 * RestoreAccount overwrites the account file from the copy and then calls LoadAccount on
 * cSystem.PrefMgr. RemoveBackup deletes the copy. Each public method logs any exception and
 * returns instead of throwing.
 */
using System;
using System.IO;
using UnityEngine;
using Library.Common;

public static class AccountKeeper
{
    public static void KeepAccount()
    {
        try
        {
            var backupPath = GetBackupFilePath();
            var currentPath = cPreferenceManager.GetAccountFilePath();

            // With no account file nothing is copied, so an existing backup stays as it is.
            if (File.Exists(currentPath))
            {
                if (File.Exists(backupPath))
                {
                    var oldHash = cUtility.GetHashSHA256(ReadFile(currentPath));
                    var newHash = cUtility.GetHashSHA256(ReadFile(backupPath));
                    // Equal hashes mean the copy already matches, so the write is skipped.
                    if (oldHash != newHash)
                    {
                        CopyFile(currentPath, backupPath);
                    }
                }
                else
                {
                    // No backup exists yet, so the first call creates it.
                    CopyFile(currentPath, backupPath);
                }
            }
        }
        catch (Exception e)
        {
            Log.Error(e);
        }
    }

    public static void RestoreAccount()
    {
        try
        {
            var backupPath = GetBackupFilePath();
            var currentPath = cPreferenceManager.GetAccountFilePath();

            if (File.Exists(backupPath))
            {
                // LoadAccount runs only after the copy has finished.
                CopyFile(backupPath, currentPath);
                cSystem.PrefMgr.LoadAccount();
            }
        }
        catch (Exception e)
        {
            Log.Error(e);
        }
    }

    public static void RemoveBackup()
    {
        try
        {
            var backupPath = GetBackupFilePath();

            if (File.Exists(backupPath))
            {
                File.Delete(backupPath);
            }
        }
        catch (Exception e)
        {
            Log.Error(e);
        }
    }

    private static string GetBackupFilePath()
    {
        var directory = GetPrivateDirectory();
        // The name depends on the device model and the lowercased environment name, so each
        // environment gets its own backup file.
        var filename = GetHash("tkmkkrs" + Utils.GetDeviceModelName() + ActiveNetwork.ENV.ToString().ToLower());
        return directory + "/" + filename;
    }

    private static string GetHash(string src)
    {
        return cUtility.GetHashSHA256(System.Text.Encoding.UTF8.GetBytes(src));
    }

    // The app's internal storage: no other app can read the account copy there.
    private static string GetPrivateDirectory()
    {
        // The using blocks dispose of each Java reference once the path string has been read.
        using (
            var player
                = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
        using (
            var activity
                = player.GetStatic<AndroidJavaObject>("currentActivity"))
        {
            using (
                var path
                    = activity.Call<AndroidJavaObject>("getFilesDir"))
            {
                return path.Call<string>("toString");
            }
        }
    }

    private static byte[] ReadFile(string path)
    {
        using (var stream = new FileStream(path, FileMode.Open, FileAccess.Read))
        {
            // The buffer is sized to the file's length and filled by a single Read call.
            var bytes = new byte[stream.Length];
            stream.Read(bytes, 0, bytes.Length);
            return bytes;
        }
    }

    private static void CopyFile(string from, string to)
    {
        var dir = Path.GetDirectoryName(to);
        // A missing parent directory is created first, and the copy replaces any existing target.
        if (!Directory.Exists(dir))
        {
            Directory.CreateDirectory(dir);
        }
        File.Copy(from, to, true);
    }
}
