/*
 * Writes boolValue into a named Bool variable of an FSM on a target object, either once on enter
 * or every frame. The FSM lookup is cached in goLastFrame and fsm and is redone only when the
 * target object changes. A missing target or FSM skips the write for that call.
 */
using UnityEngine;

// この名前空間は現状のままで変更しないでください。
namespace HutongGames.PlayMaker.Actions
{
    [ActionCategory("DORRELOR Unique")]
    [Tooltip("Sets the value of a Bool Variable.")]
    public class DORRELOR_SetBoolValue : FsmStateAction
    {
        [RequiredField]
        public FsmOwnerDefault gameObject;

        [UIHint(UIHint.FsmName)]
        [Tooltip("Optional name of FSM on Game Object")]
        public FsmString fsmName;

        [RequiredField]
        [UIHint(UIHint.FsmBool)]
        [Tooltip("変更するbool型のFSM変数")]
        public FsmString variableName;

        [RequiredField]
        [Tooltip("変更後のFSM変数の状態")]
        public FsmBool boolValue;

        [Tooltip("毎フレーム更新する?")]
        public bool everyFrame;
        [Tooltip("遷移変更時に更新を終了する?")]
        public bool exitFinish;

        /// <summary>
        /// Cache of the last target and the FSM found on it by fsmName.
        /// </summary>
        private GameObject goLastFrame;
        private PlayMakerFSM fsm;

        public override void Reset()
        {
            gameObject = null;
            fsmName = string.Empty;
            variableName = null;
            boolValue = null;
            everyFrame = false;
            // By default, an every-frame update is also finished when the state exits.
            exitFinish = true;
        }

        public override void OnEnter()
        {
            this.SetBoolValue(this.boolValue.Value);

            // Without everyFrame the action ends after the single write, and OnUpdate does not
            // run.
            if (!everyFrame)
            {
                Finish();
            }
        }

        public override void OnExit()
        {
            if (everyFrame && exitFinish)
            {
                Finish();
            }
        }

        public override void OnUpdate()
        {
            this.SetBoolValue(this.boolValue.Value);
        }

        private void SetBoolValue(bool value)
        {
            var go = Fsm.GetOwnerDefaultTarget(gameObject);
            if (go == null)
            {
                return;
            }

            // Only a change of target object triggers a new lookup. For the same object, the FSM
            // found earlier keeps being used.
            if (go != goLastFrame)
            {
                goLastFrame = go;
                fsm = ActionHelpers.GetGameObjectFsm(go, fsmName.Value);
            }

            if (fsm == null)
            {
                return;
            }

            // The variable is looked up by name on every call, so changing variableName takes
            // effect on the next write.
            FsmBool get_val = fsm.FsmVariables.GetFsmBool(this.variableName.Value);
            get_val.Value = value;
        }
    }
}
