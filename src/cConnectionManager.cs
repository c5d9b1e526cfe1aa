/*
 * Queues network requests as cConnectionItem components on child objects and runs them one at a
 * time from a scheduler coroutine started in Start. ReserveRequest gets or makes a child without
 * an item, attaches the observer and timeout, and either appends the item or places it ahead of
 * every request not yet connecting. The scheduler starts the first queued item when nothing is
 * running and PauseNetwork is false. That item's completion callback destroys the component, drops
 * it from the queue and lets the next one start.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 通信に関するクラス
/// </summary>
[AddComponentMenu("Scripts/Manager/ConnectionManager")]
public class cConnectionManager : Library.DesignPattern.cSingleton<cConnectionManager>
{
    /// <summary>
    /// 送受信コネクション情報
    /// </summary>
    private List<cConnectionItem> m_ConnectInfo = new List<cConnectionItem>();

    /// <summary>
    /// This is false between starting a request and its completion callback; only the scheduler and
    /// that callback change it.
    /// </summary>
    private bool m_MoveNext = true;

    /// <summary>
    /// 通信の一時停止状態
    /// </summary>
    public bool PauseNetwork
    {
        private get;
        set;
    }

    /// <summary>
    /// 通信に失敗したとき、この設定回数数リトライする
    /// </summary>
    public int AutoRetryCount
    {
        get;
        set;
    }

    /// <summary>
    /// 送受信リクエスト数
    /// </summary>
    public int RequestCount
    {
        get { return m_ConnectInfo == null ? 0 : m_ConnectInfo.Count; }
    }


    /// <summary>
    /// 現在通信中の目標値に対する完成度
    /// </summary>
    public float CurrentProgress
    {
        // The first queued item is the running one once the scheduler has started it.
        get { return m_ConnectInfo == null || m_ConnectInfo.Count <= 0 ? 0f : m_ConnectInfo[0].Progress; }
    }

    protected override void Start()
    {
        base.Start();

        StartCoroutine(Action_Scheduler());
    }

    /// <summary>
    /// 通信リクエストを発信する
    /// </summary>
    /// <param name="obj">リクエスト時に受信のイベントを実行するオブジェクト</param>
    /// <param name="is_interrupt_request">進行中のリクエストを中断させるか</param>
    /// <param name="time_out">タイムアウトまでの時間。-1はデフォルト値を使用する。タイムアウトを使用しない場合は0を、それ以外なら0より大きい値</param>
    public void ReserveRequest(cMonoBehaviourEx obj, bool is_interrupt_request = false, float time_out = -1)
    {
        GameObject child_obj = GetConnectItemObject();

        var connect = child_obj.GetComponent<cConnectionItem>();
        
        if (connect)
        {
            connect.AttachObserver(obj);
            connect.TimeOutTime = time_out;
        }

        AddReserveList(connect, is_interrupt_request);
    }

    /// <summary>
    /// リクエストをすべて取り消す
    /// </summary>
    public void ClearRequest()
    {
        // Unlike the completion callback, this destroys the items' whole objects, so cleared
        // requests leave no children to reuse.
        for (int i = m_ConnectInfo.Count-1; i >= 0; i--)
            Destroy(m_ConnectInfo[i].gameObject);

        m_ConnectInfo.Clear();
    }

    /// <summary>
    /// リクエストリストに追加する
    /// </summary>
    /// <param name="info">追加するコネクション情報</param>
    /// <param name="is_interrupt_request">通信前のリクエストより先に割り込ませるか</param>
    private void AddReserveList(cConnectionItem info, bool is_interrupt_request)
    {
        // Example: with [A connecting, B, C], an interrupt lands at index 1, giving [A, X, B, C].
        // If every item is connecting, it goes to the end.
        if (is_interrupt_request == false || m_ConnectInfo.Count <= 0)
        {
            // 割り込みでない場合は末尾に登録
            m_ConnectInfo.Add(info);
        }
        else
        {
            for (int i = 0; i < m_ConnectInfo.Count; i++)
            {
                // まだ通信が始まっていないリクエストを先頭から走査する
                if (m_ConnectInfo[i].IsConnect)
                {
                    // 最後まで通信中なら格納場所は配列の尾なのでそのまま突っ込む
                    if (i == m_ConnectInfo.Count - 1)
                    {
                        m_ConnectInfo.Add(info);
                        break;
                    }
                }
                else
                {
                    // このリクエストの前に挿入する
                    m_ConnectInfo.Insert(i, info);
                    break;
                }
            }
        }
    }

    /// <summary>
    /// コネクション情報を保有しているオブジェクトを取得する
    /// </summary>
    private GameObject GetConnectItemObject()
    {
        // Reuses the first child without a cConnectionItem, which a finished request leaves behind
        // because its callback destroys only the component. Otherwise a new child is made.
        if (m_pInfo.Transform.childCount > 0)
        {
            for (int i = 0; i < m_pInfo.Transform.childCount; i++)
            {
                Transform child = m_pInfo.Transform.GetChild(i);

                // コンポーネントを確認
                var con = child.GetComponent<cConnectionItem>();
                if (con != null) continue;

                // コンポーネントが見つからなかったので新規に処理するコンポーネントを追加する
                child.gameObject.AddComponent<cConnectionItem>();

                return child.gameObject;
            }
        }

        // まだ作れてないので作る
        GameObject obj = new GameObject( "ConnectionItem" );
        obj.AddComponent<cConnectionItem>();
        obj.SafeSetParent( this );

        return obj;
    }

    /// <summary>
    /// 予約リストを処理する
    /// </summary>
    private System.Collections.IEnumerator Action_Scheduler()
    {
        while (true)
        {
            if (m_ConnectInfo.Count == 0 || !m_MoveNext || PauseNetwork)
            {
                // 実行中のリクエストが存在しない場合は待機
                yield return null;
            }
            else
            {
                // Only the head item starts, and m_MoveNext stays false until its callback runs,
                // so the scheduler starts one request at a time.
                m_MoveNext = false;
                var item = m_ConnectInfo[0];
                StartCoroutine(item.Action_Connect(() =>
                {
                    if (item != null) Destroy(item);
                    m_ConnectInfo.Remove(item);
                    m_MoveNext = true;
                }));
                yield return null;
            }
        }
    }
}
