/*
 * Asks the current scene for a general-purpose popup and fills it from the inspector settings: how
 * it appears, its height, caption and body, and the visibility and text of the left, right and
 * close buttons. Each button gets a delegate that sends its own configured FSM event when pressed.
 * The popup is opened and the action finishes at once, so button presses reach the FSM later,
 * after the state may have moved on. If the scene returns no popup, the action returns without
 * calling Finish.
 */
using UnityEngine;
using UnityEngine.Events;

// この名前空間は現状のままで変更しないでください。
namespace HutongGames.PlayMaker.Actions
{
    [ActionCategory("DORRELOR Unique")]
    public sealed class DORRELOR_OpenPopup : ComponentAction<cPopup>
    {
        /// <summary>
        /// ポップアップの表示方法。
        /// </summary>
        public cPopup.ePopType isMoment;

        /// <summary>
        /// ポップアップの高さ。
        /// </summary>
        public FsmFloat height;

        /// <summary>
        /// サイズ変更モード。
        /// </summary>
        public FsmBool autoResizeHeight;

        [ActionSection("題名")]

        /// <summary>
        /// 題名が有効かどうかのフラグ。
        /// </summary>
        public FsmBool enableCaption;

        /// <summary>
        /// 題名。
        /// </summary>
        public FsmString caption;

        [ActionSection("本文")]

        /// <summary>
        /// 内容が有効かどうかのフラグ。
        /// </summary>
        public FsmBool enableBody;

        /// <summary>
        /// 内容。
        /// </summary>
        public FsmString body;

        [ActionSection("左ボタン")]

        /// <summary>
        /// 左ボタンを表示する。
        /// </summary>
        public FsmBool visibleLeftButton;

        /// <summary>
        /// 左ボタン。
        /// </summary>
        public FsmString leftButtonText;

        /// <summary>
        /// 左ボタンを押下した時の処理対象
        /// </summary>
        public FsmEventTarget leftButtonEventTarget;

        /// <summary>
        /// 左ボタンを押下した時のイベント
        /// </summary>
        public FsmEvent leftButtonEvent;
        
        [ActionSection("右ボタン")]

        /// <summary>
        /// 右ボタンを表示する。
        /// </summary>
        public FsmBool visibleRightButton;

        /// <summary>
        /// 右ボタン。
        /// </summary>
        public FsmString rightButtonText;

        /// <summary>
        /// 右ボタンを押下した時の処理対象
        /// </summary>
        public FsmEventTarget rightButtonEventTarget;

        /// <summary>
        /// 右ボタンを押下した時のイベント
        /// </summary>
        public FsmEvent rightButtonEvent;

        [ActionSection("×ボタン")]

        /// <summary>
        /// ×ボタンを表示する。
        /// </summary>
        public FsmBool visibleCloseButton;

        /// <summary>
        /// ×ボタンを押下した時の処理対象
        /// </summary>
        public FsmEventTarget closeButtonEventTarget;

        /// <summary>
        /// ×ボタンを押下した時のイベント
        /// </summary>
        public FsmEvent closeButtonEvent;



        /// <summary>
        /// 当該Actionの新しいインスタンス生成。
        /// </summary>
	    public override void Reset()
        {
            this.isMoment = cPopup.ePopType.ScaleFade;
            // The height defaults to the popup's minimum height constant.
            this.height = cPopup.MIN_HEIGHT;
            this.autoResizeHeight = false;

            this.enableCaption = true;
            this.enableBody = true;
            this.visibleLeftButton = true;
            this.visibleRightButton = true;
            this.visibleCloseButton = true;

            this.caption = string.Empty;
            this.body = string.Empty;

            // These labels are only the defaults; the inspector values replace them.
            this.leftButtonText = "Yes!";
            this.rightButtonText = "No...";
            
            this.leftButtonEvent = null;
            this.rightButtonEvent = null;
            this.closeButtonEvent = null;
	    }

        /// <summary>
        /// 当該フレームに入った時。
        /// </summary>
        public override void OnEnter()
        {
            var popup = cSystem.SceneCtrl.Scene.CreateGeneralPurposePopup();
            if (popup == null)
            {
                return;
            }

            popup.PopType = this.isMoment;
            // The flag is the inverse of autoResizeHeight, so ticking auto-resize turns manual
            // height changes off. The height below is passed to the popup either way.
            popup.IsManualHeightChange = !this.autoResizeHeight.Value;
            popup.SetFrameHeight(this.height.Value);
            popup.ActivateCaption(this.enableCaption.Value);
            popup.ActivateBody(this.enableBody.Value);
            popup.SetVisibleLeftButton(this.visibleLeftButton.Value);
            popup.SetVisibleRightButton(this.visibleRightButton.Value);
            popup.SetVisibleCloseButton(this.visibleCloseButton.Value);
            popup.SetCaptionMessage(this.caption.Value);
            popup.SetBodyMessage(this.body.Value);
            popup.SetLeftButtonMessage(this.leftButtonText.Value);
            popup.SetRightButtonMessage(this.rightButtonText.Value);
            // Clears whatever handlers the popup already holds, so only the three delegates added
            // below are attached.
            popup.ClearLeftButtonEvent();
            popup.ClearRightButtonEvent();
            popup.ClearCloseButtonEvent();

            // 左ボタン
            popup.SetLeftButtonEvent(delegate
            {
                Fsm.Event(this.leftButtonEventTarget, this.leftButtonEvent);
            });

            // 右ボタン
            popup.SetRightButtonEvent(delegate
            {
                Fsm.Event(this.rightButtonEventTarget, this.rightButtonEvent);
            });

            // ×ボタン
            popup.SetCloseButtonEvent(delegate
            {
                Fsm.Event(this.closeButtonEventTarget, this.closeButtonEvent);
            });
            
            // Open is called only after every setting and handler is in place.
            popup.Open();
            Finish();
        }
    }
}
