/*
 * Copies one bool value into every listed FSM Bool variable on enter, and again every frame when
 * everyFrame is set, so they keep following boolValue.
 */
using UnityEngine;

// この名前空間は現状のままで変更しないでください。
namespace HutongGames.PlayMaker.Actions
{
    [ActionCategory("DORRELOR Unique")]
    [Tooltip("Activates/deactivates a Game Object. Use this to hide/show areas, or enable/disable many Behaviours at once.")]
    public class DORRELOR_SetBoolValues : FsmStateAction
    {
        /// <summary>
        /// 変更FSM変数。
        /// </summary>
        [UIHint(UIHint.Variable)]
        [RequiredField]
        public FsmBool[] boolVariable;

        /// <summary>
        /// 変更値。
        /// </summary>
        [RequiredField]
        public FsmBool boolValue;

        /// <summary>
        /// 常に連動させる機能のフラグ。
        /// </summary>
        public bool everyFrame;

        /// <summary>
        /// 当該Actionの新しいインスタンス生成。
        /// </summary>
        public override void Reset()
        {
            boolVariable = null;
            this.boolValue = null;
            this.everyFrame = false;
        }

        /// <summary>
        /// 当該フレームに入った時。
        /// </summary>
        public override void OnEnter()
        {
            // Each variable gets the same current value. An empty array writes nothing.
            foreach (var x in boolVariable)
            {
                x.Value = this.boolValue.Value;
            }
            
            // Without everyFrame the action ends here, and OnUpdate does not run.
            if (!this.everyFrame)
            {
                Finish();
            }
        }

        /// <summary>
        /// 当該フレーム内において更新処理を入れたい場合の処理。
        /// </summary>
        public override void OnUpdate()
        {
            // Repeats the copy each frame, so a change to boolValue reaches every listed variable
            // on the next frame.
            foreach (var x in boolVariable)
            {
                x.Value = this.boolValue.Value;
            }
        }
    }
}
