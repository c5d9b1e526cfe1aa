/*
 * Resumes the sound whose ID is held in soundID through the shared audio manager, then finishes at
 * once.
 */
using UnityEngine;

using Library.Common;   // 一応つけとく人がいた…。

// この名前空間は現状のままで変更しないでください。
namespace HutongGames.PlayMaker.Actions
{
    // Toolbar > GMX内 において表示させるための記述。
    [ActionCategory("DORRELOR Unique")]
    public sealed class DORRELOR_ResumeSound : FsmStateAction
    {
        /// <summary>
        /// 再開対象とする臨時サウンドのID。
        /// </summary>
        [UIHint(UIHint.Variable)]
        public FsmInt soundID;

        /// <summary>
        /// 当該Actionの新しいインスタンス生成。
        /// </summary>
        public override void Reset()
        {
            // The field is cleared, so it has to be bound to an int variable, such as one filled
            // by the play-sound action.
            this.soundID = null;
        }
        /// <summary>
        /// 当該フレームに入った時。
        /// </summary>
        public override void OnEnter()
        {
            // The ID is read when the state is entered; a later change to the variable does not
            // affect this call.
            cSystem.AudioMgr.Resume(this.soundID.Value);

            Finish();
        }
    }

}
