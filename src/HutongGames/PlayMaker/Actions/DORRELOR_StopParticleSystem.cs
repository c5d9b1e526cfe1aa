/*
 * Stops the ParticleSystem found on the given object when the state is entered, then finishes at
 * once.
 */
using UnityEngine;

// この名前空間は現状のままで変更しないでください。
namespace HutongGames.PlayMaker.Actions
{
    /// <summary>
    /// パーティクル 停止。
    /// </summary>
    [ActionCategory("DORRELOR Unique")]
    public sealed class DORRELOR_StopParticleSystem : FsmStateAction
    {
        [UIHint(UIHint.FsmGameObject)]
        [RequiredField]
        public FsmGameObject particle;

        /// <summary>
        /// 当該Actionの新しいインスタンス生成。
        /// </summary>
        public override void Reset()
        {
            this.particle = null;
        }

        /// <summary>
        /// 当該フレームに入った時。
        /// </summary>
        public override void OnEnter()
        {
            // The Unity object test treats a destroyed object as missing, so the stop is skipped
            // and the action still finishes.
            if ((this.particle != null) && (this.particle.Value))
            {
                // GetComponent searches only the object itself, not its children.
                var ps = this.particle.Value.GetComponent<ParticleSystem>();
                ps.Stop();
            }

            Finish();
        }
    }
}
