/*
 * Runs a batch of Unity WWW requests as one connection. Callers queue requests with the CreateWWW
 * or CreateLoadFromCacheOrDownload overloads, then start the Action_Connect coroutine. On each
 * attempt the coroutine sends ConnectBegin to its observers and polls the newest queued request
 * until it finishes or TimeOutTime runs out. It retries up to the connect manager's
 * AutoRetryCount, then reports ConnectFinished, ConnectError or ConnectTimeOut through the subject
 * data. Progress reads the same request list while the coroutine runs, and when the coroutine ends
 * the queued requests are disposed, the list is emptied and the optional callback runs.
 */
using Library.Common;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

[AddComponentMenu("Scripts/Unsetting/cConnectionItem")]
/// <summary>
/// WWW通信アイテム
/// </summary>
public sealed class cConnectionItem : cMonoBehaviourEx
{
    /// <summary>
    /// 接続時間制限なし
    /// </summary>
    public const float TIME_OUT_NONE = -1f;


    /// <summary>
    /// Holds the URL of the request being polled; it is shown in the inspector and used in the log
    /// lines.
    /// </summary>
    [SerializeField]
    private string m_URL;
    /// <summary>
    /// Requests queued by the Create methods; Action_Connect polls only the last one, and the whole
    /// list is disposed and cleared when it ends.
    /// </summary>
    private List<WWW> m_WwwList = new List<WWW>();


    /// <summary>
    /// 接続中か
    /// </summary>
    public bool IsConnect { get; private set; }
    /// <summary>
    /// 接続制限時間
    /// </summary>
    public float TimeOutTime { private get; set; }

    /// <summary>
    /// 通信中の進捗
    /// </summary>
    public float Progress
    {
        get
        {
            // Reports the largest progress among the non-null requests, or 0 when the list is
            // empty; with requests at 0.3 and 0.7 it returns 0.7.
            float retProgress = 0f;
            for (int i = 0, max = m_WwwList.Count; i < max;i ++ )
            {
                WWW www = m_WwwList[i];

                if(www == null)
                    continue;
                
                if (www.progress < retProgress) 
                    continue;

                retProgress = www.progress;
            }

            return retProgress;
        }
    }


    /// <summary>
    /// 生成時の処理
    /// </summary>
    protected override void Awake()
    {
        base.Awake();

        IsConnect = false;

        // TIME_OUT_NONE (-1) makes Action_Connect wait for a request with no time limit until a
        // caller sets another value.
        TimeOutTime = TIME_OUT_NONE;
    }


    /// <summary>
    /// 接続の通知を行う
    /// </summary>
    /// <param name="type">種類</param>
    /// <param name="objs">引数</param>
    private void NotifyMessage(cnxDefine.eSendType type, params object[] objs)
    {
        // Clearing first makes each notification carry only this one command and its arguments.
        m_pSubjectData.Clear();
        m_pSubjectData.Add(type, objs);
        SendSubject();
    }

    /// <summary>
    /// 通信の作成
    /// </summary>
    /// <param name="url"></param>
    public void CreateWWW(string url)
    {
        WWW www = new WWW(url);
        m_WwwList.Add(www);
    }

    /// <summary>
    /// 通信の作成
    /// </summary>
    /// <param name="url"></param>
    /// <param name="post_data"></param>
    public void CreateWWW(string url, byte[] post_data)
    {
        WWW www = new WWW(url, post_data);
        m_WwwList.Add(www);
    }

    /// <summary>
    /// 通信の作成
    /// </summary>
    /// <param name="url"></param>
    /// <param name="form"></param>
    public void CreateWWW(string url, WWWForm form)
    {
        WWW www = new WWW(url,form);
        m_WwwList.Add(www);
    }

    /// <summary>
    /// 通信の作成
    /// </summary>
    /// <param name="url"></param>
    /// <param name="post_data"></param>
    /// <param name="headers"></param>
    public void CreateWWW(string url, byte[] post_data, Dictionary<string,string> headers)
    {
        WWW www = new WWW(url, post_data, headers);
        m_WwwList.Add(www);
    }

    /// <summary>
    /// 通信の作成
    /// </summary>
    /// <param name="url"></param>
    /// <param name="hash"></param>
    public void CreateLoadFromCacheOrDownload(string url, Hash128 hash)
    {
        WWW www = WWW.LoadFromCacheOrDownload(url, hash);
        m_WwwList.Add(www);
    }

    /// <summary>
    /// 通信の作成
    /// </summary>
    /// <param name="url"></param>
    /// <param name="version"></param>
    public void CreateLoadFromCacheOrDownload(string url, int version)
    {
        WWW www = WWW.LoadFromCacheOrDownload(url, version);
        m_WwwList.Add(www);
    }

    /// <summary>
    /// 通信の作成
    /// </summary>
    /// <param name="url"></param>
    /// <param name="hash"></param>
    /// <param name="crc"></param>
    public void CreateLoadFromCacheOrDownload(string url, Hash128 hash, uint crc)
    {
        WWW www = WWW.LoadFromCacheOrDownload(url, hash, crc);
        m_WwwList.Add(www);
    }

    /// <summary>
    /// 通信の作成
    /// </summary>
    /// <param name="url"></param>
    /// <param name="version"></param>
    /// <param name="crc"></param>
    public void CreateLoadFromCacheOrDownload(string url, int version, uint crc)
    {
        WWW www = WWW.LoadFromCacheOrDownload(url, version, crc);
        m_WwwList.Add(www);
    }

    /// <summary>
    /// 接続行動
    /// </summary>
    /// <param name="call">接続が完了した際に呼ぶ関数</param>
    /// <returns></returns>
    public IEnumerator Action_Connect(UnityAction call = null)
    {
        IsConnect = true;

        int retryCount = 0;
        // With no network the attempts are skipped and a ConnectError with an empty message is
        // sent straight away.
        if (Application.internetReachability != NetworkReachability.NotReachable)
        {
            // The loop makes AutoRetryCount + 1 attempts, and retryCount is already incremented
            // inside the body; with AutoRetryCount 2 the attempts see retryCount 1, 2 and 3, and
            // only the third may report a failure.
            while (retryCount++ < cSystem.ConnectMgr.AutoRetryCount + 1)
            {
                // Cache-backed requests need Unity's Caching system to be ready, so each attempt
                // waits for it frame by frame.
                while (!Caching.ready)
                    yield return null;

                NotifyMessage(cnxDefine.eSendType.ConnectBegin);


                // With no request queued, the attempt is used up without polling; once the
                // attempts run out, the loop ends without any result notification.
                if(m_WwwList.Count == 0)
                    continue;


                // The newest request is this attempt's (the observer adds one on each
                // ConnectBegin); it supplies the URL for logging and is the one checked below.
                WWW www = m_WwwList[m_WwwList.Count - 1];


                float waitTime = cRealTime.Time;

                while (www == null)
                    yield return null;


                m_URL = www.url;

                // The first attempt logs the start and how many other requests the connect manager
                // still holds; later attempts log a warning with the retry number, retryCount - 1.
                if (retryCount == 1)
                {
                    Log.Info("[NETWORK] 通信を開始 (" + m_URL + ") 残:" + (cSystem.ConnectMgr.RequestCount - 1));
                }
                else
                {
                    Log.Warn("[NETWORK] 再通信 (" + m_URL + ")  " + (retryCount - 1) + "回目");
                }

                              
                // The countdown restarts on every attempt and uses real time, so a TimeOutTime of
                // 5 allows about five seconds per attempt.
                float timeOutDelta = TimeOutTime;
                int doneIndex = -1;
                while (true)
                {
                    // This is a single pass over the last index, so doneIndex either becomes Count
                    // - 1 or stays -1.
                    for (int i = m_WwwList.Count - 1; i < m_WwwList.Count; i ++)
                    {
                        WWW checkWWW = m_WwwList[i];

                        if(checkWWW == null)
                            continue;

                        if(!checkWWW.isDone)
                            continue;
                        
                        doneIndex = i;
                        break;
                    }
                    if (doneIndex != -1)
                        break;


                    // A negative remaining time ends the wait as a timeout, while -1 itself means
                    // no limit and is never counted down.
                    if (timeOutDelta < 0f && timeOutDelta != TIME_OUT_NONE)
                        break;

                    if (timeOutDelta != TIME_OUT_NONE)
                        timeOutDelta -= cRealTime.DeltaTime;
                   
                    yield return null;
                }



                // A timeout or an error retries only while attempts remain; on the last attempt it
                // is reported, and the outer loop condition then ends the loop.
                if (doneIndex == -1)
                {
                    if (retryCount < cSystem.ConnectMgr.AutoRetryCount + 1)
                        continue;

                    NotifyMessage(cnxDefine.eSendType.ConnectTimeOut);
                }
                else
                {
                    if (!string.IsNullOrEmpty(m_WwwList[doneIndex].error))
                    {
                        if (retryCount < cSystem.ConnectMgr.AutoRetryCount + 1)
                            continue;

                        NotifyMessage(cnxDefine.eSendType.ConnectError, m_WwwList[doneIndex].error);
                    }
                    else
                    {
                        // Success is reported with the finished WWW itself, and the break skips
                        // any remaining attempts.
                        NotifyMessage(cnxDefine.eSendType.ConnectFinished, m_WwwList[doneIndex]);
                        break;
                    }
                }
            }
        }
        else
        {
            NotifyMessage(cnxDefine.eSendType.ConnectError, string.Empty);
        }


        // Requests are disposed only after the result has been sent, and the list is cleared so
        // the next Action_Connect starts empty.
        for (int i = 0; i < m_WwwList.Count; i ++) 
        {
            m_WwwList[i].Dispose();
        }
        m_WwwList.Clear();

        // The callback runs once whether the connection succeeded, failed or timed out.
        if (call != null)
            call.Invoke();

        yield return null;
    }
}
