/*
 * Reads a float variable by name from another FSM and applies it as the volume of one sound
 * category through the audio manager. The same value is stored in the matching saved preference.
 * The FSM is looked up only when the target object changes, and the work repeats each update when
 * everyFrame is set.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{

	[ActionCategory("DORRELOR Unique")]
	public sealed class DORRELOR_ChangeVolume : FsmStateAction
	{
		[Tooltip("The GameObject that owns the FSM.")]
		[RequiredField]
		public FsmGameObject gameObject;
		
		[Tooltip("Optional name of Fsm on GameObject. Useful if there is more than one FSM on the GameObject.")]
		[UIHint(UIHint.FsmName)]
		public FsmString fsmName;
		
		[UIHint(UIHint.FsmFloat)]
		public FsmString volume;

		/// <summary>
		/// Chooses the category. Master only changes the audio manager volume, because the switch
		/// below stores values only for BGM, SE, Jingle and Voice.
		/// </summary>
		public cAudioManager.eSoundType soundType;
		
		[Tooltip("Repeat every frame. Useful if you're waiting for a particular result.")]
		public bool everyFrame;
		
		GameObject previousGo;
		PlayMakerFSM fsm;
		
		
		public override void Reset()
		{
			gameObject = null;
			fsmName = null;
			soundType = cAudioManager.eSoundType.Master;
			volume = null;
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
			var go = gameObject.Value;
			
			if (go == null)
				return;
			
			// Caches the FSM per owner so the name lookup does not run every frame.
			if (go != previousGo)
			{
				fsm = go.GetGameObjectFsm(fsmName.Value);
				previousGo = go;
			}
			
			if (fsm == null)
				return;
			
			// volume holds the variable's name, not a number. A null lookup or a missing manager
			// makes the call do nothing.
			FsmFloat fsmFloat = fsm.FsmVariables.GetFsmFloat( volume.Value );
			if( fsmFloat != null && cSystem.AudioMgr != null && cSystem.PrefMgr != null )
			{
				cSystem.AudioMgr.SetVolume( soundType, fsmFloat.Value );

				switch( soundType )
				{
				case cAudioManager.eSoundType.BGM:
					cSystem.PrefMgr.SaveData.VolumeBGM = fsmFloat.Value;
					break;
				case cAudioManager.eSoundType.SE:
					cSystem.PrefMgr.SaveData.VolumeSE = fsmFloat.Value;
					break;
				case cAudioManager.eSoundType.Jingle:
					cSystem.PrefMgr.SaveData.VolumeJingle = fsmFloat.Value;
					break;
				case cAudioManager.eSoundType.Voice:
					cSystem.PrefMgr.SaveData.VolumeVoice = fsmFloat.Value;
					break;
				}
			}
		}
	}
}
