/*
 * Applies a volume value set directly on the action to one sound category through the audio
 * manager. It saves the value into the matching preference field and reads no other FSM.
 * ErrorCheck flags values outside 0 to 1 in the editor.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
	[ActionCategory("DORRELOR Unique")]
	public sealed class DORRELOR_ChangeVolumeDirect : FsmStateAction
	{
		public cAudioManager.eSoundType soundType;

		[UIHint(UIHint.FsmFloat)]
		public FsmFloat volume;
		
		[Tooltip("Repeat every frame. Useful if you're waiting for a particular result.")]
		public bool everyFrame;

		GameObject previousGo;
		PlayMakerFSM fsm;
		
		
		public override void Reset()
		{
			soundType = cAudioManager.eSoundType.Master;
			volume = (FsmFloat)1f;
			everyFrame = false;
		}
		
		public override void OnEnter()
		{
			DoFsmStateSwitch();
			
			if (!everyFrame)
				Finish();
		}
		
		public override void OnUpdate()
		{
			DoFsmStateSwitch();
		}


		void DoFsmStateSwitch()
		{
			// Nothing happens unless both managers exist. Master updates only the audio manager,
			// since no preference case handles it.
			if( cSystem.AudioMgr != null && cSystem.PrefMgr != null )
			{
				cSystem.AudioMgr.SetVolume( soundType, volume.Value );
				
				switch( soundType )
				{
				case cAudioManager.eSoundType.BGM:
					cSystem.PrefMgr.SaveData.VolumeBGM = volume.Value;
					break;
				case cAudioManager.eSoundType.SE:
					cSystem.PrefMgr.SaveData.VolumeSE = volume.Value;
					break;
				case cAudioManager.eSoundType.Jingle:
					cSystem.PrefMgr.SaveData.VolumeJingle = volume.Value;
					break;
				case cAudioManager.eSoundType.Voice:
					cSystem.PrefMgr.SaveData.VolumeVoice = volume.Value;
					break;
				}
			}
		}
		
		public override string ErrorCheck()
		{
			// A null result means no error. For example, 1.2 gives the upper-bound message and
			// -0.1 the lower-bound one.
			string error = null;
			if( volume.Value < 0f )
			{
				error = "音量を0以上にしてください。";
			}
			else if( volume.Value > 1f )
			{
				error = "音量を1以下にしてください。";
			}
			return error;
		}
	}
}
