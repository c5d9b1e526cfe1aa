/*
 * Holds the asset bundle manifest and an index of its bundle records keyed by file name, and
 * answers which bundles a scene loads first. SetAssetBundleInfo must run before
 * GetDefaultReadAssetBundleInfo. That method reads the stored manifest's scene list, collects the
 * bundle names whose scenes include the given one, and resolves each through GetAssetBundleInfo.
 * The lookup lowercases the name and tries it with forward slashes, then with backslashes.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 各ファイルデータの制御を行う
/// </summary>
[AddComponentMenu("Scripts/Manager/DatabaseManager")]
public sealed class cDatabaseManager : Library.DesignPattern.cSingleton<cDatabaseManager>
{
    /// <summary>
    /// アセットバンドル情報
    /// </summary>
    public class cAssetBundleManifestInfo
    {
        /// <summary>
        /// Leaves every property null and Version 0 until Initialize is called.
        /// </summary>
        public cAssetBundleManifestInfo()
        {
        }

        public cAssetBundleManifestInfo(cAssetBundleDataInfo[] data, ulong version, string[] download_list, cSceneInfo[] scene_info)
        {
            Initialize(data, version, download_list, scene_info);
        }

        /// <summary>
        /// データ
        /// </summary>
        public cAssetBundleDataInfo[] Data
        {
            get;
            private set;
        }

        /// <summary>
        /// AssetBundleのVersion
        /// </summary>
        public ulong Version
        {
            get;
            private set;
        }

        /// <summary>
        /// ダウンロード対象となるリソースの名前
        /// </summary>
        public string[] DownloadList
        {
            get;
            private set;
        }

        /// <summary>
        /// AssetBundleのリスト
        /// </summary>
        public cSceneInfo[] SceneInfo
        {
            get;
            private set;
        }

        /// <summary>
        /// 初期化を行う
        /// </summary>
        public void Initialize(cAssetBundleDataInfo[] data, ulong version, string[] download_list, cSceneInfo[] scene_info)
        {
            // Keeps the given arrays themselves, not copies.
            Data = data;
            Version = version;
            DownloadList = download_list;
            SceneInfo = scene_info;
        }

        /// <summary>
        /// シーン毎のAssetBundle情報
        /// </summary>
        public class cSceneInfo
        {
            /// <summary>
            /// Copies the scene names, so later changes to the caller's array don't alter this
            /// record.
            /// </summary>
            public cSceneInfo(string asset_bundle_name, params string[] scene_name)
            {
                AssetBundleName = asset_bundle_name;
                SceneName = new string[scene_name.Length];
                for( int i = 0; i < scene_name.Length; ++i )
                {
                    SceneName[i] = scene_name[i];
                }
            }

            /// <summary>
            /// AssetBundle名
            /// </summary>
            public string AssetBundleName { get; set; }

            /// <summary>
            /// シーン名
            /// </summary>
            private string[] SceneName { get; set; }

            /// <summary>
            /// シーン名は含まれているか
            /// </summary>
            public bool IsContain( string scene_name )
            {
                // Each stored scene name is compared with an exact, case-sensitive match.
                foreach( var name in SceneName )
                {
                    if( scene_name == name )
                    {
                        return true;
                    }
                }
                return false;
            }
        }
    }

    /// <summary>
    /// 各AssetBundleデータ情報
    /// </summary>
    public class cAssetBundleDataInfo
    {
        /// <summary>
        /// Hash and FileName are fixed here; only this class or a subclass can change CRC.
        /// </summary>
        public cAssetBundleDataInfo( Hash128 hash, uint crc, string filename )
        {
            Hash = hash;
            CRC = crc;
            FileName = filename;
        }

        /// <summary>
        /// ファイル名
        /// </summary>
        public string FileName { get; private set; }

        /// <summary>
        /// hash値
        /// </summary>
        public Hash128 Hash { get; private set; }

        /// <summary>
        /// CRC
        /// </summary>
        public uint CRC { get; protected set; }
    };

    /// <summary>
    /// AssetBundleの情報
    /// </summary>
    private cAssetBundleManifestInfo m_AssetBundleManifestInfo;

    /// <summary>
    /// ファイル名とAssetBundle情報の紐づけテーブル
    /// </summary>
    private Dictionary<string, cAssetBundleDataInfo> m_AssetBundleInfo = new Dictionary<string, cAssetBundleDataInfo>();

    /// <summary>
    /// AssetBundleのロード情報を更新する
    /// </summary>
    public void SetAssetBundleInfo( cAssetBundleManifestInfo manifest )
    {
        m_AssetBundleManifestInfo = manifest;

        // The index is never cleared, so records from earlier manifests stay unless a new record
        // with the same file name replaces them.
        foreach( var info in manifest.Data )
        {
            // A later entry for a file name replaces the record that is already stored.
            if( m_AssetBundleInfo.ContainsKey( info.FileName ) )
            {
                m_AssetBundleInfo[info.FileName] = info;
                continue;
            }

            m_AssetBundleInfo.Add( info.FileName, info );
        }
    }

    /// <summary>
    /// 初期読み込みするAssetBundleを取得する
    /// </summary>
    public cAssetBundleDataInfo[] GetDefaultReadAssetBundleInfo( string scene_name )
    {
        // An empty or null scene name returns null, while a scene with no matching bundles returns
        // an empty array.
        if( string.IsNullOrEmpty(scene_name) )
        {
            return null;
        }

        var list = new List<cAssetBundleDataInfo>();

        List<string> find_list = new List<string>();
        foreach( var info in m_AssetBundleManifestInfo.SceneInfo )
        {
            // 含まれていない場合は無視
            if( !info.IsContain( scene_name ) ) continue;
            
            find_list.Add(info.AssetBundleName);
        }

        // Bundle names missing from the index are skipped, so the result can be shorter than the
        // matches. Order follows the manifest's scene list.
        foreach( var info in find_list )
        {
            var bundle_info = GetAssetBundleInfo( info );
            if( bundle_info == null )
            {
                continue;
            }

            list.Add( bundle_info );
        }

        return list.ToArray();
    }

    /// <summary>
    /// AssetBundleのファイル情報を取得する
    /// </summary>
    public cAssetBundleDataInfo GetAssetBundleInfo( string asset_bundle_name )
    {
        if( string.IsNullOrEmpty( asset_bundle_name ) )
        {
            return null;
        }

        // Example: "UI\Title" is tried as "ui/title", then as "ui\title". Only the lookup key is
        // normalized; stored names are compared exactly as they were added.
        var path = asset_bundle_name.ToLower().Replace( "\\", "/" );

        if( !m_AssetBundleInfo.ContainsKey( path ) )
        {
            path = path.Replace( "/", "\\" );
            if( !m_AssetBundleInfo.ContainsKey( path ) )
            {
                return null;
            }
        }

        return m_AssetBundleInfo[path];
    }


}
