/*
 * Keeps the camera between m_Near and m_Far from the Axis transform, looking at it. LateUpdate
 * measures the current distance, clamps it, and stores in m_vMove the offset that puts the camera
 * at that distance along its present line to Axis. FixedUpdate then applies that offset and turns
 * the camera toward Axis, or toward the world origin when Axis is not set. m_fZoom is first set in
 * Start from the starting distance.
 */
using UnityEngine;

/// <summary>
/// カメラクラス
/// </summary>
[AddComponentMenu("Scripts/Behaviour/Base/Camera")]
public class cCamera : cActor
{


    /// 注視点
    public Transform Axis { protected get; set; }

    /// 傾く角度
    public float _fLimitTheta { protected get; set; }


    [SerializeField]
    private float m_Near = 1f;
    [SerializeField]
    private float m_Far = 100f;

    protected readonly float SPEED_MOVE = 0.05f;
    protected readonly float THETA_MAX = 179.999f;
    protected readonly float THETA_MIN = 0.001f;

    protected float m_fZoom;
    private Vector3 m_vBeforeAxisPosition;
    private Vector3 m_vMove;


    /// <summary>
    /// Awake関数
    /// </summary>
    protected override void Awake()
    {
        base.Awake();
    }


    /// <summary>
    /// Start関数
    /// </summary>
    protected override void Start()
    {
        base.Start();

        Vector3 axis = Vector3.zero;
        if ( Axis )
        {
            axis = Axis.position;
        }
        // With no Axis, the starting distance is measured from the world origin.
        m_fZoom = Vector3.Distance( axis, m_pInfo.Transform.position );
    }


    /// <summary>
    /// Update関数
    /// </summary>
    protected override void Update()
    {
        base.Update();
    }


    /// <summary>
    /// LateUpdate関数
    /// </summary>
    protected override void LateUpdate()
    {
        base.LateUpdate();

        Vector3 axisPos = Vector3.zero;
        Vector3 forward = Vector3.forward;
        if(Axis != null)
        {
            axisPos = Axis.position;
            Vector3 v = axisPos - m_pInfo.Transform.position;
            float fMagnitude = v.magnitude;
            // Example with m_Near 1 and m_Far 100: at distance 150 the zoom becomes 100, so
            // m_vMove moves the camera 50 toward Axis; at distance 0.5 it becomes 1, moving the
            // camera 0.5 away; in between m_vMove is zero.
            if( fMagnitude > m_Far )
            {
                m_fZoom = m_Far;
            }
            else if(fMagnitude < m_Near )
            {
                m_fZoom = m_Near;
            }
            else
            {
                m_fZoom = fMagnitude;
            }
            // Unit direction from Axis toward the camera, so axisPos + forward * m_fZoom is the
            // point on the same line at the clamped distance.
            forward = -v.normalized;

            m_vMove = axisPos + forward * m_fZoom - m_pInfo.Transform.position;
        }
    }


    /// <summary>
    /// FixedUpdate関数
    /// </summary>
    protected override void FixedUpdate()
    {
        // m_vMove is cleared after use, so the offset is added once until LateUpdate
        // recomputes it.
        m_pInfo.Transform.position += m_vMove;
        m_vMove = Vector3.zero;

        base.FixedUpdate();

        // This runs after the position change, so the camera faces Axis from its new position.
        m_pInfo.Transform.LookAt( (Axis!=null) ? Axis.position : Vector3.zero );
    }


    /// <summary>
    /// インスペクタ値変更
    /// </summary>
    void OnValidate()
    {
        // Keeps m_Far no smaller than m_Near when either is edited in the inspector, by raising
        // m_Far to m_Near.
        if ( m_Far < m_Near )
        {
            m_Far = m_Near;
        }
        if ( m_Near > m_Far )
        {
            m_Near = m_Far;
        }
    }


    /// <summary>
    /// メインカメラが変更時に呼ばれる
    /// </summary>
    public virtual void OnChangedMain(){}

}
