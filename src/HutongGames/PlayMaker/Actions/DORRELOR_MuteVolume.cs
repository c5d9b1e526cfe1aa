/*
 * Mutes or unmutes one sound category through the shared audio manager when the state is entered.
 * When everyFrame is set, it reapplies the setting every frame so that it follows changes to the
 * mute variable. Nothing happens in a frame where the audio manager or the preferences manager is
 * null.
 */
using UnityEngine;

// この名前空間は現状のままで変更しないでください。
namespace HutongGames.PlayMaker.Actions
{
    // ミュートボリューム独自拡張アクション
    /// <summary>
    /// ミュートボリューム設定クラス。
    /// </summary>
    [ActionCategory("DORRELOR Unique")]
    public sealed class DORRELOR_MuteVolume : FsmStateAction
    {
        public cAudioManager.eSoundType soundType;

        /// <summary>
        /// ミュートボリュームの有効化フラグ。
        /// </summary>
        [UIHint(UIHint.FsmBool)]
        public FsmBool mute;

        /// <summary>
        /// 現状の状態が続くことを示すフラグ。
        /// </summary>
        [Tooltip("Repeat every frame. Useful if you're waiting for a particular result.")]
        public bool everyFrame;

        /// <summary>
        /// 前回参照したオブジェクトのインスタンス。
        /// </summary>
        private UnityEngine.GameObject previousGo;

        private PlayMakerFSM fsm;
        
        /// <summary>
        /// 当該Actionの新しいインスタンス生成。
        /// </summary>
        public override void Reset()
        {
            soundType = cAudioManager.eSoundType.Master;
            // The literals convert implicitly to an FsmBool, so by default the Master category is
            // muted once.
            mute = true;
            everyFrame = false;
        }

        /// <summary>
        /// 当該フレームに入った時。
        /// </summary>
        public override void OnEnter()
        {
            DoFsmStateSwitch();

            // Without everyFrame the action ends here and OnUpdate never runs.
            if(!everyFrame)
            {
                Finish();
            }
        }

        /// <summary>
        /// 更新時
        /// </summary>
        public override void OnUpdate()
        {
            DoFsmStateSwitch();
        }

        /// <summary>
        /// ミュート状態を更新する。
        /// </summary>
        private void DoFsmStateSwitch()
        {
            // Both managers must exist. If either is missing, the call is skipped for that frame
            // only, and with everyFrame it is tried again on the next frame.
            if ((cSystem.AudioMgr != null) && (cSystem.PrefMgr != null))
            {
                // True calls SetMute and false calls ResumeMute, each for the chosen soundType.
                // The value is read each time, so a changed variable takes effect on the next
                // call.
                if (mute.Value)
                {
                    cSystem.AudioMgr.SetMute(soundType);
                }
                else
                {
                    cSystem.AudioMgr.ResumeMute(soundType);
                }
            }
        }
    }
}
