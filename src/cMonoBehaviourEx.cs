using System.Collections.Generic;
using UnityEngine;
using Library.Common;
using Library.DesignPattern.cSubjectData;

/// <summary>
/// Base of the game's behaviours: the object's cached parts (m_pInfo) and the subject side of
/// the observer pattern (notices stored in m_pSubjectData and sent to the attached observers).
/// </summary>
public class cMonoBehaviourEx : MonoBehaviour
{
	/// Made in Awake; subclasses whose Awake skips base make it themselves.
	protected cObjectInfo m_pInfo;

	/// Notices waiting for SendSubject.
	protected cDataList m_pSubjectData = new cDataList();

	List<cMonoBehaviourEx> m_Observers = new List<cMonoBehaviourEx>();

	/// The notices being sent, read by observers in Notify.
	public cDataList SubjectData { get { return m_pSubjectData; } }

	protected virtual void Awake()
	{
		m_pInfo = new cObjectInfo();
		m_pInfo.Initialize(this);
	}

	protected virtual void Start() { }
	protected virtual void Update() { }
	protected virtual void LateUpdate() { }
	protected virtual void FixedUpdate() { }
	protected virtual void OnDestroy() { }

	/// <summary>
	/// Called by a subject this object observes; its notices are in subject.SubjectData.
	/// </summary>
	public virtual bool Notify(cMonoBehaviourEx subject)
	{
		return true;
	}

	/// <summary>
	/// Adds an observer; null is allowed and skipped when sending.
	/// </summary>
	public void AttachObserver(cMonoBehaviourEx observer)
	{
		m_Observers.Add(observer);
	}

	public void DetachObserver(cMonoBehaviourEx observer)
	{
		m_Observers.Remove(observer);
	}

	public void ClearObserver()
	{
		m_Observers.Clear();
	}

	/// <summary>
	/// Notifies each live observer in attach order, then clears the notices. True when any
	/// observer was notified.
	/// </summary>
	public bool SendSubject()
	{
		bool sent = false;
		foreach (cMonoBehaviourEx observer in m_Observers.ToArray())
		{
			if (observer == null) continue;
			observer.Notify(this);
			sent = true;
		}
		m_pSubjectData.Clear();
		return sent;
	}
}
