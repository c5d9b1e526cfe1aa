/*
 * Resolves named resources for the scene player, first from Unity Resources and then from files
 * under the script data folder. Awake indexes that folder once by relative path, and the load
 * methods check that index before touching the disk. Image and audio files found there are loaded
 * by coroutines, so their callbacks run on a later frame. Lookups that are served from Resources
 * or that fail call back at once. Loaded audio is registered with the audio manager, and the
 * callback receives the key it was registered under.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class cADVPlayerResourceLoader : cMonoBehaviourEx, iADVResourceLoader
{
    public GameObject bgmPrefab;
    public GameObject sePrefab;
    private HashSet<string> externalFiles = new HashSet<string>();

    protected override void Awake()
    {
        base.Awake();
        // Stores paths relative to the script folder by stripping the directory prefix, so lookups
        // must use that same relative form. Filled in Awake, so a script played from any Start
        // finds its file.
        externalFiles.Clear();
        var directory = cStandalonePlayerSupport.GetScriptDataDirectory();
        var files = Directory.GetFiles(directory, "*", SearchOption.AllDirectories);
        foreach (var file in files)
        {
            externalFiles.Add(file.Replace(directory, string.Empty));
        }
    }

    /// <summary>
    /// Looks only in Resources, and on a miss it calls back with null at once.
    /// </summary>
    public void LoadPrefab(string name, Action<GameObject> callback)
    {
        var dat   = ResourcePath.Create(name);
        var prefab = Resources.Load<GameObject>(dat.localPath);
        if (prefab != null)
        {
            callback(prefab);
            return;
        }
        Log.Warn("file not found: " + name);
        callback(null);
    }

    /// <summary>
    /// Each path ends in one callback call. For files on disk, that call comes from the coroutine
    /// after loading.
    /// </summary>
    public void LoadImage(string name, Action<Sprite> callback)
    {
        var dat    = ResourcePath.Create(name);
        var sprite = Resources.Load<Sprite>(dat.localPath);
        if (sprite != null)
        {
            callback(sprite);
            return;
        }
        // The name must match the relative form stored in Awake for a disk file to be found.
        if (externalFiles.Contains(name))
        {
            StartCoroutine(LoadExternalImage(name, callback));
            return;
        }
        Log.Warn("file not found: " + name);
        callback(null);
    }

    private IEnumerator LoadExternalImage(string name, Action<Sprite> callback)
    {
        var path   = Path.Combine(cStandalonePlayerSupport.GetScriptDataDirectory(), name);
        var www    = new WWW("file://" + path);
        yield return www;
        if (!string.IsNullOrEmpty(www.error))
        {
            Log.Warn("load failed: " + name);
            callback(null);
            yield break;
        }
        var texture = www.texture;
        // The sprite covers the whole texture, and its pivot is the bottom-left corner.
        var sprite  = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), Vector2.zero);
        callback(sprite);
    }

    /// <summary>
    /// The key is the last path segment, so a name whose file name is already registered is
    /// returned without loading anything.
    /// </summary>
    public void LoadAudio(string name, Action<string> callback)
    {
        var dat  = ResourcePath.Create(name);
        var key  = Path.GetFileName(dat.localPath);
        if (cSystem.AudioMgr.IsRegister(key))
        {
            callback(key);
            return;
        }
        var prefab = Resources.Load<GameObject>(dat.localPath);
        if (prefab != null)
        {
            // A Resources prefab without an AudioSource is treated as a failure, and the callback
            // gets null.
            var audioSource = prefab.GetComponent<AudioSource>();
            if (audioSource == null)
            {
                Log.Warn("AudioSource not found: " + name);
                callback(null);
                return;
            }
            cSystem.AudioMgr.RegisterDirect(audioSource);
            callback(audioSource.name);
            return;
        }
        if (externalFiles.Contains(name))
        {
            StartCoroutine(LoadExternalAudio(name, callback));
        }
        else
        {
            Log.Warn("file not found: " + name);
            callback(null);
        }
    }

    private IEnumerator LoadExternalAudio(string name, Action<string> callback)
    {
        var path   = Path.Combine(cStandalonePlayerSupport.GetScriptDataDirectory(), name);
        var www    = new WWW("file://" + path);
        yield return www;
        var clip   = www.audioClip;
        // The WWW download finishing does not mean the clip is decoded, so the coroutine waits
        // until its load state leaves Loading.
        yield return new WaitWhile(() => clip.loadState == AudioDataLoadState.Loading);
        if (clip.loadState != AudioDataLoadState.Loaded)
        {
            Log.Warn("load failed: " + name);
            callback(null);
            yield break;
        }

        // The template is chosen by name: any name containing "bgm" in any case, such as
        // "music/BGM_title.ogg", gets bgmPrefab, and every other name gets sePrefab.
        var prefab = name.IndexOf("bgm", StringComparison.InvariantCultureIgnoreCase) < 0 ? sePrefab : bgmPrefab;
        var go = Utils.InstantiateWithParent(prefab, null);
        var audioSource = go.GetComponent<AudioSource>();
        // Registered under the file name, the key LoadAudio looks for.
        audioSource.name = Path.GetFileName(name);
        audioSource.clip = clip;
        cSystem.AudioMgr.RegisterDirect(audioSource);
        callback(audioSource.name);
        // The object stays: the audio manager plays copies of the registered source.
    }

    /// <summary>
    /// Scripts come only from the script data folder. The read is synchronous, so the callback runs
    /// before this method returns.
    /// </summary>
    public void LoadScript(string name, Action<byte[]> callback)
    {
        if (externalFiles.Contains(name))
        {
            var path = Path.Combine(cStandalonePlayerSupport.GetScriptDataDirectory(), name);
            var data = File.ReadAllBytes(path);
            callback(data);
        }
        else
        {
            Log.Warn("file not found: " + name);
            callback(null);
        }
    }
}
