using System;
using System.IO;
using UnityEngine;
using Library.Common;

/// <summary>
/// Mirrors the account file to a file under the external storage root and copies it back on
/// request. Every public method logs failures instead of throwing.
/// </summary>
public static class AccountKeeper
{
    /// <summary>
    /// Does nothing without an account file. Otherwise it copies when the backup is missing or its
    /// SHA-256 differs, so an unchanged account causes no write.
    /// </summary>
    public static void KeepAccount()
    {
        try
        {
            var backupPath = GetBackupFilePath();
            var currentPath = cPreferenceManager.GetAccountFilePath();

            if (File.Exists(currentPath))
            {
                if (File.Exists(backupPath))
                {
                    var oldHash = cUtility.GetHashSHA256(ReadFile(currentPath));
                    var newHash = cUtility.GetHashSHA256(ReadFile(backupPath));
                    if (oldHash != newHash)
                    {
                        CopyFile(currentPath, backupPath);
                    }
                }
                else
                {
                    CopyFile(currentPath, backupPath);
                }
            }
        }
        catch (Exception e)
        {
            Log.Error(e);
        }
    }

    /// <summary>
    /// Overwrites the account file with the backup and reloads it. Without a backup the current
    /// account is left as it is.
    /// </summary>
    public static void RestoreAccount()
    {
        try
        {
            var backupPath = GetBackupFilePath();
            var currentPath = cPreferenceManager.GetAccountFilePath();

            if (File.Exists(backupPath))
            {
                CopyFile(backupPath, currentPath);
                // Reload after the copy so the loaded account matches the restored file.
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
        var directory = GetPublicDirectory();
        // The name depends on the device model and the lowercased network environment, so each
        // environment keeps its own backup on the same device.
        var filename = GetHash("tkmkkrs" + Utils.GetDeviceModelName() + ActiveNetwork.ENV.ToString().ToLower());
        return directory + "/" + filename;
    }

    private static string GetHash(string src)
    {
        return cUtility.GetHashSHA256(System.Text.Encoding.UTF8.GetBytes(src));
    }

    private static string GetPublicDirectory()
    {
        // Android only, since it goes through the Java bridge.
        using (
            var environment
                = new AndroidJavaClass("android.os.Environment"))
        {
            using (
                var path
                    = environment.CallStatic<AndroidJavaObject>("getExternalStorageDirectory"))
            {
                return path.Call<string>("toString");
            }
        }
    }

    private static byte[] ReadFile(string path)
    {
        using (var stream = new FileStream(path, FileMode.Open, FileAccess.Read))
        {
            var bytes = new byte[stream.Length];
            stream.Read(bytes, 0, bytes.Length);
            return bytes;
        }
    }

    private static void CopyFile(string from, string to)
    {
        var dir = Path.GetDirectoryName(to);
        // File.Copy does not create missing directories.
        if (!Directory.Exists(dir))
        {
            Directory.CreateDirectory(dir);
        }
        // Passing true lets the copy replace an existing target.
        File.Copy(from, to, true);
    }
}
