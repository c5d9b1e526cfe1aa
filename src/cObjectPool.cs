/*
 * Keeps a list of Unity objects set up in the inspector and looks them up by name and type.
 */
using UnityEngine;

//=====================================================================
// オブジェクトプール
//=====================================================================
[AddComponentMenu("Scripts/Behaviour/Common/ObjectPool")]
[DisallowMultipleComponent]
public class cObjectPool : cMonoBehaviourEx
{
    [System.Serializable]
    private sealed class cPoolReorderable : cReorderableList<Object>
    {
    }

    [SerializeField]
    [Tooltip("プールデータ")]
    [ReorderableList]
    private cPoolReorderable m_Pool;

    /// <summary>
    /// プールしたオブジェクト取得用
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="name"></param>
    /// <returns></returns>
    public T GetObject<T>(string name) where T : Object
    {
        if (m_Pool != null)
        {
            // The list is searched in order, and the first object whose name matches exactly and
            // which is a T is returned; with no match or no list, the result is null.
            foreach (var o in m_Pool.Value)
            {
                if (!o.name.Equals(name))
                    continue;

                if (!(o is T))
                    continue;

                return (o as T);
            }
        }

        return null;
    }

}
