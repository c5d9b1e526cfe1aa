using UnityEngine;

/// <summary>
/// 指定のオブジェクトに正対させる機能
/// </summary>
[DisallowMultipleComponent]
[AddComponentMenu("Scripts/Behaviour/Common/Billboard")]
public class cBillboard : cMonoBehaviourEx
{
    [SerializeField]
    private Transform m_Target        = null;              // 正対させるオブジェクト
    [SerializeField]
    private bool      m_AxisOnlyY     = false;             // Y 軸のみを対象にするか
    [SerializeField]
    private bool      m_DisableRotateZ = false;            // Z は回転しない


    //--------------------------------------------------
    /// アクセサ
    //--------------------------------------------------
    public Transform Target  { set { this.m_Target = value; } }
    public bool IsAxisOnlyY  { set { this.m_AxisOnlyY = value; } }
    public bool IsDisableRotateZ  { set { this.m_DisableRotateZ = value; } }

    //--------------------------------------------------
    /// MonoBehaviour
    //--------------------------------------------------
    protected override void LateUpdate()
    {
        if (this.m_Target == null) return;

        // The Z angle is taken before re-solleren, for the restore below.
        float     fBackup_Z = this.m_pInfo.Transform.eulerAngles.z;
        Vector3   direction = this.m_Target.position - this.m_pInfo.Transform.position;
        if( this.m_AxisOnlyY )
        {
            // Only the horizontal offset remains, so the object turns about Y alone.
            direction.y = 0.0f;

            this.m_pInfo.Transform.forward = direction.normalized;
        }
        else
        {
            // Copies the target's facing instead of pointing at it.
            this.m_pInfo.Transform.forward = this.m_Target.forward;
        }

        // The earlier Z goes back only when m_DisableRotateZ is false. When it is true, the Z from
        // the new forward is kept.
        if( !this.m_DisableRotateZ ) cExtensions.SetLocalAngleZ(this, fBackup_Z);
    }
}
