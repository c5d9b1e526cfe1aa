/*
 * Checks a list of Bool variables, named in compareTo, on an FSM of another object in list order,
 * and sends to this FSM the event paired with the first one that is true. It does this once, or
 * every frame when everyFrame is set. The FSM lookup is cached and redone only when the target
 * object changes. With resetValue set, the loop continues after a match and sets every listed
 * variable false, so each true value leads to one event. Without it, the loop stops at the match
 * and changes nothing.
 */
using UnityEngine;


// この名前空間は現状のままで変更しないでください。
namespace HutongGames.PlayMaker.Actions
{
    [ActionCategory("DORRELOR Unique")]
    public sealed class DORRELOR_SwitchFsmBool : FsmStateAction
    {
        [RequiredField]
        [Tooltip("The GameObject that owns the FSM.")]
        public FsmGameObject gameObject;

        //ターゲットのFSMを取得
        [UIHint(UIHint.FsmName)]
        [Tooltip("Optional name of Fsm on GameObject. Useful if there is more than one FSM on the GameObject.")]
        public FsmString fsmName;

        /// <summary>
        /// 相手とする値。
        /// </summary>
        [UIHint(UIHint.FsmBool)]
        [CompoundArray("State Switches", "Is True", "Send Event")]
        public FsmString[] compareTo;

        /// <summary>
        /// 状態になった場合に送信するイベント。
        /// </summary>
        public FsmEvent[] sendEvent;

        /// <summary>
        /// 現状の状態が続くことを示すフラグ。
        /// </summary>
        [Tooltip("Repeat every frame. Useful if you're waiting for a particular result.")]
        public bool everyFrame;

        /// <summary>
        /// リセットを行うかどうかのフラグ。
        /// </summary>
        [Tooltip("値をすべてfalseにする")]
        public bool resetValue;

        private GameObject previousGo;
        private PlayMakerFSM fsm;

        public override void Reset()
        {
            gameObject = null;
            fsmName = null;
            // The two arrays are paired by index as one compound list, so compareTo[i] selects
            // sendEvent[i]. By default the list has one entry.
            compareTo = new FsmString[1];
            sendEvent = new FsmEvent[1];
            everyFrame = true;
            resetValue = true;
        }

        public override void OnEnter()
        {
            DoFsmStateSwitch();

            if (!everyFrame)
            {
                Finish();
            }
        }

        public override void OnUpdate()
        {
            DoFsmStateSwitch();
        }

        /// <summary>
        /// Fsmの状態を更新する。
        /// </summary>
        private void DoFsmStateSwitch()
        {
            GameObject targetObject = gameObject.Value;
            if (targetObject == null)
            {
                return;
            }

            //ゲームオブジェクトにアタッチされている、FSMComponentを調べ、
            //当てはまるname属性を持っているものを参照する。
            if (targetObject != previousGo)
            {
                // The lookup uses fsmName as it is at that moment. For the same object, the FSM
                // found earlier keeps being used.
                fsm = ActionHelpers.GetGameObjectFsm(targetObject, fsmName.Value);
                previousGo = targetObject;
            }

            if (fsm == null)
            {
                return;
            }

            bool isFind = false;
            // Example: values false, true, true with resetValue set send the event for index 1 and
            // then set all three to false, so the next frame sends nothing. With resetValue clear,
            // the loop returns at index 1 and the values stay true, so everyFrame sends that event
            // again every frame.
            for (int i = 0; i < compareTo.Length; i++)
            {
                var paramVal = fsm.FsmVariables.GetFsmBool(compareTo[i].Value);
                if (!isFind && paramVal.Value)
                {
                    // Only the first true entry sends its event; later true entries are only
                    // reset.
                    Fsm.Event(sendEvent[i]);
                    isFind = true;
                    if (!resetValue)
                    {
                        return;
                    }
                }
                if (resetValue)
                {
                    paramVal.Value = false;
                }
            }
        }
    }
}
