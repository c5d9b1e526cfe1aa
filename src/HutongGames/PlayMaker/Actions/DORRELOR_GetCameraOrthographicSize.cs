using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
	/// <summary>
	/// CameraのorthographicSizeを取得する
	/// </summary>
	[ActionCategory("DORRELOR Unique")]
	public sealed class DORRELOR_GetCameraOrthographicSize : FsmStateAction
	{
		[RequiredField]
		[CheckForComponent(typeof(Camera))]
		public FsmOwnerDefault gameObject;
		
		/// <summary>
		/// The orthographic size of the camera. Can be passed to other actions.
		/// </summary>
		[UIHint(UIHint.Variable)]
		public FsmFloat value;
		
		/// <summary>
		/// Whether to constantly update the value.
		/// </summary>
		public bool everyFrame = false;
		
		private Camera m_Component;

		public override void Reset()
		{
			gameObject = null;
			value = null;
			everyFrame = false;
			m_Component = null;
		}
		
		/// <summary>
		/// Called just before the first update.
		/// </summary>
		public override void OnEnter()
		{
			// The camera is resolved only on entry. A change of target object is picked up only
			// when the state is entered again.
			var go = Fsm.GetOwnerDefaultTarget(this.gameObject);
			if (go != null) {
				m_Component = go.GetComponent<Camera>();
			}

			DoGetOrthographicSize();
			if (!everyFrame)
				Finish();
		}
		
		/// <summary>
		/// Called between the first and subsequent frames.
		/// </summary>
		public override void OnUpdate()
		{
			// With everyFrame, the variable follows size changes made elsewhere, such as a running
			// zoom animation.
			DoGetOrthographicSize();	
		}
		
		/// <summary>
		/// Gets the value. Called from OnEnter and OnUpdate.
		/// </summary>
		private void DoGetOrthographicSize()
		{
			// Without a Camera on the target, value keeps its previous contents.
			if( m_Component ) {
				value.Value = m_Component.orthographicSize;
			}
		}
		
	}
}
