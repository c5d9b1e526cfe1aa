using UnityEngine;
using Library.DesignPattern;

/// <summary>
/// Real Time 관리
/// </summary>
[AddComponentMenu("Scripts/Library/Common/RealTime")]
public class cRealTime : cSingleton<cRealTime>
{
	/// <summary>
	/// 마지막 갱신 시점의 Real Time
	/// </summary>
	private float m_fRealTime;
	/// <summary>
	/// 이전 갱신 이후 경과한 시간
	/// </summary>
	private float m_fRealDelta;

	/// <summary>
	/// Real Time
	/// </summary>
	public static float Time { get { return cRealTime.Instance.m_fRealTime; } }
	/// <summary>
	/// Real Time Delta
	/// </summary>
	public static float DeltaTime { get { return cRealTime.Instance.m_fRealDelta; } }

	/// <summary>
	/// Awake
	/// </summary>
	protected override void Awake()
	{
		base.Awake();
	}
	/// <summary>
	/// Start
	/// </summary>
	protected override void Start()
	{
		base.Start();
	}
	/// <summary>
	/// Update
	/// </summary>
	protected override void Update()
	{
		base.Update();

		// Unscaled wall-clock time, which keeps advancing when Time.timeScale is 0.
		float realtimeOld = UnityEngine.Time.realtimeSinceStartup;

		// The delta is clamped to [0, 1] second, so a long stall or the first frame (m_fRealTime
		// is still 0) never yields more than one second.
		m_fRealDelta = Mathf.Clamp01(realtimeOld - m_fRealTime);
		m_fRealTime = realtimeOld;
	}
	/// <summary>
	/// LateUpdate
	/// </summary>
	protected override void LateUpdate()
	{
		base.LateUpdate();
	}
	/// <summary>
	/// FixedUpdate
	/// </summary>
	protected override void FixedUpdate()
	{
		base.FixedUpdate();
	}
	/// <summary>
	/// 이벤트 처리
	/// </summary>
	/// <param name="subject"></param>
	/// <returns></returns>
	public override bool Notify(cMonoBehaviourEx subject)
	{
		return base.Notify(subject);
	}
}
