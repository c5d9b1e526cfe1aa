/*
 * Destroys renderer materials along with their objects. The root copy, in Start, adds a non-root
 * copy to every GameObject under it that has a Renderer, and each copy destroys its own renderer's
 * materials in OnDestroy.
 */
using UnityEngine;

/// <summary>
/// 自動破棄用のマテリアルをセットで
/// </summary>
[AddComponentMenu("Scripts/Unique/Main/AutoDestroy/AutoDestroyMaterials")]
public class cAutoDestroyMaterials : MonoBehaviour
{
    /// <summary>
    /// Not serialized, so every loaded copy starts true. Copies added in Start are set false before
    /// their own Start runs, which stops them from adding more copies.
    /// </summary>
    [System.NonSerialized]
    public bool IsRoot = true;

    // Use this for initialization
    protected void Start()
    {
        if (IsRoot)
        {
            var rs = GetComponentsInChildren<Renderer>();
            foreach (var r in rs)
            {
                r.gameObject.AddComponent<cAutoDestroyMaterials>().IsRoot = false;
            }
        }
    }

    void OnDestroy()
    {
        var r = GetComponent<Renderer>();
        if (r != null && r.materials != null)
        {
            foreach (var m in r.materials)
            {
                if (m == null)
                {
                    continue;
                }

                DestroyImmediate(m);
            }
        }
    }
}
