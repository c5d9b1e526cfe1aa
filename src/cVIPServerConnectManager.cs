/*
 * Sends API requests and resource-manifest downloads through one connect item per request, then
 * delivers the results to observers from the Unity main loop. Post first needs the API domain:
 * while none is known it queues calls and sends a single GetDomain request to ActiveNetwork.URL,
 * and when that response arrives the domain is stored and the queued calls are replayed. Each
 * connect item reserves a slot with the connection manager, converts the received bytes on a
 * worker thread and notifies the manager, which parks finished results in notifyItems until Update
 * delivers one whose notify permission is set. Errors, timeouts and server errors pause the
 * network and go straight to an observer unless the request ignores errors. The log manager and
 * the static Log facade print on the Unity thread and buffer messages from other threads until the
 * next Update.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;
using Library.Common;
using Library.DesignPattern;
using CielaSpike;

[AddComponentMenu("Scripts/VIP/VIPServerConnectManager")]
[DisallowMultipleComponent]
public class cVIPServerConnectManager : cSingleton<cVIPServerConnectManager>
{
    /// <summary>
    /// Passed to every connect item's Connect and on to ReserveRequest as its timeout.
    /// </summary>
    private const float TimeoutSecond = 30f;
    /// <summary>
    /// Joined onto the domain from the GetDomain response with PathCombineSlash, so later API URLs
    /// are built under that domain's api/ path.
    /// </summary>
    private const string DomainSuffix = "api/";
    /// <summary>
    /// Argument indexes of error notifications: Notify adds the error object first and the request
    /// list second.
    /// </summary>
    public const int NotifyArg_Error_Error = 0;
    public const int NotifyArg_Error_Requests = 1;
    /// <summary>
    /// Argument indexes of finish notifications, in the order Update passes them: responses,
    /// withError, connect type, requests.
    /// </summary>
    public const int NotifyArg_Finish_Response = 0;
    public const int NotifyArg_Finish_WithError = 1;
    public const int NotifyArg_Finish_Type = 2;
    public const int NotifyArg_Finish_Request = 3;
    /// <summary>
    /// Appended after the asset bundle base URL and the platform name to form the manifest URL.
    /// </summary>
    public const string ManifestFilename = "manifest.bytes";

    /// <summary>
    /// None shows nothing, Show calls VisibleConnectWithTouchOK, Full calls
    /// VisibleConnectWithTouchNG; UnsetAutoIndicator hides the indicator with one call whatever the
    /// mode.
    /// </summary>
    public enum AutoIndicator
    {
        None,
        Show,
        Full
    }
    /// <summary>
    /// Stored in cSendInfo and forwarded to the observer at NotifyArg_Finish_Type.
    /// </summary>
    public enum eConnectType
    {
        API,
        ResourceManifest
    }
	/// <summary>
	/// One instance per request, added as a component on a child of the manager. It observes the
	/// cConnectionItem that performs the transfer and is in turn the subject the manager observes.
	/// </summary>
	private sealed class cVIPServerConnectItem : cMonoBehaviourEx
	{
        private string url = null;
        private Dictionary<string, object> sendData = null;
        private bool isConnect = false;
        private bool isInterruptConnect = false;
        private float timeout = 0f;
        private System.Func<byte[], cVIPServerConnectConverter.ConvertResult> converter = null;
        /// <summary>
        /// Set at the end of Convert, after the result has been sent; Update then destroys the
        /// component, leaving its GameObject free for GetConnectItemObject to reuse.
        /// </summary>
        private bool connectionFinished = false;
        /// <summary>
        /// Set on error or timeout and never cleared, so RetryConnect works only after a failure
        /// but can be repeated.
        /// </summary>
        private bool failedConnect = false;

        protected override void Update()
        {
            base.Update();

            if (this.connectionFinished)
            {
                cSystem.PrefabFty.Destroy<cVIPServerConnectItem>(this);
            }
        }

        #region Public Methods

        /// <summary>
        /// Re-reserves the same request as an interrupting request and lifts the network pause that
        /// the manager sets when it reports a failure. Does nothing if this item has not failed.
        /// </summary>
        public void RetryConnect()
        {
            if (this.failedConnect) {
                this.StartConnect(true);
                cSystem.ConnectMgr.PauseNetwork = false;
            }
        }

        /// <summary>
        /// Runs as a coroutine under ThreadMgr. It logs the request to the Network file, stores the
        /// request data before attaching the observer, then reserves the request on the Unity
        /// thread. The isInterruptConnect argument goes straight to StartConnect.
        /// </summary>
        public IEnumerator Connect(cMonoBehaviourEx observer, string url, Dictionary<string, object> sendData,
                                   bool isConnect, bool isInterruptConnect, float timeout,
                                   System.Func<byte[], cVIPServerConnectConverter.ConvertResult> converter)
        {
            Log.InfoToFile("Network", Log.MakeString( (n) =>
                {
                    n.AppendLine ("send");
                    n.AppendLine (url);
                    if (sendData != null)
                    {
                        // Masks the session id in a copy, so the dictionary that is later encoded
                        // and sent keeps the real value.
                        var dumpData = new Dictionary<string, object>(sendData);
                        if (dumpData.ContainsKey("sessionId"))
                        {
                            dumpData["sessionId"] = "***";
                        }
                        n.AppendLine (VIPNetworkHelper.Dump (dumpData));
                    }
                }));

            this.url = url;
            this.sendData = sendData;
            this.isConnect = isConnect;
            this.timeout = timeout;
            this.converter = converter;

            if (observer != null)
            {
                AttachObserver(observer);
            }

            // Thread Ninja switches to the Unity main thread for the reservation and then back to
            // the background thread.
            yield return Ninja.JumpToUnity;
            this.StartConnect(isInterruptConnect);
            yield return Ninja.JumpBack;
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// The reserved request later reports its progress back to this item's Notify as a
        /// cConnectionItem subject.
        /// </summary>
        private void StartConnect(bool isInterruptConnect)
        {
            cSystem.ConnectMgr.ReserveRequest(this, isInterruptConnect, this.timeout);
        }

        /// <summary>
        /// Runs the converter off the main thread, then sends the result to the manager on the
        /// Unity thread. A converter exception is logged and replaced by an empty result.
        /// </summary>
        private IEnumerator Convert(byte[] bytes)
        {
            cVIPServerConnectConverter.ConvertResult data;

            try
            {
                data = this.converter(bytes);
            }
            catch (Exception e)
            {
                Log.Error(e.ToString());
                data = new cVIPServerConnectConverter.ConvertResult();
            }
            // An empty result becomes a one-entry error list with code 500, so the manager always
            // receives either a response or an error. For example, a converter that throws yields
            // ServerError carrying that single error.
            if (data.response == null && data.error == null)
            {
                VIPNetworkAPI.Error tmp = new VIPNetworkAPI.Error();
                tmp.error = 500;
                tmp.reason = "no response";
                Utils.AddToList<VIPNetworkAPI.APIObject>(tmp, ref data.error);
            }

            if (data.error != null)
            {
                m_pSubjectData.Add(cnxDefine.eSendType.ServerError, data.error);
            }
            else
            {
                m_pSubjectData.Add(cnxDefine.eSendType.ConnectFinished, data.response, (data.error != null));
            }
            yield return Ninja.JumpToUnity;
            SendSubject();
            yield return Ninja.JumpBack;

            // Set only after SendSubject, so Update destroys the item after the manager has
            // already handled the result.
            this.connectionFinished = true;
        }

        /// <summary>
        /// Starts from the default WWWForm headers and then copies the helper headers over them; on
        /// a duplicate key the helper value wins.
        /// </summary>
        private Dictionary<string, string> CreateHeader()
        {
            Dictionary<string, string> ret = new Dictionary<string, string>();

            WWWForm form = new WWWForm();

            foreach (KeyValuePair<string, string> pair in form.headers)
            {
                ret[pair.Key] = pair.Value;
            }

            foreach (KeyValuePair<string, string> pair in VIPNetworkHelper.GetHttpHeader())
            {
                ret[pair.Key] = pair.Value;
            }

            return ret;
        }

		#region AttachMethods

        /// <summary>
        /// ConnectBegin builds the WWW, posting the encoded body with headers when there is send
        /// data and using the plain URL otherwise. ConnectFinished hands the bytes to Convert on a
        /// worker thread. Error and timeout mark the item failed and forward the bare command to
        /// the manager.
        /// </summary>
        public override bool Notify(cMonoBehaviourEx subject)
        {
            subject.EachSubject<cConnectionItem> (
                (data) =>
                {
                    switch(data.Command)
                    {
                        case (cnxDefine.eSendType.ConnectBegin):
                        {
                            var connection = subject as cConnectionItem;
                            if (this.sendData != null)
                            {
                                connection.CreateWWW(this.url, VIPNetworkHelper.Encode(this.sendData), CreateHeader());
                            }
                            else
                            {
                                connection.CreateWWW(this.url);
                            }
                        }break;
                        
						
                        case (cnxDefine.eSendType.ConnectFinished):
                        {
                            // The finished WWW arrives as the first argument of the connection
                            // item's notification.
                            UnityEngine.WWW www = data.Argument[0] as UnityEngine.WWW;
                            var bytes = www.bytes;

                            Log.InfoFormat ("received: {0} bytes", bytes.Length);

                            cSystem.ThreadMgr.Play (this.Convert (bytes), null, false);
                        }break;
						
                        case (cnxDefine.eSendType.ConnectError):
                        {
                            this.failedConnect = true;
                            m_pSubjectData.Add(cnxDefine.eSendType.ConnectError);
                            SendSubject();
                        }break;
						
                        case (cnxDefine.eSendType.ConnectTimeOut):
                        {
                            this.failedConnect = true;
                            m_pSubjectData.Add(cnxDefine.eSendType.ConnectTimeOut);
                            SendSubject();
                        }break;
                    }
                }
            );
            return base.Notify(subject);
        }

        private List<VIPNetworkAPI.APIObject> CreateDebugResponse ()
        {
            var ret = new List<VIPNetworkAPI.APIObject> ();

            return ret;

        }

        #endregion

        #endregion
    }

	/// <summary>
	/// Bookkeeping for one request: it stays in sendItems until the finish arrives, or sits in
	/// requestQueueByGetDomain with a null connectItem while the domain is unknown.
	/// </summary>
	private sealed class cSendInfo
	{
		public cMonoBehaviourEx observer;
		public eConnectType type;
		public List<VIPNetworkAPI.APIObject> requests;
		public AutoIndicator autoIndicator;
		public bool notifyPermission;
		public bool ignoreError;
		public cVIPServerConnectItem connectItem;
		
		public cSendInfo(
			cMonoBehaviourEx observer,
			eConnectType type,
			List<VIPNetworkAPI.APIObject> requests,
			AutoIndicator autoIndicator,
			bool notifyPermission,
            bool ignoreError,
            cVIPServerConnectItem connectItem)
		{
			this.observer = observer;
			this.type = type;
			this.requests = requests;
			this.autoIndicator = autoIndicator;
			this.notifyPermission = notifyPermission;
            this.ignoreError = ignoreError;
            this.connectItem = connectItem;
		}
		
		/// <summary>
		/// Falls back to the current scene, so error notifications still have a receiver when the
		/// caller passed no observer.
		/// </summary>
		public cMonoBehaviourEx validObserver
		{
			get
			{
				if(this.observer != null)
				{
					return this.observer;
				}
				
				return cSystem.SceneCtrl.Scene;
			}
		}
	}
	
	/// <summary>
	/// A finished result parked in notifyItems until Update may deliver it.
	/// </summary>
	private sealed class cNotifyInfo
	{
		public cnxDefine.eSendType command;
		public object responses;
		public cSendInfo sendInfo;
        public bool withError;
        public cNotifyInfo(cnxDefine.eSendType command, object responses, cSendInfo sendInfo, bool withError)
		{
			this.command = command;
			this.responses = responses;
            this.sendInfo = sendInfo;
            this.withError = withError;
		}
	}

    /// <summary>
    /// Supplies a fresh token for every Post.
    /// </summary>
    private TokenGenerator tokenGenerator;

	private List<cSendInfo> sendItems = new List<cSendInfo>();
	private List<cNotifyInfo> notifyItems = new List<cNotifyInfo>();
    /// <summary>
    /// Updated on every notification from a connect item, including finished ones; RetryLastConnect
    /// uses it.
    /// </summary>
    private cVIPServerConnectItem lastConnectItem = null;
    /// <summary>
    /// Global gate: while false, Update delivers no finished results, and they stay queued.
    /// </summary>
    public bool IsNotifyPermission { get; set; }
    private string sessionId = null;
    /// <summary>
    /// Null until a GetDomain response arrives; while null, Post queues requests instead of sending
    /// them.
    /// </summary>
    private string domain  = null;
    private Queue<cSendInfo> requestQueueByGetDomain = new Queue<cSendInfo>();

    /// <summary>
    /// Counts only children that still carry a connect item component; children left empty after an
    /// item is destroyed are not counted.
    /// </summary>
    public int RequestCount
    {
        get
        {
            int count = 0;
            for(int i = 0; i < this.m_pInfo.Transform.childCount; i++)
            {
                Transform ct = this.m_pInfo.Transform.GetChild(i);
                if (ct != null)
                {
                    if (ct.GetComponent<cVIPServerConnectItem>() != null)
                    {
                        count++;
                    }
                }
            }
            
            return count;
        }
    }

	protected override void Awake()
	{
		base.Awake();

        this.tokenGenerator = new TokenGenerator(true);

        this.IsNotifyPermission = true;
	}

	/// <summary>
	/// Delivers at most one finished result per frame, the first in list order whose request allows
	/// notification. Observers are cleared and only that request's observer is attached, so no
	/// other observer receives it. The indicator is hidden when the result is delivered, not when
	/// it arrives.
	/// </summary>
	protected override void Update()
	{
		base.Update();

		
		if(this.IsNotifyPermission &&
           this.notifyItems != null &&
           this.notifyItems.Count > 0)
		{
			var item = this.notifyItems.Find((n) => {return n.sendInfo.notifyPermission;});
			if(item != null)
			{
				this.notifyItems.Remove(item);
				
				this.UnsetAutoIndicator(item.sendInfo.autoIndicator);
				
				this.ClearObserver();
				this.AttachObserver(item.sendInfo.observer);
				
				// The argument order here matches the NotifyArg_Finish constants.
				this.m_pSubjectData.Add(item.command, item.responses, item.withError, item.sendInfo.type, item.sendInfo.requests);

				this.SendSubject();
			}
		}
	}
	
	#region Public Methods

    public void Post(
        cMonoBehaviourEx observer,
        VIPNetworkAPI.APIObject api,
        AutoIndicator autoIndicator = AutoIndicator.Full,
        bool notifyPermission = true,
        bool ignoreError = false
        )
    {
        this.Post (observer, VIPNetworkHelper.APIs(api), autoIndicator, notifyPermission, ignoreError);
    }

	/// <summary>
	/// Example: the first Post with no domain finds the queue empty, enqueues its request and sends
	/// GetDomain in its place. A second Post before the reply only enqueues and returns.
	/// OnSuccessful later sets the domain and replays both requests in order.
	/// </summary>
	public void Post(
        cMonoBehaviourEx observer,
		VIPNetworkAPI.APIObject[] api,
		AutoIndicator autoIndicator = AutoIndicator.Full,
		bool notifyPermission = true,
        bool ignoreError = false
        )
	{
        var domain = this.domain;
        if(domain == null)
        {
            var head = this.requestQueueByGetDomain.Count == 0;
            this.requestQueueByGetDomain.Enqueue (new cSendInfo(observer, eConnectType.API, api.ToList (), autoIndicator, notifyPermission, ignoreError, null));
            if (head)
            {
                api = VIPNetworkHelper.APIs (
                      new VIPNetworkAPI.GetDomain()
                      {
                        client = ActiveNetwork.Client,
                        platform = VIPNetworkHelper.GetPlatform(),
                        appVersion = VIPNetworkHelper.GetAppVersionValue (100, 3),
                        device = Utils.GetDeviceModelName(),
                      });
                // This domain is local to the GetDomain request; the field stays null until the
                // response sets it.
                domain = ActiveNetwork.URL;
            }
            else
            {
                return;
            }
        }

        string url;
		Dictionary<string, object> sendData;
		VIPNetworkHelper.CreateRequest(domain, api, out url, out sendData);
		
		// A session id exists only after a login response has been seen, and ClearSessionId
		// removes it.
		if(this.sessionId != null)
		{
			sendData.Add("sessionId", this.sessionId);
		}

        sendData.Add("token", this.tokenGenerator.Next());

        if(Utils.IsAvailableDebug())
        {
            sendData.Add("debug", (Utils.GetDebugLevel()));
        }

        // The send info is registered with its connect item before Connect starts, so Notify can
        // match the item's notifications to it.
        var obj = this.GetConnectItemObject();
        var connect = obj.GetComponent<cVIPServerConnectItem>();
		// When GetDomain was substituted, this entry holds GetDomain with the first caller's
		// observer, so that observer also receives the GetDomain finish.
		this.sendItems.Add(new cSendInfo(observer, eConnectType.API, api.ToList (), autoIndicator, notifyPermission, ignoreError, connect));
		
		this.SetAutoIndicator(autoIndicator);
		
		// The manager itself observes the item; the caller's observer is reached later through
		// Update or the error path.
		cSystem.ThreadMgr.Play(connect.Connect(this, url, sendData, true, false, TimeoutSecond, cVIPServerConnectConverter.ReadAPI), null, false);
	}
	
    /// <summary>
    /// Builds the manifest URL from the asset bundle base URL, which a GetDomain response sets. It
    /// does not wait for the domain, adds no session id or token, and passes null send data, so the
    /// connect item uses the plain URL.
    /// </summary>
    public void GetResourceManifest(cMonoBehaviourEx observer, AutoIndicator autoIndicator = AutoIndicator.Full, bool notifyPermission = true)
	{
		string url = Utils.PathCombineSlash(cSystem.AssetBundleMgr.BaseURL, cSystem.GetPlatformName(), ManifestFilename);

        var obj = this.GetConnectItemObject();
        var connect = obj.GetComponent<cVIPServerConnectItem>();
        this.sendItems.Add(new cSendInfo(observer, eConnectType.ResourceManifest, null, autoIndicator, notifyPermission, false, connect));

        this.SetAutoIndicator(autoIndicator);

        cSystem.ThreadMgr.Play(connect.Connect(this, url, null, true, false, TimeoutSecond, cVIPServerConnectConverter.ReadResourceManifest), null, false);

    }

    public void RetryLastConnect()
    {
        if(this.lastConnectItem != null)
        {
            this.lastConnectItem.RetryConnect();
        }
    }

	/// <summary>
	/// Walks the children from last to first and destroys only the connect item components, keeping
	/// the GameObjects for reuse. All in-flight send infos, undelivered results and domain-queued
	/// posts are dropped.
	/// </summary>
	public void ClearRequest()
    {
        for (int i = this.m_pInfo.Transform.childCount - 1; i >= 0; i--)
        {
            Transform ct = this.m_pInfo.Transform.GetChild(i);
            if (ct != null)
            {
                var co = ct.GetComponent<cVIPServerConnectItem>();
                if (co != null)
                {
                    GameObject.DestroyImmediate(co);
                }
            }
        }

		this.sendItems.Clear();
		this.notifyItems.Clear();
        
        this.requestQueueByGetDomain.Clear();
	}

	/// <summary>
	/// Matches by observer reference and changes both in-flight requests and results already
	/// waiting in notifyItems.
	/// </summary>
	public void SetNotifyPermission(cMonoBehaviourEx observer, bool s)
	{
		foreach(var send in this.sendItems)
		{
			if(send.observer == observer)
			{
				send.notifyPermission = s;
			}
		}
		foreach(var notify in this.notifyItems)
		{
			if(notify.sendInfo.observer == observer)
			{
				notify.sendInfo.notifyPermission = s;
			}
		}
	}

    public void ClearSessionId()
    {
        this.sessionId = null;
    }

    public bool HasSessionId()
    {
        return this.sessionId != null;

    }
    public string GetSessionId()
    {
        return this.sessionId;
    }
    #endregion

    #region Private Methods

    /// <summary>
    /// Reuses the first child with no connect item component, or else creates a ConnectItem child,
    /// then adds a fresh component. With children A (busy) and B (empty), B is reused.
    /// </summary>
    private GameObject GetConnectItemObject()
    {
        GameObject ret = null;
        for (int i = 0; i < this.m_pInfo.Transform.childCount; i++)
        {
            Transform ct = this.m_pInfo.Transform.GetChild(i);
            if (ct != null)
            {
                var co = ct.GetComponent<cVIPServerConnectItem>();
                if (co == null)
                {
                    ret = ct.gameObject;
                    break;
                }
            }
        }

        if(ret == null)
        {
            ret = new GameObject("ConnectItem");
            ret.SafeSetParent(this);
        }

        ret.AddComponent<cVIPServerConnectItem> ();

        return ret;
    }

		#region AttachMethods

	/// <summary>
	/// Clears the observers first, then finds the send info owned by the notifying item;
	/// notifications from an item with no matching entry, such as after ClearRequest, are ignored.
	/// </summary>
	private void HandleConnectNotify(cMonoBehaviourEx subject, System.Action<cSendInfo, Library.DesignPattern.cSubjectData.cData> block)
	{
		this.ClearObserver();
        var info = this.sendItems.Find((n) => {return n.connectItem == subject;});
        if (info != null)
		{
			subject.EachSubject<cVIPServerConnectItem>(
				(data) =>
				{
					block(info, data);
				}
			);
		}
	}

	/// <summary>
	/// A GetDomain response sets the domain and the asset bundle base URL and drains the waiting
	/// queue; a login response stores the session id. Both can appear in one response list.
	/// </summary>
	private void OnSuccessful(List<VIPNetworkAPI.APIObject> responses)
	{
		var domainRes = responses.GetAPI<VIPNetworkAPI.ResGetDomain> ();
		if (domainRes != null)
		{
			this.domain = Utils.PathCombineSlash(domainRes.domain, DomainSuffix);
            cSystem.AssetBundleMgr.BaseURL = domainRes.resourceDomain;

            // The domain is now set, so each replayed Post is sent directly rather than queued
            // again.
            while (this.requestQueueByGetDomain.Count > 0)
            {
                var item = this.requestQueueByGetDomain.Dequeue();
                this.Post (item.observer, item.requests.ToArray(), item.autoIndicator, item.notifyPermission, item.ignoreError);
            }
        }


        var loginRes = responses.GetAPI<VIPNetworkAPI.ResLogin> ();
		if (loginRes != null)
		{
			this.sessionId = loginRes.sessionId;
		}
	}

	private void SetAutoIndicator(AutoIndicator autoIndicator)
	{
		switch (autoIndicator)
		{
		case AutoIndicator.Show:
			cSystem.SceneCtrl.Scene.VisibleConnectWithTouchOK();
			break;
		case AutoIndicator.Full:
			cSystem.SceneCtrl.Scene.VisibleConnectWithTouchNG();
			break;
		}
	}
	private void UnsetAutoIndicator(AutoIndicator autoIndicator)
	{
        cSystem.SceneCtrl.Scene.InvisibleConnect();
	}

    /// <summary>
    /// Finishes are parked for Update when there is an observer, and successful response lists are
    /// inspected for domain and login data. Error, timeout and server error pause the network and
    /// notify the valid observer at once with the error and requests, unless the request ignores
    /// errors, in which case only the indicator is hidden.
    /// </summary>
    public override bool Notify(cMonoBehaviourEx subject)
    {
		this.HandleConnectNotify(subject,
			(info, data) =>
			{
				// Set before the command is examined, so even a finished item becomes the last
				// connect item.
				this.lastConnectItem = subject as cVIPServerConnectItem;
				switch(data.Command)
				{
				case cnxDefine.eSendType.ConnectBegin:
					break;
					
				case cnxDefine.eSendType.ConnectFinished:
                    // The response is at argument 0 and the withError flag at argument 1, as sent
                    // by the connect item.
                    info.connectItem = null;
                    this.sendItems.Remove(info);
					object response = data[0];
                    var withError = Convert.ToBoolean(data[1]);
                    if (info.observer != null)
                    {
                        this.notifyItems.Add(new cNotifyInfo(data.Command, response, info, withError));
                    }
                    else
                    {
                        // Without an observer, Update never handles this result, so the indicator
                        // is hidden here.
                        this.UnsetAutoIndicator(info.autoIndicator);
                    }

                    var res = response as List<VIPNetworkAPI.APIObject>;
                    if (res != null)
                    {
                        this.OnSuccessful(res);
                    }

                    break;

				case cnxDefine.eSendType.ConnectError:
                        if(!info.ignoreError)
                        {
                            cSystem.ConnectMgr.PauseNetwork = true;

                            this.m_pSubjectData.Add(data.Command, null, info.requests);
                            this.AttachObserver(info.validObserver);
                            this.SendSubject();
                        }
                        else
                        {
                            this.UnsetAutoIndicator(info.autoIndicator);
                        }
					break;
					
				case cnxDefine.eSendType.ConnectTimeOut:
                    if (!info.ignoreError)
                    {
                        cSystem.ConnectMgr.PauseNetwork = true;

                        this.m_pSubjectData.Add(data.Command, null, info.requests);
                        this.AttachObserver(info.validObserver);
                        this.SendSubject();
                    }
                    else
                    {
                        this.UnsetAutoIndicator(info.autoIndicator);
                    }
					break;

                case cnxDefine.eSendType.ServerError:
                    if (!info.ignoreError)
                    {
                        cSystem.ConnectMgr.PauseNetwork = true;

                        // The Error entry may be absent, in which case null is passed as the error
                        // argument.
                        var resError = data[0] as List<VIPNetworkAPI.APIObject>;
					    var error = resError.GetAPI<VIPNetworkAPI.Error>();
                        if (error != null)
                        {
                            Log.InfoFormat ("[server error] {0} {1}", error.reason, error.message);
                        }

                        this.m_pSubjectData.Add(data.Command, error, info.requests);
                        this.AttachObserver(info.validObserver);
                        this.SendSubject();
                    }
                    else
                    {
                        this.UnsetAutoIndicator(info.autoIndicator);
                    }
                    break;
				}
			}
		);
        return base.Notify(subject);
    }

	#endregion

	#endregion
}

/// <summary>
/// Collects log lines, prints them through the Unity console and optionally appends them to files.
/// </summary>
[DisallowMultipleComponent]
[AddComponentMenu("Scripts/Manager/LogManager")]
public class cLogManager : cSingleton<cLogManager>
{
    public enum Level
    {
        Info,
        Warn,
        Error
    }

    public class WriteFileInfo
    {
        public string filename;
        public bool separateByDate;
    }

    public struct Data
    {
        public Level level;
        public string text;
        public WriteFileInfo writeFileInfo;
    }
    /// <summary>
    /// Prefixes each message with a running number; it grows on every Log call, including calls
    /// whose output is suppressed.
    /// </summary>
    private long indexSeed = 0;
    /// <summary>
    /// Buffer for messages logged off the Unity thread, guarded by locking the list itself.
    /// </summary>
    private List<Data> logs = new List<Data>();

    /// <summary>
    /// When AutoToFile is true, every printed message is also appended to the App log, split by
    /// date.
    /// </summary>
    private static readonly WriteFileInfo AutoToFileInfo = new WriteFileInfo()
    {
        filename = "App",
        separateByDate = true,
    };
    public bool AutoToFile { get; set; }

	/// <summary>
	/// Drains the buffer under the lock; it is cleared even when logging is unavailable, so
	/// off-thread messages are dropped rather than piling up.
	/// </summary>
	protected override void Update()
	{
		base.Update();

        lock (logs)
        {
            if (IsLoggable())
            {
                foreach (var data in this.logs)
                {

                    Output(data);
                }
            }
            this.logs.Clear();
        }
	}

    /// <summary>
    /// Warnings and errors also go to DebugMgr. A message can be written twice, once to its own
    /// file and once to the App file.
    /// </summary>
    private void Output(Data data)
    {
        switch(data.level)
        {
            case (Level.Info) : UnityEngine.Debug.Log(data.text); break;
            case (Level.Warn) : UnityEngine.Debug.LogWarning(data.text); cSystem.DebugMgr.AddLogWarning(data.text); break;
            case (Level.Error) : UnityEngine.Debug.LogError(data.text); cSystem.DebugMgr.AddLogError(data.text); break;
        }
        if(data.writeFileInfo != null)
        {
            WriteFile(data.text, data.writeFileInfo);
        }
        if (this.AutoToFile)
        {
            WriteFile(data.text, AutoToFileInfo);
        }
    }

    private bool IsLoggable()
    {
        return Utils.IsAvailableDebug();
    }

    /// <summary>
    /// Builds Cache/Log/ plus the filename, a dot and a yyyyMMdd stamp when separating by date,
    /// then .log, and appends a timestamp line followed by the text. Any exception is swallowed and
    /// reported to the console.
    /// </summary>
    private void WriteFile(string text, WriteFileInfo info)
    {
        string path;
        try
        {
            path = cSystem.IOMgr.GetDirectory (cIOManager.eDirectory.Cache) + "/Log";
            if(!System.IO.Directory.Exists(path))
            {
               System.IO.Directory.CreateDirectory(path);
            }
            
            path += "/" + info.filename;
            if(info.separateByDate)
            {
                path += System.DateTime.Now.ToString(".yyyyMMdd");
            }
            path += ".log";
            
            using (System.IO.StreamWriter sw = new System.IO.StreamWriter(path, true))
            {                        
                sw.WriteLine(System.DateTime.Now.ToString());
                sw.WriteLine(text);                   
            }
        }
        catch
        {
            UnityEngine.Debug.Log("ログ出力失敗");
        }
    }

	#region Public Methods

    /// <summary>
    /// On the Unity thread the message is printed at once if logging is available; from any other
    /// thread it is buffered until the next Update.
    /// </summary>
    public void Log(Level level, string text, WriteFileInfo wfInfo)
    {
        var data = new Data()
        {
            level = level,
            text = indexSeed.ToString() + ". " + text,
            writeFileInfo = wfInfo,

        };
        
        this.indexSeed++;

        if (cSystem.VIPSystemMgr.IsUnityThread())
        {
            if (IsLoggable())
            {
                this.Output(data);
            }
        }
        else
        {
            lock (this.logs)
            {
                this.logs.Add(data);
            }
        }
    }

	#endregion
}

/// <summary>
/// Log.
/// </summary>
public static class Log
{

    /// <summary>
    /// Every level offers three forms: plain text, a format string, and a version that also writes
    /// to a named file.
    /// </summary>
    public static void Info(object text)
    {
        _Log(cLogManager.Level.Info, text.ToString());
    }
    public static void InfoFormat(string format, params object[] args)
    {
        _LogFormat(cLogManager.Level.Info, format, args);
    }
    public static void InfoToFile(string filename, string text, bool separateByDate = true)
    {
        _LogToFile(cLogManager.Level.Info, filename, text, separateByDate);
    }

    public static void Warn(object text)
    {
        _Log(cLogManager.Level.Warn, text.ToString());
    }
    public static void WarnFormat(string format, params object[] args)
    {
        _LogFormat(cLogManager.Level.Warn, format, args);
    }
    public static void WarnToFile(string filename, string text, bool separateByDate = true)
    {
        _LogToFile(cLogManager.Level.Warn, filename, text, separateByDate);
    }

    public static void Error(object text)
    {
        _Log(cLogManager.Level.Error, text.ToString());
    }
    public static void ErrorFormat(string format, params object[] args)
    {
        _LogFormat(cLogManager.Level.Error, format, args);
    }
    public static void ErrorToFile(string filename, string text, bool separateByDate = true)
    {
        _LogToFile(cLogManager.Level.Error, filename, text, separateByDate);
    }

    /// <summary>
    /// Lets a caller build a multi-line message in a block, as the connect item does for its
    /// request log.
    /// </summary>
    public static string MakeString(Action<StringBuilder> block)
    {
        StringBuilder sb = new StringBuilder();
        block(sb);
        return sb.ToString();
    }






    /// <summary>
    /// Drops the message silently when no log manager exists.
    /// </summary>
    private static void _Log(cLogManager.Level level, string text)
    {
        if (cSystem.LogManager == null) { return; }
        cSystem.LogManager.Log(level, text, null);
    }

    /// <summary>
    /// The message is formatted before it is queued, so later changes to the arguments do not
    /// affect it.
    /// </summary>
    private static void _LogFormat(cLogManager.Level level, string format, params object[] args)
    {
        if (cSystem.LogManager == null) { return; }
        var text = string.Format(format, args);
        cSystem.LogManager.Log(level, text, null);
    }

    /// <summary>
    /// Wraps the filename and date flag in a new WriteFileInfo, so the message is printed and also
    /// appended to that file.
    /// </summary>
    private static void _LogToFile(cLogManager.Level level, string filename, string text, bool separateByDate)
    {
        if (cSystem.LogManager == null) { return; }
        cLogManager.WriteFileInfo wfInfo = new cLogManager.WriteFileInfo()
        {
            filename = filename,
            separateByDate = separateByDate,
        };
        cSystem.LogManager.Log(level, text, wfInfo);
    }
}
