/*
 * Keeps a pool of camera objects keyed by string, makes one of them the main camera, and moves a
 * shared Axis transform that every camera it creates gets as its Axis, so Awake builds the axis
 * before any camera exists. SetMainCamera switches the main camera at once or stores a delayed
 * change that a coroutine started in Start applies. SetTarget, SetMultiTargetObj and SetTargetStop
 * only store targets, offsets and timing. FixedUpdate reads that state each physics step to move
 * the axis to one target or to the average of several, then holds it there, with a decaying shake
 * added on top.
 */
using UnityEngine;
using Library.Common;

/// <summary>
/// カメラマネージャ
/// </summary>
[AddComponentMenu("Scripts/Manager/CameraManager")]
public sealed class cCameraManager : Library.DesignPattern.cFlyweight<GameObject, string, cCameraManager>
{
    /// <summary>
    /// Indexes m_pTarget and m_vTargetOffset: Now is what the axis follows, New is what it is
    /// moving toward.
    /// </summary>
    private enum eNowNew : byte
    {
        Now = 0,
        New = 1,
    }

    /// <summary>
    /// メインカメラ
    /// </summary>
    public GameObject MainCamera
    {
        get;
        private set;
    }

    /// <summary>
    /// メインカメラの制御クラス
    /// </summary>
    public cCameraMain pCameraMain
    {
        // Looks the component up again on every read while a main camera is set; otherwise it
        // returns the last one found, or null.
        get
        {
            if (MainCamera != null)
            {
                m_pCameraMain = MainCamera.GetComponent<cCameraMain>();
            }
            return m_pCameraMain;
        }
    }

    /// <summary>
    /// カメラの座標
    /// </summary>
    public Vector3 AxisPosition
    {
        get { return (!m_pAxis) ? Vector3.zero : m_pAxis.position; }
    }

    /// <summary>
    /// 現在のターゲット
    /// </summary>
    public Transform NowTarget
    {
        get { return m_pTarget[(byte)eNowNew.Now]; }
    }

    /// <summary>
    /// 変更予定のターゲット
    /// </summary>
    public Transform NewTarget
    {
        get { return m_pTarget[(byte)eNowNew.New]; }
    }

    /// <summary>
    /// 移動が終了しているか
    /// </summary>
    public bool IsAxisMoveFinished
    {
        // Every targeting call clears it; FixedUpdate sets it when the axis arrives or has no move
        // to make.
        get;
        private set;
    }

    public bool IsResetMoveEnable
    {
        get;
        set;
    }

    /// <summary>
    /// カメラ操作が可能か
    /// </summary>
    public bool IsCameraMoveEnable
    {
        get;
        set;
    }

    /// <summary>
    /// 現在のゴール
    /// </summary>
    public GameObject InGoal
    {
        get;
        set;
    }

    /// <summary>
    /// カメラのターゲット
    /// </summary>
    private Transform[] m_pTarget = new Transform[System.Enum.GetNames(typeof(eNowNew)).Length];

    /// <summary>
    /// カメラの軸
    /// </summary>
    private Transform m_pAxis;

    /// <summary>
    /// ターゲット変更までの遅延時間
    /// </summary>
    private float m_fTargetChangeDelayTime;

    /// <summary>
    /// ターゲット変更の経過時間
    /// </summary>
    private float m_fTargetChangeDurationTime = -2f;

    /// <summary>
    /// ターゲット変更にかかる時間
    /// </summary>
    private float m_fTargetChangeTime;

    /// <summary>
    /// 変更ターゲット情報
    /// </summary>
    private cChangeInfo m_pChangeInfo;

    /// <summary>
    /// ターゲットとのオフセット
    /// </summary>
    private Vector3[] m_vTargetOffset = new Vector3[System.Enum.GetNames(typeof(eNowNew)).Length];

    /// <summary>
    /// 一時的な座標
    /// </summary>
    private Vector3 m_vTempPosition = Vector3.zero;

    /// <summary>
    /// 移動終了のイベント
    /// </summary>
    private UnityEngine.Events.UnityEvent m_pTargetMoveFinish = new UnityEngine.Events.UnityEvent();

    /// <summary>
    /// MOの土台
    /// </summary>
    private Vector3 m_vMOOffset = new Vector3(0f, 50f, 90f);

    /// <summary>
    /// MOフラグのオブジェクト
    /// </summary>
    private System.Collections.Generic.List<GameObject> m_lMultiTargetObj = new System.Collections.Generic.List<GameObject>();

    /// <summary>
    /// ズーム倍率の最小
    /// </summary>
    private float m_fMOZoomMin = 1f;

    /// <summary>
    /// ズーム倍率の最大
    /// </summary>
    private float m_fMOZoomMax = 0f;

    /// <summary>
    /// カメラの揺れ
    /// </summary>
    private Vector3 m_fShake = Vector3.zero;

    /// <summary>
    /// 揺れの収まり
    /// </summary>
    private float m_fShakeDefuse;

    private cCameraMain m_pCameraMain;

    protected override void Awake()
    {
        base.Awake();
        var obj = new GameObject("Axis");
        obj.SafeSetParent(this);
        m_pAxis = obj.transform;
        m_vTempPosition = Vector3.zero;
        InGoal = null;
    }

    protected override void Start()
    {
        base.Start();
        IsResetMoveEnable = false;
        IsCameraMoveEnable = false;
        StartCoroutine(Action_ChangeCamera());
    }

    /// <summary>
    /// A move runs while a single or multi target is pending and the elapsed time is below the move
    /// time, or whenever the move time is -1. Otherwise the axis is placed on m_vTempPosition plus
    /// the Now offset, which is how a reached target keeps being followed.
    /// </summary>
    protected override void FixedUpdate()
    {
        base.FixedUpdate();

        // Keeping the base point on the followed target lets the hold branch track it as it moves.
        if (m_pTarget[(byte)eNowNew.Now] != null)
        {
            m_vTempPosition = m_pTarget[(byte)eNowNew.Now].position;
        }

        // 目的地の変更
        if ((m_pTarget[(byte)eNowNew.New] != null ||
            m_lMultiTargetObj.Count > 0) &&
            m_fTargetChangeDurationTime < m_fTargetChangeTime || m_fTargetChangeTime == -1)
        {
            // 時間なし
            if (m_fTargetChangeTime == -1 && m_fTargetChangeDelayTime - Time.deltaTime <= 0f)
            {
                // A time of -1 means an instant move. The smallest positive time keeps the check
                // above true through any delay, and 0 + deltaTime reaches it on the first frame after.
                m_fTargetChangeTime = float.Epsilon;
            }

            float delta_time = Time.deltaTime;

            // The delay is spent first, and while it lasts the axis isn't repositioned.
            if (m_fTargetChangeDelayTime - delta_time > 0f)
            {
                m_fTargetChangeDelayTime -= delta_time;
            }
            else if (m_fTargetChangeDurationTime + delta_time >= m_fTargetChangeTime)
            {
                // 終了値
                m_fTargetChangeDurationTime = m_fTargetChangeTime;

                // This step reaches the move time, so elapsed time is clamped to it and the axis
                // snaps to the goal. Example: move time 1.0, elapsed 0.98 and step 0.02 give 1.0,
                // so this runs instead of the blend.
                if (m_pTarget[(byte)eNowNew.New] != null)
                {
                    m_pAxis.SetPosition(
                        m_pTarget[(byte)eNowNew.New].position +
                        m_vTargetOffset[(byte)eNowNew.New] + m_fShake);
                    // The reached target and its offset move into the Now slots, so later steps
                    // hold the axis on it.
                    m_pTarget[(byte)eNowNew.Now] = m_pTarget[(byte)eNowNew.New];
                    m_pTarget[(byte)eNowNew.New] = null;
                    m_vTargetOffset[0] = m_vTargetOffset[1];
                    m_vTargetOffset[1] = Vector3.zero;
                }
                else if (m_lMultiTargetObj.Count > 0)
                {
                    Vector3 vPos = Vector3.zero;

                    // Walking backwards lets RemoveAt drop destroyed targets without skipping the
                    // next entry.
                    for (int i = m_lMultiTargetObj.Count - 1; i >= 0; i--)
                    {
                        if (m_lMultiTargetObj[i] == null)
                        {
                            m_lMultiTargetObj.RemoveAt(i);
                        }
                        else
                        {
                            vPos += m_lMultiTargetObj[i].transform.position;
                        }
                    }
                    // If every target was gone, the list is empty and the axis goes to the offset
                    // alone. The average below then becomes NaN from 0/0, and the hold branch's
                    // NaN check replaces it with the offset.
                    if (m_lMultiTargetObj.Count > 0)
                    {
                        m_pAxis.SetPosition(
                            vPos / m_lMultiTargetObj.Count +
                            m_vTargetOffset[(byte)eNowNew.New] + m_fShake);
                    }
                    else
                    {
                        m_pAxis.SetPosition(
                            m_vTargetOffset[(byte)eNowNew.New] + m_fShake);
                    }
                    // The average becomes a fixed hold point. Because targets and offsets are
                    // cleared, later steps keep the axis there rather than tracking the targets.
                    m_vTempPosition = vPos / m_lMultiTargetObj.Count + m_vTargetOffset[(byte)eNowNew.New];

                    m_pTarget[(byte)eNowNew.Now] = null;
                    m_pTarget[(byte)eNowNew.New] = null;
                    m_vTargetOffset[(byte)eNowNew.Now] = Vector3.zero;
                    m_vTargetOffset[(byte)eNowNew.New] = Vector3.zero;
                }
                else
                {
                    m_pAxis.SetPosition(
                        m_vTempPosition +
                        m_vTargetOffset[(byte)eNowNew.New] + m_fShake);
                }
                
                // Listeners added through the MoveFinishEvent methods stay registered and run on
                // each arrival.
                IsAxisMoveFinished = true;
                if (m_pTargetMoveFinish != null)
                    m_pTargetMoveFinish.Invoke();
            }
            else
            {
                // Elapsed time is clamped to the move time, keeping ratio within 0 to 1. Example:
                // move time 2 and steps of 0.5 give ratios 0.25, 0.5 and 0.75, and the fourth step
                // takes the arrival branch.
                m_fTargetChangeDurationTime += delta_time;
                if (m_fTargetChangeDurationTime > m_fTargetChangeTime)
                {
                    m_fTargetChangeDurationTime = m_fTargetChangeTime;
                }

                float ratio = m_fTargetChangeDurationTime / m_fTargetChangeTime;
                Vector3 from;
                Vector3 to;
                // The start stays at the point captured when the move was set, because the setters
                // clear the Now target and m_vTempPosition then stops being refreshed.
                from = m_vTempPosition + m_vTargetOffset[(byte)eNowNew.Now];
                to = from;
                if (m_pTarget[(byte)eNowNew.New] != null)
                {
                    to = m_pTarget[(byte)eNowNew.New].position +
                        m_vTargetOffset[(byte)eNowNew.New];
                }
                else if (m_lMultiTargetObj.Count > 0)
                {
                    Vector3 vPos = Vector3.zero;
                    for (int i = m_lMultiTargetObj.Count - 1; i >= 0; i--)
                    {
                        if (m_lMultiTargetObj[i] == null)
                        {
                            m_lMultiTargetObj.RemoveAt(i);
                        }
                        else
                        {
                            vPos += m_lMultiTargetObj[i].transform.position;
                        }
                    }
                    // The goal is recomputed every step from the targets' current positions, so
                    // the blend chases moving targets.
                    to = vPos / m_lMultiTargetObj.Count + m_vTargetOffset[(byte)eNowNew.New];
                }
                else
                {
                    to = m_vTempPosition + m_vTargetOffset[(byte)eNowNew.New];
                }

                Vector3 vPos2 = cUtility.LerpVector3(from, to, ratio);

                if (!float.IsNaN(vPos2.x) && !float.IsNaN(vPos2.y) && !float.IsNaN(vPos2.z))
                {
                    m_pAxis.transform.position = vPos2 + m_fShake;
                }
            }
        }
        else
        {
            if (!float.IsNaN(m_vTempPosition.x) && !float.IsNaN(m_vTempPosition.y) && !float.IsNaN(m_vTempPosition.z))
            {
                m_pAxis.SetPosition(m_vTempPosition + m_vTargetOffset[(byte)eNowNew.Now] + m_fShake);
            }
            else
            {
                m_pAxis.SetPosition(m_vTargetOffset[(byte)eNowNew.Now] + m_fShake);
            }
            IsAxisMoveFinished = true;
        }

        // After each placement the shake flips sign and scales by the defuse factor. Example:
        // shake (1,0,0) with defuse 0.5 gives -0.5, 0.25, then -0.125; defuse 0 ends it after one
        // step, and defuse 1 keeps it swinging at full size.
        if (m_fShake != Vector3.zero)
        {
            m_fShake *= -m_fShakeDefuse;
        }
    }

    /// <summary>
    /// Loads a prefab named by the key from Resources and instantiates it through PrefabFty,
    /// falling back to a scene object of that name. Any object found is parented under the manager
    /// and ends up with a cCamera whose Axis is m_pAxis. Null comes back when neither source gives
    /// one.
    /// </summary>
    protected override GameObject Creator(string rtti)
    {
        var prefab = Resources.Load<GameObject>(rtti);
        GameObject obj = null;
        if (prefab != null)
        {
            obj = cSystem.PrefabFty.Create(prefab);
            var a_camera = obj.GetComponent<cCamera>();
            if (a_camera != null)
            {
                a_camera.Axis = m_pAxis;
            }
        }
        if (obj == null)
        {
            obj = GameObject.Find(rtti);
            if (obj != null)
            {
                var a_camera = obj.GetComponent<cCamera>();
                if (a_camera != null)
                {
                    a_camera.Axis = m_pAxis;
                }
            }
        }

        if (obj != null)
        {
            obj.transform.parent = this.transform;
            var obj_camera = obj.GetComponent<cCamera>();
            if (obj_camera == null)
            {
                obj.AddComponent<cCamera>().Axis = m_pAxis;
            }
        }
        
        return obj;
    }

    protected override void Deletor(ref GameObject obj)
    {
        if (obj == null)
        {
            return;
        }

        cSystem.PrefabFty.Destroy(ref obj);
        obj = null;
    }

    /// <summary>
    /// Pooled objects go back through Release with false; ForceDispose differs only by passing
    /// true.
    /// </summary>
    public override void Dispose(ref GameObject obj)
    {
        if (!IsContains(ref obj))
        {
            // 同期されていない場合も削除できるようにする
            Deletor(ref obj);
        }
        else
        {
            Release(ref obj, false);
        }
    }

    public override void ForceDispose(ref GameObject obj)
    {
        if (!IsContains(ref obj))
        {
            // 同期されていない場合も削除できるようにする
            Deletor(ref obj);
        }
        else
        {
            Release(ref obj, true);
        }
    }

    /// <summary>
    /// After the base clears the pool, each remaining child except the axis is destroyed, walking
    /// from the last so indices stay valid. Targets, offsets and the axis position are then reset
    /// to zero.
    /// </summary>
    public override void DisposeAll()
    {
        base.DisposeAll();

        for (int i = m_pInfo.Transform.childCount - 1; i >= 0; i--)
        {
            Transform obj = m_pInfo.Transform.GetChild(i);
            if (obj == null)
                continue;
            if (obj == m_pAxis)
                continue;

            cSystem.PrefabFty.DestroyImmediate<Transform>(obj);
        }

        m_vTempPosition = Vector3.zero;
        for (int i = 0; i < System.Enum.GetNames(typeof(eNowNew)).Length; i++)
        {
            m_pTarget[i] = null;
            m_vTargetOffset[i] = Vector3.zero;
        }

        if (m_pAxis)
        {
            m_pAxis.SetPosition(0f, 0f, 0f);
        }
    }

    /// <summary>
    /// 軸の座標の指定
    /// </summary>
    /// <param name="pos">座標</param>
    public void SetAxisPosition(Vector3 pos)
    {
        // Sets the base point only. A Now target overwrites it on the next step, and during a move
        // it shifts the blend's start.
        m_vTempPosition = pos;
    }

    /// <summary>
    /// ターゲットの指定
    /// </summary>
    public void SetTarget(Transform target, float time, Vector3 offset, float delay_time = 0f)
    {
        // Needs a main camera; without one it only logs a warning.
        if (MainCamera == null)
        {
            Log.Warn("ターゲットが存在しません。");
            return;
        }

        var main_camera = MainCamera.GetComponent<cCameraMain>();

        if (main_camera != null)
        {
            main_camera.StopView();
        }

        m_lMultiTargetObj.Clear();

        m_pTarget[(byte)eNowNew.New] = target;
        m_fTargetChangeDelayTime = delay_time;
        m_fTargetChangeDurationTime = 0f;
        // A time of 0 is stored as -1, the instant-move marker, so SetTarget(t, 0, o) puts the
        // axis on t plus o at the first step after the delay.
        m_fTargetChangeTime = ((time != 0f) ? time : -1f);

        // A null target starts the move from the current target's position and keeps its Now
        // offset. Otherwise the move starts at the axis, whose position already includes the old
        // offset, so the Now offset is cleared.
        if (target == null && m_pTarget[(byte)eNowNew.Now])
        {
            m_vTempPosition = m_pTarget[(byte)eNowNew.Now].position;
            m_pTarget[(byte)eNowNew.Now] = null;
        }
        else if (m_pAxis)
        {
            m_pTarget[(byte)eNowNew.Now] = null;
            m_vTempPosition = m_pAxis.position;
            m_vTargetOffset[(byte)eNowNew.Now] = Vector3.zero;
        }
        m_vTargetOffset[(byte)eNowNew.New] = offset;
        IsAxisMoveFinished = false;
    }

    /// <summary>
    /// ターゲット追従の阻止
    /// </summary>
    public void SetTargetStop()
    {
        // With no targets and a time of 0, the move check in FixedUpdate is false, so the axis is
        // held from the position captured here.
        m_lMultiTargetObj.Clear();

        m_fTargetChangeTime = 0f;

        m_vTempPosition = AxisPosition;
        m_pTarget[(byte)eNowNew.Now] = null;
        m_pTarget[(byte)eNowNew.New] = null;

        IsAxisMoveFinished = false;
    }

    /// <summary>
    /// 複数追跡のターゲットを指定
    /// </summary>
    public void SetMultiTargetObj(GameObject target, float time, Vector3 offset, float delay_time = 0f, bool addflag = false)
    {
        m_pTarget[(byte)eNowNew.New] = null;
        m_pTarget[(byte)eNowNew.Now] = null;

        // Duplicates go in only with addflag, and each copy weighs in the average. Example: A at x
        // 0 and B at x 6, with A added twice, give (0+0+6)/3 = 2, not 3.
        if (!m_lMultiTargetObj.Contains(target) || addflag)
        {
            m_lMultiTargetObj.Add(target);
        }

        m_fTargetChangeDelayTime = delay_time;
        m_fTargetChangeDurationTime = 0f;
        m_fTargetChangeTime = ((time != 0f) ? time : -1f);

        if (target == null && m_pTarget[(byte)eNowNew.Now])
        {
            m_vTempPosition = m_pTarget[(byte)eNowNew.Now].position;
            m_pTarget[(byte)eNowNew.Now] = null;
        }

        if (m_pAxis)
        {
            m_vTempPosition = m_pAxis.position;
            m_vTargetOffset[(byte)eNowNew.Now] = Vector3.zero;
        }

        // A zero offset is replaced by GetMultiOffset, which is measured from the targets' view
        // positions at this call and isn't updated as they move.
        if (offset == Vector3.zero)
        {
            m_vTargetOffset[(byte)eNowNew.New] = GetMultiOffset();
        }
        else
        {
            m_vTargetOffset[(byte)eNowNew.New] = offset;
        }
        IsAxisMoveFinished = false;
    }

    /// <summary>
    /// 複数追跡のターゲットを指定解除
    /// </summary>
    public void ClearMultiTargetObj()
    {
        m_lMultiTargetObj.Clear();
    }

    /// <summary>
    /// 複数追跡のターゲットの指定を解除
    /// </summary>
    public void DelMultiTargetObj(GameObject target)
    {
        m_lMultiTargetObj.Remove(target);
    }

    /// <summary>
    /// MOの場合のカメラの座標変更
    /// </summary>
    private Vector3 GetMultiOffset()
    {
        // Finds the targets' spread in Camera.main's viewport and scales m_vMOOffset by the
        // resulting zoom multiple minus 1. Because min starts at 1 and max at 0, an empty list
        // fails the check below and returns zero.
        float fXmin = 1f;
        float fXmax = 0f;
        float fYmin = 1f;
        float fYmax = 0f;
        for (int i = m_lMultiTargetObj.Count - 1; i >= 0; i--)
        {
            if (m_lMultiTargetObj[i] == null)
            {
                m_lMultiTargetObj.RemoveAt(i);
                continue;
            }

            Vector3 pos = Camera.main.WorldToViewportPoint(m_lMultiTargetObj[i].transform.position);

            if (pos.x < fXmin)
                fXmin = pos.x;

            if (pos.x > fXmax)
                fXmax = pos.x;

            if (pos.y < fYmin)
                fYmin = pos.y;

            if (pos.y > fYmax)
                fYmax = pos.y;
        }

        if (fXmin > fXmax)
            return Vector3.zero;

        // 倍率 1 = 0.7 * screenW
        float mult_x = (fXmax - fXmin) / 0.7f;
        // 倍率 1 = 1.0 * screenH
        float mult_y = (fYmax - fYmin) / 1f;
        // The wider side decides. Example: x from 0.1 to 0.8 gives 0.7/0.7 = 1 and y from 0.2 to
        // 0.5 gives 0.3, so the multiple is 1 and the offset is zero. With x from 0 to 1.05 the
        // multiple is 1.5, and the base (0, 50, 90) gives an offset of (0, 25, 45).
        float mult;
        if (mult_x > mult_y)
            mult = mult_x;
        else
            mult = mult_y;

        if (mult < m_fMOZoomMin)
            mult = m_fMOZoomMin;

        // A maximum of 0 means no upper limit.
        if (mult > m_fMOZoomMax && m_fMOZoomMax != 0f)
            mult = m_fMOZoomMax;

        return (mult-1f)*m_vMOOffset;
    }

    /// <summary>
    /// MOの変更指定
    /// </summary>
    public void SetMultiOffset(Vector3 offset, float zoommin = 1f, float zoommax = 0f)
    {
        // A zero offset keeps the current base, but the limits are replaced on every call, so
        // leaving them out restores a minimum of 1 and no maximum.
        if (offset != Vector3.zero)
        {
            m_vMOOffset = offset;
        }
        m_fMOZoomMin = zoommin;
        m_fMOZoomMax = zoommax;
    }

    /// <summary>
    /// カメラの揺れの指定
    /// </summary>
    public void SetShake( Vector3 shake, float defuse )
    {
        m_fShake = shake;
        m_fShakeDefuse = defuse;
    }

    /// <summary>
    /// カメラの座標変更
    /// </summary>
    public void SetManiCameraPos( Vector3 offset, float time )
    {
        // Does nothing unless the main camera carries both cCamera and cCameraMain.
        if( MainCamera == null )
        {
            return;
        }

        var camera = MainCamera.GetComponent<cCamera>();
        if( camera == null )
        {
            return;
        }

        var main_camera = camera.GetComponent<cCameraMain>();
        if( main_camera == null )
        {
            return;
        }

        main_camera.SetCameraPos(offset, time);
    }

    /// <summary>
    /// ステートマシン変更の通知
    /// </summary>
    public void NotifyTransitionFSM(string name)
    {
        if (MainCamera == null)
        {
            return;
        }

        var main_cam = MainCamera.GetComponent<cCamera>();
        if (main_cam == null)
        {
            return;
        }

        main_cam.TransitionFSM(name);
    }

    /// <summary>
    /// Poolされてるオブジェクトのチェック
    /// </summary>
	protected override bool Checker( ref GameObject obj1, ref GameObject obj2 )
	{
		return obj1.Equals( obj2 );
	}

    /// <summary>
    /// 同一のキーか
    /// </summary>
	protected override bool EqualKey( string rtti1, string rtti2 )
	{
		// Keys match with ordinal, case-sensitive equality.
		return rtti1.Equals( rtti2 );
	}

    /// <summary>
    /// 遅延カメラの切り替え
    /// </summary>
    private System.Collections.IEnumerator Action_ChangeCamera()
    {
        // Yields first, so a pending change is never applied in the frame it was stored. The delay
        // drops by real or scaled frame time according to IgnoreTimeScale. Example: a 0.1 delay at
        // 0.033-second frames fires on the fourth frame.
        while (true)
        {
            yield return null;
            if (m_pChangeInfo == null)
                continue;
            if ((m_pChangeInfo.ChangeDelay -= (m_pChangeInfo.IgnoreTimeScale) ? cRealTime.DeltaTime : Time.deltaTime) > 0f)
                continue;

            ChangeMainCamera(m_pChangeInfo.CameraType, m_pChangeInfo.IsChangeActive, m_pChangeInfo.IsChangeAudioListener);
            m_pChangeInfo = null;
        }
    }

    /// <summary>
    /// 移動終了イベントをすべて解除する
    /// </summary>
    public void ClearMoveFinishEvent()
    {
        if (m_pTargetMoveFinish != null)
        {
            m_pTargetMoveFinish.RemoveAllListeners();
        }
    }
    public void AddMoveFinishEvent(UnityEngine.Events.UnityAction call)
    {
        if (m_pTargetMoveFinish != null)
        {
            m_pTargetMoveFinish.AddListener(call);
        }
    }
    public void SetMoveFinishEvent(UnityEngine.Events.UnityAction call)
    {
        ClearMoveFinishEvent();
        AddMoveFinishEvent(call);
    }
    public void RemoveMoveFinishEvent(UnityEngine.Events.UnityAction call)
    {
        if (m_pTargetMoveFinish != null)
        {
            m_pTargetMoveFinish.RemoveListener(call);
        }
    }

    /// <summary>
    /// メインカメラの指定
    /// </summary>
    /// <param name="type">タイプ</param>
    /// <param name="active">アクティブ</param>
    /// <param name="is_change_listener">カメラリスナーの切り替えを行うか</param>
    /// <param name="time">変更までの時間</param>
    /// <param name="ignore_time_scale">Timescaleを無視する</param>
    public void SetMainCamera(string type, bool active = true, bool is_change_listener = false, float time = 0f, bool ignore_time_scale = true)
    {
        // A time of 0 switches now and leaves any pending change in place. Other times replace the
        // pending change, and a negative time becomes a 0 delay that the coroutine applies on its
        // next frame.
        if (time == 0f)
        {
            ChangeMainCamera(type, active, is_change_listener);
        }
        else
        {
            m_pChangeInfo = new cChangeInfo()
            {
                CameraType = type,
                IsChangeActive = active,
                IsChangeAudioListener = is_change_listener,
                ChangeDelay = (time < 0f) ? 0f : time,
                IgnoreTimeScale = ignore_time_scale,
            };
        }
    }

    /// <summary>
    /// メインカメラの切り替え
    /// </summary>
    private void ChangeMainCamera(string type, bool active, bool is_change_listener)
    {
        // Sets the camera and listener flags, notifies the cCamera, sets the tag, and gives the
        // audio manager's listener the opposite flag. The new camera is handled last, so that
        // listener ends as !is_change_listener.
        System.Action<GameObject, bool, bool, string> SetActive = (g, camera_act, chg_listener, tagName) =>
        {
            if (!g) return;
            var comp_camera = g.GetComponent<Camera>();
            var listener = g.GetComponent<AudioListener>();
            var camera_munu = g.GetComponent<cCamera>();
            if (comp_camera)
                comp_camera.enabled = camera_act;
            if (listener)
                listener.enabled = chg_listener;
            if (camera_munu)
                camera_munu.OnChangedMain();
            g.tag = tagName;

            cSystem.AudioMgr.GetComponent<AudioListener>().enabled = !chg_listener;
        };

        // Nothing changes if the key gives no camera or if that camera is already the main one.
        GameObject main_camera = GetValue(type);

        if (main_camera == null || MainCamera == main_camera)
        {
            return;
        }
        if (MainCamera != null)
        {
            // The old camera gets the opposite flags and loses the tag. Example: with active and
            // is_change_listener both true, the old camera and its listener are turned off, both
            // are turned on for the new one, and the audio manager's listener is turned off.
            SetActive(MainCamera, !active, !is_change_listener, "Untagged");
        }
        MainCamera = main_camera;
        // Camera.main finds the camera by this tag, and GetMultiOffset relies on it.
        SetActive(MainCamera, active, is_change_listener, "MainCamera");
    }

    /// <summary>
    /// カメラの変更予約情報
    /// </summary>
    private sealed class cChangeInfo
    {
        /// <summary>
        /// カメラのタイプ
        /// </summary>
        public string CameraType { get; set; }

        /// <summary>
        /// アクティブの切り替えを行うか
        /// </summary>
        public bool IsChangeActive { get; set; }

        /// <summary>
        /// カメラリスナーの切り替えを行うか
        /// </summary>
        public bool IsChangeAudioListener { get; set; }

        /// <summary>
        /// 切り替えまでの時間
        /// </summary>
        public float ChangeDelay { get; set; }

        /// <summary>
        /// 時間から切り離す
        /// </summary>
        public bool IgnoreTimeScale { get; set; }
    }

}
