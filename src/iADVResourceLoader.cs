using UnityEngine;
using System;

/// <summary>
/// ADVの実行に必要なリソースを読み込むインタフェース
/// </summary>
public interface iADVResourceLoader {
    // プレハブ
    void LoadPrefab(string name, Action<GameObject> callback);

    // 画像
    void LoadImage(string name, Action<Sprite> callback);

    // 音声
    void LoadAudio(string name, Action<string> callback);

    // スクリプトファイル
    void LoadScript(string name, Action<byte[]> callback);
}
