using UnityEngine;

// この名前空間は現状のままで変更しないでください。
namespace HutongGames.PlayMaker.Actions
{
    /// <summary>
    /// Polls Back, Home and Menu in that order; the first key pressed stops the check, so at most
    /// one event is sent per frame.
    /// </summary>
    [ActionCategory("DORRELOR Unique")]
    public sealed class DORRELOR_SendEventByMobileKeys : FsmStateAction
    {
        /// <summary>
        /// Back
        /// </summary>
        [ActionSection("Back")]

        /// <summary>
        /// Back Escape時に起こすエベント
        /// </summary>
        public FsmEvent sendEventBack;

        /// <summary>
        /// 確認した戻値を格納
        /// </summary>
        [UIHint(UIHint.Variable)]
        public FsmBool storeResultBack;

        /// <summary>
        /// Home
        /// </summary>
        [ActionSection("Home")]

        /// <summary>
        /// Home HOMEキー時に起こすエベント
        /// </summary>
        public FsmEvent sendEventHome;

        /// <summary>
        /// 確認した戻値を格納
        /// </summary>
        [UIHint(UIHint.Variable)]
        public FsmBool storeResultHome;

        /// <summary>
        /// Menu
        /// </summary>
        [ActionSection("Menu")]
        
        /// <summary>
        /// Menu メニュー時に起こすエベント
        /// </summary>
        public FsmEvent sendEventMenu;

        /// <summary>
        /// 確認した戻値を格納
        /// </summary>
        [UIHint(UIHint.Variable)]
        public FsmBool storeResultMenu;
        
        /// <summary>
        /// 当該Actionの新しいインスタンス生成。
        /// </summary>
        public override void Reset()
        {
            this.sendEventBack = null;
            this.sendEventHome = null;
            this.sendEventMenu = null;
            this.storeResultBack = null;
            this.storeResultHome = null;
            this.storeResultMenu = null;
        }

        /// <summary>
        /// 更新時
        /// </summary>
        public override void OnUpdate()
        {
            var b = Input.GetKeyDown(KeyCode.Escape);
            if (b)
            {
                Fsm.Event(this.sendEventBack);
            }
            this.storeResultBack.Value = b;

            // When Back is pressed, the Home and Menu results keep their previous values rather than
            // being set to false.
            if (b)
            {
                return;
            }

            b = Input.GetKeyDown(KeyCode.Home);
            if (b)
            {
                Fsm.Event(this.sendEventHome);
            }
            this.storeResultHome.Value = b;

            // When Home is pressed, the Menu result likewise keeps its old value.
            if (b)
            {
                return;
            }

            b = Input.GetKeyDown(KeyCode.Menu);
            if (b)
            {
                Fsm.Event(this.sendEventMenu);
            }
            this.storeResultMenu.Value = b;
        }
    }
}
