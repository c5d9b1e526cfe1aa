/*
 * Watches one key while the state is active. On the frame the key is pressed it sends sendEvent to
 * this FSM and stores true; on every other frame it stores false. OnEnter maps the enum to a
 * KeyCode (Back to Escape, Home to Home, Menu to Menu) and sets isSettingKey. OnUpdate checks that
 * flag before polling.
 */
using UnityEngine;

// この名前空間は現状のままで変更しないでください。
namespace HutongGames.PlayMaker.Actions
{
    [ActionCategory("DORRELOR Unique")]
    public sealed class DORRELOR_SendEventByMobileKey : FsmStateAction
    {
        public enum eMobileKey
        {
            Back = 0,
            Home = 1,
            Menu = 2,
        }

        /// <summary>
        /// 入力キー
        /// </summary>
        [RequiredField]
        public eMobileKey mobileKey;

        /// <summary>
        /// 実行したいイベント
        /// </summary>
        public FsmEvent sendEvent;

        /// <summary>
        /// 確認した戻値を格納
        /// </summary>
        [UIHint(UIHint.Variable)]
        public FsmBool storeResult;

        /// <summary>
        /// The key is set by OnEnter. isSettingKey is true only after OnEnter has mapped a known
        /// enum value.
        /// </summary>
        KeyCode key;
        bool isSettingKey;

        /// <summary>
        /// 当該Actionの新しいインスタンス生成。
        /// </summary>
        public override void Reset()
        {
            this.sendEvent = null;
            this.mobileKey = eMobileKey.Back;
            this.storeResult = null;
            this.isSettingKey = false;
        }

        public override void OnEnter()
        {
            switch (this.mobileKey)
            {
                case eMobileKey.Back:
                    this.key = KeyCode.Escape;
                    break;
                case eMobileKey.Home:
                    this.key = KeyCode.Home;
                    break;
                case eMobileKey.Menu:
                    this.key = KeyCode.Menu;
                    break;
                // A value outside the three members finishes the action without polling any key.
                default:
                    Finish();
                    return;
            }

            this.isSettingKey = true;
        }

        /// <summary>
        /// 更新時
        /// </summary>
        public override void OnUpdate()
        {
            // When no key was mapped, the first update ends the action.
            if (!this.isSettingKey)
            {
                Finish();
                return;
            }

            // GetKeyDown is true only on the frame the key is pressed, so the event is sent once
            // per press.
            var bRet = Input.GetKeyDown(this.key);

            if (bRet)
            {
                Fsm.Event(this.sendEvent);
            }
            // The result is written every frame, so the variable is true only on the frame of the
            // press.
            this.storeResult.Value = bRet;
        }
    }
}
