/*
 * Plays the cUiTweener components of one tween group on a target object, optionally including its
 * children, and sends an FSM event either at once (Moment) or after the tweeners have finished
 * (TweenFinished). OnEnter turns playCheck into two reset flags, calls Play, and then releases the
 * count that Play started at 1. Each tweener counted in Play adds 1 to m_Active, and each finish
 * callback takes 1 away. When the count reaches 0 under TweenFinished, the event is sent. When a
 * disable condition is set, OnUpdate polls the group every frame and finishes the action once no
 * tweener in the group is still enabled.
 */
using UnityEngine;
using UnityEngine.Events;

using Library.Common;

// この名前空間は現状のままで変更しないでください。
namespace HutongGames.PlayMaker.Actions
{
    [ActionCategory("DORRELOR Unique")]
    public sealed class DORRELOR_PlayTween : FsmStateAction
    {
        /// <summary>
        /// Moment sends the event on enter; TweenFinished waits for the counted tweeners.
        /// </summary>
        public enum eEventTiming : int
        {
            Moment,         // 即時
            TweenFinished,  // 演出の終了
        }

        /// <summary>
        /// Chooses whether tweeners are rewound before they play; OnEnter translates it into
        /// m_ResetOnPlay and m_ResetIfDisabled.
        /// </summary>
        public enum eResetOnPlay : int
        {
            Continue,               // 現状のままの挙動を続ける
            Restart,                // 挙動を最初から再始動する
            RestartIfNotPlaying,    // 挙動が動いていない場合に、挙動を最初から始める
        }

        /// <summary>
        /// 挙動対象のウィジェット
        /// </summary>
        [RequiredField]
        [ActionSection("機能")]
        [Tooltip("挙動実行対象")]
        public FsmGameObject targetObject;

        /// <summary>
        /// 挙動の連動
        /// </summary>
        [Tooltip("子の連動")]
        public FsmBool includeChild;

        /// <summary>
        /// その挙動のグループ
        /// </summary>
        [Tooltip("挙動グループ")]
        public FsmInt tweenGroup;

        /// <summary>
        /// 挙動のきっかけ
        /// </summary>
        [Tooltip("判定")]
        public Library.Common.cnxDefine.eTrigger trigger;

        /// <summary>
        /// 挙動の再生方向
        /// </summary>
        [Tooltip("再生方向")]
        public Library.Common.cnxDefine.eDirection direction;

        /// <summary>
        /// 対象が無効だった時に取る行動
        /// </summary>
        [Tooltip("対象無効時")]
        public Library.Common.cnxDefine.eEnableCondition ifDisabledOnPlay;

        /// <summary>
        /// 再生の挙動
        /// </summary>
        [Tooltip("再生判定")]
        public eResetOnPlay playCheck;

        /// <summary>
        /// 終了時に取る行動
        /// </summary>
        [Tooltip("終了時")]
        public Library.Common.cnxDefine.eDisableCondition disableWhenFinished;

        [ActionSection("処理")]

        /// <summary>
        /// イベントターゲット
        /// </summary>
        [Tooltip("イベント対象")]
        public FsmEventTarget eventTarget;

        /// <summary>
        /// イベント
        /// </summary>
        [RequiredField]
        [Tooltip("イベント名")]
        public FsmEvent sendEvent;

        /// <summary>
        /// イベント実行タイミング
        /// </summary>
        [Tooltip("処理実行タイミング")]
        public eEventTiming eventTiming;

        /// <summary>
        /// 命令実施対象のオブジェクトのインスタンス。
        /// </summary>
        private UnityEngine.GameObject m_GameObject;

        /// <summary>
        /// 再生時にリセット
        /// </summary>
        private bool m_ResetOnPlay;

        /// <summary>
        /// 無効の時にリセット
        /// </summary>
        private bool m_ResetIfDisabled;

        /// <summary>
        /// 挙動のリスト
        /// </summary>
        private cUiTweener[] m_Tweens;

        /// <summary>
        /// 完了したアクションのチェック
        /// </summary>
        private int m_Active;

        /// <summary>
        /// 当該Actionの新しいインスタンス生成。
        /// </summary>
        public override void Reset()
        {
            this.targetObject = null;
            this.includeChild = false;
            this.tweenGroup = 0;
            this.trigger = cnxDefine.eTrigger.Click;
            this.direction = cnxDefine.eDirection.Forward;
            this.ifDisabledOnPlay = cnxDefine.eEnableCondition.DoNothing;
            this.playCheck = eResetOnPlay.RestartIfNotPlaying;
            this.disableWhenFinished = cnxDefine.eDisableCondition.DoNotDisable;

            this.eventTarget = null;
            this.sendEvent = null;
            this.eventTiming = eEventTiming.TweenFinished;

            this.m_Tweens = null;
            this.m_Active = 0;
        }

        /// <summary>
        /// 当該フレームに入った時。
        /// </summary>
        public override void OnEnter()
        {
            // 挙動の判定
            switch(this.playCheck)
            {
                // Continue resets nothing, so each tweener plays on from where it is. Restart
                // rewinds every tweener in the group. RestartIfNotPlaying rewinds only the
                // tweeners that are not enabled, that is, not running.
                case eResetOnPlay.Continue:
                    this.m_ResetOnPlay = false;
                    this.m_ResetIfDisabled = false;
                    break;
                case eResetOnPlay.Restart:
                    this.m_ResetOnPlay = true;
                    this.m_ResetIfDisabled = false;
                    break;
                case eResetOnPlay.RestartIfNotPlaying:
                    this.m_ResetOnPlay = false;
                    this.m_ResetIfDisabled = true;
                    break;
            }
            this.Play(true);
            // Releases the count Play starts with: with no counted tweener left running, the
            // event is sent now for TweenFinished.
            this.OnFinished();
            
            // Under Moment no tweener is counted, so OnFinished above takes the count from 1 to 0
            // but sends nothing. The event is sent only here, and the action finishes at once.
            // Under TweenFinished the action stays active, so callbacks and OnUpdate keep running.
            if(this.eventTiming == eEventTiming.Moment)
            {
                Fsm.Event(this.eventTarget, this.sendEvent);
                Finish();
            }
        }

        /// <summary>
        /// 更新時
        /// </summary>
        public override void OnUpdate()
        {
            // Any disable condition other than DoNotDisable turns on polling here. Without one,
            // OnUpdate does nothing, and the action finishes only on the Moment path in OnEnter.
            if ((this.disableWhenFinished != cnxDefine.eDisableCondition.DoNotDisable) && (this.m_Tweens != null))
            {
                bool done = true;
                bool forward = true;

                foreach (cUiTweener tw in this.m_Tweens)
                {
                    if (tw.TweenGroup != this.tweenGroup.Value)
                    {
                        continue;
                    }

                    // One tweener in the group that is still enabled means the group is still
                    // running, so the check stops for this frame.
                    if (tw.enabled)
                    {
                        done = false;
                        break;
                    }

                    // If any finished tweener's direction differs from the configured one, the
                    // target is not deactivated. The action still finishes.
                    if (tw.Direction != this.direction)
                    {
                        forward = false;
                    }
                }

                if (done)
                {
                    if ((forward) && (this.m_Tweens != null) && (this.m_GameObject))
                    {
                        this.m_GameObject.SafeSetActivate(false);
                    }
                    // Clearing the array stops the polling in later frames.
                    this.m_Tweens = null;
                    Finish();
                }
            }
        }

        /// <summary>
        /// 対象挙動を再生する。
        /// </summary>
        /// <param name="is_forward"></param>
        void Play(bool is_forward)
        {
            // The counter starts at 1, held until OnEnter releases it, so that a replay does not
            // carry over a count from the last run and a tweener finishing inside Play does not
            // send the event early.
            this.m_Active = 1;
            // A null target returns with the count still at 1. OnEnter's release then brings it to
            // 0, so TweenFinished sends the event at once.
            var go = this.targetObject.Value;
            if (go == null)
            {
                return;
            }

            this.m_GameObject = go;

            if ((go != null) && (!go.activeSelf))
            {
                // Unless the condition is EnableThenPlay, an inactive target is left alone. As
                // with a missing target, the count falls to 0 in OnEnter.
                if (this.ifDisabledOnPlay != cnxDefine.eEnableCondition.EnableThenPlay)
                {
                    return;
                }
                else
                {
                    go.SafeSetActivate(true);
                }
            }

            // The true argument makes the child search include inactive children. Without
            // includeChild, only components on the target itself are used.
            this.m_Tweens = this.includeChild.Value ? go.GetComponentsInChildren<cUiTweener>(true) : go.GetComponents<cUiTweener>();

            if (this.m_Tweens != null)
            {
                // With no tweeners at all, the object is deactivated at once when a disable
                // condition is set, and OnEnter sends the event at once for TweenFinished.
                if (this.m_Tweens.Length == 0)
                {
                    if (this.disableWhenFinished != cnxDefine.eDisableCondition.DoNotDisable)
                    {
                        go.SafeSetActivate(false);
                    }
                }
                else
                {
                    bool activated = false;
                    // OnEnter always passes true, so Reverse plays backward and Forward plays
                    // forward.
                    if (this.direction == cnxDefine.eDirection.Reverse)
                    {
                        is_forward = !is_forward;
                    }

                    foreach (cUiTweener twA in this.m_Tweens)
                    {
                        if (twA.TweenGroup != this.tweenGroup.Value)
                        {
                            continue;
                        }

                        if (!activated && (go != null) && (!go.activeSelf))
                        {
                            activated = true;
                            go.SafeSetActivate(true);
                        }

                        // Only tweeners in the group are counted, and only under TweenFinished.
                        // For example, with two tweeners the count goes 1, 3, and then 2 after
                        // OnEnter, and the second finish sends the event.
                        if (this.eventTiming == eEventTiming.TweenFinished)
                        {
                            this.m_Active++;
                        }

                        // Toggle calls Switch instead of Play and ignores both reset flags.
                        if (this.direction == cnxDefine.eDirection.Toggle)
                        {
                            if (this.eventTiming == eEventTiming.TweenFinished)
                            {
                                // Added once, however often the state is entered.
                                twA.RemoveOnFinished(this.OnFinished);
                                twA.AddOnFinished(this.OnFinished);
                            }
                            twA.Switch();
                        }
                        else
                        {
                            // Restart rewinds every tweener; RestartIfNotPlaying rewinds only
                            // those not enabled.
                            if (this.m_ResetOnPlay || (this.m_ResetIfDisabled && !twA.enabled))
                            {
                                twA.ResetToBeginning();
                            }

                            if (this.eventTiming == eEventTiming.TweenFinished)
                            {
                                // Removing before adding keeps a single handler on the tweener
                                // when the state is entered again.
                                twA.RemoveOnFinished(this.OnFinished);
                                twA.AddOnFinished(this.OnFinished);
                            }

                            twA.Play(is_forward);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Called once by OnEnter and once per counted tweener finish. The decrement happens before
        /// the comparison, so only the call that reaches exactly 0 sends the event.
        /// </summary>
        void OnFinished()
        {
            if ((--this.m_Active == 0) && this.eventTiming == eEventTiming.TweenFinished)
            {
                Fsm.Event(this.eventTarget, this.sendEvent);
            }
        }

    }
}
