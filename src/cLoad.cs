using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Loads a scene for cSceneController: in the background, showing it at once or when
/// Transition is called.
/// </summary>
[AddComponentMenu("Scripts/Behaviour/Common/Load")]
public class cLoad : cMonoBehaviourEx
{
	public enum eLoadType
	{
		/// Loads asynchronously while the current scene keeps running.
		BackGround,
	}

	AsyncOperation m_Operation;

	/// Progress of the load: 0.9 once the scene is ready and waiting for Transition, 1 when
	/// shown (or when nothing is loading).
	public float Progress { get { return m_Operation != null ? m_Operation.progress : 1f; } }

	/// <summary>
	/// Starts loading the scene; with autoTransition it is shown as soon as it is loaded.
	/// </summary>
	public void SetLoadConfiguration(string name, eLoadType type, bool autoTransition)
	{
		m_Operation = SceneManager.LoadSceneAsync(name);
		m_Operation.allowSceneActivation = autoTransition;
		StartCoroutine(WaitLoad(m_Operation));
	}

	/// <summary>
	/// Shows the loaded scene.
	/// </summary>
	public void Transition()
	{
		if (m_Operation != null) m_Operation.allowSceneActivation = true;
	}

	IEnumerator WaitLoad(AsyncOperation operation)
	{
		yield return new WaitUntil(() => operation.isDone);
		if (m_Operation == operation) m_Operation = null;
	}
}
