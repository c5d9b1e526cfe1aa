/*
 * Parses strings of the form bundle:path#sprite. Text before the first ':' is the bundle name,
 * text after the first '#' is the sprite name, and the rest is the local path. fullPath joins the
 * fixed prefix, the bundle and the local path. name is the last path segment, with its extension
 * cut only when it holds exactly one dot.
 */
using UnityEngine;

public struct ResourcePath
{
    private const char BundleSep = ':';
    private const char SpriteSep = '#';
    private const string FullPathPrefix = "assets/assetbundle";
    private string source;

    public string bundleName { get; private set; }
    public string localPath { get; private set; }
    public string spriteName { get; private set; }
    public string name { get; private set; }
    public string fullPath { get; private set; }

    public bool IsInternal()
    {
        return string.IsNullOrEmpty(this.bundleName);
    }

    public bool IsMultiSprite()
    {
        return !string.IsNullOrEmpty(this.spriteName);
    }

    public override string ToString()
    {
        return source;
    }

    public static ResourcePath Create(string source)
    {
        ResourcePath p = default(ResourcePath);
        p.source = source;

        var sep = source.IndexOf(ResourcePath.BundleSep);
        if (sep >= 0)
        {
            // バンドル名と残りの位置を分離
            p.bundleName = source.Substring(0, sep);
            source = source.Substring(sep + 1);
        }

        sep = source.IndexOf(ResourcePath.SpriteSep);
        if (sep >= 0)
        {
            // マルチスプライト名とパスを分離
            p.spriteName = source.Substring(sep + 1);
            source = source.Substring(0, sep);
        }

        p.localPath = source;
        // With no bundle, the bundle part is empty, which gives assets/assetbundle// followed by
        // the path.
        p.fullPath = ResourcePath.FullPathPrefix + '/' + p.bundleName + '/' + source;

        sep = source.LastIndexOf('/');
        if (sep >= 0)
        {
            source = source.Substring(sep + 1);
        }

        // 拡張子の位置を計算
        if (Utils.CountCharacter(source, '.') == 1)
        {
            // 拡張は子は一つだけなので非常に単純
            sep = source.IndexOf('.');
            source = source.Substring(0, sep);
        }

        p.name = source;

        return p;
    }
}
