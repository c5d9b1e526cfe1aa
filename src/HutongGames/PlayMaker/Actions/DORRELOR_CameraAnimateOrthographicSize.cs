/*
 * Animates a camera's orthographic size from fromValue to toValue using the easing base class,
 * which fills resultFloats while the ease runs. OnEnter sets up one-element from, to and result
 * arrays. Each OnUpdate writes the current eased value to the camera. When the base class reports
 * finishAction, the end value is written on that update, and the action finishes and sends
 * finishEvent on the following update.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
	/// <summary>
	/// CameraのOrthographicSizeのアニメーション
	/// Serpentine対応
	/// </summary>
	[ActionCategory("DORRELOR Unique")]
	public sealed class DORRELOR_CameraAnimateOrthographicSize : EaseFsmAction
	{
		[RequiredField]
		[CheckForComponent(typeof(Camera))]
		public FsmOwnerDefault gameObject;
		[RequiredField]
		public FsmFloat	fromValue;
		[RequiredField]
		public FsmFloat	toValue;

		private Camera m_Component;
		/// <summary>
		/// Delays finishing by one update, so the final size is applied before Finish is called.
		/// </summary>
		private bool m_FinishInNextStep;

		public override void Reset()
		{
			base.Reset();
			gameObject = null;
			fromValue = null;
			toValue = null;
			m_Component = null;
			m_FinishInNextStep = false;
		}
		
		public override void OnEnter()
		{
			base.OnEnter();

			var go = this.Fsm.GetOwnerDefaultTarget(gameObject);
			if (go) {
				m_Component = go.GetComponent<Camera>();
			}

			fromFloats = new float[1];
			fromFloats[0] = fromValue.Value;
			
			toFloats = new float[1];
			toFloats[0] = toValue.Value;
			
			resultFloats = new float[1];
			
			m_FinishInNextStep = false;
		}
		
		public override void OnUpdate()
		{
			base.OnUpdate();
			
			if (m_Component) {
				float f = m_Component.orthographicSize;
				
				if (isRunning)
				{
					// When the ease is not running, f keeps the camera's own current size, so the
					// write below changes nothing.
					f = resultFloats[0];
				}
				
				if (m_FinishInNextStep)
				{
					Finish();
					if (finishEvent != null)
					{
						Fsm.Event(finishEvent);
					}
				}
				if (finishAction && !m_FinishInNextStep)
				{
					//設定を advance 側でも inspector のみの設定で変更するように修正
					f = !reverse.IsNone?(reverse.Value?fromValue.Value:toValue.Value):toValue.Value;
					m_FinishInNextStep = true;
				}

				m_Component.orthographicSize = f;
			}
		}
		
		public override void OnExit()
		{
			base.OnExit();
			
			if ((Object)m_Component == (Object)null)
				return;
		}
	}
}
